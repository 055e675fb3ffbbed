// Stand-in for the engine's scene management: there are no scene files, so the program registers each scene as a
// builder of its root objects. LoadScene destroys what is not kept (DontDestroyOnLoad) and builds the named scene.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal int handle;
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded => handle != 0 && (SceneManager.loaded.Contains(handle) || handle == SceneManager.dontDestroyScene.handle);
        public bool IsValid() => handle != 0;
        public int rootCount => GetRootGameObjects().Length;
        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return GameObject.all.Where(g => g != null && g.transform.parent == null && g.scene.handle == h).ToArray();
        }
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public override bool Equals(object o) => o is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        static readonly List<(string name, Action build)> registered = new List<(string, Action)>();
        internal static readonly HashSet<int> loaded = new HashSet<int>();
        static int nextHandle = 2;
        static Scene active = new Scene { handle = 1, name = "Untitled", buildIndex = -1 };
        internal static readonly Scene dontDestroyScene = new Scene { handle = -1, name = "DontDestroyOnLoad", buildIndex = -1 };

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;
        public static int sceneCountInBuildSettings => registered.Count;

        static SceneManager() { loaded.Add(1); }

        /// <summary> Registers a scene under its name: the builder creates its root objects. Its build index is the registration order. </summary>
        public static void Do_RegisterScene(string name, Action build)
        {
            registered.RemoveAll(r => r.name == name);
            registered.Add((name, build));
        }

        internal static bool is_registered(string name) => registered.Exists(r => r.name == name);
        public static Scene GetActiveScene() => active;
        /// <summary>
        /// Only the active scene is found by name in this stub. Unity searches all loaded scenes,
        /// so an additively loaded scene here gives an invalid default Scene.
        /// </summary>
        public static Scene GetSceneByName(string name) => active.name == name ? active : default;

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => LoadScene(registered[sceneBuildIndex].name, mode);
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            int index = registered.FindIndex(r => r.name == sceneName);
            // An unregistered name throws here, where Unity logs an error and loads nothing.
            if (index < 0) throw new ArgumentException($"Scene '{sceneName}' couldn't be loaded because it has not been registered.");
            // Outside a frame the stub loads at once. Unity always finishes a LoadScene on the
            // next frame.
            if (EngineLoop.inFrame) EngineLoop.pendingSceneLoad = () => load(index, mode);
            else load(index, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            AsyncOperation op = new AsyncOperation();
            EngineLoop.Do_OnNextFrame(() => { LoadScene(sceneName, mode); EngineLoop.Do_OnNextFrame(op.Do_Complete); });
            return op;
        }

        /// <summary> After the engine is reset (tests): a fresh untitled scene is active, announced as a load is. </summary>
        internal static void on_reset()
        {
            Scene previous = active;
            loaded.Clear();
            active = new Scene { handle = nextHandle++, name = "Untitled", buildIndex = -1 };
            loaded.Add(active.handle);
            sceneUnloaded?.Invoke(previous);
            activeSceneChanged?.Invoke(previous, active);
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }

        static void load(int index, LoadSceneMode mode)
        {
            Scene previous = active;
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in GameObject.all.ToList())
                    if (go != null && go.transform.parent == null && go.scene.handle != dontDestroyScene.handle) EngineLoop.Do_DestroyNow(go);
                loaded.Clear();
                sceneUnloaded?.Invoke(previous);
            }
            Scene scene = new Scene { handle = nextHandle++, name = registered[index].name, buildIndex = index };
            loaded.Add(scene.handle);
            if (mode == LoadSceneMode.Single) active = scene;
            Time.levelLoadTime = Time.time;
            Scene wasActive = active;
            active = scene;
            registered[index].build();
            active = mode == LoadSceneMode.Single ? scene : wasActive;
            if (mode == LoadSceneMode.Single) activeSceneChanged?.Invoke(previous, scene);
            sceneLoaded?.Invoke(scene, mode);
        }
    }
}
