/*
 * Stub Epic backend: stats read 0, no achievement counts as unlocked, and unlocking does nothing.
 */
using DRIVE.StoreSDKWrapper.Core;

namespace DRIVE.StoreSDKWrapper.Epic
{
    public class EpicStatsController : BaseStatsController
    {
        bool Initialized => EpicManager.Initialized;

        public override int GetStatValue(StatDefinition stat, int defaultValue = 0) =>
            0;

        public override bool IsAchievementUnlocked(AchievementDefinition achievement) =>
            false;

        /// <summary>
        /// Because nothing is recorded, each SetStat calls this again for every goal the value
        /// reaches.
        /// </summary>
        public override void UnlockAchievement(AchievementDefinition achievement) { }
    }
}
