/*
 * A team asset that also loads and saves that team's career progress. TrySave builds CareerData
 * from the team, writes it locally in compressed form with a new timestamp, and queues it on the
 * profile service when the player is logged in. Both loads repair damaged data, and LoadRemoteSave
 * keeps whichever copy has the newer timestamp. UpdateRaceDefinitions then checks the data against
 * the team's races and gives each RaceDefinition its saveData. If the check fails, every race is
 * reset. A load must run before any race's status or leaderboard methods are used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRIVE.CarSetups.Core;
using DRIVE.CarSetups.Definitions;
using DRIVE.Copilot;
using DRIVE.Managers;
using DRIVE.PlayFab.Core;
using DRIVE.PlayFab.Services.Authentication;
using DRIVE.PlayFab.Services.Profile;
using DRIVE.PlayFab.Utils;
using DRIVE.SaveSystem;
using DRIVE.SaveSystem.Data;
using PlayFab.ClientModels;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace DRIVE.UI.Windows.Career.Definitions
{
    [CreateAssetMenu(fileName = "TeamDefinition", menuName = "#DRIVE/Career/Team")]
    public class TeamDefinition : ScriptableObject
    {
        public int index;
        public string teamName;
        public string founded;
        public Sprite teamLogo;
        public Sprite teamLogoColor;
        public BiomesManager.BiomeEnum biomeType;
        public CarSetupDefinition teamCar;
        public ClassType teamCarClass;
        public CarSetupDefinition teamCar2;
        public ClassType teamCar2Class;
        public CarSetupDefinition teamCar3;
        public ClassType teamCar3Class;
        public Color32 accentColor;
        public TeamStatus status = TeamStatus.Locked;
        public GameObject copilotPrefab;
        public GameObject dioramaPrefab;
        public List<Sprite> magazineCopilotExpressions;
        public List<Sprite> magazineBackgroundPhotos;
        public List<RaceClassDefinition> raceClasses;
        public CopilotVoiceOverConfig copilotConfig;

        /// <summary>
        /// The same object stamped by the local save is the one queued remotely, so both copies
        /// carry the same timestamp.
        /// </summary>
        public void TrySave(bool saveRemote = true)
        {
            CareerData rawCareerData = new CareerData(this);
            CareerData savedCareerData = SaveLocalData(rawCareerData);

            // When the player is not logged in, only the local copy is written.
            if (saveRemote && PFService.Get<AuthService>().IsLoggedIn)
            {
                SaveRemoteData(savedCareerData);
            }
        }

        public void LoadLocalSave()
        {
            CareerData savedData = TryGetLoadLocalData();

            // A null rally entry counts as a damaged save. The whole save is rebuilt fresh with
            // timestamp 0, which also resets each race's saveData.
            if (savedData.rallyData.Any(d => d.Value == null))
            {
                savedData = InitializeRaceData(false);
            }

            UpdateRaceDefinitions(savedData);
        }

        public void LoadRemoteSave()
        {
            // Used only for the log line below.
            var isLocal = true;

            var remoteData = TryGetLoadRemoteData();
            CareerData localData = TryGetLoadLocalData();

            if (localData.rallyData.Any(d => d.Value == null))
            {
                localData = InitializeRaceData(false);
            }

            if (remoteData != null)
            {
                // A damaged remote copy is swapped for the local object itself. Its timestamp then
                // matches, so neither branch below runs.
                if (remoteData.rallyData.Any(d => d.Value == null))
                {
                    remoteData = localData;
                }
            }

            // Remote wins only when strictly newer. For example, a fresh local save with timestamp
            // 0 against a remote save with 1000 takes the remote data.
            if (remoteData != null && (localData == null || remoteData.timestamp > localData.timestamp))
            {
                localData = remoteData;
                // SaveLocalData uses its default and restamps remoteData with the current time
                // before writing it.
                SaveLocalData(remoteData);
                isLocal = false;
            }
            else if (remoteData != null && remoteData.timestamp < localData.timestamp
                                        && !CareerData.IsEqual(localData, remoteData))
            {
                // Local is pushed up only when it is strictly newer and its content differs by
                // CareerData.IsEqual. Equal timestamps change nothing.
                SaveRemoteData(localData);
            }

            Debug.Log($"{teamName}-Career save loaded: " + (isLocal ? "LOCAL" : "REMOTE"));
            UpdateRaceDefinitions(localData);
        }

        /// <summary>
        /// Resets every race's saveData to a fresh RallyData and writes the new CareerData locally.
        /// When setTimestamp is false the timestamp stays 0, so any stamped save compares as newer.
        /// </summary>
        private CareerData InitializeRaceData(bool setTimestamp = true)
        {
            CareerData data = new CareerData(this);

            if (!setTimestamp)
            {
                data.timestamp = 0;
            }
            
            foreach (RaceDefinition race in raceClasses.SelectMany(raceClassDefinition => raceClassDefinition.races))
            {
                race.saveData = new RallyData(race);
            }

            SaveLocalData(data, setTimestamp);
            return data;
        }

        /// <summary>
        /// Each race in every class needs a non-null entry under its asset name. That entry must
        /// hold exactly as many track entries as raceTracks, and every track's name must be
        /// present.
        /// </summary>
        private void UpdateRaceDefinitions(CareerData targetData)
        {
            bool isDataValid = true;

            foreach (RaceDefinition raceDefinition in raceClasses.SelectMany(raceClassDefinition =>
                         raceClassDefinition.races))
            {
                if (targetData.rallyData.TryGetValue(raceDefinition.name, out RallyData rallyData))
                {
                    if (rallyData == null)
                    {
                        isDataValid = false;
                        break;
                    }

                    // Check if number of combinations matches expected count
                    if (rallyData.racesData.Count != raceDefinition.raceTracks.Count)
                    {
                        isDataValid = false;
                        break;
                    }

                    // Validate each combination
                    foreach (RaceTrackDefinition combo in raceDefinition.raceTracks)
                    {
                        if (!rallyData.racesData.ContainsKey(combo.trackPathDefinition.name))
                        {
                            isDataValid = false;
                            // This break leaves only the track loop. The outer loop goes on, but
                            // isDataValid is already false, so the result is still invalid.
                            break;
                        }
                    }
                }
                else
                {
                    isDataValid = false;
                    break; // Data corrupted or missing
                }
            }

            if (isDataValid)
            {
                Debug.LogError($"Save data for {teamName} is valid.");

                foreach (RaceDefinition raceDefinition in raceClasses.SelectMany(raceClassDefinition =>
                             raceClassDefinition.races))
                {
                    if (targetData.rallyData.TryGetValue(raceDefinition.name, out RallyData rallyData))
                    {
                        // The entry is assigned as it is, so later status and leaderboard updates
                        // write into targetData's RallyData objects.
                        raceDefinition.saveData = rallyData;
                    }
                    else
                    {
                        raceDefinition.saveData = new RallyData(raceDefinition);
                    }
                }
            }
            else
            {
                Debug.LogError($"Save data for {teamName} is not valid! Data will be deleted.");

                // Reinitialize to a fresh state
                foreach (RaceDefinition raceDefinition in raceClasses.SelectMany(raceClassDefinition =>
                             raceClassDefinition.races))
                {
                    // This resets the races in memory only. Nothing is written to storage here.
                    raceDefinition.saveData = new RallyData(raceDefinition);
                }
            }
        }

        private CareerData SaveLocalData(CareerData data, bool setTimestamp = true)
        {
            var service = new SaveLoadService();
            // A team named Alpine gets the key career_data_alpine. The remote save and both loads
            // build the same key.
            var key = "career_data_" + teamName.ToLower();

            if (setTimestamp)
            {
                // ToFileTimeUtc gives 100-nanosecond ticks since 1601 UTC, so timestamps compare
                // as plain long values.
                data.timestamp = DateTime.Now.ToFileTimeUtc();
            }

            service.SaveCompressed(data, key);
            return data;
        }

        private void SaveRemoteData(CareerData data)
        {
            var key = "career_data_" + teamName.ToLower();
            ProfileService profileService = PFService.Get<ProfileService>();
            string json = JsonPlugin.ToJsonCompress(data);
            // This only sets the pending value for the key, replacing any earlier one, and sending
            // it is up to ProfileService.
            profileService.profileDataToUpdate[key] = json;
        }

        private CareerData TryGetLoadLocalData()
        {
            CareerData data;
            try
            {
                var service = new SaveLoadService();
                var key = "career_data_" + teamName.ToLower();
                // A failure while loading or decompressing is caught below and treated as having
                // no save.
                data = service.LoadCompressed<CareerData>(key, null);
            }
            catch
            {
                data = null;
            }

            // A missing or unreadable save is replaced by fresh data with timestamp 0, which is
            // also written locally, so this never returns null.
            return data ?? InitializeRaceData(false);
        }

        private CareerData TryGetLoadRemoteData()
        {
            CareerData data;
            try
            {
                ProfileService profileService = PFService.Get<ProfileService>();
                string key = "career_data_" + teamName.ToLower();
                // Only the profile data already cached is read. A missing key gives null.
                if (profileService.cachedProfileData.TryGetValue(key, out UserDataRecord userDataRecord))
                {
                    data = JsonPlugin.FromJsonDecompress<CareerData>(userDataRecord.Value);
                }
                else
                {
                    data = null;
                }
            }
            catch
            {
                // A decompression or parse failure also gives null, so LoadRemoteSave falls back
                // to the local data.
                data = null;
            }

            return data;
        }

        public enum TeamStatus
        {
            NotCompleted,
            Completed,
            Locked
        }
    }
}
