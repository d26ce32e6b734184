using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 移动UI图片
/// </summary>
public class MoveImage : MonoBehaviour
{
    public bool AxisX = true; //是否按X移动
    public int TargetPos = 224; //移动的距离
    public float Time = 1;//移动的时间
    public int loopCount = -1;//循环次数 -1为无限
    public LoopType ltype = LoopType.Yoyo;//循环类型，往返
    public Ease ease = Ease.Linear;//动画播放方式
    RectTransform rect;
    // Use this for initialization
    void Start ()
    {
        rect = transform as RectTransform;
        if (AxisX)
        {
            // TargetPos is the end anchored position, not an offset. loopCount -1 loops forever,
            // and Yoyo moves back and forth between start and end.
            rect.DOAnchorPosX(TargetPos, Time).SetLoops(loopCount, ltype).SetEase(ease);
        }
        else
        {
            rect.DOAnchorPosY(TargetPos, Time).SetLoops(loopCount, ltype).SetEase(ease);
        }
         
    }
	
	// Update is called once per frame
	void Update ()
    {
        
    }
}
