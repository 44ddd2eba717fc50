// Stand-in for the engine's player loop (UnityEngine): the host-facing frame loop, object lifecycle and reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;
using UnityEngine.XR;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<Behaviour> behaviours = new List<Behaviour>();
        private static readonly List<Behaviour> pendingStart = new List<Behaviour>();
        private static readonly List<Behaviour> deferredWake = new List<Behaviour>();
        private static readonly List<KeyValuePair<Object, double>> pendingDestroy = new List<KeyValuePair<Object, double>>();
        private static int wakeSuspended;
        private static double fixedAccumulator;

        // Raised by Reset() after the core state is cleared; other stand-in areas clear their statics here.
        public static event Action Resetting;

        // ---- host API ----

        public static void RegisterScene(string name, Action build)
        {
            SceneManager.Register(name, build);
        }

        // Builds the scene at once as the only (active) scene; its objects are awake on return.
        public static void LoadFirstScene(string name)
        {
            SceneManager.Build(name, LoadSceneMode.Single);
        }

        // Calls OnApplicationFocus(focus) on every awake script of an active object.
        public static void SetFocus(bool focus)
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (!b.destroyed && b.awoken && b.go.activeInHierarchy)
                {
                    Lifecycle lc = b.lifecycle;
                    if (lc.OnApplicationFocus != null)
                    {
                        Invoke(b, lc.OnApplicationFocus, new object[] { focus });
                    }
                }
            }
        }

        // One frame of deltaSeconds (unscaled).
        public static void Step(float deltaSeconds)
        {
            Time.BeginFrame(deltaSeconds);
            Input.BeginFrame();
            SceneManager.ProcessOperations();
            RunStarts();

            if (Time.timeScale > 0f)
            {
                fixedAccumulator += Time.scaledDelta;
                float step = Time.fixedDeltaTime;
                while (fixedAccumulator >= step - 1e-6)
                {
                    fixedAccumulator -= step;
                    Time.fixedTimeD += step;
                    Time.inFixed = true;
                    try
                    {
                        Dispatch(lc => lc.FixedUpdate);
                        Physics.Simulate(step);
                    }
                    finally
                    {
                        Time.inFixed = false;
                    }
                }
            }

            RunStarts();
            Dispatch(lc => lc.Update);
            Coroutines.ResumeAll();
            Dispatch(lc => lc.LateUpdate);
            // Unity calls OnPostRender from each camera's render pass. Nothing renders here, so it
            // runs once per frame, right after LateUpdate, on every runnable script whose object
            // has an enabled Camera.
            PostRender();
            ProcessDestroys();
        }

        // Destroys everything and clears scenes, time, input, XR poses and application state, then raises Resetting.
        public static void Reset()
        {
            foreach (GameObject g in new List<GameObject>(Object.AllLive<GameObject>()))
            {
                if (!g.destroyed && g.transform.parent == null)
                {
                    DestroyNow(g);
                }
            }
            Object.ResetRegistry();
            behaviours.Clear();
            pendingStart.Clear();
            deferredWake.Clear();
            pendingDestroy.Clear();
            wakeSuspended = 0;
            fixedAccumulator = 0;
            Coroutines.Clear();
            SceneManager.ResetState();
            Time.ResetState();
            Input.ResetState();
            InputTracking.ResetState();
            XRDevice.ResetState();
            Application.ResetState();
            Action handler = Resetting;
            if (handler != null)
            {
                handler();
            }
        }

        // ---- lifecycle (internal) ----

        internal static object Invoke(Behaviour b, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        private static void Call(Behaviour b, MethodInfo m)
        {
            if (m != null)
            {
                Invoke(b, m, null);
            }
        }

        internal static void BeginDeferredWake()
        {
            wakeSuspended++;
        }

        internal static void EndDeferredWake()
        {
            wakeSuspended--;
            if (wakeSuspended > 0)
            {
                return;
            }
            wakeSuspended = 0;
            List<GameObject> objects = new List<GameObject>();
            HashSet<GameObject> seen = new HashSet<GameObject>();
            foreach (Behaviour b in deferredWake)
            {
                if (b.go != null && seen.Add(b.go))
                {
                    objects.Add(b.go);
                }
            }
            deferredWake.Clear();
            foreach (GameObject g in objects)
            {
                if (g.activeInHierarchy)
                {
                    Activate(g);
                }
            }
        }

        internal static void ComponentAdded(Component c, bool wake)
        {
            Behaviour b = c as Behaviour;
            if (b == null)
            {
                return;
            }
            behaviours.Add(b);
            if (wakeSuspended > 0)
            {
                deferredWake.Add(b);
            }
            else if (wake && c.go.activeInHierarchy)
            {
                Wake(b);
            }
        }

        private static void Wake(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                pendingStart.Add(b);
                Call(b, b.lifecycle.Awake);
            }
            if (!b.destroyed && b.enabled && !b.onEnableCalled && b.go.activeInHierarchy)
            {
                CallEnable(b);
            }
        }

        // The object became active in the hierarchy: first Awake of never-woken behaviours, OnEnable of enabled ones.
        internal static void Activate(GameObject g)
        {
            if (wakeSuspended > 0)
            {
                return;
            }
            foreach (Component c in g.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b != null && !b.destroyed && g.activeInHierarchy)
                {
                    Wake(b);
                }
            }
        }

        // The object became inactive: OnDisable, and its coroutines stop.
        internal static void Deactivate(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b != null && !b.destroyed)
                {
                    CallDisable(b);
                }
            }
            Coroutines.StopAllOn(g);
        }

        internal static void CallEnable(Behaviour b)
        {
            if (b.onEnableCalled)
            {
                return;
            }
            b.onEnableCalled = true;
            Call(b, b.lifecycle.OnEnable);
        }

        internal static void CallDisable(Behaviour b)
        {
            if (!b.onEnableCalled)
            {
                return;
            }
            b.onEnableCalled = false;
            Call(b, b.lifecycle.OnDisable);
        }

        private static bool Runnable(Behaviour b)
        {
            return !b.destroyed && b.awoken && b.enabled && b.go != null && b.go.activeInHierarchy;
        }

        // Starts the runnable scripts waiting for Start, then drops the started and destroyed ones from the list
        // (a script is added once, when it wakes, and never starts twice).
        private static void RunStarts()
        {
            foreach (Behaviour b in pendingStart.ToArray())
            {
                if (Runnable(b) && !b.started)
                {
                    StartNow(b);
                }
            }
            pendingStart.RemoveAll(b => b.started || b.destroyed);
        }

        // Callers take b off pendingStart.
        private static void StartNow(Behaviour b)
        {
            b.started = true;
            MethodInfo start = b.lifecycle.Start;
            if (start == null)
            {
                return;
            }
            object result = Invoke(b, start, null);
            IEnumerator routine = result as IEnumerator;
            MonoBehaviour mb = b as MonoBehaviour;
            if (routine != null && mb != null && Runnable(b))
            {
                mb.StartCoroutine(routine);
            }
        }

        private static void Dispatch(Func<Lifecycle, MethodInfo> pick)
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (!Runnable(b))
                {
                    continue;
                }
                MethodInfo m = pick(b.lifecycle);
                if (m == null)
                {
                    continue;
                }
                if (!b.started)
                {
                    pendingStart.Remove(b);
                    StartNow(b);
                    if (!Runnable(b))
                    {
                        continue;
                    }
                }
                Invoke(b, m, null);
            }
        }

        // OnPostRender runs on scripts whose object carries an enabled Camera.
        private static void PostRender()
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (!Runnable(b))
                {
                    continue;
                }
                MethodInfo m = b.lifecycle.OnPostRender;
                if (m == null)
                {
                    continue;
                }
                Camera camera = b.go.GetComponent<Camera>();
                if (camera != null && camera.enabled)
                {
                    Invoke(b, m, null);
                }
            }
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.timeD + Math.Max(0f, delay)));
        }

        private static void ProcessDestroys()
        {
            for (int i = 0; i < pendingDestroy.Count; i++)
            {
                KeyValuePair<Object, double> entry = pendingDestroy[i];
                if (entry.Value <= Time.timeD)
                {
                    pendingDestroy.RemoveAt(i);
                    i--;
                    DestroyNow(entry.Key);
                }
            }
            Object.PurgeDestroyed();
            behaviours.RemoveAll(b => b.destroyed);
            pendingStart.RemoveAll(b => b.destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            GameObject g = obj as GameObject;
            if (g != null)
            {
                List<GameObject> subtree = g.Subtree();
                foreach (GameObject s in subtree)
                {
                    if (s.activeInHierarchy)
                    {
                        Deactivate(s);
                    }
                }
                foreach (GameObject s in subtree)
                {
                    foreach (Component c in s.components.ToArray())
                    {
                        CallOnDestroy(c);
                    }
                }
                foreach (GameObject s in subtree)
                {
                    foreach (Component c in s.components)
                    {
                        c.destroyed = true;
                    }
                    s.destroyed = true;
                }
                Transform parent = g.transform.parentField;
                if (parent != null)
                {
                    parent.children.Remove(g.transform);
                }
                return;
            }
            Component component = obj as Component;
            if (component != null)
            {
                if (component is Transform)
                {
                    Debug.LogError("Destroying the transform component is not allowed.");
                    return;
                }
                Behaviour b = component as Behaviour;
                if (b != null)
                {
                    CallDisable(b);
                    MonoBehaviour mb = b as MonoBehaviour;
                    if (mb != null)
                    {
                        Coroutines.StopAll(mb);
                    }
                }
                CallOnDestroy(component);
                if (component.go != null)
                {
                    component.go.components.Remove(component);
                }
                component.destroyed = true;
                return;
            }
            obj.destroyed = true;
        }

        private static void CallOnDestroy(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null || !b.awoken || b.destroyed)
            {
                return;
            }
            Call(b, b.lifecycle.OnDestroy);
        }
    }
}
