// Stand-in for the Unity engine's camera (UnityEngine.Camera): a perspective projection from the camera's
// transform (looking along +Z, screen origin bottom-left in pixels); Render only fills the target texture, as nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        [field: SerializeField] public float fieldOfView { get; set; } = 60;
        [field: SerializeField] public float nearClipPlane { get; set; } = 0.3f;
        [field: SerializeField] public float farClipPlane { get; set; } = 1000;
        [field: SerializeField] public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0);
        [field: SerializeField] public RenderTexture targetTexture { get; set; }

        public static Camera main => Engine.All<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));

        /// <summary>
        /// Pixel size is the whole screen or target texture here, as this stub has no viewport
        /// rect, which in Unity scales pixelWidth and pixelHeight.
        /// </summary>
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        public void Render() => targetTexture?.Fill(backgroundColor);

        // After LateUpdate each camera's enabled scripts get OnRenderImage(source, destination) in order, each one's
        // destination the next one's source; the first source is the frame (the background colour, nothing drawn).
        static readonly List<RenderTexture> chain = new List<RenderTexture>();
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init() => Engine.LateTick += () =>
        {
            foreach (var c in Engine.All<Camera>().ToList())
            {
                var scripts = c.GetComponents<MonoBehaviour>().Where(m => m.isActiveAndEnabled && Engine.FindMethod(m.GetType(), "OnRenderImage", 2) != null).ToList();
                if (scripts.Count == 0) continue;
                var active = RenderTexture.active;
                while (chain.Count <= scripts.Count) chain.Add(null);
                for (int i = 0; i <= scripts.Count; i++)
                    if (chain[i] == null || chain[i].width != c.pixelWidth || chain[i].height != c.pixelHeight) chain[i] = new RenderTexture(c.pixelWidth, c.pixelHeight, 24);
                chain[0].Fill(c.backgroundColor);
                for (int i = 0; i < scripts.Count; i++) Engine.Send(scripts[i], "OnRenderImage", chain[i], chain[i + 1]);
                RenderTexture.active = active;
            }
        };

        float TanHalf => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float t = TanHalf;
            Vector3 local = new Vector3((2 * v.x - 1) * t * aspect * v.z, (2 * v.y - 1) * t * v.z, v.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float t = TanHalf;
            return new Vector3(l.x / (l.z * t * aspect) * 0.5f + 0.5f, l.y / (l.z * t) * 0.5f + 0.5f, l.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z));

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Ray ScreenPointToRay(Vector3 s)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane));
            return new Ray(near, near - transform.position);
        }
    }
}
