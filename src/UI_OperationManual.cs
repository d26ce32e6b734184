/*
 * On Awake, moves myPanel down by half the screen height in anchored units and keeps its x.
 */
using UnityEngine;
using DG.Tweening;
public class UI_OperationManual : UI_BasePanel
{
    [SerializeField]
    private RectTransform myPanel;

    void Awake()
    {
        myPanel.anchoredPosition = new Vector2(myPanel.anchoredPosition.x, -Screen.height / 2);
    }
    // Update is called once per frame
    void Update()
    {

    }
}
