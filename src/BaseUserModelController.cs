using UnityEngine;

/// <summary>
/// 用户模型的基类
/// </summary>
public class BaseUserModelController : MonoBehaviour
{
    /// <summary>
    /// 移动方向
    /// </summary>
    protected Vector3 myDir;

    /// <summary>
    /// 死亡: the model's Animator, when it has one, plays its "Die" state.
    /// </summary>
    protected void Die()
    {
        Animator anim = GetComponentInChildren<Animator>();
        if (anim != null)
        {
            anim.Play("Die");
        }
    }
}
