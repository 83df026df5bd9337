using DRIVE.Start;
using DRIVE.UI.Windows;
using TMPro;
using UnityEngine.StandIn;
using Xunit;

namespace DRIVE.Tests.Garage
{
    /// <summary>Starts the game as the player does and goes to the garage.</summary>
    internal static class GarageStart
    {
        /// <summary>Boots over the repo's content, with Steam running as when it launched the game:
        /// buying counts a store stat.</summary>
        public static void Run()
        {
            GameStart.Run(null, "player");
        }

        /// <summary>From the start to the main menu, then the garage button.</summary>
        public static void ToGarage()
        {
            Assert.True(EngineLoop.RunUntil(() => HomeWindow.Get.Visible || WelcomePopup.Get.Visible));
            if (WelcomePopup.Get.Visible) GameStart.Press("WelcomePopup/backButton");
            Assert.True(EngineLoop.RunUntil(() => HomeWindow.Get.Visible));
            EngineLoop.RunFrames(5);
            GameStart.Press("HomeWindow/garageButton");
            Assert.True(GarageWindow.Get.Visible);
        }

        /// <summary>The text shown by the object at the path.</summary>
        public static string Text(string path) => Boot.Find(path).GetComponent<TMP_Text>().text;
    }
}
