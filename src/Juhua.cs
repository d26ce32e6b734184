/*
 * Turns this object about one chosen local axis in fixed steps, RotateSpeed steps per second,
 * until Stop cancels the repeating call.
 */
using UnityEngine;

public class Juhua : MonoBehaviour
{
    public int Count = 12;
    public float RotateSpeed = 12;
    public enum RotateAxis { X, Y, Z }
    public RotateAxis Axis = RotateAxis.Z;

    void Start()
    {
        InvokeRepeating("Rotate", 0, 1 / RotateSpeed);
    }

    void Rotate()
    {
        // Integer division: Count 12 gives -30 degrees a step.
        transform.Rotate(Axis == RotateAxis.X ? -360 / Count : 0,
                        Axis == RotateAxis.Y ? -360 / Count : 0,
                        Axis == RotateAxis.Z ? -360 / Count : 0);
    }

    public void Stop()
    {
        CancelInvoke("Rotate");
    }
}
