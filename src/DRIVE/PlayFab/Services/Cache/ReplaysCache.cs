/*
 * Caches downloaded replay file paths with their leaderboard entry, keyed by PFService.GetSaveKey
 * as "{trackId}-{characterId}". A dictionary serves lookups, and a serialized list mirrors it for
 * saving. Set writes to both and saves through CacheService.
 */
using System.Collections.Generic;
using System.IO;
using DRIVE.CarSetups.Core;
using DRIVE.PlayFab.Core;
using DRIVE.PlayFab.Services.Leaderboards;
using DRIVE.TrackPaths.Configs;
using UnityEngine;

namespace DRIVE.PlayFab.Services.Cache
{

    [System.Serializable]
    public class ReplaysCache
    {
        [SerializeField] List<ReplayCacheEntries> replayEntries = new List<ReplayCacheEntries>();
        Dictionary<string, ReplayCacheData> replays = new Dictionary<string, ReplayCacheData>();

        /// <summary>
        /// Init
        /// </summary>
        public void Init()
        {
            // Rebuilds only when the dictionary is null or empty, so repeated Init calls do not
            // re-add keys.
            if (replays == null || replays.Count == 0)
            {
                if (replayEntries == null)
                {
                    replayEntries = new List<ReplayCacheEntries>();
                }
                if (replays == null)
                {
                    replays = new Dictionary<string, ReplayCacheData>();
                }
                foreach (var replayEntry in replayEntries)
                {
                    // Add throws if the saved list holds two entries with the same key.
                    replays.Add(replayEntry.saveKey, replayEntry.data);
                }
            }
        }

        /// <summary>
        /// Checks if CacheEntry was cached for provided CharacterID
        /// </summary>
        public bool Has(string characterId, TrackPathDefinition trackPathDefinition = null)
        {
            // With no track given, the key uses the track selected in BiomesManager.
            return replays.ContainsKey(PFService.GetSaveKey(characterId, trackPathDefinition));
        }
        
        /// <summary>
        /// Gets CacheEntry for provided CharacterID
        /// </summary>
        public ReplayCacheData Get(string characterId, TrackPathDefinition trackPathDefinition = null)
        {
            // Throws KeyNotFoundException when nothing is cached, so call Has first.
            return replays[PFService.GetSaveKey(characterId, trackPathDefinition)];
        }

        /// <summary>
        /// Sets provided cache entry under its save key.
        /// </summary>
        public void Set(ReplayCacheEntries cacheEntry)
        {
            replays[cacheEntry.saveKey] = cacheEntry.data;
            // Removing before adding keeps at most one list entry per key.
            replayEntries.RemoveAll(x => x.saveKey == cacheEntry.saveKey);
            replayEntries.Add(cacheEntry);
            PFService.Get<CacheService>().SaveCacheData();
            Debug.LogError("[PlayFab] Saving cached replays filePaths");
        }
    }

    [System.Serializable]
    public class ReplayCacheEntries
    {
        public string saveKey;
        public ReplayCacheData data;
    }

    [System.Serializable]
    public class ReplayCacheData
    {
        public string replayFilePath;
        public PFLeaderboardEntryData leaderboardEntryData;

        public bool IsAvailable()
        {
            // True only when a path is set, that file still exists on disk and the entry data is
            // present. A cached entry whose file was deleted returns false.
            return !string.IsNullOrEmpty(replayFilePath) && File.Exists(replayFilePath) && leaderboardEntryData != null;
        }
    }
}
