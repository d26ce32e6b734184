/*
 * Timed tip. OnEnter sets the text, opens the panel, optionally pulses the background image toward
 * targetColor, and schedules OnExit after durationTime. OnExit stops the pulse before closing.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class UI_Tips : UI_BasePanel
{
    [SerializeField]
    private Text tex;
    private Image imge;

    [SerializeField]
    private Color targetColor;

    void Awake()
    {
        imge = GetComponent<Image>();
    }

    public void OnEnter(string info, float durationTime, bool isBilibili = false)
    {
        tex.text = info;
        // A close still pending from an earlier tip would hide this one too early.
        CancelInvoke("OnExit");
        this.OnEnter();
        if (isBilibili)
        {
            // Loops without end until OnExit kills it.
            imge.DOColor(targetColor, 0.2f).SetLoops(-1, LoopType.Yoyo);
        }

        // A zero or negative duration leaves the tip open until OnExit is called from elsewhere.
        if (durationTime > 0)
        {
            Invoke("OnExit", durationTime);
        }

    }

    public override void OnExit()
    {
        imge.DOKill();
        base.OnExit();
    }

    void Update()
    {

    }
}
