// Stand-in for the engine's Component, Behaviour and MonoBehaviour (UnityEngine): owner object, lookups, enabled, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject
        {
            get { return go; }
        }

        public Transform transform
        {
            get { return go == null ? null : go.transform; }
        }

        public override string name
        {
            get { return go == null ? base.name : go.name; }
            set
            {
                if (go != null)
                {
                    go.name = value;
                }
                else
                {
                    base.name = value;
                }
            }
        }

        public bool CompareTag(string tag)
        {
            return go.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return go.GetComponentInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return go.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return go.GetComponentsInChildren<T>(includeInactive);
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            go.GetComponentsInChildren<T>(includeInactive, results);
        }
    }

    public class Behaviour : Component
    {
        private bool enabledField = true;
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;
        [NonSerialized] internal bool onEnableCalled;
        [NonSerialized] private Lifecycle lifecycleField;

        // This script type's lifecycle methods, looked up once per instance.
        internal Lifecycle lifecycle
        {
            get { return lifecycleField ?? (lifecycleField = Lifecycle.For(GetType())); }
        }

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value)
                {
                    return;
                }
                enabledField = value;
                if (go != null && awoken && go.activeInHierarchy && !destroyed)
                {
                    if (value)
                    {
                        Engine.CallEnable(this);
                    }
                    else
                    {
                        Engine.CallDisable(this);
                    }
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledField && go != null && go.activeInHierarchy; }
        }
    }

    /// <summary>
    /// Unlike Unity's MonoBehaviour, this one offers only StartCoroutine(IEnumerator), without
    /// StopCoroutine, StopAllCoroutines, Invoke or the string overload.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (go == null || !go.activeInHierarchy || destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }
    }
}
