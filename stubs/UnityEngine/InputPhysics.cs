// Stand-in for the Unity engine's input, screen and physics (UnityEngine.Input, Touch, KeyCode, Screen,
// Physics, colliders, Rigidbody): the host feeds touches and keys per frame; raycasts, bodies and triggers are computed here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        /// <summary>
        /// Members are numbered from zero in this order, unlike Unity's KeyCode, whose values
        /// follow character codes (Space is 32, A is 97), so int casts give other numbers.
        /// </summary>
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, Mouse0, Mouse1, Mouse2
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public sealed class Screen
    {
        /// <summary>
        /// The screen starts at a fixed 1080 by 1920 and changes only through SetResolution; Unity
        /// reports the actual display size.
        /// </summary>
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width; Screen.height = height; fullScreen = fullscreen;
        }
    }

    public static class Input
    {
        static Touch[] touchList = new Touch[0];
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static bool wasHeld;
        static Vector3 lastMouse;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            Engine.EndOfFrame += () => { wasHeld = Held; touchList = new Touch[0]; keysDown.Clear(); };
            Engine.Resetting += () => { wasHeld = false; touchList = new Touch[0]; keysDown.Clear(); lastMouse = Vector3.zero; };
        }

        // Host: the touches of the coming frame (they last that frame only).
        public static void SetTouches(params Touch[] touches)
        {
            touchList = touches ?? new Touch[0];
            if (touchList.Length > 0) lastMouse = touchList[0].position;
        }

        // Host: the key goes down in the coming frame.
        public static void PressKey(KeyCode key) => keysDown.Add(key);

        public static int touchCount => touchList.Length;
        public static Touch[] touches => (Touch[])touchList.Clone();
        public static Touch GetTouch(int index) => touchList[index];

        static bool Held => touchList.Length > 0 && touchList[0].phase != TouchPhase.Ended && touchList[0].phase != TouchPhase.Canceled;
        static bool Down => touchList.Length > 0 && (touchList[0].phase == TouchPhase.Began || Held && !wasHeld);

        /// <summary>
        /// There is no real mouse: its position is the first touch of the last frame that had
        /// touches, and only button 0 exists, following that touch's phase.
        /// </summary>
        public static Vector3 mousePosition => lastMouse;
        public static bool GetMouseButton(int button) => button == 0 && Held;
        public static bool GetMouseButtonDown(int button) => button == 0 && Down;
        public static bool GetMouseButtonUp(int button) => button == 0 && wasHeld && !Held;

        /// <summary>
        /// Only Fire1 is defined, read as mouse button 0; in Unity's default input settings Fire1
        /// also has a key, and more buttons exist.
        /// </summary>
        static int Button(string name) => name == "Fire1" ? 0 : throw new ArgumentException("Input Button " + name + " is not setup.");
        public static bool GetButton(string buttonName) => GetMouseButton(Button(buttonName));
        public static bool GetButtonDown(string buttonName) => GetMouseButtonDown(Button(buttonName));
        public static bool GetButtonUp(string buttonName) => GetMouseButtonUp(Button(buttonName));

        /// <summary>
        /// A key counts only in the frame after PressKey; there is no held or released key state
        /// like the one Unity's GetKey and GetKeyUp report.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key) || key == KeyCode.Mouse0 && Down;
    }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        [field: SerializeField] public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        public Bounds bounds
        {
            get
            {
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = min * -1f;
                foreach (Vector3 p in Corners())
                {
                    min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                    max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        internal virtual IEnumerable<Vector3> Corners() { yield return transform.position; }
        internal virtual bool Hit(Ray ray, out float t, out Vector3 normal) { t = 0; normal = Vector3.zero; return false; }
    }

    public class BoxCollider : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public Vector3 size { get; set; } = new Vector3(1, 1, 1);

        internal override IEnumerable<Vector3> Corners()
        {
            for (int i = 0; i < 8; i++)
                yield return transform.TransformPoint(center + new Vector3(
                    size.x * ((i & 1) - 0.5f), size.y * (((i >> 1) & 1) - 0.5f), size.z * (((i >> 2) & 1) - 0.5f)));
        }

        // Slab test in local space; the local ray keeps the world parameter t (origin + dir maps affinely).
        internal override bool Hit(Ray ray, out float t, out Vector3 normal)
        {
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            Vector3 lo = center - size * 0.5f, hi = center + size * 0.5f;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = -1; float sign = 0;
            t = 0; normal = Vector3.zero;
            for (int a = 0; a < 3; a++)
            {
                float oa = a == 0 ? o.x : a == 1 ? o.y : o.z, da = a == 0 ? d.x : a == 1 ? d.y : d.z;
                float la = a == 0 ? lo.x : a == 1 ? lo.y : lo.z, ha = a == 0 ? hi.x : a == 1 ? hi.y : hi.z;
                if (Math.Abs(da) < 1e-9f) { if (oa < la || oa > ha) return false; continue; }
                float t1 = (la - oa) / da, t2 = (ha - oa) / da, s = -1;
                if (t1 > t2) { (t1, t2) = (t2, t1); s = 1; }
                if (t1 > near) { near = t1; axis = a; sign = s; }
                far = Math.Min(far, t2);
                if (near > far) return false;
            }
            if (near < 0 || axis < 0) return false;
            t = near;
            Vector3 n = axis == 0 ? new Vector3(sign, 0, 0) : axis == 1 ? new Vector3(0, sign, 0) : new Vector3(0, 0, sign);
            normal = transform.TransformDirection(n).normalized;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public float radius { get; set; } = 0.5f;

        float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
        }

        internal override IEnumerable<Vector3> Corners()
        {
            Vector3 c = transform.TransformPoint(center); float r = WorldRadius;
            yield return c - new Vector3(r, r, r);
            yield return c + new Vector3(r, r, r);
        }

        internal override bool Hit(Ray ray, out float t, out Vector3 normal)
        {
            Vector3 c = transform.TransformPoint(center), m = ray.origin - c;
            float r = WorldRadius, b = Vector3.Dot(m, ray.direction), q = Vector3.Dot(m, m) - r * r;
            t = 0; normal = Vector3.zero;
            float disc = b * b - q;
            if (q <= 0 || b > 0 || disc < 0) return false;
            t = -b - (float)Math.Sqrt(disc);
            normal = (ray.origin + ray.direction * t - c).normalized;
            return true;
        }
    }

    public class Rigidbody : Component
    {
        [field: SerializeField] public float mass { get; set; } = 1;
        [field: SerializeField] public float drag { get; set; }
        [field: SerializeField] public bool useGravity { get; set; } = true;
        [SerializeField] bool m_IsKinematic;
        // A kinematic body only follows its transform: becoming kinematic drops its velocity, as in Unity.
        public bool isKinematic { get => m_IsKinematic; set { m_IsKinematic = value; if (value) velocity = angularVelocity = Vector3.zero; } }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            // Velocity changes at once here; Unity applies added forces at the next physics step,
            // so velocity read right after AddForce is still the old value.
            velocity += mode == ForceMode.Force ? force * (Physics.Step / mass) : mode == ForceMode.Acceleration ? force * Physics.Step
                : mode == ForceMode.Impulse ? force * (1f / mass) : force;
        }


        /// <summary>
        /// Bodies move with no collision response: solid colliders neither stop nor push them,
        /// unlike Unity.
        /// </summary>
        internal void Integrate(float dt)
        {
            if (isKinematic) return;
            if (useGravity) velocity += Physics.gravity * dt;
            if (drag > 0) velocity *= Math.Max(0f, 1f - drag * dt);
            transform.position += velocity * dt;
            if (angularVelocity.magnitude > 0) transform.rotation = Quaternion.Euler(angularVelocity.x * dt * Mathf.Rad2Deg, angularVelocity.y * dt * Mathf.Rad2Deg, angularVelocity.z * dt * Mathf.Rad2Deg) * transform.rotation;
        }
    }

    public static class Physics
    {
        internal const float Step = 0.02f;
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static HashSet<(Collider, Collider)> overlaps = new HashSet<(Collider, Collider)>();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            Engine.EarlyUpdate += Simulate;
            Engine.Resetting += () => { overlaps = new HashSet<(Collider, Collider)>(); gravity = new Vector3(0, -9.81f, 0); };
        }

        static List<Collider> Colliders() => Engine.All<Collider>().Where(c => c.enabled).ToList();

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Colliders())
                if (c.Hit(ray, out float t, out Vector3 n) && t <= maxDistance)
                    hits.Add(new RaycastHit { point = ray.origin + ray.direction * t, normal = n, distance = t, collider = c });
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance);
            hitInfo = hits.Length > 0 ? hits[0] : default;
            return hits.Length > 0;
        }

        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity) => RaycastAll(ray, maxDistance).Length > 0;

        static void Simulate()
        {
            float dt = Time.deltaTime;
            // A frame is split into equal substeps of at most 0.02 s, e.g. 0.05 s gives 3 of about
            // 0.0167 s, and the 1e-4 keeps 0.04 s at 2 despite float rounding; Unity instead runs
            // fixed steps of its own.
            int n = Math.Max(1, (int)Math.Ceiling(dt / Step - 1e-4));
            for (int i = 0; i < n; i++)
            {
                foreach (Rigidbody b in Engine.All<Rigidbody>()) b.Integrate(dt / n);
                Triggers();
            }
        }

        static bool Overlap(Bounds a, Bounds b) =>
            a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y && a.min.z <= b.max.z && b.min.z <= a.max.z;

        /// <summary>
        /// Overlap is tested on world-axis bounding boxes, not the shapes, and only Enter and Exit
        /// are sent; Unity tests the real shapes and also sends OnTriggerStay.
        /// </summary>
        static void Triggers()
        {
            List<Collider> all = Colliders();
            var bodyOf = all.ToDictionary(c => c, c => c.attachedRigidbody);
            var now = new HashSet<(Collider, Collider)>();
            if (overlaps.Count == 0 && bodyOf.Values.All(r => r == null)) return;
            var box = all.ToDictionary(c => c, c => c.bounds);
            foreach (Collider a in all)
            {
                if (bodyOf[a] == null) continue;
                foreach (Collider b in all)
                    if (b != a && (a.isTrigger || b.isTrigger) && bodyOf[b] != bodyOf[a] && Overlap(box[a], box[b]))
                        now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
            }
            var old = overlaps;
            overlaps = now;
            foreach (var p in old)
                if (!now.Contains(p) && all.Contains(p.Item1) && all.Contains(p.Item2)) Notify(p, "OnTriggerExit", bodyOf);
            foreach (var p in now)
                if (!old.Contains(p)) Notify(p, "OnTriggerEnter", bodyOf);
        }

        static void Notify((Collider, Collider) p, string message, Dictionary<Collider, Rigidbody> bodyOf)
        {
            void To(Collider self, Collider other)
            {
                Engine.SendToAll(self.gameObject, message, other);
                Rigidbody rb = bodyOf[self];
                if (rb != null && rb.gameObject != self.gameObject) Engine.SendToAll(rb.gameObject, message, other);
            }
            To(p.Item1, p.Item2);
            To(p.Item2, p.Item1);
        }
    }
}
