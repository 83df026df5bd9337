/*
 * Builds a career save snapshot from a team's race classes, storing each race's save data under
 * the race name, with a creation timestamp. IsEqual treats two snapshots as equal when they hold
 * the same rally and race names with the same statuses, ignoring timestamps and leaderboards.
 */
using System.Collections.Generic;
using System.Linq;
using DRIVE.UI.Windows.Career.Definitions;

namespace DRIVE.SaveSystem.Data
{
    [System.Serializable]
    public class CareerData
    {
        public long timestamp;
        public Dictionary<string, RallyData> rallyData;

        /// <summary>
        /// Leaves rallyData null and timestamp 0 until they are filled in.
        /// </summary>
        public CareerData()
        {
            
        }
        
        public CareerData(TeamDefinition teamDefinition)
        {
            rallyData = new Dictionary<string, RallyData>();

            // A null team gives an empty but non-null dictionary.
            if (teamDefinition != null)
            {
                foreach (var raceDefinition in teamDefinition.raceClasses
                             .SelectMany(raceClassDefinition => raceClassDefinition.races))
                {
                    // The indexer is used instead of Add, so a later race with the same name
                    // replaces the earlier entry rather than throwing.
                    rallyData[raceDefinition.name] = raceDefinition.saveData;
                }
            }

            // File time counts 100-nanosecond ticks since 1601 UTC, so later snapshots always get
            // larger values.
            timestamp = System.DateTime.Now.ToFileTimeUtc();
        }

        public static bool IsEqual(CareerData data1, CareerData data2)
        {
            // Matching counts, plus every key of data1 being found in data2, means both
            // dictionaries hold the same key set.
            if (data1.rallyData.Count != data2.rallyData.Count)
            {
                return false;
            }

            foreach (var rallyKey in data1.rallyData.Keys)
            {
                if (!data2.rallyData.TryGetValue(rallyKey, out var otherRallyData))
                {
                    return false;
                }

                if (data1.rallyData[rallyKey].racesData.Count != otherRallyData.racesData.Count)
                {
                    return false;
                }

                foreach (var raceDataName in data1.rallyData[rallyKey].racesData.Keys)
                {
                    if (!otherRallyData.racesData.TryGetValue(raceDataName, out var otherRaceData))
                    {
                        return false;
                    }

                    // Only status is compared; two careers that differ only in leaderboard entries
                    // count as equal.
                    if (data1.rallyData[rallyKey].racesData[raceDataName].status != otherRaceData.status)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

    }
}
