/*
 * Step-by-step tutorial that shows MySubPanels one at a time. Next hides the current step and
 * shows the following one. After the last step, it either shows LastItem, whose click fires
 * OnTeachOver and exits, or fires OnTeachOver and exits at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_TeachPanelTypeA : UI_BasePanel
{
    public Image[] MySubPanels;
    public Button Btn_Next;
    private int index;
    public Button LastItem;

    public System.Action OnTeachOver;

    public override void Start()
    {
        Btn_Next.gameObject.SetActive(true);
        Btn_Next.onClick.AddListener(ShowNext);
        // index starts at 0, so the first step is shown.
        MySubPanels[index].gameObject.SetActive(true);

    }


    private void ShowNext()
    {
        MySubPanels[index].gameObject.SetActive(false);
        index++;
        if (index >= MySubPanels.Length)
        {
            if (LastItem != null)
            {
                Btn_Next.gameObject.SetActive(false);
                LastItem.gameObject.SetActive(true);
                // Btn_Next is hidden first, so this end branch and its listener are reached only
                // once.
                LastItem.onClick.AddListener(() =>
                {
                    if (OnTeachOver != null) { OnTeachOver(); }
                    this.OnExit();
                });
            }
            else
            {
                if (OnTeachOver != null) { OnTeachOver(); }
                this.OnExit();
            }
        }
        else
        {
            MySubPanels[index].gameObject.SetActive(true);
        }
    }
}
