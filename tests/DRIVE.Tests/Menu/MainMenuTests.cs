using System;
using System.IO;
using DRIVE.Start;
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
