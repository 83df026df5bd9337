/*
 * Caches leaderboard entries per track and car class. A dictionary serves lookups, and a
 * serialized list mirrors it for persistence. Init rebuilds the dictionary from the list after
 * loading. Set updates the dictionary, rebuilds the whole list from it and asks CacheService to
 * save. Keys have the form "{trackId}-{carClass}", and the track defaults to the one selected in
 * BiomesManager.
 */
using System.Collections.Generic;
using DRIVE.PlayFab.Core;
using DRIVE.PlayFab.Services.Leaderboards;
using DRIVE.TrackPaths.Configs;
using UnityEngine;
using DRIVE.Managers;

namespace DRIVE.PlayFab.Services.Cache
{
    [System.Serializable]
    public class LeaderboardsCache
    {
        /// <summary>
        /// The list exists because Unity's serializer does not store Dictionary fields.
        /// </summary>
        [SerializeField] List<LeaderboardClassData> leaderboards = new List<LeaderboardClassData>();
        Dictionary<string, List<PFLeaderboardEntryData>> trackClassLeaderboards = new Dictionary<string, List<PFLeaderboardEntryData>>();
        /// <summary>
        /// Init
        /// </summary>
        public void Init()
        {
            if (trackClassLeaderboards == null)
            {
                trackClassLeaderboards = new Dictionary<string, List<PFLeaderboardEntryData>>();
            }
            if (leaderboards == null)
            {
                leaderboards = new List<LeaderboardClassData>();
            }

            foreach (var leaderboardClassData in leaderboards)
            {
                // Add throws on a duplicate key. A list with a repeated id, or a second Init call
                // on the same instance, raises ArgumentException.
                trackClassLeaderboards.Add(leaderboardClassData.leaderboardId, leaderboardClassData.entries);
            }
        }

        /// <summary>
        /// Checks if LeaderboardClassData for the provided track and class type was cached.
        /// </summary>
        public bool Has(string carClass, TrackPathDefinition trackPathDefinition = null)
        {
            var trackId = trackPathDefinition == null ? BiomesManager.Get.SelectedTrack.SelectedTrackDefinition.id : trackPathDefinition.id;
            return trackClassLeaderboards.ContainsKey(GetLeaderboardCacheKey(trackId, carClass));
        }

        /// <summary>
        /// Gets cached entries for the provided track and class type.
        /// </summary>
        public List<PFLeaderboardEntryData> Get(string carClass, TrackPathDefinition trackPathDefinition = null)
        {
            var trackId = trackPathDefinition == null ? BiomesManager.Get.SelectedTrack.SelectedTrackDefinition.id : trackPathDefinition.id;
            // The indexer throws KeyNotFoundException for an uncached key, so call Has first.
            return trackClassLeaderboards[GetLeaderboardCacheKey(trackId, carClass)];
        }

        /// <summary>
        /// Sets provided entries to LeaderboardClassData for the provided track and class type.
        /// </summary>
        public void Set(string carClass, List<PFLeaderboardEntryData> entries, TrackPathDefinition trackPathDefinition = null)
        {
            var trackId = trackPathDefinition == null ? BiomesManager.Get.SelectedTrack.SelectedTrackDefinition.id : trackPathDefinition.id;
            var cacheKey = GetLeaderboardCacheKey(trackId, carClass);
            // Replaces any earlier entries for the key. The list is stored by reference, not
            // copied.
            trackClassLeaderboards[cacheKey] = entries;

            // Rebuilding the list from the dictionary keeps the saved data in step with it.
            leaderboards.Clear();
            foreach (var classLeaderboard in trackClassLeaderboards.Keys)
            {
                leaderboards.Add(new LeaderboardClassData() { leaderboardId = classLeaderboard, entries = trackClassLeaderboards[classLeaderboard] });
            }
            PFService.Get<CacheService>().SaveCacheData();
            Debug.LogError("[PlayFab] Saving cached leaderboards");
        }

        /// <summary>
        /// Gets appropriate leaderboard cache key.
        /// </summary>
        string GetLeaderboardCacheKey(string trackId, string carClass)
        {
            // For example, track "forest01" and class "a" give the key "forest01-a".
            return $"{trackId}-{carClass}";
        }
    }

    [System.Serializable]
    public class LeaderboardClassData
    {
        public string leaderboardId;
        public List<PFLeaderboardEntryData> entries;
    }
}
