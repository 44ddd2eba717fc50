// Stand-in for the engine's GameObject (UnityEngine): components, activity, scenes and messages; no rendering.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal Transform transformField;
        [NonSerialized] internal SceneData sceneData;
        [NonSerialized] internal bool activeSelfField = true;

        /// <summary>
        /// This is a plain field with no range check. Unity logs an error when a layer outside 0 to
        /// 31 is assigned.
        /// </summary>
        public int layer;
        private string tagField = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            sceneData = SceneManager.SceneForNewObject();
            transformField = new Transform();
            transformField.go = this;
            components.Add(transformField);
        }

        public Transform transform
        {
            get { return transformField; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag
        {
            get { return tagField; }
            // Any string is stored. Unity throws a UnityException when a tag that is not defined
            // is assigned.
            set { tagField = value; }
        }

        public bool CompareTag(string tag)
        {
            // This is a plain string comparison, so a tag that is not defined just gives false.
            // Unity logs an error that the tag is not defined.
            return tagField == tag;
        }

        public bool activeSelf
        {
            get { return activeSelfField; }
        }

        // Active flags of this object and all parents.
        internal bool ActiveSelfChain
        {
            get
            {
                for (Transform t = transformField; t != null; t = t.parent)
                {
                    if (!t.gameObject.activeSelfField)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public bool activeInHierarchy
        {
            get { return !destroyed && ActiveSelfChain; }
        }

        public void SetActive(bool value)
        {
            if (activeSelfField == value || destroyed)
            {
                return;
            }
            List<KeyValuePair<GameObject, bool>> snapshot = SnapshotActivity();
            activeSelfField = value;
            ApplyActivity(snapshot);
        }

        internal List<KeyValuePair<GameObject, bool>> SnapshotActivity()
        {
            List<KeyValuePair<GameObject, bool>> list = new List<KeyValuePair<GameObject, bool>>();
            foreach (GameObject g in Subtree())
            {
                list.Add(new KeyValuePair<GameObject, bool>(g, g.activeInHierarchy));
            }
            return list;
        }

        internal static void ApplyActivity(List<KeyValuePair<GameObject, bool>> snapshot)
        {
            foreach (KeyValuePair<GameObject, bool> pair in snapshot)
            {
                bool now = pair.Key.activeInHierarchy;
                if (now && !pair.Value)
                {
                    Engine.Activate(pair.Key);
                }
                else if (!now && pair.Value)
                {
                    Engine.Deactivate(pair.Key);
                }
            }
        }

        // This object and its descendants, depth-first, parents before children.
        internal List<GameObject> Subtree()
        {
            List<GameObject> list = new List<GameObject>();
            AddSubtree(this, list);
            return list;
        }

        private static void AddSubtree(GameObject g, List<GameObject> list)
        {
            list.Add(g);
            foreach (Transform child in g.transformField.children)
            {
                AddSubtree(child.gameObject, list);
            }
        }

        internal void SetSceneRecursive(SceneData scene)
        {
            foreach (GameObject g in Subtree())
            {
                g.sceneData = scene;
            }
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (destroyed)
            {
                // Unity reports a call on a destroyed GameObject with a MissingReferenceException,
                // not an InvalidOperationException.
                throw new InvalidOperationException("AddComponent on a destroyed GameObject");
            }
            if (componentType == typeof(Transform))
            {
                return transformField;
            }
            if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent: cannot add " + componentType.Name + " to " + name);
                return null;
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            AttachComponent(c);
            Engine.ComponentAdded(c, true);
            return c;
        }

        internal void AttachComponent(Component c)
        {
            c.go = this;
            components.Add(c);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.Count > 0 ? list[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            if (!includeInactive && !ActiveSelfChain)
            {
                return;
            }
            CollectInChildren(this, includeInactive, results);
        }

        private static void CollectInChildren<T>(GameObject g, bool includeInactive, List<T> results)
        {
            if (!includeInactive && !g.activeSelfField)
            {
                return;
            }
            foreach (Component c in g.components)
            {
                if (c is T t)
                {
                    results.Add(t);
                }
            }
            foreach (Transform child in g.transformField.children)
            {
                CollectInChildren(child.gameObject, includeInactive, results);
            }
        }

        // Calls `method` on every enabled Behaviour of this object that declares it (with one parameter taking arg,
        // or none), only while the object is active in the hierarchy.
        internal void SendMessageToScripts(string method, object arg)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (Component c in components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b == null || b.destroyed || !b.enabled || !activeInHierarchy)
                {
                    continue;
                }
                bool takesArg;
                MethodInfo m = Lifecycle.FindMessage(b.GetType(), method, arg, out takesArg);
                if (m == null)
                {
                    continue;
                }
                object[] args = takesArg ? new object[] { arg } : null;
                Engine.Invoke(b, m, args);
            }
        }
    }
}
