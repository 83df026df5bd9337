/*
 * Describes the saved form of one race: its completion status and a flattened leaderboard. Each
 * LeaderboardEntryData copies the display fields of a live LeaderboardEntry and collapses its
 * checkpoint times into one total.
 */
using System.Collections.Generic;
using System.Linq;
using DRIVE.UI.Windows.Career;
using DRIVE.UI.Windows.Career.Definitions;
using DRIVE.UI.Windows.Career.Logbook.Leaderboards;

namespace DRIVE.SaveSystem.Data
{
    [System.Serializable]
    public class RaceData
    {
        public List<LeaderboardEntryData> leaderboardEntries;
        public RaceDefinition.RaceTrackStatus status;

        public void UpdateLeaderboardEntries(List<LeaderboardEntry> entries)
        {
            // Builds a new list on each call, replacing any earlier entries instead of merging
            // with them.
            leaderboardEntries = entries.Select(entry => new LeaderboardEntryData(entry)).ToList();
        }
    }
    
    [System.Serializable]
    public class LeaderboardEntryData
    {
        public int id;
        public string playerName;
        public string carName;
        public string teamName;
        public float time;
        public bool isPlayerRecord;

        /// <summary>
        /// Leaves every field at its default so an instance can be created empty and filled
        /// afterwards.
        /// </summary>
        public LeaderboardEntryData()
        {
            
        }
        
        public LeaderboardEntryData(LeaderboardEntry leaderboardData)
        {
            id = leaderboardData.id;
            playerName = leaderboardData.playerName;
            carName = leaderboardData.carName;
            teamName = leaderboardData.teamName;
            // The stored time is the sum of the checkpoint times: 30.5, 42 and 27.5 give 100. An
            // entry with no checkpoints stores 0.
            time = leaderboardData.checkpointTimes.Sum();
            isPlayerRecord = leaderboardData.isPlayerRecord;
        }
    }
}
