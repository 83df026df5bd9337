/*
 * Keeps a local binary snapshot of the leaderboard, stats and replay caches in the app's
 * persistent data folder, and exposes each sub-cache through its own property. Init loads the file
 * if there is one. It then makes sure CacheData and its three sub-caches exist and are
 * initialised, so the properties can be read without null checks afterwards. After login it fills
 * the stats cache from the profile service if that cache is still empty. The cache is written to
 * disk only when SaveCacheData is called.
 */
using System;
using Cysharp.Threading.Tasks;
using DRIVE.CarSetups.Definitions;
using DRIVE.CarSetups.Presets;
using DRIVE.PlayFab.Core;
using DRIVE.PlayFab.Services.Authentication;
using DRIVE.PlayFab.Services.Leaderboards;
using DRIVE.PlayFab.Services.Profile;
using DRIVE.PlayFab.Services.Replays;
using DRIVE.TrackPaths.Configs;
using PlayFab;
using PlayFab.ClientModels;
using Sirenix.Serialization;
using UnityEngine;
using File = System.IO.File;

namespace DRIVE.PlayFab.Services.Cache
{
    public class CacheService : PFService
    {
        /// <summary>
        /// Serialised as one value by the Odin serializer. Init must run after construction or
        /// deserialization, because any of the three fields can be null at that point.
        /// </summary>
        [Serializable]
        public class CacheData
        {
            public LeaderboardsCache leaderboards;
            public StatsCache stats;
            public ReplaysCache replays;

            public void Init()
            {
                leaderboards ??= new LeaderboardsCache();
                stats ??= new StatsCache();
                replays ??= new ReplaysCache();
                
                leaderboards.Init();
                stats.Init();
                replays.Init();
            }
        }
        
        /// <summary>
        /// Null until LoadCacheData or Init assigns it, and the public sub-cache properties
        /// dereference it directly.
        /// </summary>
        private CacheData cache;
        public LeaderboardsCache Leaderboards => cache.leaderboards;
        public StatsCache Stats => cache.stats;
        public ReplaysCache Replays => cache.replays;
        
        /// <summary>
        /// Resolves to &lt;persistentDataPath&gt;/data/playfab-cache.
        /// </summary>
        private string CacheFilePath => FolderPath + "playfab-cache";
        private static string FolderPath => Application.persistentDataPath + "/data/";
        
        private ProfileService Profile { get; set; }
        private AuthService Auth { get; set; }

        public override async UniTask Init()
        {
            await base.Init();
            
            // Loading has to come before the fallback below so that a saved cache takes precedence
            // over a fresh one. A missing folder, a missing file or a failed read leaves cache
            // unchanged.
            await LoadCacheData();

            cache ??= new CacheData();
            cache.Init();

            Profile = Get<ProfileService>();
            Auth = Get<AuthService>();
            Auth.OnLoginEvent += OnLoginSuccess;
        }

        private async void OnLoginSuccess(LoginResult result)
        {
            // Stat ids are requested only while the stats cache is empty, so stats already
            // restored from the file skip the request.
            if (Stats.IsEmpty())
            {
                try
                {
                    var statsResult = await Profile.GetUserStatIds();
                    Stats.Set(statsResult?.Characters);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }

        public void SaveCacheData()
        {
            byte[] serializedData = SerializationUtility.SerializeValue(cache, DataFormat.Binary);

            if (!System.IO.Directory.Exists(FolderPath))
            {
                System.IO.Directory.CreateDirectory(FolderPath ?? "");
            }

            File.WriteAllBytes(CacheFilePath, serializedData);
        }

        public async UniTask LoadCacheData()
        {
            if (!System.IO.Directory.Exists(FolderPath))
            {
                return;
            }

            if (File.Exists(CacheFilePath))
            {
                try
                {
                    byte[] serializedData = await File.ReadAllBytesAsync(CacheFilePath);
                    // A null deserialization result is replaced by an empty CacheData, and Init
                    // then creates its sub-caches.
                    cache = SerializationUtility.DeserializeValue<CacheData>(serializedData, DataFormat.Binary) ?? new CacheData();
                }
                catch (Exception ex)
                {
                    Debug.LogError("An error occurred while loading cache data: " + ex.Message);
                }
            }
        }

        private void CleanCacheData()
        {
            if (File.Exists(CacheFilePath))
            {
                File.Delete(CacheFilePath);
            }

            cache = new CacheData();
            cache.Init();
        }
    }
}
