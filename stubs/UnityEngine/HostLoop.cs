/* Stand-in for the host engine: frame clock, frame runner with its registry of live objects, and logging. */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }

        public static float unscaledTime { get; internal set; }

        public static float deltaTime { get; internal set; }
    }

    /// <summary>
    /// Drives frames the way the engine's player loop would: advances the clock, then calls Update
    /// on every live, enabled behaviour whose object is active in the hierarchy, in creation order.
    /// </summary>
    public static class HostLoop
    {
        private static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> Methods =
            new Dictionary<Type, Dictionary<string, MethodInfo>>();

        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.unscaledTime += deltaTime;
            Behaviours.RemoveAll(b => b.destroyed);
            foreach (MonoBehaviour b in Behaviours.ToArray())
            {
                if (b.destroyed || !b.enabled || !b.gameObject.activeInHierarchy) continue;
                Call(b, "Update");
            }
        }

        internal static void Register(MonoBehaviour behaviour) => Behaviours.Add(behaviour);

        /// <summary>
        /// Calls a parameterless method of any access declared on the behaviour's class or a base
        /// class; an exception it throws is logged, as the engine does.
        /// </summary>
        internal static void Call(MonoBehaviour target, string method)
        {
            MethodInfo info = Find(target.GetType(), method);
            if (info == null) return;
            try
            {
                info.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        private static MethodInfo Find(Type type, string method)
        {
            if (!Methods.TryGetValue(type, out Dictionary<string, MethodInfo> byName))
                Methods[type] = byName = new Dictionary<string, MethodInfo>();
            if (byName.TryGetValue(method, out MethodInfo info)) return info;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; info == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                info = t.GetMethod(method, flags, null, Type.EmptyTypes, null);
            return byName[method] = info;
        }
    }

    public static class Debug
    {
        public static void LogError(object message) => System.Console.WriteLine("Error: " + message);

        public static void LogException(Exception exception) => System.Console.WriteLine("Exception: " + exception);
    }
}
