/*
 * Keeps a ball parked in front of the camera until a force launches it, then counts a basket when
 * it passes through the start trigger and later the end trigger, reporting to ctrl. Initialize
 * resets it for the next throw.
 */
using UnityEngine;

public class Basketball : MonoBehaviour
{
    /// <summary>
    /// 篮球主体
    /// </summary>
    private Rigidbody body;
    /// <summary>
    /// 篮球是否已经射出
    /// </summary>
    private bool isFly;
    /// <summary>
    /// Set on entering Trigger_Start, and a score needs it first, so touching only Trigger_End
    /// scores nothing.
    /// </summary>
    private bool triggerStart;
    public GameCtrl_Basketball ctrl;


    private void Awake()
    {
        body = GetComponent<Rigidbody>();
    }

    public void Initialize(Vector3 localPos)
    {
        body.isKinematic = true;
        isFly = false;
        triggerStart = false;

        transform.parent = Camera.main.transform;
        transform.localPosition = localPos;
    }

    /// <summary>
    /// 篮球射出
    /// </summary>
    public void Shoot(float power, Vector3 dir)
    {
        transform.parent = null;
        body.isKinematic = false;
        body.AddForce(dir * power);
        isFly = true;

    }

    private void OnTriggerEnter(Collider other)
    {
        Debug.Log(other.name);
        if (other.name == "Trigger_Start")
        {
            triggerStart = true;
        }
        if(other.name=="Trigger_End" && triggerStart)
        {
            //进球
            ctrl.ScoreUP();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
