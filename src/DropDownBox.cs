/*
 * Moves its object to a target at constant speed with a linear DOTween tween and runs an optional
 * callback when the tween completes.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class DropDownBox : MonoBehaviour
{
    private void Start()
    {
    }

    /// <summary>
    /// 移动
    /// </summary>
    /// <param name="target">目标地点</param>
    /// <param name="speed">移动时间</param>
    /// <param name="onComplete">移动完成的回调函数</param>
    public void DoMove(Vector3 target,float speed , Action onComplete = null)
    {
       // Duration is distance divided by speed, so 2 units at speed 5 take 0.4 s.
       transform.DOMove(target, Vector3.Distance(transform.position, target) / speed).SetEase(Ease.Linear).OnComplete(()=> {
           if (onComplete != null)
           {
               onComplete();
           }
       });
    }

}
