/*
 * Controls the catch game's UI: one info panel tied to a model id, a set of indexed panels, and
 * two side panels that are never both shown by these methods. currentId records which model's info
 * is up. Repeated show calls for that id do nothing, and a hide call from another id leaves the
 * panel up.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UICtrl_ZhuaGui : UICtrlBase
{
    public Image[] Panels;
    [SerializeField]
    private Image panelMugui, panelEgui;
    [SerializeField]
    private GameObject myPanel;
    [SerializeField]
    private Text tex_title;
    [SerializeField]
    private Text tex_info;
    private string currentId;
    void Start()
    {

    }

    public void ShowInfoPanel(string mId, string title, string info)
    {
        if (mId == currentId)
        {
            return;
        }
        currentId = mId;
        myPanel.SetActive(true);
        tex_title.text = title;
        tex_info.text = info;
    }

    public void HideInfoPanel(string mId)
    {
        // Only the id whose info is shown can hide it; a different model leaving view changes
        // nothing.
        if (currentId != mId)
        {
            return;
        }
        currentId = string.Empty;
        myPanel.SetActive(false);
    }

    /// <summary>
    /// index按Panels顺序
    /// </summary>
    public void ShowInfoPanel(int index)
    {
        // A negative index passes this check, and the loop then hides every panel, because no i
        // matches it.
        if (index >= Panels.Length)
        {
            TestUI.Log("编号错误:" + index);
            return;
        }
        for (int i = 0; i < Panels.Length; i++)
        {
            Panels[i].gameObject.SetActive(index == i);
        }
    }

    public void HideInfoPanel(int index)
    {
        if (index >= Panels.Length)
        {
            TestUI.Log("编号错误:" + index);
            return;
        }

        // Only the panel at index is turned off; the others keep their current state.
        for (int i = 0; i < Panels.Length; i++)
        {
            if (i == index)
            {
                Panels[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 关闭所有
    /// </summary>
    public void HideAll()
    {
        // Clearing currentId lets the next ShowInfoPanel call show the panel again, even for the
        // last id.
        currentId = string.Empty;
        myPanel.SetActive(false);
    }

    public void VisiableMugui(bool isShow)
    {
        panelMugui.gameObject.SetActive(isShow);
        // Showing one side panel hides the other, but hiding it leaves the other unchanged.
        if (isShow)
        {
            panelEgui.gameObject.SetActive(!isShow);
        }
    }

    public void VisiableEgui(bool isShow)
    {
        panelEgui.gameObject.SetActive(isShow);
        if (isShow)
        {
            panelMugui.gameObject.SetActive(!isShow);
        }
    }


    void Update()
    {

    }
}
