// Stand-in for Unity's UnityEngine.SceneManagement: loaded scenes and their root objects. The
// repo holds no scenes, so a scene that is loaded by name starts empty.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    public enum UnloadSceneOptions
    {
        None = 0,
        UnloadAllEmbeddedSceneObjects = 1,
    }

    public partial struct Scene : IEquatable<Scene>
    {
        internal readonly SceneRegistry.SceneData data;

        internal Scene(SceneRegistry.SceneData data) { this.data = data; }

        public string name => data?.name;
        /// <summary>
        /// Unity gives the scene asset's real path; this stub builds one from the name alone.
        /// </summary>
        public string path => data == null ? null : $"Assets/Scenes/{data.name}.unity";
        public bool isLoaded => data != null && data.isLoaded;
        public int buildIndex => data?.buildIndex ?? -1;
        public int handle => data?.handle ?? 0;
        public bool IsValid() => data != null;

        /// <summary>Throws ArgumentException for a scene that is not loaded, as Unity does.</summary>
        public GameObject[] GetRootGameObjects()
        {
            if (!isLoaded) throw new ArgumentException("The scene is not loaded.");
            return data.roots.Where(g => !g.isDestroyed).ToArray();
        }

        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            rootGameObjects.AddRange(GetRootGameObjects());
        }

        public static bool operator ==(Scene lhs, Scene rhs) => lhs.data == rhs.data;
        public static bool operator !=(Scene lhs, Scene rhs) => lhs.data != rhs.data;
        public bool Equals(Scene other) => data == other.data;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    public static partial class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        /// <summary>Loaded scenes; the DontDestroyOnLoad scene is not counted, as in Unity.</summary>
        public static int sceneCount => SceneRegistry.Loaded.Count;

        public static Scene GetActiveScene() => new Scene(SceneRegistry.Active);

        public static Scene GetSceneAt(int index) => new Scene(SceneRegistry.Loaded[index]);

        public static Scene GetSceneByName(string name) => new Scene(SceneRegistry.Loaded.FirstOrDefault(s => s.name == name));

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            var previous = GetActiveScene();
            SceneRegistry.Active = scene.data;
            activeSceneChanged?.Invoke(previous, scene);
            return true;
        }

        /// <summary>
        /// Loads at once here, and any name makes an empty scene. Unity completes LoadScene only in
        /// the next frame and fails for a scene not in the build.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Load(sceneName, mode);

        /// <summary>The scene is there, empty, when the operation is done on the next frame.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var operation = new AsyncOperation();
            EngineLoop.NextFrame(() =>
            {
                Load(sceneName, mode);
                operation.Complete();
            });
            return operation;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

        public static AsyncOperation UnloadSceneAsync(string sceneName, UnloadSceneOptions options)
            => UnloadSceneAsync(GetSceneByName(sceneName), options);

        public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options = UnloadSceneOptions.None)
        {
            // Unity refuses to unload the last loaded scene; this stub lets it go and leaves no
            // scene loaded.
            if (!scene.isLoaded) return null;
            var operation = new AsyncOperation();
            EngineLoop.NextFrame(() =>
            {
                Unload(scene.data);
                operation.Complete();
            });
            return operation;
        }

        private static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var s in SceneRegistry.Loaded.ToList()) Unload(s);
            }
            var data = SceneRegistry.Create(sceneName);
            if (mode == LoadSceneMode.Single) SceneRegistry.Active = data;
            Debug.Log($"[SceneManager] Loaded scene {sceneName} ({mode})");
            sceneLoaded?.Invoke(new Scene(data), mode);
        }

        private static void Unload(SceneRegistry.SceneData data)
        {
            foreach (var root in data.roots.ToList()) Object.DestroyImmediate(root);
            data.isLoaded = false;
            SceneRegistry.Loaded.Remove(data);
            if (SceneRegistry.Active == data) SceneRegistry.Active = SceneRegistry.Loaded.FirstOrDefault();
            sceneUnloaded?.Invoke(new Scene(data));
        }

        internal static void ResetEvents()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }
    }
}

namespace UnityEngine.StandIn
{
    using UnityEngine.SceneManagement;

    /// <summary>The loaded scenes and the root objects of each, in order.</summary>
    public static class SceneRegistry
    {
        public class SceneData
        {
            public string name;
            public int handle;
            public int buildIndex = -1;
            public bool isLoaded = true;
            public readonly List<GameObject> roots = new List<GameObject>();
        }

        private static int nextHandle = 1;

        internal static readonly List<SceneData> Loaded = new List<SceneData>();
        internal static SceneData DontDestroyOnLoadScene = new SceneData { name = "DontDestroyOnLoad" };
        internal static SceneData Active;

        internal static SceneData Create(string name)
        {
            var data = new SceneData { name = name, handle = nextHandle++, buildIndex = Loaded.Count };
            Loaded.Add(data);
            Active ??= data;
            return data;
        }

        internal static void AddRoot(GameObject go, SceneData scene)
        {
            scene ??= Active ?? Create("Untitled");
            go.sceneData = scene;
            scene.roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            go.sceneData?.roots.RemoveRef(go);
        }

        internal static void SetRootIndex(GameObject go, int index)
        {
            var roots = go.sceneData?.roots;
            if (roots == null) return;
            roots.RemoveRef(go);
            roots.Insert(Mathf.Clamp(index, 0, roots.Count), go);
        }

        internal static void MoveToDontDestroyOnLoad(GameObject root)
        {
            if (root.transform.parent != null) return;
            RemoveRoot(root);
            AddRoot(root, DontDestroyOnLoadScene);
        }

        /// <summary>Root objects of every loaded scene, then of the DontDestroyOnLoad scene.</summary>
        internal static IEnumerable<GameObject> AllRoots()
            => Loaded.SelectMany(s => s.roots).Concat(DontDestroyOnLoadScene.roots).Where(g => !g.isDestroyed).ToList();

        internal static IEnumerable<Component> FindComponents(Type type, bool includeInactive)
            => AllRoots().SelectMany(r => r.EnumerateChildren(includeInactive)).SelectMany(g => g.GetComponents(type));

        internal static void Reset(string firstSceneName)
        {
            foreach (var root in AllRoots()) Object.DestroyImmediate(root);
            Loaded.Clear();
            DontDestroyOnLoadScene = new SceneData { name = "DontDestroyOnLoad" };
            Active = null;
            SceneManager.ResetEvents();
            Create(firstSceneName);
        }
    }
}
