// Stand-in for EasyTouch 5 (HedgehogTeam.EasyTouch) and EasyTouch Controls' joystick (ETCJoystick): the EasyTouch
// component turns Input touches into tap, double-tap, pinch and twist gestures; QuickDrag drags its object; the
// joystick reports its stick offset from a touch inside its rect.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace HedgehogTeam.EasyTouch
{
    public class BaseFinger
    {
        public Vector2 position;
    }

    /// <summary>
    /// Only position, deltaPinch and twistAngle exist on this Gesture, while EasyTouch's Gesture
    /// also carries further data such as touchCount and pickedObject.
    /// </summary>
    public class Gesture : BaseFinger
    {
        public float deltaPinch, twistAngle;
    }

    public class EasyTouch : MonoBehaviour
    {
        public delegate void SimpleTapHandler(Gesture gesture);
        public delegate void DoubleTapHandler(Gesture gesture);
        public delegate void PinchHandler(Gesture gesture);
        public delegate void PinchEndHandler(Gesture gesture);
        public delegate void TwistHandler(Gesture gesture);
        public delegate void TwistEndHandler(Gesture gesture);
        public static event SimpleTapHandler On_SimpleTap;
        public static event DoubleTapHandler On_DoubleTap;
        public static event PinchHandler On_Pinch;
        public static event PinchEndHandler On_PinchEnd;
        public static event TwistHandler On_Twist;
        public static event TwistEndHandler On_TwistEnd;

        const float TapTime = 0.3f, TapMove = 20, DoubleTapTime = 0.3f, DoubleTapMove = 50;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init() => Engine.Resetting += () =>
        {
            On_SimpleTap = null; On_DoubleTap = null; On_Pinch = null; On_PinchEnd = null; On_Twist = null; On_TwistEnd = null;
        };

        bool down, tapOk, pending, two, pinching, twisting;
        float downTime, pendingTime, lastDistance, lastAngle;
        Vector2 downPos, pendingPos;

        void Update()
        {
            float now = Time.time;
            int n = Input.touchCount;
            if (pending && now - pendingTime > DoubleTapTime && !(down && downTime - pendingTime <= DoubleTapTime))
            {
                pending = false;
                Fire(On_SimpleTap, Make(pendingPos));
            }
            if (n == 0) down = false;
            if (n == 1) Tap(Input.GetTouch(0), now);
            if (n >= 2)
            {
                down = true; tapOk = false; downTime = float.PositiveInfinity;
                Touch a = Input.GetTouch(0), b = Input.GetTouch(1);
                Vector2 d = b.position - a.position;
                float dist = d.magnitude, angle = MathF.Atan2(d.y, d.x) * Mathf.Rad2Deg;
                Vector2 mid = (a.position + b.position) / 2;
                if (two)
                {
                    float dp = dist - lastDistance, da = angle - lastAngle;
                    da -= MathF.Round(da / 360) * 360;
                    if (MathF.Abs(dp) > 0.01f) { pinching = true; Gesture g = Make(mid); g.deltaPinch = dp; Fire(On_Pinch, g); }
                    if (MathF.Abs(da) > 0.01f) { twisting = true; Gesture g = Make(mid); g.twistAngle = da; Fire(On_Twist, g); }
                }
                two = true; lastDistance = dist; lastAngle = angle;
                if (Ends(a) || Ends(b)) EndTwo(mid);
            }
            else if (two) EndTwo(n == 1 ? Input.GetTouch(0).position : Vector2.zero);
        }

        static bool Ends(Touch t) => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled;

        void Tap(Touch t, float now)
        {
            if (t.phase == TouchPhase.Began || !down)
            {
                down = true; tapOk = !two; downTime = now; downPos = t.position;
            }
            if ((t.position - downPos).magnitude >= TapMove) tapOk = false;
            if (!Ends(t)) return;
            down = false;
            if (!tapOk || t.phase != TouchPhase.Ended || now - downTime > TapTime) return;
            if (pending && downTime - pendingTime <= DoubleTapTime && (t.position - pendingPos).magnitude < DoubleTapMove)
            {
                pending = false;
                Fire(On_DoubleTap, Make(t.position));
                return;
            }
            if (pending) Fire(On_SimpleTap, Make(pendingPos));
            pending = true; pendingTime = now; pendingPos = t.position;
        }

        void EndTwo(Vector2 pos)
        {
            if (pinching) Fire(On_PinchEnd, Make(pos));
            if (twisting) Fire(On_TwistEnd, Make(pos));
            two = pinching = twisting = false;
        }

        static Gesture Make(Vector2 pos) => new Gesture { position = pos };

        static void Fire(Delegate handlers, Gesture g)
        {
            if (handlers == null) return;
            foreach (Delegate h in handlers.GetInvocationList())
                Engine.Run(() => h.DynamicInvoke(g), "EasyTouch " + h.Method.Name);
        }
    }

    public class QuickBase : MonoBehaviour
    {
        public enum AffectedAxesAction { X, Y, Z, XY, XZ, YZ, XYZ }
        public AffectedAxesAction axesAction = AffectedAxesAction.XY;
    }

    public class QuickDrag : QuickBase
    {
        public bool IsActive = true, OnPinch;
        int finger = -1;
        Vector3 offset, normal;

        void Update()
        {
            Camera cam = Camera.main;
            if (!IsActive || OnPinch || Input.touchCount != 1 || cam == null) { finger = -1; return; }
            Touch t = Input.GetTouch(0);
            Ray ray = cam.ScreenPointToRay(t.position);
            if (t.phase == TouchPhase.Began)
            {
                finger = -1;
                if (!Physics.Raycast(ray, out RaycastHit hit) || hit.collider.GetComponentInParent<QuickDrag>() != this) return;
                string a = axesAction.ToString();
                normal = a == "XZ" ? Vector3.up : a == "XY" ? Vector3.forward : a == "YZ" ? Vector3.right : -cam.transform.forward;
                if (!Meet(ray, out Vector3 p)) return;
                finger = t.fingerId;
                offset = transform.position - p;
            }
            else if (t.fingerId == finger && Meet(ray, out Vector3 p))
            {
                string a = axesAction.ToString();
                Vector3 cur = transform.position, to = p + offset;
                transform.position = new Vector3(a.Contains('X') ? to.x : cur.x, a.Contains('Y') ? to.y : cur.y, a.Contains('Z') ? to.z : cur.z);
            }
            if (Ends(t)) finger = -1;
        }

        static bool Ends(Touch t) => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled;

        // Where the ray meets the drag plane through the object.
        bool Meet(Ray ray, out Vector3 p)
        {
            float den = Vector3.Dot(ray.direction, normal), d = den == 0 ? -1 : Vector3.Dot(transform.position - ray.origin, normal) / den;
            p = ray.GetPoint(d);
            return d > 0;
        }
    }
}

public class ETCBase : MonoBehaviour { }

public class ETCJoystick : ETCBase
{
    [Serializable] public class OnMoveStartHandler : UnityEvent { }
    [Serializable] public class OnMoveHandler : UnityEvent<Vector2> { }
    [Serializable] public class OnMoveEndHandler : UnityEvent { }
    public OnMoveStartHandler onMoveStart = new OnMoveStartHandler();
    public OnMoveHandler onMove = new OnMoveHandler();
    public OnMoveEndHandler onMoveEnd = new OnMoveEndHandler();
    int finger = -1;

    void Update()
    {
        var rt = transform as RectTransform;
        if (rt == null) return;
        Rect r = rt.ScreenRect();
        bool held = false;
        Vector2 pos = default;
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch t = Input.GetTouch(i);
            if (finger < 0 && t.phase == TouchPhase.Began && r.Contains(t.position))
            {
                finger = t.fingerId;
                onMoveStart.Invoke();
            }
            if (t.fingerId == finger && t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled) { held = true; pos = t.position; }
        }
        if (finger < 0) return;
        if (!held)
        {
            finger = -1;
            onMoveEnd.Invoke();
            return;
        }
        Vector2 off = pos - r.center;
        off = new Vector2(off.x / (r.width / 2), off.y / (r.height / 2));
        if (off.magnitude > 1) off = off / off.magnitude;
        onMove.Invoke(off);
    }
}
