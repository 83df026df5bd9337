/*
 * Turns an online leaderboard row into a LeaderboardEntry, or copies or overwrites one from
 * another entry. Missing player names get a generated name with a trailing asterisk. Missing car
 * or team names are drawn at random from the runtime car setups and teams. The raw
 * PFLeaderboardEntryData is kept in pfEntryData, and Update replaces it with an empty instance.
 */
using System;
using DRIVE.Managers;
using DRIVE.PlayFab.Services.Leaderboards;
using DRIVE.Utils;
using DRIVE.Utils.Extensions;
using UnityEngine;

namespace DRIVE.UI.Windows.Career.Logbook.Leaderboards
{
    public class PlayFabLeaderboardEntry : LeaderboardEntry
    {
        public string playerId;
        public string statId;

        public string presetConfig;
        public string partsConfig;
        public PFLeaderboardEntryData pfEntryData;

        private string[] adjectives =
        {
            "Velocity", "Nitro", "Asphalt", "Turbo", "Mach", "Rapid", "Drift", "Gearhead", "Piston", "Dash", "Racing",
            "Blaze", "Circuit", "Flash", "Thunder"
        };

        private string[] nouns =
        {
            "Viper", "Nemesis", "Assassin", "Tornado", "Maverick", "Sphinx", "Rebel", "Demon", "Gladiator", "Phantom",
            "Dynamo", "Raptor", "Barracuda", "Cheetah", "Fury"
        };

        private readonly System.Random random = new();

        public PlayFabLeaderboardEntry(PFLeaderboardEntryData data)
        {
            pfEntryData = data;

            playerId = data.PlayerId;
            statId = data.StatId;
            // An empty name becomes, for example, NitroRaptor*.
            playerName = data.PlayerName.IsNullOrEmpty() ? GenerateRandomName() + "*" : data.PlayerName;
            carClass = data.ClassType;
            rank = data.Position;

            // Data is optional. Without it, car and team stay empty until the random fallbacks
            // below, and the preset and parts configs stay null.
            if (data.Data != null)
            {
                carName = data.Data.CarName;
                teamName = data.Data.TeamName;
                presetConfig = data.Data.Preset;
                partsConfig = data.Data.Parts;
            }

            if (carName.IsNullOrEmpty())
                carName = MonoBehaviourSingleton<CarSetupsManager>.Get.resources.RuntimeCarSetups.PickRandom().carName;

            if (teamName.IsNullOrEmpty())
                teamName = MonoBehaviourSingleton<CareerManager>.Get.RuntimeTeams.PickRandom().teamName;
            
            // Score is divided by 1000 into a single checkpoint time, so 71700 becomes 71.7.
            // totalTime stays 0, so GetScore returns that value.
            var checkPointTime = data.Score / 1000f;
            checkpointTimes = new() {checkPointTime};
        }

        public PlayFabLeaderboardEntry(LeaderboardEntry data)
        {
            // A copy of a server row keeps the server's data (its replay, for a duel).
            pfEntryData = (data as PlayFabLeaderboardEntry)?.pfEntryData ?? new PFLeaderboardEntryData();
            
            id = data.id;
            carName = data.carName;
            teamName = data.teamName;
            playerName = data.playerName.IsNullOrEmpty() ? GenerateRandomName() + "*" : data.playerName;
            carClass = data.carClass;
            isPlayerRecord = data.isPlayerRecord;
            // The list is shared, not copied, so changing the times on either entry shows on both.
            // totalTime is not copied, so GetScore rebuilds it from these times.
            checkpointTimes = data.checkpointTimes;
            rank = data.rank;
            gap = data.gap;
        }

        public void Update(LeaderboardEntry data)
        {
            // Update drops the server data and copies totalTime, but keeps the current rank and
            // gap and does not replace an empty player name.
            pfEntryData = new PFLeaderboardEntryData();
            
            id = data.id;
            carName = data.carName;
            teamName = data.teamName;
            playerName = data.playerName;
            carClass = data.carClass;
            isPlayerRecord = data.isPlayerRecord;
            checkpointTimes = data.checkpointTimes;
            totalTime = data.totalTime;
        }

        private string GenerateRandomName()
        {
            var adjective = adjectives[random.Next(adjectives.Length)];
            var noun = nouns[random.Next(nouns.Length)];
            return $"{adjective}{noun}";
        }
    }
}
