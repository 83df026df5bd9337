/*
 * Builds a made-up rival row for a track and class. Each checkpoint and the finish line contribute
 * a randomly picked reference time plus a small random addition. Car, team, class label and player
 * name are drawn at random. totalTime is left at zero, so GetScore returns the sum of the
 * generated times.
 */
using System;
using System.Linq;
using DRIVE.CarSetups.Core;
using DRIVE.Managers;
using DRIVE.TrackPaths.Configs;
using DRIVE.Utils;
using DRIVE.Utils.Extensions;
using UnityEngine;
using UnityEngine.Localization;

namespace DRIVE.UI.Windows.Career.Logbook.Leaderboards
{
    [Serializable]
    public class LocalLeaderboardEntry : LeaderboardEntry
    {
        private LocalizedString playerNameString;

        /// <summary>
        /// 15 adjectives and 15 nouns give 225 possible names.
        /// </summary>
        private string[] adjectives =
        {
            "Velocity", "Nitro", "Asphalt", "Turbo", "Mach", "Rapid", "Drift", "Gearhead", "Piston", "Dash", "Racing",
            "Blaze", "Circuit", "Flash", "Thunder",
        };

        private string[] nouns =
        {
            "Viper", "Nemesis", "Assassin", "Tornado", "Maverick", "Sphinx", "Rebel", "Demon", "Gladiator", "Phantom",
            "Dynamo", "Raptor", "Barracuda", "Cheetah", "Fury",
        };
        
        private System.Random random = new System.Random();

        public LocalLeaderboardEntry(TrackPathDefinition trackPathDefinition, ClassType classType)
        {
            // Checkpoints with no time entry for this class are skipped, so the list can be
            // shorter than the checkpoint count.
            foreach (var checkpointTime in trackPathDefinition.checkpoints.Select(checkpoint => checkpoint.checkpointTimes.FirstOrDefault(c => c.carClassType == classType)).Where(checkpointTime => checkpointTime != null).Select(checkpointTime => checkpointTime.times.PickRandom()))
            {
                // Random.Range(0, 20) is an int from 0 to 19, adding 0 to 1.9 in steps of 0.1; for
                // example, 42.0 plus 7 steps gives 42.7.
                var time = checkpointTime + UnityEngine.Random.Range(0, 20) * 0.1f;
                checkpointTimes.Add(time);
            }
            
            var endRaceTime = trackPathDefinition.finalLineTimes.FirstOrDefault(c => c.carClassType == classType);
            if (endRaceTime != null)
            {
                var time = endRaceTime.times.PickRandom() + UnityEngine.Random.Range(0, 20) * 0.1f;
                checkpointTimes.Add(time);
            }

            isPlayerRecord = false;
            carName = MonoBehaviourSingleton<CarSetupsManager>.Get.resources.RuntimeCarSetups.PickRandom().carName;
            teamName = MonoBehaviourSingleton<CareerManager>.Get.RuntimeTeams.PickRandom().teamName;
            // The class label is drawn from all ClassType values, independently of the classType
            // used to pick the times.
            var targetClass = Enum.GetValues(typeof(ClassType)).Cast<ClassType>().PickRandom();
            carClass = targetClass.ToString();
            rank = -1;
            // Field initialisers run before this body, so the word arrays and random already exist
            // here.
            playerName = GenerateRandomName();
        }
        
        private void RegeneratePlayerName()
        {
            playerName = GenerateRandomName();
        }
        
        private string GenerateRandomName()
        {
            var adjective = adjectives[random.Next(adjectives.Length)];
            var noun = nouns[random.Next(nouns.Length)];
            // Plain concatenation, for example Turbo and Viper give TurboViper.
            return $"{adjective}{noun}";
        }
    }
}
