/*
 * Lets the user tap, pinch, twist and drag this model through EasyTouch's static gesture events
 * and an added QuickDrag component. Taps set the Animator's animation integer. Pinch scales the
 * model and twist turns it about its y axis, and both set the drag component's flag while they
 * run; the end events clear it.
 */
using UnityEngine;
using HedgehogTeam.EasyTouch;
using UnityEngine.UI;

public class test03 : MonoBehaviour {
    public Text te;
    private QuickDrag qd;
    // Use this for initialization
    void Start () {
        EasyTouch.On_SimpleTap += OnTap;
        EasyTouch.On_DoubleTap += OnDoubleTap;
        EasyTouch.On_Pinch += OnPinch;
        EasyTouch.On_PinchEnd += OnPinchEnd;
        EasyTouch.On_Twist += OnTwist;
        EasyTouch.On_TwistEnd += OnPinchEnd;
        qd = gameObject.AddComponent<QuickDrag>();
        // The drag moves the model only across the X and Z axes.
        qd.axesAction = QuickBase.AffectedAxesAction.XZ;
    }
    public void OnDoubleTap(Gesture g)
    {
        Debug.Log("双击666");
        GetComponent<Animator>().SetInteger("animation", 3);
    }
    public void OnTap(Gesture g) {
        Debug.Log("单击");
        GetComponent<Animator>().SetInteger("animation", 4);
    }

    public void OnPinchEnd(Gesture g)
    {
        qd.OnPinch = false;
    }
    public void OnPinch(Gesture g)
    {
        qd.OnPinch = true;
        float scales = transform.localScale.x;
        // Each pinch step adds a hundredth of its delta to the uniform scale. At scale 1, a delta
        // of 20 gives 1.2, and the result is held between 0.5 and 3.
        scales += g.deltaPinch / 100;
        scales = Mathf.Clamp(scales, 0.5f, 3.0f);
        transform.localScale = new Vector3(scales, scales, scales);
    }


    public void OnTwist(Gesture g)
    {
        qd.OnPinch = true;
        var rotation = transform.rotation.eulerAngles;
        transform.rotation = Quaternion.Euler(rotation.x, rotation.y - g.twistAngle, rotation.z);
    }

    // The events are static: a destroyed model must leave them, or a reloaded scene answers each gesture twice.
    void OnDestroy()
    {
        EasyTouch.On_SimpleTap -= OnTap;
        EasyTouch.On_DoubleTap -= OnDoubleTap;
        EasyTouch.On_Pinch -= OnPinch;
        EasyTouch.On_PinchEnd -= OnPinchEnd;
        EasyTouch.On_Twist -= OnTwist;
        EasyTouch.On_TwistEnd -= OnPinchEnd;
    }

	// Update is called once per frame
	void Update () {
		
	}
}
