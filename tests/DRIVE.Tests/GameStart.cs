using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Cysharp.Threading.Tasks;
using DRIVE.Managers;
using DRIVE.Metagame;
using DRIVE.Metagame.Core;
using DRIVE.PlayFab.Core;
using DRIVE.Start;
using PlayFab;
using Steamworks.StandIn;
using UnityEngine;
using UnityEngine.StandIn;

namespace DRIVE.Tests
{
    /// <summary>
    /// Starts the game as the player does (the start's boot scene) over the test's
    /// persistentDataPath, with a content folder: the repo's content/ or a test's own.
    /// </summary>
    internal static class GameStart
    {
        /// <summary>The repo's content/ folder, found upwards from the test assembly.</summary>
        public static string RepoContent => RepoFolder("content");

        /// <summary>A folder of test data under tests/DRIVE.Tests/Data/.</summary>
        public static string TestContent(string name) => Path.Combine(RepoFolder("tests"), "DRIVE.Tests", "Data", name);

        private static string RepoFolder(string name)
        {
            for (var dir = new DirectoryInfo(Path.GetDirectoryName(typeof(GameStart).Assembly.Location)); dir != null; dir = dir.Parent)
            {
                if (Directory.Exists(Path.Combine(dir.FullName, "src")) && Directory.Exists(Path.Combine(dir.FullName, name)))
                {
                    return Path.Combine(dir.FullName, name);
                }
            }
            throw new DirectoryNotFoundException($"No {name}/ folder above the test assembly.");
        }

        /// <summary>Loads the boot scene, launched through Steam by the user (the game logs in to
        /// its server at boot), and runs frames until MetaFlow has initialized the managers; a
        /// later call is the game's next start over the same saves and server.</summary>
        public static void Run(string content = null, string steamUser = "Driver")
        {
            Environment.SetEnvironmentVariable(ContentDatabase.ContentPathVariable, content ?? RepoContent);
            LoadBootScene(steamUser);
            if (!EngineLoop.RunUntil(() => MetaFlow.ManagersInitialized, 600))
            {
                throw new TimeoutException("MetaFlow did not finish initializing the managers.");
            }
        }

        /// <summary>The boot scene of a new process (Insta, the managers' flag and the game's server
        /// services made afresh, the client signed out) that Steam launched for the user: its
        /// objects awake, no frame run yet.</summary>
        public static void LoadBootScene(string steamUser = "Driver")
        {
            Insta.Reset();
            typeof(MetaFlow).GetProperty(nameof(MetaFlow.ManagersInitialized)).SetValue(null, false);
            ((IDictionary)typeof(PFService).GetField("Services", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            PlayFabClientAPI.ForgetAllCredentials();
            Boot.LoadBootScene(() => SteamClientStandIn.StartLoggedIn(steamUser));
        }

        /// <summary>Presses the button at the object path, as the start's press command does, and
        /// runs a few frames.</summary>
        public static void Press(string path)
        {
            if (!Boot.Press(path, out var reason)) throw new InvalidOperationException($"Cannot press {path}: {reason}");
            EngineLoop.RunFrames(5);
        }

        /// <summary>Quits the game as the player does: OnApplicationQuit runs everywhere.</summary>
        public static void Quit()
        {
            Application.Quit();
            EngineLoop.Frame();
        }

        /// <summary>The boot scene's first managers, each on its own object as the scene holds
        /// it, and their Inits up to the presets', in MetaFlow.InitializeManagers' order.</summary>
        public static void InitPresets(string content)
        {
            Environment.SetEnvironmentVariable(ContentDatabase.ContentPathVariable, content);
            SceneObject<AddressableManager>();
            SceneObject<CarSetupsManager>();
            SceneObject<CarPresetsManager>();
            var finished = false;
            EngineLoop.Run(() => InitPresets(() => finished = true).Forget());
            if (!EngineLoop.RunUntil(() => finished, 600)) throw new TimeoutException("The presets did not load.");
        }

        private static async UniTask InitPresets(Action finished)
        {
            await AddressableManager.Get.Init();
            await CarSetupsManager.Get.resources.Init();
            await CarPresetsManager.Get.Init();
            finished();
        }

        private static void SceneObject<T>() where T : MonoBehaviour
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            go.AddComponent<T>();
            Inspector.FillHierarchy(go);
            go.SetActive(true);
        }
    }
}
