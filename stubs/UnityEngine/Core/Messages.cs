// Part of the Unity engine stand-in: calls a script's message methods (Awake, Start, Update, ...) by name,
// private ones too, as Unity does.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly ConcurrentDictionary<(Type, string, int), MethodInfo> cache = new ConcurrentDictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            return cache.GetOrAdd((type, name, argCount), key =>
            {
                for (var t = key.Item1; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == key.Item2 && m.GetParameters().Length == key.Item3 && !m.IsGenericMethodDefinition) return m;
                return null;
            });
        }

        internal static bool Has(MonoBehaviour target, string name) { return Find(target.GetType(), name, 0) != null; }

        static MethodInfo Resolve(Type type, string name, object arg)
        {
            return (arg == null ? Find(type, name, 0) : null) ?? Find(type, name, 1) ?? Find(type, name, 0);
        }

        // Calls the message by name and returns what it returned.
        internal static object Call(MonoBehaviour target, string name, object arg)
        {
            var m = Resolve(target.GetType(), name, arg);
            return m == null ? null : Invoke(m, target, arg);
        }

        static object Invoke(MethodInfo m, MonoBehaviour target, object arg)
        {
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        // Sends a message; one that returns IEnumerator (Start, a collision message) runs as a coroutine.
        internal static bool Send(MonoBehaviour target, string name, object arg)
        {
            var m = Resolve(target.GetType(), name, arg);
            if (m == null) return false;
            if (Invoke(m, target, arg) is System.Collections.IEnumerator routine && target.gameObject.activeInHierarchy) target.StartCoroutine(routine);
            return true;
        }
    }
}
