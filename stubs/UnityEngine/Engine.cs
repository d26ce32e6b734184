// Stand-in for the Unity player loop. There is no engine here: the host (the example or a test) drives
// the frames through Engine.Frame, and this class sends the script messages by reflection, runs
// coroutines and invokes, destroys objects, loads scenes and copies objects for Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
        static int deferring;

        public static event Action EarlyUpdate, LateTick, BeforeGUI, EndOfFrame, Resetting;
        public static bool QuitRequested { get; set; }

        internal class Invocation { public MonoBehaviour owner; public string method; public float at, repeat; }

        public static IEnumerable<GameObject> Objects => roots.ToList().Where(r => !r.IsAsset).SelectMany(Tree);
        static IEnumerable<GameObject> Tree(GameObject go) => new[] { go }.Concat(go.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));
        public static IEnumerable<T> All<T>() => Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToList())
            .Where(c => c.IsEnabled && !c.destroyed).OfType<T>();

        public static void Frame(float dt)
        {
            Time.deltaTime = dt * Time.timeScale;
            Time.unscaledDeltaTime = dt;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += dt;
            Time.frameCount++;
            Raise(EarlyUpdate);
            foreach (var c in Live())
                if (!c.started && Ready(c)) { c.started = true; Send(c, "Start"); }
            // No FixedUpdate is sent and there is no physics step, unlike Unity's loop, which
            // calls FixedUpdate at a fixed rate ahead of Update.
            Broadcast("Update");
            RunInvokes();
            Resume(false);
            Broadcast("LateUpdate");
            Raise(LateTick);
            Raise(BeforeGUI);
            // Sent once per frame with no GUI event, while Unity calls OnGUI several times a
            // frame, once per event such as layout and repaint.
            Broadcast("OnGUI");
            Resume(true);
            Raise(EndOfFrame);
            foreach (var d in destroys.Where(d => d.at <= Time.time).ToList())
            {
                destroys.Remove(d);
                DestroyNow(d.obj);
            }
            if (SceneManager.pending >= 0) LoadPendingScene();
        }

        static List<Component> Live() => Objects.SelectMany(g => g.components).ToList();
        static bool Ready(Component c) => !c.destroyed && c.awoken && c.IsEnabled && c.go.activeInHierarchy && !c.go.IsAsset;
        static void Broadcast(string message)
        {
            foreach (var c in Live())
                if (c.started && Ready(c)) Send(c, message);
        }
        static void Raise(Action a)
        {
            if (a != null) foreach (Action h in a.GetInvocationList()) Run(h, h.Method.DeclaringType?.Name);
        }

        public static void Reset()
        {
            foreach (var g in roots.ToList()) Tree(g).ToList().ForEach(o => { o.destroyed = true; o.components.ForEach(c => c.destroyed = true); });
            roots.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            deferring = 0;
            SceneManager.active = SceneManager.pending = -1;
            Time.time = Time.realtimeSinceStartup = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            QuitRequested = false;
            // Reseeding with zero makes every reset repeat the same random sequence, whereas Unity
            // seeds Random differently at each start.
            Random.InitState(0);
            Raise(Resetting);
        }

        static void LoadPendingScene()
        {
            int index = SceneManager.pending;
            SceneManager.pending = -1;
            foreach (var r in roots.ToList()) if (!r.kept) DestroyNow(r);
            SceneManager.active = index;
            Building(SceneManager.BuildList[index]);
        }

        // Scene and asset building: Awake/OnEnable wait until the whole tree is built and set.
        public static void Building(Action build)
        {
            deferring++;
            try { Run(build, "scene build"); }
            finally { deferring--; }
            if (deferring == 0) foreach (var r in roots.ToList()) WakeTree(r);
        }

        public static void MakeAsset(GameObject root)
        {
            root.transform.parent = null;
            root.assetRoot = true;
            roots.Remove(root);
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name, args), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
            return methods[(type, name, args)] = m;
        }

        public static bool Send(Component c, string method, params object[] args)
        {
            var m = FindMethod(c.GetType(), method, args.Length);
            if (m == null && args.Length == 1) { m = FindMethod(c.GetType(), method, 0); args = Array.Empty<object>(); }
            if (m == null) return false;
            Run(() => m.Invoke(c, args), c.GetType().Name + "." + method);
            return true;
        }
        public static void SendToAll(GameObject go, string method, params object[] args)
        {
            foreach (var c in go.components.ToList()) if (!c.destroyed) Send(c, method, args);
        }

        public static bool Run(Action a, string what)
        {
            try { a(); return true; }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                var at = new StackTrace(e).GetFrames().FirstOrDefault(f => f.GetMethod()?.DeclaringType != null)?.GetMethod();
                string where = at == null ? what : at.DeclaringType.Name.StartsWith("<")
                    ? at.DeclaringType.DeclaringType?.Name + "." + at.DeclaringType.Name.Substring(1, at.DeclaringType.Name.IndexOf('>') - 1)
                    : at.DeclaringType.Name + "." + at.Name;
                Debug.LogError(e.GetType().Name + ": " + e.Message + (where != null ? " (at " + where + ")" : ""));
                return false;
            }
        }

        internal static void Added(Component c)
        {
            if (deferring == 0 && c.go.activeInHierarchy && !c.go.IsAsset) Wake(c);
        }
        static void Wake(Component c)
        {
            if (c.destroyed) return;
            if (!c.awoken) { c.awoken = true; Send(c, "Awake"); }
            if (c.IsEnabled && !c.enableSent && c.go.activeInHierarchy) { c.enableSent = true; Send(c, "OnEnable"); }
        }
        static void Sleep(Component c)
        {
            if (c.enableSent) { c.enableSent = false; Send(c, "OnDisable"); }
        }
        internal static void WakeTree(GameObject go)
        {
            if (deferring > 0 || !go.activeInHierarchy || go.IsAsset) return;
            foreach (var c in go.components.ToList())
            {
                if (!go.activeInHierarchy) return;
                Wake(c);
            }
            foreach (var child in go.transform.children.ToList()) WakeTree(child.gameObject);
        }
        static void SleepTree(GameObject go)
        {
            foreach (var c in go.components.ToList()) Sleep(c);
            coroutines.RemoveAll(co => co.owner.go == go);
            foreach (var child in go.transform.children.ToList()) if (child.gameObject.activeSelf) SleepTree(child.gameObject);
        }
        internal static void ActivityChanged(GameObject go, bool active)
        {
            if (go.IsAsset) return;
            if (active) WakeTree(go); else SleepTree(go);
        }
        internal static void EnabledChanged(Behaviour b)
        {
            if (b.go == null || !b.awoken || !b.go.activeInHierarchy || b.go.IsAsset) return;
            if (b.enabled) Wake(b); else Sleep(b);
        }

        // ---- destroying ----
        internal static void Destroy(Object obj, float t)
        {
            if (!Object.IsNull(obj)) destroys.Add((obj, Time.time + t));
        }
        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go)
            {
                var tree = Tree(go).ToList();
                if (go.activeInHierarchy && !go.IsAsset) SleepTree(go);
                foreach (var g in tree)
                    foreach (var c in g.components.ToList()) if (c.awoken) Send(c, "OnDestroy");
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                roots.Remove(go);
                foreach (var g in tree) { g.destroyed = true; g.components.ForEach(c => c.destroyed = true); }
            }
            else if (obj is Component c && !(c is Transform))
            {
                Sleep(c);
                if (c.awoken) Send(c, "OnDestroy");
                c.go.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
            coroutines.RemoveAll(co => Object.IsNull(co.owner));
            invokes.RemoveAll(i => Object.IsNull(i.owner));
        }

        // ---- coroutines and invokes ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, methodName = name };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.Where(c => c.owner == owner && which(c))) c.done = true;
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved = false;
                if (!Run(() => moved = top.MoveNext(), co.owner.GetType().Name + " coroutine")) co.done = true;
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitFor = y;
                co.yieldFrame = Time.frameCount;
                if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                return;
            }
        }

        static void Resume(bool endOfFrame)
        {
            coroutines.RemoveAll(c => c.done || Object.IsNull(c.owner));
            foreach (var co in coroutines.ToList())
            {
                if (co.done || Object.IsNull(co.owner) || !co.owner.go.activeInHierarchy) continue;
                var w = co.waitFor;
                bool ready = endOfFrame ? w is WaitForEndOfFrame
                    : w is WaitForEndOfFrame ? false
                    : w is WaitForSeconds ? Time.time >= co.resumeAt
                    : w is Coroutine other ? other.done
                    : w is AsyncOperation op ? op.isDone
                    : co.yieldFrame < Time.frameCount;
                if (ready) Step(co);
            }
        }

        static void RunInvokes()
        {
            foreach (var inv in invokes.Where(i => i.at <= Time.time).ToList())
            {
                if (!invokes.Contains(inv) || Object.IsNull(inv.owner)) continue;
                if (inv.repeat >= 0) inv.at += Mathf.Max(inv.repeat, 0.0001f); else invokes.Remove(inv);
                if (!Send(inv.owner, inv.method))
                    Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
            }
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            // Objects outside a GameObject, such as assets, are copied member by member, so their
            // reference fields share the original's lists and objects (only a Texture's pixel
            // array is cloned), whereas Unity copies serialized fields into the new instance.
            if (srcGo == null) return original.ShallowCopy();
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            deferring++;
            try
            {
                copy = CopyTree(srcGo, map);
                copy.name = srcGo.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component sc) CopyFields(sc, pair.Value, sc.GetType(), map);
                var t = copy.transform;
                if (parent != null) t.SetParent(parent, false);
                if (worldStays) { t.position = srcGo.transform.position; t.rotation = srcGo.transform.rotation; }
                if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
            }
            finally { deferring--; }
            WakeTree(copy);
            return original is Component oc ? map[oc] : copy;
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            if (!src.activeSelf) go.SetActive(false);
            map[src] = go;
            foreach (var c in src.components)
            {
                var nc = c is Transform ? go.AddComponent(c.GetType()) : (Component)Activator.CreateInstance(c.GetType(), true);
                if (!(c is Transform)) { nc.go = go; go.components.Add(nc); }
                map[c] = nc;
            }
            foreach (var child in src.transform.children)
            {
                var cc = CopyTree(child.gameObject, map);
                cc.transform.SetParent(go.transform, false);
            }
            return go;
        }

        static bool Serialized(FieldInfo f) => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
            && (f.IsPublic || f.IsDefined(typeof(SerializeField)));

        static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f) && TryCopy(f.GetValue(src), f.FieldType, map, out var v)) f.SetValue(dst, v);
        }

        static bool TryCopy(object v, Type type, Dictionary<Object, Object> map, out object result)
        {
            result = v;
            if (v == null || v is string || type.IsValueType) return true;
            if (v is Object o) { result = o != null && map.TryGetValue(o, out var m) ? m : o; return true; }
            if (v is Array a)
            {
                var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) if (TryCopy(a.GetValue(i), na.GetType().GetElementType(), map, out var e)) na.SetValue(e, i);
                result = na;
                return true;
            }
            var vt = v.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(vt);
                foreach (var item in (IList)v) list.Add(TryCopy(item, vt.GetGenericArguments()[0], map, out var e) ? e : null);
                result = list;
                return true;
            }
            if (vt.IsDefined(typeof(SerializableAttribute), false) && !(v is Delegate))
            {
                result = Activator.CreateInstance(vt, true);
                CopyFields(v, result, vt, map);
                return true;
            }
            return false;
        }
    }
}
