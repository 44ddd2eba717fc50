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
        [NonSerialized] internal bool isAssetRoot;
        [NonSerialized] internal bool activeSelfField = true;

        public int layer;
        private string tagField = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            sceneData = SceneManager.SceneForNewObject();
            transformField = new Transform();
            transformField.go = this;
            components.Add(transformField);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        // A root object that is an asset (a prefab): never awake, in no scene, kept across loads.
        internal GameObject(string name, bool asset) : this(name)
        {
            isAssetRoot = asset;
            sceneData = null;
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
            set { tagField = value; }
        }

        public bool CompareTag(string tag)
        {
            return tagField == tag;
        }

        public Scene scene
        {
            get { return new Scene(sceneData); }
        }

        public bool activeSelf
        {
            get { return activeSelfField; }
        }

        internal bool IsAsset
        {
            get { return transformField.root.gameObject.isAssetRoot; }
        }

        // Active flags of this object and all parents (assets included).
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
            get { return !destroyed && ActiveSelfChain && !IsAsset; }
        }

        public bool isStatic { get; set; }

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

        public Component GetComponent(string type)
        {
            foreach (Component c in components)
            {
                if (c.GetType().Name == type)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    results.Add(t);
                }
            }
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.Count > 0 ? list[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            GetComponentsInChildren(false, results);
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

        public T GetComponentInParent<T>()
        {
            for (Transform t = transformField; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            for (Transform t = transformField; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in t.gameObject.components)
                {
                    if (c is T found)
                    {
                        list.Add(found);
                    }
                }
            }
            return list.ToArray();
        }

        // ---- messages ----

        public void SendMessage(string methodName)
        {
            SendMessageToScripts(methodName, null);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessageToScripts(methodName, value);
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
                MethodInfo m = Lifecycle.FindMessage(b.GetType(), method, arg);
                if (m == null)
                {
                    continue;
                }
                object[] args = m.GetParameters().Length == 1 ? new object[] { arg } : null;
                Engine.Invoke(b, m, args);
            }
        }

        // ---- static finders ----

        public static GameObject Find(string name)
        {
            foreach (GameObject g in AllLive<GameObject>())
            {
                if (g.name == name && g.activeInHierarchy)
                {
                    return g;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectWithTag(tag);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject g in AllLive<GameObject>())
            {
                if (g.tagField == tag && g.activeInHierarchy)
                {
                    list.Add(g);
                }
            }
            return list.ToArray();
        }
    }
}
