using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DRIVE.Utils
{
    /// <summary>
    /// One instance per T is shared through Get. Later duplicates destroy themselves in Awake. If
    /// none exists, Get creates one unless the type carries a DisableAdHocCreation attribute.
    /// </summary>
    [DisallowMultipleComponent]
    public abstract class MonoBehaviourSingleton<T> : MonoBehaviour, IMonoBehaviourSingleton where T : MonoBehaviourSingleton<T>
    {
        /// <summary>
        /// A null item with notFound false means a scene was skipped as unloaded.
        /// </summary>
        private struct FindResult
        {
            public T item;
            public bool notFound;
        }


        /// <summary>
        /// Static fields exist per closed generic type, so each T keeps its own instance and flag.
        /// </summary>
        private static T instance = null;
        private static bool isInitialized = false;
        private bool wasInstanceDestroyed = false;

        /// <summary>
        /// Override this method to execute code on initialization of this singleton instance 
        /// - of which is only executed once, not matter how many instances there are.
        /// </summary>
        protected virtual void OnInitializeInstance() { }


        #region Unity Messages

        /// <summary>
        /// ResetSingleton only acts when this object is the current instance.
        /// </summary>
        protected virtual void OnEnable()
        {
            // Reset to accomodate for disabled domain reload.
            if (!isInitialized) ResetSingleton();
        }

        public virtual void Awake()
        {
            // Destroy any instance that is not self
            if (instance != null && instance != this)
            {
                // Outside play mode the duplicate is kept but still skips initialization.
                if (Application.isPlaying)
                {
                    Debug.Log($"Singleton instance for {typeof(T).Name} already exists. Destroying new candidate.", instance.gameObject);

                    Destroy(gameObject);
                }
                return;
            }

            // Initialize as we have no instance
            ResetSingleton();
            // The scene search may pick an earlier object rather than this one.
            InitializeInstance();
        }

        #endregion
        // ^ Unity Messages

        public bool WasInstanceDestroyed => wasInstanceDestroyed;
        /// <summary>
        /// Returns the shared instance's object, not necessarily this component's.
        /// </summary>
        public GameObject GameObject => instance == null ? null : instance.gameObject;
        public void ResetSingleton()
        {
            // Only the current instance may clear shared state.
            if (instance != this)
            {
                return;
            }

            AllMonoBehaviourSingletons.Singletons.Remove(instance);

            instance = null;
            isInitialized = false;

            wasInstanceDestroyed = false;
        }

        #region Singleton
        /// <summary>
        /// Searches again on every access until an instance is found. Returns null when none exists
        /// and ad hoc creation is disabled.
        /// </summary>
        public static T Get
        {
            get
            {
                if (!isInitialized)
                {
                    InitializeInstance();
                }

                return instance;
            }
        }
        private static void InitializeInstance()
        {
            var findResult = _FindInAllScenes();

            if (findResult.notFound)
            {
                var componentType = typeof(T);

                // Do not create a new instance if creation is disabled on this type.
                if (componentType.GetCustomAttribute<DisableAdHocCreationAttribute>() != null)
                {
                    Debug.LogWarning(
                        $"Missing single instance of {componentType.Name} on the scene. Ad hoc creation is disabled.");
                    return;
                }

                // Adding the component here runs its Awake before this assignment completes.
                instance = new GameObject(componentType.Name, componentType).GetComponent<T>();

                Debug.LogWarning(
                    $"Missing single instance of {componentType.Name} on the scene. Creating one.");
                // Its Awake has already initialized it.
                if (isInitialized) return;
            }
            // Do not create a new instance if we already have one found!
            else
                instance = findResult.item == null
                    ? FindObjectOfType<T>()
                    : findResult.item;

            // If we still don't have an instance, quit out, we tried to initialize but couldn't
            if (instance == null) { return; }

            Debug.Log(
                $"Initialized instance of {typeof(T).Name} singleton with {instance.name}",
                instance);

            isInitialized = true;

            AllMonoBehaviourSingletons.Singletons.Add(instance);
            instance.OnInitializeInstance();
        }

        /// <summary>
        /// Returns the first live match across loaded scenes. notFound is true only if every scene
        /// was searched without a match, or the search threw.
        /// </summary>
        private static FindResult _FindInAllScenes()
        {
            try
            {
                // Cache as `Find` established no instance is in hierarchy 
                // unless it's not found - it returns `new MonobehaviorSingelton<T>{notFound = true}
                var all_found = true;

                // Flag (Dirty) hack to determine if object was not found
                for (var i = 0; i < SceneManager.sceneCount; i++)
                {

                    var it = _FindInScene(SceneManager.GetSceneAt(i));
                    if (it.item != null) return it;

                    all_found &= it.notFound;
                }

                return new FindResult { notFound = all_found };
            }
            catch { return new FindResult { notFound = true }; }
        }

        private static FindResult _FindInScene(Scene scene)
        {
            // Reporting notFound false keeps an unloaded scene from counting as a confirmed miss.
            if (!scene.isLoaded)
                return new FindResult { notFound = false };

            foreach (var rootObj in scene.GetRootGameObjects())
            {
                var found = _FindInHierarchy(rootObj.transform);
                if (found != null) return new FindResult { item = found };
            }

            return new FindResult { notFound = true };
        }

        /// <summary>
        /// Depth-first, parent before children. Components flagged as destroyed are skipped.
        /// </summary>
        private static T _FindInHierarchy(Transform transform)
        {
            // Check on Found Object
            var comp = transform.GetComponent<T>();
            // If Found is New or Currently marked as Destroyed - we will look for another one
            if (comp != null && !comp.WasInstanceDestroyed) return comp;

            // Traverse to Children
            for (var i = 0; i < transform.childCount; i++)
            {
                comp = _FindInHierarchy(transform.GetChild(i));
                if (comp != null) return comp;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// True only between successful initialization and a reset or destroy.
        /// </summary>
        public static bool HasInstance => isInitialized;

        // protect against quirk that OnDestroy is called even if Awake doesn't actually create a singleton
        // https://forum.unity.com/threads/onapplicationquit-cannot-access-gameobject-during-destroy-unityengine-monobehaviour-instanceid.74514/
        private void OnApplicationQuit()
        {
            Destroy();
        }

        protected virtual void OnDestroy()
        {
            Destroy();
        }
        /// <summary>
        /// The destroyed flag keeps the hierarchy search from returning this component while it
        /// awaits destruction.
        /// </summary>
        public void Destroy()
        {
            if (instance != this)
            {
                return;
            }

            AllMonoBehaviourSingletons.Singletons.Remove(instance);

            isInitialized = false;
            instance = null;
            wasInstanceDestroyed = true;
        }
    }
}
