/*
 * Combines one player's saved per-track records into a single row whose checkpoint times are the
 * track times in list order.
 */
using System.Collections.Generic;
using System.Linq;
using DRIVE.SaveSystem.Data;

namespace DRIVE.UI.Windows.Career.Logbook.Leaderboards
{
    public class RaceLeaderboardEntry : LeaderboardEntry
    {
        public RaceLeaderboardEntry(List<LeaderboardEntryData> leaderboardEntries)
        {
            // Times of 60.0, 75.5 and 80.2 become three checkpoint times summing to 215.7.
            foreach (var entry in leaderboardEntries)
            {
                checkpointTimes.Add(entry.time);
            }
            
            // An empty list leaves an entry with no times and default identity fields; otherwise
            // identity comes from the first record only.
            var leaderboardEntryData = leaderboardEntries.FirstOrDefault();
            if (leaderboardEntryData == null)
                return;
            
            id = leaderboardEntryData.id;
            isPlayerRecord = leaderboardEntryData.isPlayerRecord;
            carName = leaderboardEntryData.carName;
            teamName = leaderboardEntryData.teamName;
            playerName = leaderboardEntryData.playerName;
            // The rally's total is the sum of its tracks' times.
            totalTime = checkpointTimes.Sum();
        }
    }
}
