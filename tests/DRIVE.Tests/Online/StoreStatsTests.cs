using DRIVE.Start;
using DRIVE.StoreSDKWrapper;
using DRIVE.StoreSDKWrapper.Core;
using PlayFab.StandIn;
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

        /// <summary>Not launched by Steam: the boot's login to the game's server touches Steam,
        /// which asks Steam to start the game, and the game quits after its first frame.</summary>
        [Fact]
        public void OutsideSteamTheBootQuitsTheGame()
        {
            Boot.LoadBootScene();
            EngineLoop.Frame();

            Assert.True(EngineLoop.HasQuit);
            Assert.Empty(PlayFabBackend.Accounts);
            Assert.False(SteamClientStandIn.IsRunning);
        }
    }
}
