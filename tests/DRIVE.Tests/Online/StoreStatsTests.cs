using DRIVE.StoreSDKWrapper;
using DRIVE.StoreSDKWrapper.Core;
using DRIVE.StoreSDKWrapper.Local;
using Steamworks.StandIn;
using UnityEngine.StandIn;
using Xunit;

namespace DRIVE.Tests.Online
{
    /// <summary>Stats and achievements through the store wrappers.</summary>
    public class StoreStatsTests : OnlineTest
    {
        [Fact]
        public void AStatReachingItsGoalUnlocksTheSteamAchievement()
        {
            Start();
            for (var photo = 0; photo < 4; photo++) StoreManager.Get.IncrementStatValue(StatsConfigs.PhotosTaken);
            Assert.Equal(4, SteamClientStandIn.StoredStats["STA_PHOTOS_TAKEN"]);
            Assert.DoesNotContain("ACH_PAPARAZZO", SteamClientStandIn.StoredAchievements);

            StoreManager.Get.IncrementStatValue(StatsConfigs.PhotosTaken);

            Assert.Equal(5, SteamClientStandIn.StoredStats["STA_PHOTOS_TAKEN"]);
            Assert.Contains("ACH_PAPARAZZO", SteamClientStandIn.StoredAchievements);
        }

        [Fact]
        public void EachMinuteOfPlayCountsInSteam()
        {
            Start();

            EngineLoop.RunSeconds(121);

            Assert.Equal(2, SteamClientStandIn.StoredStats["STA_PLAYTIME"]);
        }

        [Fact]
        public void TheLocalStatsControllerKeepsItsValues()
        {
            GameStart.Run();
            var local = new LocalStatsController();
            local.SetStat(StatsConfigs.CarCustomized, 1);
            GameStart.Quit();

            GameStart.Run();

            Assert.Equal(1, local.GetStatValue(StatsConfigs.CarCustomized));
            Assert.True(local.IsAchievementUnlocked(StatsConfigs.CarCustomized.achievements[0]));
            Assert.False(local.IsAchievementUnlocked(StatsConfigs.CarCustomized.achievements[1]));
        }

        /// <summary>Not launched by Steam: the first touch of Steam (here the play time stat, a
        /// minute in) asks Steam to start the game and quits.</summary>
        [Fact]
        public void OutsideSteamTheFirstTouchOfSteamQuitsTheGame()
        {
            GameStart.Run();

            EngineLoop.RunSeconds(59);
            Assert.False(EngineLoop.HasQuit);
            EngineLoop.RunSeconds(2);

            Assert.True(EngineLoop.HasQuit);
            Assert.False(SteamClientStandIn.IsRunning);
        }
    }
}
