// Stand-in for the engine's script message lookup (UnityEngine): finds Awake/Update/... on Behaviour subclasses by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class Lifecycle
    {
        private const BindingFlags Flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Dictionary<Type, Lifecycle> cache = new Dictionary<Type, Lifecycle>();
        private static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();

        public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnPostRender;
        public MethodInfo OnApplicationFocus, OnApplicationPause, OnApplicationQuit, OnDestroy, OnDisable;

        public static Lifecycle For(Type type)
        {
            Lifecycle lc;
            if (!cache.TryGetValue(type, out lc))
            {
                lc = new Lifecycle();
                lc.Awake = Find(type, "Awake", Type.EmptyTypes);
                lc.OnEnable = Find(type, "OnEnable", Type.EmptyTypes);
                lc.Start = Find(type, "Start", Type.EmptyTypes);
                lc.Update = Find(type, "Update", Type.EmptyTypes);
                lc.FixedUpdate = Find(type, "FixedUpdate", Type.EmptyTypes);
                lc.LateUpdate = Find(type, "LateUpdate", Type.EmptyTypes);
                lc.OnPostRender = Find(type, "OnPostRender", Type.EmptyTypes);
                lc.OnApplicationFocus = Find(type, "OnApplicationFocus", new[] { typeof(bool) });
                lc.OnApplicationPause = Find(type, "OnApplicationPause", new[] { typeof(bool) });
                lc.OnApplicationQuit = Find(type, "OnApplicationQuit", Type.EmptyTypes);
                lc.OnDestroy = Find(type, "OnDestroy", Type.EmptyTypes);
                lc.OnDisable = Find(type, "OnDisable", Type.EmptyTypes);
                cache[type] = lc;
            }
            return lc;
        }

        // The most derived declaration, any access, walking base classes up to Behaviour.
        private static MethodInfo Find(Type type, string name, Type[] parameters)
        {
            for (Type t = type; t != null && t != typeof(Behaviour) && t != typeof(object); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, Flags, null, parameters, null);
                if (m != null && !m.IsAbstract && !m.ContainsGenericParameters)
                {
                    return m;
                }
            }
            return null;
        }

        // A method named `name` taking one parameter that accepts arg (or none when arg is null, or as a fallback).
        public static MethodInfo FindMessage(Type type, string name, object arg)
        {
            string key = type.AssemblyQualifiedName + "|" + name + "|" + (arg == null ? "" : arg.GetType().FullName);
            MethodInfo found;
            if (messages.TryGetValue(key, out found))
            {
                return found;
            }
            MethodInfo none = null;
            for (Type t = type; t != null && t != typeof(Behaviour) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.ContainsGenericParameters)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && arg != null && ps[0].ParameterType.IsInstanceOfType(arg))
                    {
                        found = m;
                        break;
                    }
                    if (ps.Length == 0 && none == null)
                    {
                        none = m;
                    }
                }
            }
            found = found ?? none;
            messages[key] = found;
            return found;
        }
    }
}
