// Stand-in for the engine's scene management (UnityEngine.SceneManagement): scenes are host-registered builders.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    internal sealed class SceneData
    {
        public readonly string name;
        public bool loaded;

        public SceneData(string name)
        {
            this.name = name;
        }
    }

    /// <summary>
    /// This Scene exposes only isLoaded, while Unity's Scene also has name, path, buildIndex,
    /// handle, IsValid and GetRootGameObjects.
    /// </summary>
    public struct Scene
    {
        internal readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public bool isLoaded
        {
            get { return data != null && data.loaded; }
        }
    }

    public static class SceneManager
    {
        private sealed class PendingOperation
        {
            public AsyncOperation op;
            public string name;
            public LoadSceneMode mode;
            public SceneData unload;
        }

        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<SceneData> loaded = new List<SceneData>();
        private static readonly List<PendingOperation> pending = new List<PendingOperation>();
        private static SceneData active;
        private static SceneData building;
        internal static SceneData dontDestroyScene;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        static SceneManager()
        {
            ResetState();
        }

        internal static void ResetState()
        {
            builders.Clear();
            loaded.Clear();
            pending.Clear();
            building = null;
            dontDestroyScene = new SceneData("DontDestroyOnLoad");
            dontDestroyScene.loaded = true;
            active = new SceneData("Untitled");
            active.loaded = true;
            loaded.Add(active);
        }

        internal static void Register(string name, Action build)
        {
            builders[name] = build;
        }

        internal static SceneData SceneForNewObject()
        {
            return building ?? active;
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded || scene.data == dontDestroyScene)
            {
                return false;
            }
            SetActive(scene.data);
            return true;
        }

        private static void SetActive(SceneData scene)
        {
            SceneData old = active;
            active = scene;
            if (old != scene && activeSceneChanged != null)
            {
                activeSceneChanged(new Scene(old), new Scene(scene));
            }
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData s in loaded)
            {
                if (s.name == name)
                {
                    return new Scene(s);
                }
            }
            return new Scene(null);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (sceneName == null || !builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            PendingOperation p = new PendingOperation();
            p.op = new AsyncOperation();
            p.name = sceneName;
            p.mode = mode;
            pending.Add(p);
            return p.op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return UnloadSceneAsync(GetSceneByName(sceneName));
        }

        /// <summary>
        /// This stub accepts unloading the last loaded scene and leaves no active scene (see
        /// Unload), whereas Unity logs that unloading the last loaded scene is not supported and
        /// returns null.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded || scene.data == dontDestroyScene)
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            PendingOperation p = new PendingOperation();
            p.op = new AsyncOperation();
            p.unload = scene.data;
            pending.Add(p);
            return p.op;
        }

        // Called once per frame by the loop: operations run in order; one held by allowSceneActivation waits at 0.9
        // and holds the ones after it.
        internal static void ProcessOperations()
        {
            while (pending.Count > 0)
            {
                PendingOperation p = pending[0];
                if (p.unload != null)
                {
                    pending.RemoveAt(0);
                    Unload(p.unload);
                    p.op.Complete();
                    continue;
                }
                if (!p.op.allowSceneActivation)
                {
                    p.op.progressValue = 0.9f;
                    return;
                }
                pending.RemoveAt(0);
                Build(p.name, p.mode);
                p.op.Complete();
            }
        }

        // Builds a registered scene now: its objects wake once the builder returns.
        internal static void Build(string name, LoadSceneMode mode)
        {
            Action builder;
            if (!builders.TryGetValue(name, out builder))
            {
                throw new ArgumentException("Scene '" + name + "' is not registered");
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData s in loaded.ToArray())
                {
                    Unload(s);
                }
            }
            SceneData scene = new SceneData(name);
            scene.loaded = true;
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single || active == null)
            {
                SetActive(scene);
            }
            SceneData previous = building;
            building = scene;
            Engine.BeginDeferredWake();
            try
            {
                builder();
            }
            finally
            {
                building = previous;
                Engine.EndDeferredWake();
            }
            if (sceneLoaded != null)
            {
                sceneLoaded(new Scene(scene), mode);
            }
        }

        private static void Unload(SceneData scene)
        {
            if (!scene.loaded)
            {
                return;
            }
            List<GameObject> doomed = new List<GameObject>();
            foreach (GameObject g in Object.AllLive<GameObject>())
            {
                if (g.sceneData == scene && g.transform.parent == null)
                {
                    doomed.Add(g);
                }
            }
            foreach (GameObject g in doomed)
            {
                Engine.DestroyNow(g);
            }
            foreach (GameObject g in Object.AllLive<GameObject>())
            {
                if (g.sceneData == scene)
                {
                    doomed.Add(g);
                }
            }
            foreach (GameObject g in doomed)
            {
                Engine.DestroyNow(g);
            }
            scene.loaded = false;
            loaded.Remove(scene);
            if (active == scene)
            {
                SetActive(loaded.Count > 0 ? loaded[0] : null);
            }
            if (sceneUnloaded != null)
            {
                sceneUnloaded(new Scene(scene));
            }
        }
    }
}
