using DRIVE.Start;
using DRIVE.UI.Popups;
using DRIVE.UI.Windows;
using DRIVE.UI.Windows.Career;
using DRIVE.UI.Windows.Career.Logbook.Pages;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace DRIVE.Tests.Career
{
    /// <summary>The player's way into the career, as the career tests take it.</summary>
    internal static class CareerSteps
    {
        /// <summary>Starts the game, launched through Steam by the user, and goes past the welcome
        /// popup to the main menu.</summary>
        public static void ToMainMenu(string steamUser = "Driver")
        {
            GameStart.Run(steamUser: steamUser);
            Assert.True(EngineLoop.RunUntil(() => WelcomePopup.Get.Visible));
            GameStart.Press("WelcomePopup/backButton");
            Assert.True(EngineLoop.RunUntil(() => HomeWindow.Get.Visible));
        }

        /// <summary>From the main menu to the team choice, past its tutorial when it shows.</summary>
        public static void ToTeamChoice()
        {
            GameStart.Press("HomeWindow/careerButton");
            if (TutorialChooseTeamPopup.Get.Visible) GameStart.Press("TutorialChooseTeamPopup/closeButton");
        }

        /// <summary>From the team choice into the logbook, past its tutorial when it shows.</summary>
        public static void ToLogbook()
        {
            GameStart.Press("BottomBar/southButton/button");
            if (TutorialChampionshipsPopup.Get.Visible)
            {
                GameStart.Press("step1NextButton/button");
                GameStart.Press("step2NextButton/button");
            }
            Assert.True(EngineLoop.RunUntil(() => CareerRacesWindow.Get.Visible && CareerRacesWindow.Get.GetLeftPage() != null));
        }

        /// <summary>The page turn ends on its animation's event, which the test plays (animations
        /// do not run here).</summary>
        public static void EndPageTurn()
        {
            EngineLoop.RunFrames(2);
            Boot.Find("CareerRacesWindow/dynamicPageRenderer").GetComponent<LogbookDynamicPageRenderer>().UpdatePageContent();
            EngineLoop.RunFrames(5);
        }

        public static (int, int) Spread => (CareerRacesWindow.Get.GetLeftPage().pageIndex, CareerRacesWindow.Get.GetRightPage().pageIndex);
    }
}
