/*
 * A do-nothing stats controller: every stat read returns 0 whatever the default, no achievement is
 * ever reported unlocked, and unlocking has no effect.
 */
using DRIVE.StoreSDKWrapper.Core;

namespace DRIVE.StoreSDKWrapper.GOG
{
    public class GOGStatsController : BaseStatsController
    {
        public override int GetStatValue(StatDefinition stat, int defaultValue = 0)
        {
            return 0;
        }

        public override bool IsAchievementUnlocked(AchievementDefinition achievement)
        {
            return false;
        }

        public override void UnlockAchievement(AchievementDefinition achievement)
        {
            
        }
    }
}
