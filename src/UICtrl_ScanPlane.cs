/*
 * Controls the scan-mode canvas. It hides the loading screen at Start and shows or hides the whole
 * canvas when the record controller asks. After the first model placement it shows either the
 * one-time teach panel or the record buttons, and the record buttons also appear once teaching
 * ends.
 */
using UnityEngine;

public class UICtrl_ScanPlane : MonoBehaviour
{
    private Canvas canvas;

    [SerializeField]
    private RecordCtrl recordCtrl;

    //教学面板
    public UI_TeachPanelTypeA tPanelA;
    void Start()
    {
        canvas = GetComponent<Canvas>();
        SDKManager.Instance.HideLoading();
        tPanelA.OnTeachOver += OnTeachOver;
        recordCtrl.ShowUI += OnEnter;
        recordCtrl.HideUI += OnExit;
    }

    /// <summary>
    /// 展示教学界面
    /// </summary>
    public void ShowTeachPanel()
    {
        // The flag on GameManager is cleared, so later calls go straight to the record buttons.
        if (GameManager.Instance.ShotTeachPanel)
        {
            tPanelA.gameObject.SetActive(true);
            GameManager.Instance.ShotTeachPanel = false;
        }
        else
        {
            //展示录制相关按钮
            recordCtrl.ShowButton();
        }

    }

    private void OnTeachOver()
    {
        //展示录制相关按钮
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
