/*
 * Share dialog. Tapping a platform button stores that button's GameObject name, and the confirm
 * button passes the stored name to SDKManager.Instance.ShareImageOrVideo and closes. OnExit clears
 * the choice and hides both result panels.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_SharePanel : UI_BasePanel
{


    [SerializeField]
    private Button btn_Cancel;
    [SerializeField]
    private Button btn_PYQ;
    [SerializeField]
    private Button btn_WX;
    [SerializeField]
    private Button btn_QQ;
    [SerializeField]
    private GameObject FailPanel;
    [SerializeField]
    private GameObject SucceedPanel;

    [SerializeField]
    private Button shareButton;
    [SerializeField]
    private Button failButton;

    private string tempButtonName = string.Empty;

    void Start()
    {
        btn_PYQ.onClick.AddListener(() =>
        {
            // The GameObject name itself is what reaches the SDK, so renaming these buttons
            // changes the value that is shared.
            OnShareClick(btn_PYQ.name);
        });
        btn_WX.onClick.AddListener(() =>
        {
            OnShareClick(btn_WX.name);
        });
        btn_QQ.onClick.AddListener(() =>
        {
            OnShareClick(btn_QQ.name);
        });

        btn_Cancel.onClick.AddListener(OnExit);
        shareButton.onClick.AddListener(OnComfirmShareClick);
        failButton.onClick.AddListener(OnExit);
    }

    private void OnShareClick(string buttonName)
    {
        tempButtonName = buttonName;
    }

    private void OnComfirmShareClick()
    {
        // Confirming without a chosen platform logs a message and leaves the panel open.
        if (tempButtonName == string.Empty)
        {
            TestUI.Log("出错了哦！");
            return;
        }
        SDKManager.Instance.ShareImageOrVideo(tempButtonName);
        OnExit();
    }

    public override void OnExit()
    {
        base.OnExit();
        // Cleared so that a choice does not carry over to the next time the panel opens.
        tempButtonName = string.Empty;
        SucceedPanel.SetActive(false);
        FailPanel.SetActive(false);
    }
    // Update is called once per frame
    void Update()
    {

    }

}
