using System;
using System.Collections.Generic;
using System.IO;
using Cysharp.Threading.Tasks;
using DRIVE.Managers;
using DRIVE.TrackPaths.Configs;
using UnityEngine;
using UnityEngine.StandIn;

namespace DRIVE.Tests.Data
{
    /// <summary>
    /// The managers as the boot scene holds them: each on its own object, its serialized fields
    /// what an unedited inspector gives, and the content read from the repo's content/ folder.
    /// </summary>
    internal static class BootManagers
    {
        /// <summary>The repo's content/ folder, found upwards from the test assembly.</summary>
        public static string RepoContent
        {
            get
            {
                var dir = new DirectoryInfo(Path.GetDirectoryName(typeof(BootManagers).Assembly.Location));
                for (; dir != null; dir = dir.Parent)
                {
                    var content = Path.Combine(dir.FullName, "content");
                    if (Directory.Exists(content) && Directory.Exists(Path.Combine(dir.FullName, "src"))) return content;
                }
                throw new DirectoryNotFoundException("No content/ folder above the test assembly.");
            }
        }

        /// <summary>Points the asset database at the repo's content/ folder.</summary>
        public static void UseRepoContent() => Environment.SetEnvironmentVariable(ContentDatabase.ContentPathVariable, RepoContent);

        /// <summary>A manager on its own object: added inactive, filled as an unedited inspector
        /// fills it, then activated (Awake, OnEnable), as a scene load does.</summary>
        public static T Add<T>(Action<T> sceneData = null) where T : MonoBehaviour
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            var manager = go.AddComponent<T>();
            sceneData?.Invoke(manager);
            Inspector.FillHierarchy(go);
            go.SetActive(true);
            return manager;
        }

        /// <summary>The boot scene's managers that MetaFlow.InitializeManagers starts.</summary>
        public static void AddAll()
        {
            Add<AddressableManager>();
            Add<CarSetupsManager>();
            Add<CarPresetsManager>();
            Add<BiomesManager>(m => m.biomes = Biomes());
            Add<CareerManager>();
            Add<DiscordManager>();
            Add<EconomyManager>();
        }

        /// <summary>What the boot scene's BiomesManager holds (scene data, not an asset): one
        /// region with content's track.</summary>
        public static List<BiomesManager.BiomeConfig> Biomes() => new List<BiomesManager.BiomeConfig>
        {
            new BiomesManager.BiomeConfig
            {
                biomeType = BiomesManager.BiomeEnum.Holzberg,
                tracks = new List<BiomesManager.TrackConfig>
                {
                    new BiomesManager.TrackConfig { normalDefinition = Resources.Load<TrackPathDefinition>("tracks/Track01") },
                },
            },
        };

        /// <summary>The managers' Inits in MetaFlow.InitializeManagers' order, run on the frame
        /// loop until they all finish; an exception from one of them is thrown here.</summary>
        public static void Init()
        {
            var finished = false;
            Exception error = null;
            EngineLoop.Run(() => InitAll(() => finished = true, e => error = e).Forget());
            EngineLoop.RunUntil(() => finished || error != null, 600);
            if (error != null) throw new Exception("A manager's Init failed", error);
            if (!finished) throw new TimeoutException("The managers' Inits did not finish.");
        }

        private static async UniTask InitAll(Action finished, Action<Exception> failed)
        {
            try
            {
                await AddressableManager.Get.Init();
                await CarSetupsManager.Get.resources.Init();
                await CarPresetsManager.Get.Init();
                await CarSetupsManager.Get.Init();
                await BiomesManager.Get.Init();
                await CareerManager.Get.Init();
                await DiscordManager.Get.Init();
                await EconomyManager.Get.Init();
                finished();
            }
            catch (Exception e)
            {
                failed(e);
            }
        }
    }
}
