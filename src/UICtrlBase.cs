using UnityEngine;

/// <summary>
/// UI控制器的基类
/// </summary>
public class UICtrlBase : MonoBehaviour
{
}
