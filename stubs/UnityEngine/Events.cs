// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent): runtime listeners plus the persistent (inspector-wired) calls a scene holds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public string argument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] readonly List<Delegate> m_Runtime = new List<Delegate>();

        // Stand-in only (scene builders): the inspector wiring "target.methodName" (with a fixed argument, converted to the parameter type, when given).
        public void AddPersistentListener(Object target, string methodName, string argument = null) =>
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });

        protected void Add(Delegate d) => m_Runtime.Add(d);

        protected void Fire(object[] args)
        {
            foreach (var call in m_PersistentCalls.ToList())
            {
                if (call.target == null) continue;
                var c = call;
                Engine.Run(() => CallPersistent(c, args), c.target.GetType().Name + "." + c.methodName);
            }
            foreach (var d in m_Runtime.ToList()) Engine.Run(() => d.DynamicInvoke(args), d.Method.DeclaringType?.Name + "." + d.Method.Name);
        }

        static void CallPersistent(PersistentCall c, object[] args)
        {
            int n = c.argument != null || args.Length > 0 ? 1 : 0;
            MethodInfo m = null;
            for (var t = c.target.GetType(); t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == c.methodName && x.GetParameters().Length <= 1).OrderBy(x => Math.Abs(x.GetParameters().Length - n)).FirstOrDefault();
            if (m == null) throw new MissingMethodException(c.target.GetType().Name, c.methodName);
            var ps = m.GetParameters();
            // A fixed argument is kept as text and converted when the event fires (an enum by
            // name, others with the invariant culture, so "2.5" gives 2.5 for a float); Unity
            // keeps persistent arguments already typed.
            object[] a = ps.Length == 0 ? Array.Empty<object>()
                : c.argument != null ? new[] { ps[0].ParameterType.IsEnum ? Enum.Parse(ps[0].ParameterType, c.argument)
                    : Convert.ChangeType(c.argument, ps[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture) }
                : new[] { args.Length > 0 ? args[0] : null };
            m.Invoke(c.target, a);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        /// <summary>
        /// Listeners can only be added in this stub; Unity's events also offer RemoveListener and
        /// RemoveAllListeners.
        /// </summary>
        public void AddListener(UnityAction call) => Add(call);
        public void Invoke() => Fire(Array.Empty<object>());
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void Invoke(T0 arg0) => Fire(new object[] { arg0 });
    }
}
