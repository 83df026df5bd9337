/*
 * Reads and writes Steam user stats and achievements, but only while SteamManager reports Steam
 * initialized; otherwise reads fall back to the default or false. Each write is sent with
 * StoreStats straight away.
 */
using DRIVE.StoreSDKWrapper.Core;
using Steamworks;
using UnityEngine;

namespace DRIVE.StoreSDKWrapper.Steam
{
    public class SteamStatsController : BaseStatsController
    {
        bool Initialized => SteamManager.Initialized;

        public override int GetStatValue(StatDefinition stat, int defaultValue = 0)
        {
            int returnValue = defaultValue;
            // GetStat overwrites returnValue through its out parameter even when it fails, so a
            // failed read must return defaultValue explicitly; when Steam is not initialized the
            // untouched defaultValue is returned.
            if (Initialized && !SteamUserStats.GetStat(stat.id, out returnValue))
            {
                return defaultValue;
            }
            return returnValue;
        }

        public override void SetStat(StatDefinition stat, int value)
        {
            if(Initialized)
            {
                SteamUserStats.SetStat(stat.id, value);
                SteamUserStats.StoreStats();
            }
            // The base implementation runs whether or not Steam is initialized.
            base.SetStat(stat, value);
        }

        public override bool IsAchievementUnlocked(AchievementDefinition achievement)
        {
            if (Initialized && SteamUserStats.GetAchievement(achievement.id, out var returned))
            {
                return returned;
            }
            return false;
        }

        public override void UnlockAchievement(AchievementDefinition achievement)
        {
            // Checking the current state first skips the write and the StoreStats call for an
            // achievement that is already unlocked.
            if (Initialized && IsAchievementUnlocked(achievement) == false)
            {
                SteamUserStats.SetAchievement(achievement.id);
                SteamUserStats.StoreStats();
            }
        }
    }
}
