using UnityEngine;

/// <summary>
/// AR主场景的UI控制: joins the category banner, icon list, collect buttons, tips and tutorials for
/// GameCtrl_ARMain.
/// </summary>
public class UICtrl_ARMain : MonoBehaviour
{
    [SerializeField]
    private UI_ModelTypeBanner typeBanner;
    [SerializeField]
    private UI_IconsPanel iconsPanel;
    [SerializeField]
    private UI_CollectButtons collectButtons;
    [SerializeField]
    private UI_Tips tipsPanel;
    //教学面板
    [SerializeField]
    private UI_TeachPanelTypeA tPanelA;
    [SerializeField]
    private UI_TeachPanelTypeB tPanelB;

    void Start()
    {
        SDKManager.Instance.HideLoading();
        typeBanner.CollectListClickEvent += GameCtrl_ARMain.Instance.OnCollectListClick;
        collectButtons.OnBtnClickEvent += GameCtrl_ARMain.Instance.OnCollectClick;
    }

    /// <summary>
    /// 设置模型类型: one banner button per type, named after mcName and answering with mcId.
    /// </summary>
    public void SetModelTypePanel(ModelType[] types)
    {
        for (int i = 0; i < types.Length; i++)
        {
            typeBanner.AddButton(types[i].mcName, types[i].mcId);
        }
    }

    /// <summary>
    /// 显示模型列表
    /// </summary>
    public void SetModelIconPanel(bool isCollectPanel, ARModelInfo_server[] infos)
    {
        // Activated first, so the panel has run Awake before its icons are built.
        iconsPanel.gameObject.SetActive(true);
        iconsPanel.AddImages(infos);
    }

    public void HideModelList()
    {
        iconsPanel.gameObject.SetActive(false);
    }

    public void StartDownload(string mId)
    {
        iconsPanel.StartDownload(mId);
    }

    public void IsDownloaded(string mId)
    {
        iconsPanel.IsDownloaded(mId);
    }

    public void DownloadFailed(string mId)
    {
        iconsPanel.DownloadFailed(mId);
    }

    /// <summary>
    /// 当前模型改变: shows the collect buttons for its collected state.
    /// </summary>
    public void OnCurrentPlayerChanged(bool isCollected)
    {
        collectButtons.OnEnter();
        collectButtons.OnModelChanged(isCollected);
    }

    /// <summary>
    /// 底部弹出的提示, shown for two seconds
    /// </summary>
    public void ShowTips(string info)
    {
        tipsPanel.OnEnter(info, 2f);
    }

    /// <summary>
    /// Shows the model-list tutorial when GameManager asks for the tutorial. The flag stays set,
    /// so ShowTeachPanel still shows the second tutorial after the first placement.
    /// </summary>
    public bool ShowTeach()
    {
        if (GameManager.Instance.ShotTeachPanel)
        {
            tPanelB.OnEnter();
            return true;
        }
        return false;
    }

    public void HideTeachB()
    {
        tPanelB.OnExit();
    }

    /// <summary>
    /// 展示教学界面, once for each GameManager flag
    /// </summary>
    public void ShowTeachPanel()
    {
        if (GameManager.Instance.ShotTeachPanel)
        {
            tPanelA.OnEnter();
            GameManager.Instance.ShotTeachPanel = false;
        }
    }
}
