/*
 * A tip panel that flashes its text between white and targetColr and closes itself after the
 * flashing ends, shown only a limited number of times.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
public class UI_OperationTipsPanel : UI_BasePanel
{
    [SerializeField]
    private Text tex;
    private int closedCount;

    [SerializeField]
    private Color targetColr;
    private bool isShow;

    public int MaxTipCount = 5;
    // Use this for initialization
    void Start()
    {

    }

    public override void OnEnter()
    {
        if (isShow)
        {
            return;
        }
        isShow = true;
        // closedCount grows on each exit, so with MaxTipCount 5 the tip can show for closedCount 0
        // through 5, six times in all.
        if (closedCount > MaxTipCount)
        {
            return;
        }
        base.OnEnter();
        // 100 yoyo loops of 0.2 seconds each, about 20 seconds of flashing, then the panel exits
        // itself.
        tex.DOColor(targetColr, 0.2f).SetLoops(100, LoopType.Yoyo).OnComplete(() =>
         {
             OnExit();
             //此处调用退出动作
         });
    }
    public override void OnExit()
    {
        if (!isShow)
        {
            return;
        }
        isShow = false;
        // Kills the tween before resetting the color so that it cannot overwrite white.
        tex.DOKill();
        closedCount++;
        tex.color = Color.white;
        base.OnExit();
    }
    // Update is called once per frame
    void Update()
    {

    }
}
