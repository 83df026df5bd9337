/*
 * Base leaderboard row used by the local, online, player and race entry types. It holds identity
 * fields, a total time and per-checkpoint times, plus rank and gap, which are excluded from
 * serialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRIVE.SaveSystem.Data;
using UnityEngine;

namespace DRIVE.UI.Windows.Career.Logbook.Leaderboards
{
    [Serializable]
    public class LeaderboardEntry
    {
        public int id;
        public string carName;
        public string teamName;
        public string playerName;
        public string carClass;
        public bool isPlayerRecord;

        public float totalTime;

        [NonSerialized] public int rank;
        [NonSerialized] public float gap;
        public List<float> checkpointTimes = new List<float>();

        public LeaderboardEntry()
        {
        }

        /// <summary>
        /// Save data carries only one time, so it becomes both totalTime and the single checkpoint
        /// time; carClass is not copied.
        /// </summary>
        public LeaderboardEntry(LeaderboardEntryData saveData)
        {
            id = saveData.id;
            carName = saveData.carName;
            teamName = saveData.teamName;
            playerName = saveData.playerName;
            isPlayerRecord = saveData.isPlayerRecord;

            totalTime = saveData.time;
            checkpointTimes = new List<float>() { totalTime };
        }

        public float GetScore()
        {
            // A zero or negative total is filled lazily from the checkpoint sum and kept:
            // checkpoints 30.5 and 41.2 give 71.7, and an empty list gives 0.
            if (totalTime <= 0)
                totalTime = checkpointTimes.Sum();
            
            return totalTime;
        }

        public string GetRankOrdinal()
        {
            // Unset ranks such as -1 come back as plain numbers, for example "-1".
            if (rank <= 0)
                return rank.ToString();
            
            var result = rank % 100;
            // The teens take "th": 112 gives 112th, while 22 gives 22nd and 101 gives 101st.
            if (result is 11 or 12 or 13)
            {
                return rank + "th";
            }

            return (rank % 10) switch
            {
                1 => rank + "st",
                2 => rank + "nd",
                3 => rank + "rd",
                _ => rank + "th"
            };
        }
    }
}
