// Stand-in for Unity's AssetBundle, Resources and ScriptableObject. Bundles and Resources prefabs are JSON texts in
// the stand-in's own format (see AssetReader); loaded trees are prefabs (assets: no messages, not in the scene).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    public sealed class AssetBundle : Object
    {
        Object[] assets;
        public Object mainAsset => assets.FirstOrDefault();
        public Object[] LoadAllAssets() => (Object[])assets.Clone();
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var a in assets) DestroyImmediate(a);
            DestroyImmediate(this);
        }

        // Null (with Unity's error line) when the file is missing or not a readable bundle.
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            try { return new AssetBundle { name = Path.GetFileName(path), assets = AssetReader.Read(File.ReadAllText(path)) }; }
            catch (Exception) { Debug.LogError("Failed to read data for the AssetBundle '" + path + "'."); return null; }
        }
        /// <summary>
        /// The bundle is read completely before the request is returned, unlike Unity, which loads
        /// it in the background and gives assetBundle only once the request is done.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => new AssetBundleCreateRequest(LoadFromFile(path));
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest(AssetBundle bundle) { assetBundle = bundle; Complete(); }
        public AssetBundle assetBundle { get; }
    }

    // Resources.Load("a/b") reads <program folder>/Resources/a/b.json (the bundle format); a Shader is Shader.Find(path).
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        public static Object Load(string path)
        {
            if (cache.TryGetValue(path, out var o) && o != null) return o;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            return File.Exists(file) ? cache[path] = AssetReader.Read(File.ReadAllText(file))[0] : null;
        }
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(Shader)) return (T)(Object)Shader.Find(path);
            var o = Load(path);
            return o as T ?? (o as GameObject)?.GetComponent<T>();
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init() => Engine.Resetting += cache.Clear;
    }

    // A GameObject tree: {"name", "tag", "layer", "active", "position", "rotation" (euler), "scale",
    //   "components": [{"type": "BoxCollider", "enabled": true, "fields": {"size": [1,1,1]}}], "children": [trees]}
    // or {"assets": [{"type": "AugmentedImageDatabase", "name": "db", "fields": {...}}, tree, ...]}. Types by name in
    // any assembly using the stand-ins; fields (public/[SerializeField]) or settable properties take numbers, strings,
    // bools, enums, arrays [x,y,..] for vectors/Color/Rect/Quaternion (3 = euler), arrays, lists, objects or names.
    static class AssetReader
    {
        internal static Object[] Read(string json)
        {
            using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            var root = doc.RootElement;
            return root.TryGetProperty("assets", out var list) ? list.EnumerateArray().Select(Asset).ToArray() : new[] { Asset(root) };
        }

        static string Str(JsonElement e, string key) => e.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;

        static Object Asset(JsonElement e)
        {
            string type = Str(e, "type");
            if (type == null || type == "GameObject")
            {
                GameObject go = null;
                Engine.Building(() => { go = new GameObject(); try { Fill(go, e); } finally { Engine.MakeAsset(go); } });
                return go;
            }
            var t = FindType(type, typeof(Object)) ?? throw new InvalidDataException("unknown asset type " + type);
            var o = (Object)Make(t);
            o.name = Str(e, "name") ?? type;
            if (e.TryGetProperty("fields", out var f)) SetMembers(o, f);
            return o;
        }

        static void Fill(GameObject go, JsonElement e)
        {
            go.name = Str(e, "name") ?? "GameObject";
            if (Str(e, "tag") is string tag) go.tag = tag;
            if (e.TryGetProperty("layer", out var v)) go.layer = v.GetInt32();
            if (e.TryGetProperty("components", out v))
                foreach (var c in v.EnumerateArray())
                {
                    var t = FindType(Str(c, "type"), typeof(Component));
                    if (t == null) { Debug.LogWarning("The referenced script (" + Str(c, "type") + ") on this Behaviour is missing!"); continue; }
                    var comp = t == typeof(Transform) ? go.transform : go.AddComponent(t);
                    if (c.TryGetProperty("fields", out var f)) SetMembers(comp, f);
                    if (c.TryGetProperty("enabled", out var en) && comp is Behaviour b) b.enabled = en.GetBoolean();
                }
            var tr = go.transform;
            if (e.TryGetProperty("position", out v)) tr.localPosition = (Vector3)Convert(v, typeof(Vector3));
            if (e.TryGetProperty("rotation", out v)) tr.localRotation = (Quaternion)Convert(v, typeof(Quaternion));
            if (e.TryGetProperty("scale", out v)) tr.localScale = (Vector3)Convert(v, typeof(Vector3));
            if (e.TryGetProperty("children", out v))
                foreach (var c in v.EnumerateArray())
                {
                    var child = new GameObject();
                    child.transform.SetParent(tr, false);
                    Fill(child, c);
                }
            if (e.TryGetProperty("active", out v) && !v.GetBoolean()) go.SetActive(false);
        }

        static readonly Dictionary<(string, Type), Type> types = new Dictionary<(string, Type), Type>();
        static Type FindType(string name, Type baseType)
        {
            if (name == null) return null;
            if (!types.TryGetValue((name, baseType), out var t))
            {
                var stubs = typeof(Object).Assembly;
                types[(name, baseType)] = t = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => a == stubs || a.GetReferencedAssemblies().Any(r => r.Name == stubs.GetName().Name))
                    .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException ex) { return ex.Types.Where(x => x != null).ToArray(); } })
                    .Where(baseType.IsAssignableFrom).FirstOrDefault(x => x.FullName == name || x.Name == name);
            }
            return t;
        }

        static object Make(Type t) => typeof(ScriptableObject).IsAssignableFrom(t) ? ScriptableObject.CreateInstance(t) : Activator.CreateInstance(t, true);

        static void SetMembers(object target, JsonElement fields)
        {
            foreach (var p in fields.EnumerateObject())
            {
                try
                {
                    var (type, set) = Member(target, p.Name);
                    if (type == null) Debug.LogWarning(target.GetType().Name + " has no field " + p.Name);
                    else set(Convert(p.Value, type));
                }
                catch (Exception ex) { Debug.LogWarning(target.GetType().Name + "." + p.Name + ": " + ex.Message); }
            }
        }

        static (Type, Action<object>) Member(object target, string name)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, all);
                if (f != null && (f.IsPublic || f.IsDefined(typeof(SerializeField)))) return (f.FieldType, v => f.SetValue(target, v));
                var pr = t.GetProperty(name, all);
                if (pr?.SetMethod != null) return (pr.PropertyType, v => pr.SetValue(target, v));
            }
            return (null, null);
        }

        static object Convert(JsonElement j, Type t)
        {
            if (j.ValueKind == JsonValueKind.Null) return null;
            if (t == typeof(string)) return j.ValueKind == JsonValueKind.String ? j.GetString() : j.GetRawText();
            if (t == typeof(bool)) return j.GetBoolean();
            if (t.IsEnum) return j.ValueKind == JsonValueKind.Number ? Enum.ToObject(t, j.GetInt32()) : Enum.Parse(t, j.GetString(), true);
            if (t.IsPrimitive) return System.Convert.ChangeType(j.GetDouble(), t, CultureInfo.InvariantCulture);
            if (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Vector4) || t == typeof(Color) || t == typeof(Quaternion) || t == typeof(Rect))
            {
                var f = j.EnumerateArray().Select(x => x.GetSingle()).Concat(new float[4]).ToArray();
                int n = j.GetArrayLength();
                if (t == typeof(Vector2)) return new Vector2(f[0], f[1]);
                if (t == typeof(Vector3)) return new Vector3(f[0], f[1], f[2]);
                if (t == typeof(Vector4)) return new Vector4(f[0], f[1], f[2], f[3]);
                if (t == typeof(Color)) return new Color(f[0], f[1], f[2], n > 3 ? f[3] : 1);
                if (t == typeof(Rect)) return new Rect(f[0], f[1], f[2], f[3]);
                return n > 3 ? new Quaternion(f[0], f[1], f[2], f[3]) : Quaternion.Euler(f[0], f[1], f[2]);
            }
            if (t.IsArray)
            {
                var a = Array.CreateInstance(t.GetElementType(), j.GetArrayLength());
                int i = 0;
                foreach (var x in j.EnumerateArray()) a.SetValue(Convert(x, t.GetElementType()), i++);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var x in j.EnumerateArray()) list.Add(Convert(x, t.GetGenericArguments()[0]));
                return list;
            }
            if (t == typeof(Shader)) return Shader.Find(j.GetString());
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)) throw new NotSupportedException("object references are not supported in bundles");
            var o = Make(t);
            if (j.ValueKind == JsonValueKind.String && o is Object named) named.name = j.GetString();
            else SetMembers(o, j);
            return o;
        }
    }
}
