// Stand-in for the engine's Object (UnityEngine): instance ids, destroyed-is-null rules, Instantiate/Destroy/Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal static readonly List<Object> registry = new List<Object>();
        [NonSerialized] private static int nextId;
        // The registry's objects of each type AllLive was asked for, kept in step with it (queries stay fast).
        [NonSerialized] private static readonly Dictionary<Type, List<Object>> byType = new Dictionary<Type, List<Object>>();

        [NonSerialized] internal int instanceId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] private string objectName;

        public Object()
        {
            instanceId = ++nextId;
            registry.Add(this);
            foreach (KeyValuePair<Type, List<Object>> pair in byType)
            {
                if (pair.Key.IsInstanceOfType(this))
                {
                    pair.Value.Add(this);
                }
            }
        }

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null)
            {
                return false;
            }
            return this == o;
        }

        public override string ToString()
        {
            return (name ?? "") + " (" + GetType().FullName + ")";
        }

        internal static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a);
            bool bn = IsNull(b);
            if (an || bn)
            {
                return an && bn;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        // Every live object of type T, active or not, in creation order.
        internal static IEnumerable<T> AllLive<T>() where T : Object
        {
            List<Object> list;
            if (!byType.TryGetValue(typeof(T), out list))
            {
                list = registry.FindAll(o => o is T);
                byType[typeof(T)] = list;
            }
            for (int i = 0; i < list.Count; i++)
            {
                T t = (T)list[i];
                if (!t.destroyed)
                {
                    yield return t;
                }
            }
        }

        internal static void PurgeDestroyed()
        {
            registry.RemoveAll(o => o.destroyed);
            foreach (List<Object> list in byType.Values)
            {
                list.RemoveAll(o => o.destroyed);
            }
        }

        internal static void ResetRegistry()
        {
            registry.Clear();
            byType.Clear();
        }

        // ---- Destroy ----

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
            {
                return;
            }
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj))
            {
                return;
            }
            Engine.DestroyNow(obj);
        }

        /// <summary>
        /// In this stub a child object's whole root hierarchy is moved to the DontDestroyOnLoad
        /// scene without any warning, whereas Unity warns that DontDestroyOnLoad only works for
        /// root GameObjects or components on root GameObjects.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (IsNull(go))
            {
                return;
            }
            Transform root = go.transform.root;
            root.gameObject.SetSceneRecursive(SceneManagement.SceneManager.dontDestroyScene);
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Object o in FindAll(typeof(T)))
            {
                return (T)o;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in FindAll(typeof(T)))
            {
                list.Add((T)o);
            }
            return list.ToArray();
        }

        private static IEnumerable<Object> FindAll(Type type)
        {
            for (int i = 0; i < registry.Count; i++)
            {
                Object o = registry[i];
                if (o.destroyed || !type.IsInstanceOfType(o))
                {
                    continue;
                }
                GameObject go = o as GameObject;
                if (go == null && o is Component)
                {
                    go = ((Component)o).gameObject;
                    if (IsNull(go))
                    {
                        continue;
                    }
                }
                if (go != null && !go.activeInHierarchy)
                {
                    continue;
                }
                yield return o;
            }
        }

        // ---- Instantiate ----

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent);
        }
    }
}
