// Stand-in for UnityEngine.Events.UnityEventBase, UnityEvent and UnityEvent<T0> (Unity engine): runtime
// listeners added from code, and the persistent listeners that the inspector would hold (a target object, a
// method name and an optional fixed argument) called by name through reflection. The persistent calls are a
// serialized field, so Instantiate copies them and points their targets at the copied hierarchy.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    // One inspector listener. Without a fixed argument, a UnityEvent<T0> passes its own argument when the
    // method takes one.
    [Serializable]
    internal sealed class PersistentCall
    {
        public Object m_Target;
        public string m_MethodName;
        public bool m_HasArgument;
        public object m_Argument;

        internal MethodInfo Find(Type eventArgType)
        {
            if (m_HasArgument) return FindMethod(m_Target.GetType(), m_MethodName, m_Argument == null ? null : m_Argument.GetType(), true);
            return (eventArgType == null ? null : FindMethod(m_Target.GetType(), m_MethodName, eventArgType, false))
                ?? FindMethod(m_Target.GetType(), m_MethodName, null, false);
        }

        // A method by name on the type or its bases, private ones too: with one parameter that takes argType,
        // or with none when argType is null (and no fixed argument is given).
        static MethodInfo FindMethod(Type type, string name, Type argType, bool oneParameter)
        {
            for (var t = type; t != null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    var ps = m.GetParameters();
                    if (!oneParameter && argType == null) { if (ps.Length == 0) return m; continue; }
                    if (ps.Length != 1) continue;
                    if (argType == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsAssignableFrom(argType) || Convertible(argType, ps[0].ParameterType)) return m;
                }
            return null;
        }

        static bool Convertible(Type from, Type to)
        {
            return typeof(IConvertible).IsAssignableFrom(from) && typeof(IConvertible).IsAssignableFrom(to) && from != typeof(string) && to != typeof(string);
        }

        internal void Invoke(Type eventArgType, object eventArg)
        {
            if (m_Target == null) return;
            var m = Find(eventArgType);
            if (m == null)
            {
                Debug.LogError("Persistent listener " + m_Target.GetType().Name + "." + m_MethodName + " not found");
                return;
            }
            object[] args = null;
            if (m.GetParameters().Length == 1)
            {
                var value = m_HasArgument ? m_Argument : eventArg;
                var pt = m.GetParameters()[0].ParameterType;
                if (value != null && !pt.IsInstanceOfType(value)) value = Convert.ChangeType(value, pt, System.Globalization.CultureInfo.InvariantCulture);
                args = new[] { value };
            }
            try { m.Invoke(m_Target, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        // Runtime listeners are not serialized: a copy made by Instantiate starts without them.
        readonly List<Delegate> runtimeCalls = new List<Delegate>();

        internal abstract Type ArgumentType { get; }

        internal void AddPersistentCall(Object target, string methodName, bool hasArgument, object argument)
        {
            if (target == null) throw new ArgumentNullException("target");
            var call = new PersistentCall { m_Target = target, m_MethodName = methodName, m_HasArgument = hasArgument, m_Argument = argument };
            if (call.Find(ArgumentType) == null)
                throw new ArgumentException("No method " + methodName + " on " + target.GetType().Name + " fits this event");
            m_PersistentCalls.Add(call);
        }

        protected void AddCall(Delegate call) { runtimeCalls.Add(call); }

        public void RemoveAllListeners() { runtimeCalls.Clear(); }

        // Persistent listeners first, then the runtime ones, each over the list as it was when Invoke began.
        protected void InvokeAll(object arg, Action<Delegate> callRuntime)
        {
            foreach (var call in m_PersistentCalls.ToArray()) call.Invoke(ArgumentType, arg);
            foreach (var call in runtimeCalls.ToArray()) callRuntime(call);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        internal override Type ArgumentType { get { return null; } }

        public void AddListener(UnityAction call) { AddCall(call); }

        public void Invoke() { InvokeAll(null, d => ((UnityAction)d)()); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        internal override Type ArgumentType { get { return typeof(T0); } }

        public void AddListener(UnityAction<T0> call) { AddCall(call); }

        public void Invoke(T0 arg0) { InvokeAll(arg0, d => ((UnityAction<T0>)d)(arg0)); }
    }
}
