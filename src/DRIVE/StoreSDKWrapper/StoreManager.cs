/*
 * Fans stat and achievement calls out to a list of stats controllers, which Awake fills with a
 * single Steam controller. Writes go to every controller in the list. GetStatValue keeps only the
 * last controller's answer, while an achievement counts as unlocked if any controller reports it.
 */
using System.Collections.Generic;
using System.Linq;
using DRIVE.StoreSDKWrapper.Core;
using DRIVE.StoreSDKWrapper.Steam;
using DRIVE.Utils;
using UnityEngine;

namespace DRIVE.StoreSDKWrapper
{
    public class StoreManager : MonoBehaviourSingleton<StoreManager>
    {
        public List<BaseStatsController> statsControllers;
        public Dictionary<string, StatDefinition> Stats => StatsConfigs.Configs();

        public override void Awake()
        {
            base.Awake();
            // The list stays null until Awake runs, so stat calls made before then fail.
            statsControllers = new List<BaseStatsController>();
            statsControllers.Add(new SteamStatsController());
        }
        /// <summary>
        /// Logs each configured stat's achievements along with whether any controller reports them
        /// unlocked.
        /// </summary>
        private void IsAchUnlocked()
        {
            foreach (var (key, value) in StatsConfigs.Configs())
            {
                string statKey = key;
                foreach (var achievement in value.achievements)
                {
                    Debug.LogError($"StatKey: {statKey} Is achievement unlocked: {achievement.id} - {IsAchievementUnlocked(achievement)}");
                }
            }
        }

        public void IncrementStatValue(StatDefinition stat, int value = 1)
        {
            foreach (var controller in statsControllers)
            {
                // Each controller increments its own value, read with a default of 0, so the
                // controllers can differ: values 4 and 6 with value 1 become 5 and 7.
                int newValue = controller.GetStatValue(stat);
                newValue += value;
                controller.SetStat(stat, newValue);
            }
        }

        public void SetStatValue(StatDefinition stat, int value)
        {
            foreach (var controller in statsControllers)
            {
                controller.SetStat(stat, value);
            }
        }

        public int GetStatValue(StatDefinition stat, int defaultValue = 0)
        {
            // With no controllers the default is returned; otherwise each call overwrites the
            // result, so only the last controller's value counts.
            int returnedValue = defaultValue;
            foreach (var controller in statsControllers)
            {
                returnedValue = controller.GetStatValue(stat, defaultValue);
            }

            return returnedValue;
        }

        public bool IsAchievementUnlocked(AchievementDefinition achievement)
        {
            // Any stops at the first controller that reports the achievement unlocked, and an
            // empty list gives false.
            return statsControllers.Any(c => c.IsAchievementUnlocked(achievement));
        }
    }
}
