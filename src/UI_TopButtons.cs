/*
 * Top bar with two buttons. Return stops the background music and then calls
 * SDKManager.ReturnToMain. Clear asks GameCtrl_ARMain to delete all models.
 */
using UnityEngine;
using UnityEngine.UI;
public class UI_TopButtons : UI_BasePanel
{
    [SerializeField]
    private Button btn_Return;
    [SerializeField]
    private Button btn_Clear;

    public override void Start()
    {
        // The base setup runs before the buttons are wired.
        base.Start();
        btn_Return.onClick.AddListener(ReturnToMain);
        btn_Clear.onClick.AddListener(ClearModels);
    }

    private void ReturnToMain()
    {
        AudioPlayer.Instance.StopBGM();
        SDKManager.Instance.ReturnToMain();
    }

    private void ClearModels()
    {
        //清空场景中的所有模型
        GameCtrl_ARMain.Instance.DeleteAllModels();
    }
}
