/*
 * Ties the scan screen's canvas to the recorder: RecordCtrl's ShowUI and HideUI events switch the
 * canvas on and off. ShowTeachPanel opens the teaching panel only while GameManager allows it;
 * otherwise it shows the record button, which OnTeachOver also shows once the panel finishes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICtrl_ScanImage : MonoBehaviour
{
    private Canvas canvas;
    [SerializeField]
    private RecordCtrl recordCtrl;

    public UI_TeachPanelTypeA tPanelA;
    // Use this for initialization
    void Start()
    {
        canvas = GetComponent<Canvas>();
        SDKManager.Instance.HideLoading();
        tPanelA.OnTeachOver += OnTeachOver;
        recordCtrl.ShowUI += OnEnter;
        recordCtrl.HideUI += OnExit;

    }
    /// <summary>
    /// 显示教学面板
    /// </summary>
    public void ShowTeachPanel()
    {
        if(GameManager.Instance.ShotTeachPanel)
        {
            GameManager.Instance.ShotTeachPanel = false;
            tPanelA.gameObject.SetActive(true);
        }
        else
        {
            recordCtrl.ShowButton();
        }
    }

    private void OnTeachOver()
    {
        recordCtrl.ShowButton();
    }

    private void OnEnter()
    {
        canvas.enabled = true;
    }

    private void OnExit()
    {
        canvas.enabled = false;
    }
}
