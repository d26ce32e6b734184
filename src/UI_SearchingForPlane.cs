/*
 * Hint shown while searching for a plane. Start loops the hand and background swing tweens
 * forever. Each enable sets the first prompt and switches to the second after 10 seconds;
 * OnDisable cancels that switch, so the timer restarts on the next enable.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class UI_SearchingForPlane : MonoBehaviour
{
    [SerializeField]
    private Image bg;
    [SerializeField]
    private Image hand;
    [SerializeField]
    private Text text;

    // Use this for initialization
    void Start()
    {
        // Called from Start rather than OnEnable, so the endless tweens are created only once.
        Swing();
    }

    private void OnEnable()
    {
        text.text = "请移动手机寻找平面";
        Invoke("ChangePanel", 10);
    }

    private void ChangePanel()
    {
        text.text = "请换个场景试试";
    }

    private void Swing()
    {
        hand.rectTransform.DOAnchorPosX(80, 2).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        bg.rectTransform.DOLocalRotate(new Vector3(0, 0, -5), 1.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
    }

    private void OnDisable()
    {
        CancelInvoke();
    }
}
