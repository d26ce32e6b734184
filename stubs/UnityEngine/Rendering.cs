// Stand-in for Unity's renderers, Mesh, LineRenderer, ParticleSystem, Animator, Animation, VideoPlayer. Nothing is
// drawn: state is kept; a renderer is visible when its bounds reach into a camera's view (OnBecameVisible/Invisible).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] v = new Vector3[0];
        int[] tri = new int[0];
        public Bounds bounds { get; set; }
        public int vertexCount => v.Length;
        public Vector3[] vertices { get => (Vector3[])v.Clone(); set { v = (Vector3[])value.Clone(); RecalculateBounds(); } }
        public int[] triangles
        {
            get => (int[])tri.Clone();
            set
            {
                if (value.Any(i => i < 0 || i >= v.Length)) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
                tri = (int[])value.Clone();
                RecalculateBounds();
            }
        }
        public void Clear() { v = new Vector3[0]; tri = new int[0]; bounds = default; }
        public void RecalculateBounds() => bounds = Renderer.Around(v);
        // Normals only serve lighting, and nothing is drawn here.
        public void RecalculateNormals() { }
        internal Mesh Copy() => new Mesh { name = name + " Instance", v = v, tri = tri, bounds = bounds };
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        Mesh own;
        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
        public Mesh mesh
        {
            get
            {
                if (own == null || own != m_Mesh) m_Mesh = own = m_Mesh == null ? new Mesh() : m_Mesh.Copy();
                return own;
            }
            set => m_Mesh = own = value;
        }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        readonly List<Material> owned = new List<Material>();
        static HashSet<Renderer> visible = new HashSet<Renderer>();

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        internal override bool IsEnabled => m_Enabled;
        public Material sharedMaterial { get => m_Materials.Length > 0 ? m_Materials[0] : null; set => m_Materials = new[] { value }; }
        // The first get makes this renderer's own copy, as Unity does.
        public Material material
        {
            get { if (m_Materials.Length == 0) m_Materials = new Material[1]; return Own(0); }
            set => sharedMaterial = value;
        }
        Material Own(int i)
        {
            var m = m_Materials[i];
            if (m != null && owned.Contains(m)) return m;
            m = m == null ? new Material(Shader.Find("Standard")) { name = "Default-Material (Instance)" } : new Material(m) { name = m.name + " (Instance)" };
            owned.Add(m);
            return m_Materials[i] = m;
        }

        internal virtual Mesh LocalMesh => GetComponent<MeshFilter>()?.sharedMesh;
        public virtual Bounds bounds => LocalMesh is Mesh m ? Around(Corners(m.bounds).Select(transform.TransformPoint)) : new Bounds(transform.position, transform.lossyScale);
        internal static Bounds Around(IEnumerable<Vector3> points)
        {
            var list = points.ToList();
            var b = new Bounds(list.Count > 0 ? list[0] : Vector3.zero, Vector3.zero);
            foreach (var p in list) b.Encapsulate(p);
            return b;
        }
        static IEnumerable<Vector3> Corners(Bounds b)
        {
            for (int i = 0; i < 8; i++)
                yield return b.center + new Vector3((i & 1) == 0 ? -b.extents.x : b.extents.x, (i & 2) == 0 ? -b.extents.y : b.extents.y, (i & 4) == 0 ? -b.extents.z : b.extents.z);
        }

        static bool Sees(Camera c, Bounds b) => b.Contains(c.transform.position) || Corners(b).Append(b.center)
            .Select(c.WorldToViewportPoint).Any(v => v.z > c.nearClipPlane && v.z < c.farClipPlane && v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1);
        static void UpdateVisibility()
        {
            var cams = Engine.All<Camera>().ToList();
            var now = new HashSet<Renderer>(Engine.All<Renderer>().Where(r => cams.Any(c => Sees(c, r.bounds))));
            var was = visible;
            visible = now;
            foreach (var r in was.Where(r => !now.Contains(r) && !r.destroyed && r.gameObject.activeInHierarchy)) Engine.SendToAll(r.gameObject, "OnBecameInvisible");
            foreach (var r in now.Where(r => !was.Contains(r))) Engine.SendToAll(r.gameObject, "OnBecameVisible");
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            Engine.LateTick += UpdateVisibility;
            Engine.Resetting += () => visible.Clear();
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        [field: SerializeField] public Mesh sharedMesh { get; set; }
        internal override Mesh LocalMesh => sharedMesh;
    }

    public sealed class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = new Vector3[0];
        [field: SerializeField] public float startWidth { get; set; } = 1;
        [field: SerializeField] public float endWidth { get; set; } = 1;
        [field: SerializeField] public bool useWorldSpace { get; set; } = true;
        public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, Math.Max(0, value)); }
        public void SetPositions(Vector3[] positions) => Array.Copy(positions, m_Positions, Math.Min(positions.Length, m_Positions.Length));
        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, m_Positions.Length);
            Array.Copy(m_Positions, positions, n);
            return n;
        }
        public override Bounds bounds => m_Positions.Length == 0 ? new Bounds(transform.position, Vector3.zero)
            : Around(useWorldSpace ? m_Positions : m_Positions.Select(transform.TransformPoint));
    }

    public sealed class ParticleSystem : Component
    {
        [field: SerializeField] public float startSize { get; set; } = 1;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Play only sets a flag and no particles are emitted. isPlaying stays true until Stop is
        /// called, even for a system that would end after its duration in Unity.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
        [field: SerializeField] public float lengthScale { get; set; } = 2;
        [field: SerializeField] public float velocityScale { get; set; }
    }

    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class Motion : Object { }

    public sealed class AnimationClip : Motion
    {
        public float length { get; set; } = 1;
        public WrapMode wrapMode { get; set; }
    }

    public sealed class AnimationState
    {
        internal AnimationState(AnimationClip c) { clip = c; }
        public AnimationClip clip { get; }
        public string name => clip.name;
        public float length => clip.length;
        public WrapMode wrapMode { get; set; }
    }

    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public sealed class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
    }

    public struct AnimatorClipInfo
    {
        internal AnimatorClipInfo(AnimationClip c) { clip = c; weight = 1; }
        public AnimationClip clip { get; }
        public float weight { get; }
    }

    // parameterNames: "name" (a trigger) or "name:Int|Float|Bool"; Values holds what was set, CurrentState what plays.
    public class Animator : Behaviour
    {
        public string[] parameterNames = new string[0];
        public string CurrentState = "";
        [NonSerialized] public Dictionary<string, object> Values = new Dictionary<string, object>();

        public AnimatorControllerParameter[] parameters => parameterNames.Select(s =>
        {
            var p = s.Split(':');
            return new AnimatorControllerParameter { name = p[0], type = p.Length > 1 ? Enum.Parse<AnimatorControllerParameterType>(p[1], true) : AnimatorControllerParameterType.Trigger };
        }).ToArray();

        void Set(string name, object value)
        {
            if (parameters.Any(p => p.name == name)) Values[name] = value;
            else Debug.LogWarning("Parameter '" + name + "' does not exist.");
        }
        T Get<T>(string name) => Values.TryGetValue(name, out var v) && v is T t ? t : default;
        public void SetInteger(string name, int value) => Set(name, value);
        public int GetInteger(string name) => Get<int>(name);
        public bool GetBool(string name) => Get<bool>(name);
        public void SetTrigger(string name) => Set(name, true);
        /// <summary>
        /// Any name is accepted and stored as the current state, with no check against a
        /// controller. Unity warns when the state cannot be found.
        /// </summary>
        public void Play(string stateName) => CurrentState = stateName;
        /// <summary>
        /// The reported clip is made up on each call from the state name, with a length of 1 and a
        /// weight of 1. It is not a clip taken from an animator controller.
        /// </summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) =>
            string.IsNullOrEmpty(CurrentState) ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo(new AnimationClip { name = CurrentState, length = 1 }) };
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        [SerializeField] AnimationClip m_Clip;
        [SerializeField] List<AnimationClip> clips = new List<AnimationClip>();
        [field: SerializeField] public WrapMode wrapMode { get; set; }
        [field: SerializeField] public bool playAutomatically { get; set; } = true;
        AnimationClip playing;
        float start;

        public AnimationClip clip { get => m_Clip; set => m_Clip = value; }
        IEnumerable<AnimationClip> States() => clips.Append(m_Clip).Where(c => c != null).Distinct();
        public int GetClipCount() => States().Count();
        public IEnumerator GetEnumerator() => States().Select(c => new AnimationState(c)).GetEnumerator();

        public bool Play() => clip != null && Play(clip.name);
        public bool Play(string animation)
        {
            playing = States().FirstOrDefault(c => c.name == animation);
            start = Time.time;
            return playing != null;
        }
        public void Stop() => playing = null;
        public bool IsPlaying(string name) => isPlaying && playing.name == name;
        public bool isPlaying => playing != null && (Loops(wrapMode) || Loops(playing.wrapMode) || Time.time - start < playing.length);
        static bool Loops(WrapMode m) => m == WrapMode.Loop || m == WrapMode.PingPong;
        void OnEnable() { if (playAutomatically) Play(); }
    }
}

namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        [field: SerializeField] public string url { get; set; }
        [field: SerializeField] public RenderTexture targetTexture { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Only the file's existence is checked. isPlaying turns true at once and stays true until
        /// Stop, and no frame is ever decoded into targetTexture, whereas Unity prepares the video
        /// first and stops a non-looping clip at its end.
        /// </summary>
        public void Play()
        {
            string path = Fetcher.LocalPath(url ?? "");
            if (File.Exists(path)) isPlaying = true;
            else Debug.LogError("VideoPlayer cannot play url: " + path + " (file not found)");
        }
        public void Stop() => isPlaying = false;
    }
}
