using System;
using System.IO;
using System.Linq;
using DRIVE.Start;
using DRIVE.StoreSDKWrapper.Core;
using DRIVE.UI.Elements;
using DRIVE.UI.Popups;
using DRIVE.UI.Windows;
using UnityEngine.StandIn;
using Xunit;

namespace DRIVE.Tests.Menu
{
    public class MainMenuTests : EngineTest
    {
        public MainMenuTests()
        {
            GameStart.Run();
            Assert.True(EngineLoop.RunUntil(() => WelcomePopup.Get.Visible));
            GameStart.Press("WelcomePopup/backButton");
            Assert.True(EngineLoop.RunUntil(() => HomeWindow.Get.Visible));
        }

        [Fact]
        public void CreditsOpensAndBackReturnsToTheMainMenu()
        {
            GameStart.Press("HomeWindow/creditsButton");
            Assert.True(CreditsWindow.Get.Visible);

            GameStart.Press("TopBar/eastButton/button");

            Assert.False(CreditsWindow.Get.Visible);
            Assert.True(HomeWindow.Get.Visible);

            GameStart.Press("HomeWindow/creditsButton");
            GameStart.Press("CreditsWindow/closeButton");

            Assert.False(CreditsWindow.Get.Visible);
            Assert.True(HomeWindow.Get.Visible);
        }

        [Fact]
        public void AchievementsOpenWithEveryAchievementAndBackReturnsToTheMainMenu()
        {
            GameStart.Press("HomeWindow/achievementsButton");

            Assert.True(AchievementsPopup.Get.Visible);
            var achievements = StatsConfigs.Configs().Values.SelectMany(s => s.achievements).Select(a => a.id);
            Assert.Equal(achievements, Boot.Find("AchievementsPopup").GetComponentsInChildren<AchievementStatusElement>().Select(e => e.name));
            GameStart.Press("AchievementsPopup/cancelButton");

            Assert.False(AchievementsPopup.Get.Visible);
            Assert.True(HomeWindow.Get.Visible);
        }

        [Fact]
        public void LinkButtonsOpenTheirAddresses()
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                GameStart.Press("HomeWindow/discordButton");
                GameStart.Press("HomeWindow/youtubeButton");
                GameStart.Press("HomeWindow/wishlistButton");
            }
            finally
            {
                Console.SetOut(console);
            }

            var printed = output.ToString();
            Assert.Contains("[OpenURL] https://discord.gg/", printed);
            Assert.Contains("[OpenURL] https://www.youtube.com/", printed);
            Assert.Contains("[OpenURL] https://store.steampowered.com/app/", printed);
        }

        [Fact]
        public void ExitQuitsTheGame()
        {
            Boot.Press("HomeWindow/exitButton", out _);
            EngineLoop.RunFrames(1);

            Assert.True(EngineLoop.HasQuit);
        }
    }
}
