/*
 * Keeps stats and achievement flags in PlayerPrefs: a stat under its own id, an achievement as its
 * id plus "-completed" set to 1.
 */
using DRIVE.StoreSDKWrapper.Core;
using UnityEngine;

namespace DRIVE.StoreSDKWrapper.Local
{
    public class LocalStatsController : BaseStatsController
    {
        public override int GetStatValue(StatDefinition stat, int defaultValue = 0) =>
            PlayerPrefs.GetInt(stat.id, defaultValue);

        public override void SetStat(StatDefinition stat, int value)
        {
            // The value is stored before the base check, so the stored stat is current even if an
            // unlock step fails.
            PlayerPrefs.SetInt(stat.id, value);
            base.SetStat(stat, value);
        }

        /// <summary>
        /// A missing key counts as locked; any stored value other than 1 also counts as locked.
        /// </summary>
        public override bool IsAchievementUnlocked(AchievementDefinition achievement) =>
            PlayerPrefs.HasKey(achievement.id + "-completed") &&
            PlayerPrefs.GetInt(achievement.id + "-completed") == 1;

        public override void UnlockAchievement(AchievementDefinition achievement)
        {
            // Skips writing when the flag is already set.
            if (!IsAchievementUnlocked(achievement))
            {
                PlayerPrefs.SetInt(achievement.id + "-completed", 1);
            }
        }
    }
}
