/*
 * Tweens moveObj's local position toward a point TargetPos units along one chosen axis, repeating
 * and easing as loopCount, ltype and ease set.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 移动3D物体类
/// </summary>
public class MoveModel : MonoBehaviour
{
    public Transform moveObj;//要移动的物体
    public enum MoveAxis
    {
        X,
        Y,
        Z
    }
    public MoveAxis axis;//移动的轴
    public float TargetPos = 224; //移动的距离
    public float Time = 1;//移动的时间
    public int loopCount = -1;//循环次数 -1为无限
    public LoopType ltype = LoopType.Yoyo;//循环类型，往返
    public Ease ease = Ease.Linear;//动画播放方式
    RectTransform rect;
    // Use this for initialization
    void Start ()
    {
        // The end point is measured from the local origin, not from where moveObj starts. For
        // example, axis Y with TargetPos 224 ends at (0, 224, 0).
        Vector3 endPos=Vector3.zero;
        switch(axis)
        {
            case MoveAxis.X:
                endPos.x += TargetPos;
                break;
            case MoveAxis.Y:
                endPos.y += TargetPos;
                break;
            case MoveAxis.Z:
                endPos.z += TargetPos;
                break;

        }
        // The tween starts from moveObj's local position at the moment Start runs.
        moveObj.DOLocalMove(endPos, Time).SetLoops(loopCount, ltype).SetEase(ease);
    }
}
