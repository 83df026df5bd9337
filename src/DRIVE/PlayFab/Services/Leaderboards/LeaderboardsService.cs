/*
 * Builds leaderboard requests for a track, biome and car class, and performs score uploads that
 * first push the local replay file. When no track definition or biome config is passed, every
 * method uses BiomesManager's current selection instead. The statistic id is the biome key, track
 * id and "score" joined by dots. Fetched pages are stored in the cache service, and the player's
 * character id for a class is read from the cached stats. An upload returns false when no local
 * replay exists; otherwise the replay goes up first so its file id and url can be embedded in the
 * entry details.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using DRIVE.CarSetups.Core;
using DRIVE.CarSetups.Definitions;
using DRIVE.CarSetups.Presets;
using DRIVE.Managers;
using DRIVE.PlayFab.Core;
using DRIVE.PlayFab.Services.Cache;
using DRIVE.PlayFab.Services.Profile;
using DRIVE.PlayFab.Services.Replays;
using DRIVE.PlayFab.Utils;
using DRIVE.TrackPaths.Configs;
using DRIVE.Utils;
using Sirenix.Utilities;
using UnityEngine;

namespace DRIVE.PlayFab.Services.Leaderboards
{
    /// <summary>
    /// Shape of one leaderboard row as returned by the cloud functions; Data holds the per-entry
    /// details.
    /// </summary>
    [Serializable]
    public class PFLeaderboardEntryData
    {
        public string PlayerId;
        public string PlayerName;
        public string StatId;
        public string ClassType;
        public int Position;
        public int Score;
        public PFEntryDetailsData Data;
    }

    [Serializable]
    public class PFEntryDetailsData
    {
        public string TeamName;
        public string CarName;
        public string Preset;
        public string Parts;
        public string ugcFileId;
        public string ugcFileUrl;

        public PFEntryDetailsData()
        {
            
        }

        public PFEntryDetailsData(PresetConfig presetConfig, ReplayFileData fileData = null)
        {
            // With a null presetConfig, CarName, Preset and Parts stay null, but TeamName is still
            // read from the latest selected team.
            CarName = presetConfig?.carSetupDefinition.carName.ToLower();
            Preset = presetConfig?.CastToString();
            // Part ids are joined with semicolons; for example, parts A, B and C become "A;B;C".
            Parts = presetConfig != null ? string.Join(";", presetConfig.equippedParts.Select(p => p.ID)) : null;
            TeamName = CareerManager.Get.LatestSelectedTeam.teamName;

            // ugcFileId and ugcFileUrl stay null when no replay upload result is given.
            if (fileData != null)
            {
                ugcFileId = fileData.fileId;
                ugcFileUrl = fileData.fileUrl;
            }
        }
    }
    
    public class LeaderboardsService : PFService
    {
        private LeaderboardAPI LeaderboardAPI { get; set; }
        private ReplaysService Replays { get; set; }
        private ProfileService Profile { get; set; }
        private CacheService Cache { get; set; }

        public override async UniTask Init()
        {
            await base.Init();
            LeaderboardAPI = new LeaderboardAPI();
            Replays = Get<ReplaysService>();
            Profile = Get<ProfileService>();
            Cache = Get<CacheService>();
        }

        public async UniTask<List<PFLeaderboardEntryData>> GetTrackClassLeaderboards(ClassType classType, 
            int targetStartPosition = 0, int maxResults = 12, TrackPathDefinition trackPathDefinition = null,
            BiomesManager.BiomeConfig biomeConfig = null)
        {
            string targetStatId = GetStatisticTrackId(trackPathDefinition, biomeConfig);
            string targetTrackId = trackPathDefinition == null
                ? BiomesManager.Get.SelectedTrack.SelectedTrackDefinition.id
                : trackPathDefinition.id;
            // A class id is the lower-cased enum name, the same form used elsewhere in this class
            // as the key into the cached stats.
            string carClassId = classType.ToString().ToLower();

            List<PFLeaderboardEntryData> leaderboardsData =
                await LeaderboardAPI.GetTrackClassLeaderboards(targetStatId, targetTrackId, carClassId, maxResults, targetStartPosition);

            // Only successful fetches are cached. A failed request returns null and Set is not
            // called.
            if (leaderboardsData != null)
            {
                Cache.Leaderboards.Set(carClassId, leaderboardsData, trackPathDefinition);
            }
            
            return leaderboardsData;
        }

        public async UniTask<List<PFLeaderboardEntryData>> GetSingleBetterLeaderboardEntry(ClassType classType,
            TrackPathDefinition trackPathDefinition = null, BiomesManager.BiomeConfig biomeConfig = null)
        {
            string targetStatId = GetStatisticTrackId(trackPathDefinition, biomeConfig);
            string targetTrackId = trackPathDefinition == null
                ? BiomesManager.Get.SelectedTrack.SelectedTrackDefinition.id
                : trackPathDefinition.id;
            string targetCarClassId = classType.ToString().ToLower();
            // The character id for this class comes from the stats cache that CacheService fills
            // after login.
            string targetCharacterId = Cache.Stats.Get(targetCarClassId);

            return await LeaderboardAPI.GetSingleBetterLeaderboardEntry(targetStatId, targetCarClassId, targetTrackId,
                targetCharacterId);
        }
        

        public async UniTask<bool> UploadLeaderboardData(int reportScore, PresetConfig presetConfig = null, TrackPathDefinition trackPathDefinition = null,
            BiomesManager.BiomeConfig biomeConfig = null)
        {
            // Without an explicit preset, the currently selected preset supplies both the class
            // and the car details.
            presetConfig ??= CarPresetsManager.Get.SelectedPreset;
            string targetCharacterId = Cache.Stats.Get(presetConfig.classType.ToString().ToLower());
            string targetStatId = GetStatisticTrackId(trackPathDefinition, biomeConfig);
            string targetTrackId = trackPathDefinition == null
                ? BiomesManager.Get.SelectedTrack.SelectedTrackDefinition.id
                : trackPathDefinition.id;

            string targetCarClass = presetConfig.classType.ToString().ToLower();
            string saveKey = GetSaveKey(presetConfig.classType, trackPathDefinition);

            // Without a local replay at <persistentDataPath>/replays/<saveKey>.replay, no network
            // call is made and the method returns false.
            if (!File.Exists(Application.persistentDataPath + "/replays/" + saveKey + ".replay"))
            {
                return false;
            }

            // Plain-text metadata, one "Key: value" line per field, sent along with the replay
            // upload.
            string replayMetadata = "PlayerId: " + Profile.ProfileID + "\n";
            replayMetadata += "CharacterId: " + targetStatId + "\n";
            replayMetadata += "CarName: " + presetConfig.carSetupDefinition.carName + "\n";
            replayMetadata += "CarClass: " + targetCarClass + "\n";
            replayMetadata +=
                "Biome: " + (biomeConfig == null
                    ? BiomesManager.Get.SelectedBiome.biomeCountryKey
                    : biomeConfig.biomeCountryKey) + "\n";
            replayMetadata += "TrackId: " + (trackPathDefinition == null
                ? BiomesManager.Get.SelectedTrack.SelectedTrackDefinition.id
                : trackPathDefinition.id) + "\n";
            replayMetadata += $"Score: {reportScore}\n";

            ReplayFileData fileData = await Replays.UploadReplay(saveKey, replayMetadata);

            // The details are serialized to JSON and sent to the upload function as a single
            // string argument.
            string targetDetailsData = new PFEntryDetailsData(presetConfig, fileData).ToJson();

            return await LeaderboardAPI.UploadLeaderboardData(reportScore, targetCharacterId, targetStatId,
                targetTrackId, targetDetailsData);
        }

        private string GetStatisticTrackId(TrackPathDefinition trackPathDefinition = null,
            BiomesManager.BiomeConfig biomeConfig = null)
        {
            string targetBiome = biomeConfig == null ? BiomesManager.Get.SelectedBiome.biomeCountryKey : biomeConfig.biomeCountryKey;
            string targetTrackId = trackPathDefinition == null
                ? BiomesManager.Get.SelectedTrack.SelectedTrackDefinition.id
                : trackPathDefinition.id;

            // Example: biome key "alps" and track id "t1" give "alps.t1.score".
            return $"{targetBiome}.{targetTrackId}.score";
        }
    }
}
