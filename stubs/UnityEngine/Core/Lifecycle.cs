// Stand-in for the engine's script message lookup (UnityEngine): finds Awake/Update/... on Behaviour subclasses by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class Lifecycle
    {
        private static readonly Dictionary<Type, Lifecycle> cache = new Dictionary<Type, Lifecycle>();
        // By (script type, method name, argument type or null): the method found and whether it takes the argument.
        private static readonly Dictionary<(Type, string, Type), (MethodInfo method, bool takesArg)> messages = new Dictionary<(Type, string, Type), (MethodInfo, bool)>();

        public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnPostRender;
        public MethodInfo OnApplicationFocus, OnDestroy, OnDisable;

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
                MethodInfo m = t.GetMethod(name, Cloner.Flags, null, parameters, null);
                if (m != null && !m.IsAbstract && !m.ContainsGenericParameters)
                {
                    return m;
                }
            }
            return null;
        }

        // A method named `name` taking one parameter that accepts arg (or none when arg is null, or as a fallback);
        // takesArg tells whether it is the one-parameter kind.
        public static MethodInfo FindMessage(Type type, string name, object arg, out bool takesArg)
        {
            (Type, string, Type) key = (type, name, arg == null ? null : arg.GetType());
            (MethodInfo method, bool takesArg) entry;
            if (messages.TryGetValue(key, out entry))
            {
                takesArg = entry.takesArg;
                return entry.method;
            }
            MethodInfo found = null;
            MethodInfo none = null;
            for (Type t = type; t != null && t != typeof(Behaviour) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Cloner.Flags))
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
            takesArg = found != null && found.GetParameters().Length == 1;
            messages[key] = (found, takesArg);
            return found;
        }
    }
}
