using System;
using System.Collections.Generic;
using System.Linq;
using DRIVE.IntroOutro;
using DRIVE.Managers;
using DRIVE.Metagame;
using DRIVE.PhotoMode;
using DRIVE.StoreSDKWrapper;
using DRIVE.UI.Core;
using DRIVE.UI.Navigation.Glyphs.Core;
using DRIVE.UI.Windows.Gameplay;
using DRIVE.Utils.UI;
using Rewired.Integration.UnityUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace DRIVE.Start
{
    /// <summary>
    /// The boot scene, made as the player would load it: the game's flow (MetaFlow), the managers
    /// whose inspector references the menus read, the UI root with the UIManager and one object
    /// per window, and the event system. The repo holds no scenes, so every serialized field gets
    /// what an unedited inspector gives it; each window starts hidden.
    /// </summary>
    public static class Boot
    {
        /// <summary>The managers of the boot scene.</summary>
        private static readonly Type[] managers =
        {
            typeof(AddressableManager), typeof(CarSetupsManager), typeof(CarPresetsManager), typeof(BiomesManager),
            typeof(CareerManager), typeof(DiscordManager), typeof(EconomyManager), typeof(RemoteConfigManager),
            typeof(SoundManager), typeof(StoreManager), typeof(CarPreviewRenderManager), typeof(RewiredGlyphManager),
            typeof(ScreenTransition), typeof(MenuMusic), typeof(PlayFabManager),
        };

        /// <summary>Starts the player: an empty engine, the boot scene's objects, then their
        /// Awake and OnEnable. The server's manager logs in through Steam as it wakes, so outside
        /// Steam the game quits here; a test has its Steam stand-in running through
        /// beforeSceneWakes, which runs on the empty engine.</summary>
        public static void LoadBootScene(Action beforeSceneWakes = null)
        {
            EngineLoop.Reset("Boot");
            beforeSceneWakes?.Invoke();
            var game = typeof(MetaFlow).Assembly;
            EngineLoop.RunInitializeOnLoadMethods(game, RuntimeInitializeLoadType.SubsystemRegistration,
                RuntimeInitializeLoadType.AfterAssembliesLoaded, RuntimeInitializeLoadType.BeforeSplashScreen,
                RuntimeInitializeLoadType.BeforeSceneLoad);

            var roots = new List<GameObject>
            {
                SceneObject("MetaFlow", typeof(MetaFlow)),
                SceneObject("Managers"),
                SceneObject("EventSystem", typeof(EventSystem), typeof(RewiredStandaloneInputModule)),
                SceneObject("UI", typeof(RectTransform), typeof(Canvas), typeof(UIManager)),
            };
            foreach (var type in managers)
            {
                SceneObject(type.Name, type).transform.SetParent(roots[1].transform, false);
            }
            foreach (var type in WindowTypes(game))
            {
                var window = SceneObject(type.Name, typeof(RectTransform), typeof(UIWindow), type);
                window.transform.SetParent(roots[3].transform, false);
            }

            foreach (var child in roots.SelectMany(r => r.GetComponentsInChildren<Transform>(true)).Where(t => t.parent != null))
            {
                child.gameObject.SetActive(true);
            }
            foreach (var root in roots) Inspector.FillHierarchy(root);
            foreach (var window in roots[3].GetComponentsInChildren<UIWindow>(true))
            {
                window.canvasObject.gameObject.SetActive(false);
            }
            foreach (var root in roots) root.SetActive(true);

            EngineLoop.RunInitializeOnLoadMethods(game, RuntimeInitializeLoadType.AfterSceneLoad);
        }

        /// <summary>The race scene's windows: they hold references to the race's objects (the
        /// race screen runs itself standalone when its scene is opened alone; the intro shows its
        /// canvas when it wakes, as the stage appears), so they are not in the boot scene.</summary>
        private static readonly Type[] raceSceneWindows = { typeof(GameplayWindow), typeof(PhotoModeWindow), typeof(IntroWindow) };

        /// <summary>Every screen class of the game (the non-generic ScreenSingleton subclasses) but
        /// the race scene's.</summary>
        private static IEnumerable<Type> WindowTypes(System.Reflection.Assembly game)
        {
            return game.GetTypes()
                .Where(t => !t.IsAbstract && !t.IsGenericType && typeof(IScreenSingleton).IsAssignableFrom(t)
                            && typeof(MonoBehaviour).IsAssignableFrom(t) && !raceSceneWindows.Contains(t))
                .OrderBy(t => t.Name);
        }

        /// <summary>An inactive root object, so that no message runs before its fields are in place.</summary>
        private static GameObject SceneObject(string name, params Type[] components)
        {
            var go = new GameObject(name, components.Where(t => t == typeof(RectTransform)).ToArray());
            go.SetActive(false);
            foreach (var type in components.Where(t => t != typeof(RectTransform))) go.AddComponent(type);
            return go;
        }

        /// <summary>The object whose hierarchy path ends with the given path, e.g.
        /// "HomeWindow/settingsButton"; active objects first.</summary>
        public static GameObject Find(string path)
        {
            var parts = path.Trim('/').Split('/');
            var candidates = SceneManagementRoots()
                .SelectMany(r => r.GetComponentsInChildren<Transform>(true))
                .Where(t => EndsWith(t, parts))
                .Select(t => t.gameObject)
                .ToList();
            return candidates.FirstOrDefault(g => g.activeInHierarchy) ?? candidates.FirstOrDefault();
        }

        /// <summary>Presses the button at the path, as a click does; false with the reason when it
        /// can't be pressed.</summary>
        public static bool Press(string path, out string reason)
        {
            var go = Find(path);
            var button = go != null ? go.GetComponent<Button>() : null;
            reason = go == null ? "no such object" : button == null ? "not a button" : !go.activeInHierarchy ? "not active"
                : !button.IsInteractable() ? "not interactable" : null;
            if (reason != null) return false;
            button.OnPointerClick(new PointerEventData(EventSystem.current));
            return true;
        }

        private static bool EndsWith(Transform t, string[] parts)
        {
            for (var i = parts.Length - 1; i >= 0; i--, t = t.parent)
            {
                if (t == null || t.name != parts[i]) return false;
            }
            return true;
        }

        private static IEnumerable<GameObject> SceneManagementRoots()
        {
            var roots = new List<GameObject>();
            for (var i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; i++)
            {
                roots.AddRange(UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).GetRootGameObjects());
            }
            return roots;
        }
    }
}
