// Stand-in for the Unity engine's JSON and Android bridge (UnityEngine.JsonUtility, AndroidJavaObject/Class/Runnable):
// JSON maps public fields via System.Text.Json; there is no Android activity here, so Java calls are only logged.
using System;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        /// <summary>
        /// IncludeFields maps public fields and public properties. Unity's JsonUtility also maps
        /// private [SerializeField] fields and ignores properties.
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type) =>
            string.IsNullOrEmpty(json) ? null : JsonSerializer.Deserialize(json, type, options);

    }

    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject
    {
        readonly string className;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        void Logged(string method, object[] args)
        {
            Debug.Log("Android call (no device): " + className + "." + method + "(" + string.Join(", ", (args ?? new object[0]).Select(a => a ?? "null")) + ")");
        }

        public FieldType GetStatic<FieldType>(string fieldName) => default;
        public void Call(string methodName, params object[] args) => Logged(methodName, args);
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { Logged(methodName, args); return default; }
        public void CallStatic(string methodName, params object[] args) => Logged(methodName, args);
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { Logged(methodName, args); return default; }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
