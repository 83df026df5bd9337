/*
 * Holds the per-track save records of one rally, keyed by the name of each track's path
 * definition. The constructor marks every track of a race definition as not completed, with an
 * empty leaderboard. DataEquals compares two rallies by track names and statuses only.
 */
using System.Collections.Generic;
using System.Linq;
using DRIVE.UI.Windows.Career;
using DRIVE.UI.Windows.Career.Definitions;

namespace DRIVE.SaveSystem.Data
{
    [System.Serializable]
    public class RallyData
    {
        public Dictionary<string, RaceData> racesData;
        
        /// <summary>
        /// Leaves racesData null until it is filled in.
        /// </summary>
        public RallyData()
        {
            
        }
        public RallyData(RaceDefinition raceDefinition)
        {
            racesData = new Dictionary<string, RaceData>();
            
            foreach (var race in raceDefinition.raceTracks)
            {
                // Two tracks sharing a path definition name collapse into one entry, because the
                // later assignment overwrites the earlier one.
                racesData[race.trackPathDefinition.name] = new RaceData
                {
                    status = RaceDefinition.RaceTrackStatus.NotCompleted,
                    leaderboardEntries = new List<LeaderboardEntryData>()
                };
            }
        }
    }

    public static class RallyDataExtension
    {
        /// <summary>
        /// Uses the same test as the inner loop of CareerData.IsEqual, so differences in
        /// leaderboard entries are ignored.
        /// </summary>
        public static bool DataEquals(this RallyData first, RallyData second)
        {
            if (first.racesData.Count != second.racesData.Count)
            {
                return false;
            }

            foreach (var raceData in first.racesData)
            {
                if (!second.racesData.TryGetValue(raceData.Key, out var otherRaceData))
                {
                    return false;
                }

                if (raceData.Value.status != otherRaceData.status)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
