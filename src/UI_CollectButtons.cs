/*
 * A pair of collect and uncollect buttons. Each click is reported through OnBtnClickEvent, and
 * OnModelChanged shows only one button at a time. Start does not call base.Start, so Btn_Exit is
 * not wired here.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UI_CollectButtons : UI_BasePanel
{
    [SerializeField]
    private Button btn_Collect;

    [SerializeField]
    private Button btn_UnC;

    public Action<bool> OnBtnClickEvent;

    public override void Start()
    {
        // btn_Collect reports false and btn_UnC reports true.
        btn_Collect.onClick.AddListener(() => { OnBtnClick(false); });
        btn_UnC.onClick.AddListener(() => { OnBtnClick(true); });
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnBtnClick(bool collect)
    {
        if(OnBtnClickEvent!=null)
        {
            OnBtnClickEvent(collect);
        }
    }

    /// <summary>
    /// true shows btn_Collect and hides btn_UnC, and false does the opposite.
    /// </summary>
    public void OnModelChanged(bool isCollect)
    {
        btn_Collect.gameObject.SetActive(isCollect);
        btn_UnC.gameObject.SetActive(!isCollect);
    }
}
