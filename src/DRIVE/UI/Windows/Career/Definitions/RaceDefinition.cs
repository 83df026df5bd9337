/*
 * An asset describing one career race: its id, its localization keys taken from the asset name,
 * its tracks with their rewards, and the car setup used. Progress lives in saveData, a RallyData
 * that is not serialized with the asset and is assigned at runtime by the team's career load.
 * Status and leaderboard methods read or write saveData entries keyed by track name, so a load
 * must have run first. UnlockRewards grants every track's reward one after another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using DRIVE.CarSetups.Core;
using DRIVE.CarSetups.Definitions;
using DRIVE.Managers;
using DRIVE.SaveSystem.Data;
using DRIVE.TrackPaths.Configs;
using DRIVE.UI.Core;
using DRIVE.UI.Windows.Career.Logbook.Leaderboards;
using DRIVE.Utils;
using UnityEngine;

namespace DRIVE.UI.Windows.Career.Definitions
{
    [CreateAssetMenu(fileName = "RaceDefinition", menuName = "#DRIVE/Career/Single Race")]
    public class RaceDefinition : ScriptableObject
    {
        public string id;
        /// <summary>
        /// The asset name is lowercased, so an asset named Forest_01 gives race.title.forest_01.
        /// </summary>
        public string RaceTitleKey => "race.title." + name.ToLower();
        public string RaceDescriptionKey => "race.description." + name.ToLower();
        public Sprite photoShot;
        public List<RaceTrackDefinition> raceTracks = new List<RaceTrackDefinition>();
        public CarSetupDefinition raceCarSetup;
        /// <summary>
        /// Not stored in the asset. It stays unset until career data is loaded, and every method
        /// that reads it depends on that load.
        /// </summary>
        [NonSerialized]
        public RallyData saveData;

        public RaceDefinition()
        {
            // Each time an instance is constructed it gets a new id. A serialized id, when
            // present, replaces it during load.
            id = IDFactory.CreateDefinitionId();
        }

        public void GenerateNewID()
        {
            id = IDFactory.CreateDefinitionId();
        }

        public RaceTrackStatus GetRallyTrackStatus(TrackPathDefinition track)
        {
            // Looked up by the track asset's name. The dictionary indexer throws if that track has
            // no entry.
            return saveData.racesData[track.name].status;
        }

        public RaceTrackStatus GetRallyRaceStatus()
        {
            // All returns true on an empty dictionary, so a race with no track entries counts as
            // Completed. Any NotCompleted or Locked track makes the race NotCompleted.
            if (saveData.racesData.All(s => s.Value.status == RaceTrackStatus.Completed))
            {
                return RaceTrackStatus.Completed;
            }

            return RaceTrackStatus.NotCompleted;
        }

        private void CheckForUniqueID()
        {
        }
        
        public void UpdateTrackStatus(TrackPathDefinition track, RaceTrackStatus status)
        {
            saveData.racesData[track.name].status = status;
        }

        public async UniTask UnlockRewards()
        {
            foreach (RaceTrackDefinition race in raceTracks)
            {
                // Each reward is awaited before the next, so any unlock windows appear one at a
                // time.
                await race.reward.UnlockReward();
            }
        }
        
        public List<RaceLeaderboardEntry> GetRaceLocalLeaderboard()
        {
            // Merges the entries from every track and groups them by entry id, giving one combined
            // record per competitor.
            var grouped = saveData.racesData
                .SelectMany(trackTimes => trackTimes.Value.leaderboardEntries)
                .GroupBy(entry => entry.id)
                .Select(g => new RaceLeaderboardEntry(g.ToList()));

            // Ascending by score, so the lowest score ranks first.
            List<RaceLeaderboardEntry> records = grouped.OrderBy(e => e.GetScore()).ToList();

            for (var i = 0; i < records.Count; i++)
            {
                records[i].rank = i + 1;
                // The gap is measured from the leader. Scores 100, 104 and 110 get ranks 1 to 3
                // and gaps 0, 4 and 10. An empty list skips the loop.
                records[i].gap = records[i].GetScore() - records[0].GetScore();
            }

            return records;
        }

        public void UpdateLeaderboardData(TrackPathDefinition.TrackTimes trackTimes)
        {
            // The track is found by the trackName inside trackTimes, so that name must match a key
            // in saveData.
            saveData.racesData[trackTimes.trackName].UpdateLeaderboardEntries(trackTimes.entries);
        }

        public enum RaceTrackStatus
        {
            NotCompleted,
            Completed,
            Locked
        }
    }
}
