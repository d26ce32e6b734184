/*
 * Shows the ima indicator only while the joystick on the same object is dragged, and turns it
 * about Z toward the drag direction.
 */
using UnityEngine;

/// <summary>
/// 扩展ET摇杆类
/// </summary>
public class JoystickExtend : MonoBehaviour
{
    private ETCJoystick joy;
    [SerializeField]
    private Transform ima;
    // Use this for initialization
    void Start()
    {
        ima.gameObject.SetActive(false);
        joy = this.GetComponent<ETCJoystick>();
        joy.onMoveStart.AddListener(OnMoveStart);
        joy.onMove.AddListener(OnMove);
        joy.onMoveEnd.AddListener(OnMoveEnd);
    }
    void OnMoveStart()
    {
        ima.gameObject.SetActive(true);
    }
    void OnMove(Vector2 input)
    {
        // The yaw of (-x, 0, y) becomes the Z angle. Input (0, 1) gives 0 degrees and input (1, 0)
        // gives 270.
        ima.rotation = Quaternion.Euler(0, 0, Quaternion.LookRotation(new Vector3(-input.x, 0, input.y), Vector3.up).eulerAngles.y);
    }
    void OnMoveEnd()
    {
        ima.gameObject.SetActive(false);
    }
	
	
}
