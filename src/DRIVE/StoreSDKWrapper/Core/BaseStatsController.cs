/*
 * Serves as the base for store-specific stat backends. Subclasses read stats and report and record
 * achievement state, while SetStat checks each achievement tied to a stat against the new value
 * and unlocks any whose goal is reached.
 */
namespace DRIVE.StoreSDKWrapper.Core
{
    public abstract class BaseStatsController
    {
        public abstract int GetStatValue(StatDefinition stat, int defaultValue = 0);
        public abstract bool IsAchievementUnlocked(AchievementDefinition achievement);
        public abstract void UnlockAchievement(AchievementDefinition achievement);

        public virtual void SetStat(StatDefinition stat, int value)
        {
            // The base stores nothing; an override keeps the value itself, as LocalStatsController
            // does before calling this.
            CheckAchievements(value, stat.achievements);
        }

        /// <summary>
        /// Each achievement is checked on its own: setting RacesWon to 60 unlocks the goals of 25
        /// and 50 but not 100.
        /// </summary>
        void CheckAchievements(int value, params AchievementDefinition[] achievements)
        {
            foreach (var achievement in achievements)
            {
                // Achievements already unlocked are skipped, so a value that later drops never
                // re-locks them.
                if (IsAchievementUnlocked(achievement))
                {
                    continue;
                }

                if (value >= achievement.completionGoal)
                {
                    UnlockAchievement(achievement);
                }
            }
        }
    }
}
