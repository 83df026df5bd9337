using System;
using DRIVE.Metagame;
using DRIVE.Metagame.Core;
using DRIVE.Start;
using DRIVE.UI.Windows;
using DRIVE.UI.Windows.Options;
using UnityEngine.StandIn;

namespace DRIVE.Tests.Options
{
    /// <summary>
    /// The game started as a player whom Steam launched, up to the options window, whose layout
    /// (its sections, their contents and the option lists wired to them) is the boot scene's
    /// content.
    /// </summary>
    internal static class OptionsScene
    {
        /// <summary>Starts the game as a player whom Steam launched (the boot's login reaches
        /// Steam as the scene wakes), and runs until the managers are initialized; again is the
        /// next start over the same saves.</summary>
        public static void Start(string steamUser = "Player One")
        {
            Environment.SetEnvironmentVariable(ContentDatabase.ContentPathVariable, GameStart.RepoContent);
            GameStart.LoadBootScene(steamUser);
            if (!EngineLoop.RunUntil(() => MetaFlow.ManagersInitialized, 600))
            {
                throw new TimeoutException("MetaFlow did not finish initializing the managers.");
            }
        }

        /// <summary>Starts the game and goes from the welcome popup to the main menu, then opens
        /// the settings.</summary>
        public static void OpenFromMainMenu(string steamUser = "Player One")
        {
            Start(steamUser);
            if (EngineLoop.RunUntil(() => WelcomePopup.Get.Visible || HomeWindow.Get.Visible) && WelcomePopup.Get.Visible)
            {
                GameStart.Press("WelcomePopup/backButton");
            }
            OpenSettings();
        }

        /// <summary>Presses the main menu's settings button once the main menu shows.</summary>
        public static void OpenSettings()
        {
            if (!EngineLoop.RunUntil(() => HomeWindow.Get.Visible && Insta.Get<DRIVE.Metagame.Core.Controller>().currentEventLoop.LoopName == "Home Window"))
            {
                throw new TimeoutException("No main menu.");
            }
            GameStart.Press("HomeWindow/settingsButton");
            if (!OptionsWindow.Get.Visible) throw new InvalidOperationException("The options window did not open.");
        }

        public static T Content<T>() where T : SettingsContent
            => OptionsWindow.Get.GetComponentInChildren<T>(true);
    }
}
