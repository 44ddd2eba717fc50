// Stand-in for the engine's Instantiate (UnityEngine): clones a hierarchy, copying serialized fields with reference remapping.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal const BindingFlags Flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private const int MaxDepth = 10;

        public static Object Clone(Object original, Transform parent)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject;
            if (source == null && original is Component)
            {
                source = ((Component)original).gameObject;
            }
            if (source == null)
            {
                Object copy = (Object)Create(original.GetType());
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            GameObject root;
            Engine.BeginDeferredWake();
            try
            {
                List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
                root = CloneObjects(source, map, pairs);
                foreach (KeyValuePair<Component, Component> pair in pairs)
                {
                    CopyFields(pair.Key, pair.Value, map, 0);
                }
                root.name = source.name + "(Clone)";
                Transform rt = root.transform;
                Transform st = source.transform;
                if (parent != null)
                {
                    rt.SetParent(parent, false);
                }
                else
                {
                    rt.position = st.position;
                    rt.rotation = st.rotation;
                }
            }
            finally
            {
                Engine.EndDeferredWake();
            }
            object result;
            return map.TryGetValue(original, out result) ? (Object)result : root;
        }

        private static GameObject CloneObjects(GameObject source, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject g = new GameObject(source.name);
            g.activeSelfField = source.activeSelfField;
            g.layer = source.layer;
            g.tag = source.tag;
            map[source] = g;
            Transform t = g.transform;
            Transform s = source.transform;
            map[s] = t;
            t.localPosition = s.localPosition;
            t.localRotation = s.localRotation;
            t.localScale = s.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                g.AttachComponent(copy);
                Engine.ComponentAdded(copy, true);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in s.children)
            {
                if (child.gameObject.destroyed)
                {
                    continue;
                }
                GameObject childCopy = CloneObjects(child.gameObject, map, pairs);
                childCopy.transform.SetParent(t, false);
            }
            return g;
        }

        internal static bool IsEngineType(Type t)
        {
            return t.Assembly == typeof(Object).Assembly;
        }

        // Engine types: every instance field not [NonSerialized]. Game types: public fields not [NonSerialized]
        // and [SerializeField] non-public ones (readonly fields are not serialized).
        private static bool Copies(FieldInfo f, bool engine)
        {
            if (f.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            if (engine)
            {
                return true;
            }
            if (f.IsInitOnly)
            {
                return false;
            }
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
        {
            for (Type t = source.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (Copies(f, engine))
                    {
                        f.SetValue(target, CopyValue(f.GetValue(source), map, depth + 1));
                    }
                }
            }
        }

        internal static object Create(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object o)
            {
                object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = value.GetType();
            // Delegates are shared with the original here rather than copied; Unity does not
            // serialize delegate fields.
            if (t.IsPrimitive || t.IsEnum || value is string || value is Delegate || depth > MaxDepth || (t.IsValueType && IsEngineType(t)))
            {
                return value;
            }
            if (t.IsArray)
            {
                Array a = (Array)value;
                if (a.Rank != 1)
                {
                    // Multidimensional arrays get a shallow Clone here; Unity does not serialize
                    // them.
                    return a.Clone();
                }
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    list.Add(CopyValue(item, map, depth + 1));
                }
                return list;
            }
            // Dictionaries are deep-copied here, though Unity does not serialize Dictionary
            // fields.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                IDictionary dict = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in (IDictionary)value)
                {
                    dict[CopyValue(e.Key, map, depth + 1)] = CopyValue(e.Value, map, depth + 1);
                }
                return dict;
            }
            if (t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = Create(t);
                CopyFields(value, copy, map, depth);
                return copy;
            }
            // Other values, including instances of classes without [Serializable], are shared by
            // reference here; Unity does not serialize such classes, so it would not carry them
            // over.
            return value;
        }
    }
}
