/*
 * Creates the player's own row with a fixed id of 9999, isPlayerRecord set, the team taken from
 * the latest selected team, and rank -1, which GetRankOrdinal prints as "-1".
 */
using System;
using DRIVE.Managers;
using DRIVE.Utils;
using UnityEngine;

namespace DRIVE.UI.Windows.Career.Logbook.Leaderboards
{
    [Serializable]
    public class PlayerLeaderboardEntry : LeaderboardEntry
    {
        public PlayerLeaderboardEntry(float playerScore, string targetPlayerName, string targetCarName, string targetCarClass)
        {
            id = 9999;
            isPlayerRecord = true;
            carName = targetCarName;
            teamName = MonoBehaviourSingleton<CareerManager>.Get.LatestSelectedTeam.teamName;
            carClass = targetCarClass;
            rank = -1;
            playerName = targetPlayerName;
        }
    }
}
