/*
 * Finds, downloads, caches and saves ghost replay files for the selected car class and track.
 * Replay files live under persistentDataPath/replays/ and are keyed in CacheService by a save key
 * built from a stat id or class, plus the track. TryToLoadGhostReplayInBackground fills the shared
 * fields opponentReplayData and selfReplayData, and then resolves replayDownloadTask with whether
 * the opponent replay is usable. The opponent replay is taken from a cached or downloaded
 * leaderboard entry. If there is none, the player's own local replay is used, and failing that a
 * random remote replay for the track. SaveLocalReplay promotes a just-recorded ".current" file to
 * the cached replay path.
 */
using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using DRIVE.CarSetups.Core;
using DRIVE.CarSetups.Presets;
using DRIVE.Managers;
using DRIVE.PlayFab.Core;
using DRIVE.PlayFab.Services.Authentication;
using DRIVE.PlayFab.Services.Cache;
using DRIVE.PlayFab.Services.Leaderboards;
using DRIVE.PlayFab.Services.Profile;
using DRIVE.TrackPaths.Configs;
using DRIVE.UI.Windows.Career.Logbook.Leaderboards;
using DRIVE.Utils;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace DRIVE.PlayFab.Services.Replays
{
    public class ReplaysService : PFService
    {
        private ReplayAPI ReplayAPI { get; set; }
        /// <summary>
        /// Ends with a slash, so file names are appended directly by string concatenation.
        /// </summary>
        private static string FolderPath => Application.persistentDataPath + "/replays/";

        private CacheService Cache { get; set; }
        private ProfileService Profile { get; set; }

        const string ReplayFileExtension = "replay";

        /// <summary>
        /// Ghost data for the race opponent. It is set to null at the start of each background load
        /// and filled when the load finishes.
        /// </summary>
        public ReplayCacheData opponentReplayData;

        /// <summary>
        /// The player's own replay data. It is filled from the local cache only and is never
        /// downloaded here.
        /// </summary>
        public ReplayCacheData selfReplayData;

        /// <summary>
        /// A new instance is made on each background load, after the login check. Before the first
        /// load, or when logged out, it is null or still holds the previous result.
        /// </summary>
        public UniTaskCompletionSource<bool> replayDownloadTask;

        /// <summary>
        /// Creates the replay folder before any file work. It also resolves the cache and profile
        /// services that the other methods use.
        /// </summary>
        public override async UniTask Init()
        {
            if (Directory.Exists(FolderPath) == false)
            {
                Directory.CreateDirectory(FolderPath);
            }

            ReplayAPI = new ReplayAPI();
            Cache = Get<CacheService>();
            Profile = Get<ProfileService>();
        }
        
        /// <summary>
        /// Passes the file id stored on the player's own leaderboard entry, or null when there is
        /// no self data, so the upload can relate to that earlier file.
        /// </summary>
        public async UniTask<ReplayFileData> UploadReplay(string filename, string description)
        {
            var ogreplayFileId = selfReplayData?.leaderboardEntryData?.Data?.ugcFileId;

            return await ReplayAPI.UploadReplay(filename, description, ogreplayFileId);
        }

        
        /// <summary>
        /// The local cache key comes from the entry's stat id and the track. The file itself is
        /// found by its ugc file id.
        /// </summary>
        public async UniTask<ReplayReplayData> DownloadReplay(PFLeaderboardEntryData leaderboardEntryData,
                                                              TrackPathDefinition trackPathDefinition = null)
        {
            var saveKey = GetSaveKey(leaderboardEntryData.StatId, trackPathDefinition);
            var fileID = leaderboardEntryData.Data.ugcFileId;
            return await ReplayAPI.DownloadReplayByFileID(fileID, saveKey);
        }

        /// <summary>
        /// Filename lookups need the title player account id rather than the PlayFab id, so account
        /// info is fetched first. If that fetch fails, the error is returned as a ReplayReplayData
        /// message rather than thrown.
        /// </summary>
        public async UniTask<ReplayReplayData> DownloadReplay(string filename, string playFabId)
        {
            var accountInfoResult = await Profile.GetProfileAccountInfo(playFabId);

            if (accountInfoResult != null)
            {
                var titlePlayerAccountInfoId = accountInfoResult.AccountInfo.TitleInfo.TitlePlayerAccount.Id;
                return await ReplayAPI.DownloadReplayByFilename(filename, titlePlayerAccountInfoId);
            }
            else
            {
                return new ReplayReplayData("Couldn't get Account info of playerId: " + playFabId);
            }
        }

        /// <summary>
        /// Fire-and-forget loader. Callers wait on replayDownloadTask, which is resolved at the end
        /// with whether a usable opponent replay exists.
        /// </summary>
        public async void TryToLoadGhostReplayInBackground(PlayFabLeaderboardEntry leaderboardEntry = null,
                                                           TrackPathDefinition trackPathDefinition = null)
        {
            if (Get<AuthService>().IsLoggedIn == false)
            {
                return;
            }

            var selectedCarClassType = MonoBehaviourSingleton<CarPresetsManager>.Get.SelectedPreset.classType;
            opponentReplayData = null;
            selfReplayData = null;

            replayDownloadTask = new UniTaskCompletionSource<bool>();

            var leaderboardsService = Get<LeaderboardsService>();
            PFLeaderboardEntryData opponentLeaderboardEntry = null;

            // A placeholder self entry built from the selected preset. It is used when the
            // leaderboard does not return the player's own entry.
            var selfLeaderboardEntry = new PFLeaderboardEntryData()
            {
                ClassType = selectedCarClassType.ToString().ToLower(),
                Score = 9999000,
                Data = new PFEntryDetailsData(MonoBehaviourSingleton<CarPresetsManager>.Get.SelectedPreset),
                PlayerId = PlayFabSettings.staticPlayer.PlayFabId,
                PlayerName = "local",
                StatId = Cache.Stats.Get(selectedCarClassType.ToString().ToLower()),
                Position = -1,
            };
            // Without an explicit opponent, one leaderboard query supplies both entries. The
            // player's own entry replaces the placeholder, and the first entry of another player
            // becomes the opponent. That opponent may be null if there is none.
            if (leaderboardEntry==null && Get<AuthService>().IsLoggedIn)
            {
                var task = leaderboardsService.GetSingleBetterLeaderboardEntry(selectedCarClassType);
                var pfLeaderboardEntries = await task;
                selfLeaderboardEntry = pfLeaderboardEntries.FirstOrDefault(e=>e.PlayerId==PlayFabSettings.staticPlayer.PlayFabId) ?? selfLeaderboardEntry;
                opponentLeaderboardEntry = pfLeaderboardEntries.FirstOrDefault(e=>e.PlayerId!=PlayFabSettings.staticPlayer.PlayFabId);
            }
            else if (leaderboardEntry != null)
            {
                opponentLeaderboardEntry = leaderboardEntry.pfEntryData;
            }

            // A null lookup becomes an empty ReplayCacheData, so the next lines can assign to it.
            opponentReplayData = await GetReplayData(opponentLeaderboardEntry,
                                                     trackPathDefinition) ?? new ReplayCacheData();
            
            // Keeps the entry data that came with cached or downloaded data. It fills the entry
            // only when missing, and falls back to an entry with empty details so later reads of
            // Data do not hit null.
            opponentReplayData.leaderboardEntryData ??= opponentLeaderboardEntry ?? new PFLeaderboardEntryData() { Data = new PFEntryDetailsData() };
            
            
            selfReplayData = GetLocalReplayData(trackPathDefinition) ?? new ReplayCacheData();
            selfReplayData.leaderboardEntryData ??= selfLeaderboardEntry;

            // The task is resolved only after both fields are set, so awaiting it guarantees they
            // are filled.
            replayDownloadTask.TrySetResult(opponentReplayData.IsAvailable());
        }

        /// <summary>
        /// Lookup order: a cached replay whose file still exists, then a download by ugc file id,
        /// then the player's own local replay, then a random remote replay for the track. An entry
        /// with an empty ugcFileId skips straight to the local replay.
        /// </summary>
        private async UniTask<ReplayCacheData> GetReplayData(PFLeaderboardEntryData leaderboardEntryData, TrackPathDefinition trackPathDefinition = null)
        {
            if (leaderboardEntryData != null && leaderboardEntryData.Data?.ugcFileId.IsNOTNullOrEmpty() == true)
            {
                if (Cache.Replays.Has(leaderboardEntryData.StatId, trackPathDefinition))
                {
                    var cachedData = Cache.Replays.Get(leaderboardEntryData.StatId, trackPathDefinition);
                    // A cache entry whose file was deleted is ignored, and the replay is
                    // downloaded again.
                    if (cachedData != null && File.Exists(cachedData.replayFilePath))
                    {
                        return cachedData;
                    }
                }

                var downloadedData = await DownloadReplay(leaderboardEntryData, trackPathDefinition);

                if (downloadedData != null && File.Exists(downloadedData.replayFilePath))
                {
                    var downloadedReplayData = new ReplayCacheData
                    {
                        replayFilePath = downloadedData.replayFilePath,
                        leaderboardEntryData = leaderboardEntryData
                    };
                    // Stored under the same key that the cache check above uses, so the next
                    // lookup for this entry hits the cache.
                    var replayCacheKey = GetSaveKey(leaderboardEntryData.StatId, trackPathDefinition);
                    Cache.Replays.Set(new ReplayCacheEntries
                    {
                        saveKey = replayCacheKey,
                        data = downloadedReplayData
                    });
                    return downloadedReplayData;
                }
            }

            // In this fallback, the opponent ghost is the player's own stored replay.
            var availableLocalReplayData = GetLocalReplayData(trackPathDefinition);
            if (availableLocalReplayData != null)
            {
                return availableLocalReplayData;
            }

            return await GetRandomReplayData(trackPathDefinition);
        }

        /// <summary>
        /// The class name in lower case is mapped to a stat id through Cache.Stats, and that stat
        /// id with the track finds the entry. It returns null when the entry is absent or its file
        /// is gone.
        /// </summary>
        public ReplayCacheData GetLocalReplayData(TrackPathDefinition trackPathDefinition = null)
        {
            var selectedCarPresetConfig = MonoBehaviourSingleton<CarPresetsManager>.Get.SelectedPreset;
            var statTableId = Cache.Stats.Get(selectedCarPresetConfig.classType.ToString().ToLower());
            if (Cache.Replays.Has(statTableId, trackPathDefinition))
            {
                var cachedData = Cache.Replays.Get(statTableId, trackPathDefinition);
                if (cachedData != null && File.Exists(cachedData.replayFilePath))
                {
                    return cachedData;
                }
            }

            return null;
        }

        /// <summary>
        /// With no track given, it uses the currently selected track. Any exception during download
        /// or parsing is caught, and the method then returns null.
        /// </summary>
        public async UniTask<ReplayCacheData> GetRandomReplayData(TrackPathDefinition trackPathDefinition)
        {
            try
            {
                var definition = trackPathDefinition == null
                                 ? MonoBehaviourSingleton<BiomesManager>.Get.SelectedTrack.SelectedTrackDefinition
                                 :
                                 trackPathDefinition;

                var replayAndCatalog = await ReplayAPI.DownloadRandomReplay(definition.id);
                var randomReplayData = replayAndCatalog.Item1;
                // The "NEUTRAL" description is split into non-empty lines of the form "Key:
                // Value". For example, "CarName: X\nScore: 5" gives {CarName: X, Score: 5}. Lines
                // that split into more or fewer than two parts are skipped.
                var metadata = replayAndCatalog.Item2.Description["NEUTRAL"].Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
                var description = new System.Collections.Generic.Dictionary<string, string>();
                foreach (var meta in metadata)
                {
                    var keyValue = meta.Split(new[] { ": " }, System.StringSplitOptions.RemoveEmptyEntries);
                    if (keyValue.Length == 2)
                    {
                        description[keyValue[0]] = keyValue[1];
                    }
                }


                // Description keys are read directly, so a missing CarName, CarClass, Score,
                // PlayerId or CharacterId throws and ends in the catch below. A CarClass that
                // cannot be parsed leaves classType at its default value.
                var carSetup = MonoBehaviourSingleton<CarSetupsManager>.Get.resources.RuntimeCarSetups
                    .FirstOrDefault(s => s.carName.ToLower().Equals(description["CarName"].ToLower()));
                System.Enum.TryParse(description["CarClass"], out ClassType classType);
                var presetConfig = MonoBehaviourSingleton<CarPresetsManager>.Get.GetPreset(carSetup, classType);

                var leaderboardEntryData = new PFLeaderboardEntryData
                {
                    ClassType = description["CarClass"],
                    Score = int.Parse(description["Score"]),
                    Data = new PFEntryDetailsData(presetConfig),
                    PlayerId = description["PlayerId"],
                    PlayerName = "randomRemote",
                    StatId = description["CharacterId"],
                    Position = -1
                };
                if (randomReplayData != null && File.Exists(randomReplayData.replayFilePath))
                {
                    var downloadedReplayData = new ReplayCacheData
                    {
                        replayFilePath = randomReplayData.replayFilePath,
                        leaderboardEntryData = leaderboardEntryData
                    };
                    // Cached under the replay's own character id and the track, the same way as
                    // leaderboard downloads.
                    var replayCacheKey = GetSaveKey(leaderboardEntryData.StatId, definition);
                    Cache.Replays.Set(new ReplayCacheEntries
                    {
                        saveKey = replayCacheKey,
                        data = downloadedReplayData
                    });
                    return downloadedReplayData;
                }
            }
            catch
            {
                Debug.LogError("[PF-ReplayService]: Couldn't download random remote replay");
            }

            return null;
        }

        /// <summary>
        /// Builds the opponent car's preset from the stored entry details. It passes null when no
        /// opponent data exists.
        /// </summary>
        public PresetConfig GetReplayPresetConfig()
        {
            return PresetConfig.LoadFromRemote(opponentReplayData?.leaderboardEntryData?.Data);
        }


        /// <summary>
        /// Score is stored times 1000 and floored, so 83.4567 becomes 83456. The cache key comes
        /// from GetSaveKey with the class alone, while the file path also uses the track.
        /// </summary>
        public void SaveLocalReplay(float score, TrackPathDefinition trackPathDefinition = null)
        {
            var selectedPreset = MonoBehaviourSingleton<CarPresetsManager>.Get.SelectedPreset;
            var saveKey = GetSaveKey(selectedPreset.classType);
            var localData = new PFLeaderboardEntryData
            {
                ClassType = selectedPreset.classType.ToString().ToLower(),
                Score = Mathf.FloorToInt(score * 1000f),
                Data = new PFEntryDetailsData(selectedPreset),
                PlayerId = PlayFabSettings.staticPlayer.PlayFabId,
                PlayerName = "local",
                StatId = saveKey,
                Position = -1
            };
            var data = new ReplayCacheData
            {
                replayFilePath = GetReplayFilePath(trackPathDefinition), leaderboardEntryData = localData
            };
            var cacheData = new ReplayCacheEntries
            {
                saveKey = saveKey, data = data
            };
            Cache.Replays.Set(cacheData);
            // The freshly recorded file is "<replay path>.local.current". File.Replace needs an
            // existing target, and with no backup and ignoreMetadataErrors it overwrites the file.
            // File.Move covers the first save for this key.
            if (File.Exists(cacheData.data.replayFilePath))
            {
                File.Replace(GetLocalReplayFilePath(trackPathDefinition) + ".current", cacheData.data.replayFilePath,
                             null, true);
            }
            else
            {
                File.Move(GetLocalReplayFilePath(trackPathDefinition) + ".current", cacheData.data.replayFilePath);
            }
        }

        /// <summary>
        /// For example, replays/&lt;key&gt;.replay becomes replays/&lt;key&gt;.replay.local, the
        /// base of the in-progress recording name.
        /// </summary>
        public string GetLocalReplayFilePath(TrackPathDefinition trackPathDefinition = null)
        {
            return GetReplayFilePath(trackPathDefinition) + ".local";
        }

        /// <summary>
        /// The path depends on the currently selected preset's class, so it changes if the preset
        /// changes between recording and saving.
        /// </summary>
        string GetReplayFilePath(TrackPathDefinition trackPathDefinition = null)
        {
            var saveKey = GetSaveKey(MonoBehaviourSingleton<CarPresetsManager>.Get.SelectedPreset.classType,
                                     trackPathDefinition);
            return $"{FolderPath + saveKey}.{ReplayFileExtension}";
        }

        /// <summary>
        /// Mirrors the keys found in a random replay's description. GetRandomReplayData reads those
        /// keys into a dictionary rather than into this type.
        /// </summary>
        public class ReplayDataDescription
        {
            public string PlayerId;
            public string CharacterId;
            public string CarName;
            public string CarClass;
            public string Biome;
            public string TrackId;
            public int Score;
        }
    }
}
