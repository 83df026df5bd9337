/*
 * Keeps the inspector-configured biomes and their tracks, and tracks which biome and track are
 * selected, persisting both in PlayerPrefs. Init restores the biome before the track because the
 * track fallback reads SelectedBiome.tracks. It then restores each track's saved stats. Tracks are
 * matched by the id of either their normal definition or that definition's reversed one. On quit,
 * the selection and every track's stats are written back. TrackConfig wraps a TrackSaveData struct
 * with separate normal and reversed records, and selectedReversed decides which half is read or
 * updated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using DRIVE.Car;
using DRIVE.Managers;
using DRIVE.PlayFab.Utils;
using DRIVE.TrackPaths;
using DRIVE.TrackPaths.Configs;
using DRIVE.UI.Windows;
using DRIVE.Utils;
using UnityEngine;

namespace DRIVE.Managers
{
    public class BiomesManager : MonoBehaviourSingleton<BiomesManager>
    {
        const string SelectedBiomeSaveKey = "selectedBiome";
        const string SelectedTrackSaveKey = "selectedTrack";

        /// <summary>
        /// Order matters: NextBiome cycles through it, and the fallbacks pick the first entry that
        /// matches.
        /// </summary>
        public List<BiomeConfig> biomes = new List<BiomeConfig>();

        public BiomeConfig SelectedBiome { get; private set; }
        public TrackConfig SelectedTrack { get; private set; }

        /// <summary>
        /// The order is required: LoadSelectedTrack falls back to SelectedBiome's tracks, so the
        /// biome must be chosen first.
        /// </summary>
        public async UniTask Init()
        {
            await LoadSelectedBiome();
            await LoadSelectedTrack();
            await LoadTracks();
        }

        /// <summary>
        /// The track left is no longer Selected; a Locked track stays Locked.
        /// </summary>
        public void SelectTrack(TrackConfig trackConfig, bool isReversed)
        {
            if (SelectedTrack != null && SelectedTrack.status == QuickRaceWindow.TrackStatus.Selected)
            {
                SelectedTrack.status = QuickRaceWindow.TrackStatus.NotSelected;
            }

            SelectedTrack = trackConfig;

            if (SelectedTrack != null)
            {
                SelectedTrack.selectedReversed = isReversed;
                if (SelectedTrack.status != QuickRaceWindow.TrackStatus.Locked)
                {
                    SelectedTrack.status = QuickRaceWindow.TrackStatus.Selected;
                }
            }
        }

        /// <summary>
        /// Searches only SelectedBiome's tracks. If no track matches, null is passed on, which
        /// clears SelectedTrack and demotes the previously selected track to NotSelected.
        /// </summary>
        public void SelectTrack(TrackPathDefinition definition)
        {
            var trackConfig = SelectedBiome.tracks.FirstOrDefault(trackConfig =>
                trackConfig.normalDefinition.id == definition.id ||
                trackConfig.normalDefinition.reversedPathDefinition != null &&
                trackConfig.normalDefinition.reversedPathDefinition.id == definition.id);
            SelectTrack(trackConfig, definition.isReversed);
        }

        /// <summary>
        /// With null, falls back to the first biome that is not Locked, which is itself null if
        /// every biome is Locked. Status fields are not changed here.
        /// </summary>
        public void SelectBiome(BiomeConfig biomeConfig)
        {
            if (biomeConfig == null)
            {
                SelectedBiome = biomes.FirstOrDefault(b => b.status != StageStatus.Locked);
                return;
            }

            SelectedBiome = biomeConfig;
        }

        /// <summary>
        /// Leaves SelectedBiome null when no biome has this type.
        /// </summary>
        public void SelectBiome(BiomeEnum biomeType)
        {
            SelectedBiome = biomes.FirstOrDefault(b => b.biomeType == biomeType);
        }

        /// <summary>
        /// Reloads the selected track and all track stats, but not the selected biome.
        /// </summary>
        public async UniTask LoadBiome()
        {
            await LoadSelectedTrack();
            await LoadTracks();
        }

        /// <summary>
        /// Wraps around without changing SelectedBiome. With 4 biomes and the selected one at index
        /// 3, index becomes 4 and wraps to 0. A SelectedBiome missing from the list gives IndexOf
        /// -1, so the result is index 0.
        /// </summary>
        public BiomeConfig NextBiome()
        {
            var index = biomes.IndexOf(SelectedBiome);
            index++;

            if (index >= biomes.Count)
            {
                index = 0;
            }

            return biomes[index];
        }

        /// <summary>
        /// The saved int is compared with the enum's numeric value. A saved biome is marked
        /// Selected and not re-saved. Otherwise the first biome already Selected in the config is
        /// used, then Holzberg, and that choice is written to PlayerPrefs.
        /// </summary>
        async UniTask LoadSelectedBiome()
        {
            if (PlayerPrefs.HasKey(SelectedBiomeSaveKey))
            {
                var biomeId = PlayerPrefs.GetInt(SelectedBiomeSaveKey);

                var biome = biomes.FirstOrDefault(b => (int)b.biomeType == biomeId);

                if (biome != null)
                {
                    SelectedBiome = biome;
                    SelectedBiome.status = StageStatus.Selected;
                    return;
                }
            }

            var selectedBiome = biomes.FirstOrDefault(b => b.status == StageStatus.Selected);

            if (selectedBiome == null)
            {
                selectedBiome = biomes.FirstOrDefault(b => b.biomeType == BiomeEnum.Holzberg);
            }

            SelectedBiome = selectedBiome;
            SelectedBiome.status = StageStatus.Selected;
            PlayerPrefs.SetInt(SelectedBiomeSaveKey, (int)SelectedBiome.biomeType);
        }

        /// <summary>
        /// The saved id is looked up across every biome, so the restored track can belong to a
        /// biome other than SelectedBiome. The fallback uses the selected biome's first Selected
        /// track, else its first track, and stores the normal definition's id. selectedReversed is
        /// left as it is.
        /// </summary>
        async UniTask LoadSelectedTrack()
        {
            if (PlayerPrefs.HasKey(SelectedTrackSaveKey))
            {
                var trackId = PlayerPrefs.GetString(SelectedTrackSaveKey);

                var track = biomes
                    .SelectMany(b => b.tracks)
                    .FirstOrDefault(trackConfig =>
                        trackConfig.normalDefinition.id == trackId ||
                        trackConfig.normalDefinition.reversedPathDefinition != null &&
                        trackConfig.normalDefinition.reversedPathDefinition.id == trackId);

                if (track != null)
                {
                    SelectedTrack = track;
                    SelectedTrack.status = QuickRaceWindow.TrackStatus.Selected;
                    return;
                }
            }

            var selectedTrack = SelectedBiome.tracks.FirstOrDefault(t => t.status == QuickRaceWindow.TrackStatus.Selected) ?? SelectedBiome.tracks[0];

            SelectedTrack = selectedTrack;
            SelectedTrack.status = QuickRaceWindow.TrackStatus.Selected;
            PlayerPrefs.SetString(SelectedTrackSaveKey, SelectedTrack.normalDefinition.id);
        }

        /// <summary>
        /// Restores stats for every track of every biome, not just the selected biome's.
        /// </summary>
        async UniTask LoadTracks()
        {
            var tracks = biomes.SelectMany(b => b.tracks);

            foreach (var track in tracks)
            {
                track.Load();
            }
        }

        /// <summary>
        /// A Locked biome is not stored, so the previously saved biome stays. Every track's stats
        /// are saved regardless of selection.
        /// </summary>
        void OnApplicationQuit()
        {
            if (SelectedBiome != null && SelectedBiome.status != StageStatus.Locked)
            {
                PlayerPrefs.SetInt(SelectedBiomeSaveKey, (int)SelectedBiome.biomeType);
            }

            if (SelectedTrack != null && SelectedTrack.normalDefinition != null)
            {
                PlayerPrefs.SetString(SelectedTrackSaveKey, SelectedTrack.normalDefinition.id);
            }

            var tracks = biomes.SelectMany(b => b.tracks);

            foreach (var track in tracks)
            {
                track.Save();
            }
        }

        /// <summary>
        /// Returns the first biome owning a track whose normal or reversed id matches. Otherwise it
        /// logs a warning and returns null.
        /// </summary>
        public BiomeConfig GetBiomeByTrack(TrackPathDefinition definition)
        {
            foreach (BiomeConfig biome in biomes.Where(biomeConfig => biomeConfig.tracks
                         .Any(trackConfig => trackConfig.normalDefinition.id == definition.id ||
                                             (trackConfig.normalDefinition.reversedPathDefinition != null &&
                                              trackConfig.normalDefinition.reversedPathDefinition.id ==
                                              definition.id))))
            {
                return biome;
            }

            Debug.LogWarning("Couldn't find Biome for selected track path definition: " + definition.id);

            return null;
        }

        /// <summary>
        /// Searches all biomes in list order and returns the first matching track, or null after a
        /// warning.
        /// </summary>
        public TrackConfig GetTrackConfigByTrackDefinition(TrackPathDefinition definition)
        {
            foreach (var trackConfig in biomes.SelectMany(biomeConfig => biomeConfig.tracks.Where(trackConfig =>
                         trackConfig.normalDefinition.id == definition.id ||
                         (trackConfig.normalDefinition.reversedPathDefinition != null &&
                          trackConfig.normalDefinition.reversedPathDefinition.id == definition.id))))
            {
                return trackConfig;
            }

            Debug.LogWarning("Couldn't find TrackConfig for selected track path definition: " + definition.id);

            return null;
        }

        void DetectAndFixReversedTracks()
        {
        }

        [Serializable]
        public class BiomeConfig
        {
            public StageStatus status;
            public List<TrackConfig> tracks;
            public BiomeEnum biomeType;

            public string biomeName;

            public string biomeDescription;
            public Sprite biomeLogo;
            public Sprite biomeLogoColor;
            public Sprite biomeLogoStickerColor;
            public Sprite biomeMap;
            public string biomeCountryKey;

            public Vector2 mapRectMinOffset;
            public Vector2 mapRectMaxOffset;

            public Vector2 mapGridSize;

            public string sceneName;

            void FindAllTracksForBiome()
            {
            }

            /// <summary>
            /// Steps i places from the selected track but wraps only to the ends, not by modulo.
            /// With 5 tracks and index 4, i=1 gives 5 and wraps to 0. At index 0, i=-1 gives -1 and
            /// wraps to 4. At index 0, i=7 also gives 0, not 2. If the selected track is not in
            /// this biome, IndexOf is -1, so i=1 gives the first track.
            /// </summary>
            public TrackConfig GetTrack(int i = 1)
            {
                var index = tracks.IndexOf(MonoBehaviourSingleton<BiomesManager>.Get.SelectedTrack) + i;

                if (index >= tracks.Count)
                {
                    index = 0;
                }
                else if (index < 0)
                {
                    index = tracks.Count - 1;
                }

                return tracks[index];
            }
            
            
            void DeletePlayerPrefs()
            {
                PlayerPrefs.DeleteKey(SelectedBiomeSaveKey);
                PlayerPrefs.DeleteKey(SelectedTrackSaveKey);
            }
        }

        [Serializable]
        public class TrackConfig
        {
            public QuickRaceWindow.TrackStatus status;

            public TrackPathDefinition normalDefinition;
            public bool selectedReversed;

            /// <summary>
            /// Zero means no record yet; see TrackSaveData.SetBestTime.
            /// </summary>
            public float BestTimeNormal => saveData.bestTimeNormal;

            public float BestTimeReversed => saveData.bestTimeReversed;

            public int BestPositionNormal => saveData.bestPositionNormal;

            public int BestPositionReversed => saveData.bestPositionReversed;

            public int TotalRidesNormal => saveData.totalRidesNormal;

            public int TotalRidesReversed => saveData.totalRidesReversed;

            public float TotalDistanceNormal => saveData.totalDistanceNormal;

            public float TotalDistanceReversed => saveData.totalDistanceReversed;

            public float BestCareerTimeNormal => saveData.bestCareerTimeNormal;

            public float BestCareerTimeReversed => saveData.bestCareerTimeReversed;

            public float Distance => SelectedTrackDefinition.distance;

            /// <summary>
            /// Returns the reversed definition when selectedReversed is set, so Distance and
            /// callers follow the chosen direction.
            /// </summary>
            public TrackPathDefinition SelectedTrackDefinition => !selectedReversed
                ? normalDefinition
                : normalDefinition.reversedPathDefinition;

            /// <summary>
            /// Position within the currently selected biome's tracks; -1 when this track belongs to
            /// another biome.
            /// </summary>
            public int Index => DRIVE.Utils.MonoBehaviourSingleton<BiomesManager>.Get.SelectedBiome.tracks.IndexOf(this);

            /// <summary>
            /// A struct field, so calls on it below change this stored copy in place; Load replaces
            /// it wholesale.
            /// </summary>
            [SerializeField] private TrackSaveData saveData;

            /// <summary>
            /// Keyed by the normal definition's asset name, not its id, so both directions share
            /// one PlayerPrefs entry.
            /// </summary>
            string SaveId
            {
                get
                {
                    return "track-config-" + normalDefinition.name;
                }
            }

            public void Save()
            {
                PlayerPrefs.SetString(SaveId, JsonPlugin.ToJsonCompress(saveData));
            }

            /// <summary>
            /// Without a saved entry, the existing saveData, possibly set in the inspector, is
            /// kept.
            /// </summary>
            public void Load()
            {
                if (!PlayerPrefs.HasKey(SaveId))
                {
                    return;
                }

                var jsonString = PlayerPrefs.GetString(SaveId);

                var data = jsonString.FromJsonDecompress<TrackSaveData>();

                this.saveData = data;
            }

            /// <summary>
            /// Non-positive scores are ignored because 0 marks an unset best time in TrackSaveData.
            /// </summary>
            public void SetBestTime(float playerScore, bool isPlayingCareer)
            {
                if (playerScore <= 0)
                {
                    return;
                }

                saveData.SetBestTime(playerScore, isPlayingCareer, selectedReversed);
            }

            /// <summary>
            /// Ranks of 0 or below are ignored, since 0 marks "no best position yet".
            /// </summary>
            public void SetBestPosition(int rank)
            {
                if (rank <= 0)
                {
                    return;
                }

                saveData.SetBestPosition(rank, selectedReversed);
            }

            /// <summary>
            /// Adds to the ride count of the direction chosen by selectedReversed.
            /// </summary>
            public void SetTotalRides(int value = 1)
            {
                saveData.SetTotalRides(value, selectedReversed);
            }

            public void SetTotalDistance(float distance)
            {
                saveData.SetTotalDistance(distance, selectedReversed);
            }
        }

        /// <summary>
        /// Normal and reversed halves mirror each other; every setter takes isReversed to pick one
        /// half.
        /// </summary>
        [Serializable]
        public struct TrackSaveData
        {
            public float bestTimeNormal;
            public float bestCareerTimeNormal;
            public int bestPositionNormal;
            public int totalRidesNormal;
            public float totalDistanceNormal;

            public float bestTimeReversed;
            public float bestCareerTimeReversed;
            public int bestPositionReversed;
            public int totalRidesReversed;
            public float totalDistanceReversed;

            /// <summary>
            /// Lower is better and 0 means unset. Starting at 0, a score of 62.5 is stored, then 60
            /// replaces it, then 65 leaves 60. The overall best updates on every call, so it also
            /// covers career runs. The career best updates only when isPlayingCareer is set.
            /// </summary>
            public void SetBestTime(float playerScore, bool isPlayingCareer, bool isReversed)
            {
                if (isReversed)
                {
                    bestTimeReversed = bestTimeReversed == 0
                        ? playerScore
                        : Mathf.Min(bestTimeReversed, playerScore);
                }
                else
                {
                    bestTimeNormal = bestTimeNormal == 0 ? playerScore : Mathf.Min(bestTimeNormal, playerScore);
                }

                if (isPlayingCareer)
                {
                    if (isReversed)
                    {
                        bestCareerTimeReversed = bestCareerTimeReversed == 0
                            ? playerScore
                            : Mathf.Min(bestCareerTimeReversed, playerScore);
                    }
                    else
                    {
                        bestCareerTimeNormal = bestCareerTimeNormal == 0
                            ? playerScore
                            : Mathf.Min(bestCareerTimeNormal, playerScore);
                    }
                }
            }

            /// <summary>
            /// Same rule as best time: 0 is unset, and the smaller rank wins, e.g. 3 then 1 keeps
            /// 1.
            /// </summary>
            public void SetBestPosition(int rank, bool isReversed)
            {
                if (isReversed)
                {
                    bestPositionReversed = bestPositionReversed == 0 ? rank : Mathf.Min(bestPositionReversed, rank);
                }
                else
                {
                    bestPositionNormal = bestPositionNormal == 0 ? rank : Mathf.Min(bestPositionNormal, rank);
                }
            }

            public void SetTotalRides(int value, bool isReversed)
            {
                if (isReversed)
                {
                    totalRidesReversed += value;
                }
                else
                {
                    totalRidesNormal += value;
                }
            }

            /// <summary>
            /// Each call adds only whole units: 12.9 adds 12 and 0.7 adds 0, so short runs can add
            /// nothing.
            /// </summary>
            public void SetTotalDistance(float distance, bool isReversed)
            {
                int roundedDown = Mathf.FloorToInt(distance);

                if (isReversed)
                {
                    totalDistanceReversed += roundedDown;
                }
                else
                {
                    totalDistanceNormal += roundedDown;
                }
            }
        }

        /// <summary>
        /// Stored in PlayerPrefs by numeric value (DryCrumbs 0, Holzberg 1, and so on), so
        /// reordering changes what saved ints mean.
        /// </summary>
        public enum BiomeEnum
        {
            DryCrumbs,
            Holzberg,
            Revontuli,
            VinhVang
        }

        public enum StageStatus
        {
            Locked,
            NotSelected,
            Selected
        }
    }
}
