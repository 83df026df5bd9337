/*
 * Checks the first career screen: stepping through teams with the next-team button, what gets
 * saved, what a locked team does, and that the choose-team tutorial shows only once. The
 * constructor boots the game and dismisses the welcome popup so each test begins on the home
 * window. The first press of the career button brings up the tutorial popup, which has to be
 * closed before the team window is pressed.
 */
using DRIVE.Managers;
using DRIVE.UI.Popups;
using DRIVE.UI.Windows;
using DRIVE.UI.Windows.Career;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace DRIVE.Tests.Career
{
    /// <summary>The career's first screen, from the main menu's career button.</summary>
    public class TeamChoiceTests : EngineTest
    {
        public TeamChoiceTests()
        {
            GameStart.Run();
            Assert.True(EngineLoop.RunUntil(() => WelcomePopup.Get.Visible));
            GameStart.Press("WelcomePopup/backButton");
            Assert.True(EngineLoop.RunUntil(() => HomeWindow.Get.Visible));
        }

        /// <summary>The content's teams: the first two open, the third locked.</summary>
        [Fact]
        public void ChoosingATeamSelectsAndSavesItButALockedTeamIsNotChosen()
        {
            // The runtime team list, indexed the same way selectedTeam stores the choice.
            var teams = CareerManager.Get.RuntimeTeams;
            GameStart.Press("HomeWindow/careerButton");
            GameStart.Press("TutorialChooseTeamPopup/closeButton");

            GameStart.Press("TeamChooseWindow/nextTeamButton");

            Assert.Same(teams[1], CareerManager.Get.LatestSelectedTeam);
            Assert.Equal(1, PlayerPrefs.GetInt("selectedTeam"));

            // The third team is locked: moving onto it keeps team 1 selected and saved, and
            // confirming opens a popup instead of the races window.
            GameStart.Press("TeamChooseWindow/nextTeamButton");

            Assert.Same(teams[1], CareerManager.Get.LatestSelectedTeam);
            Assert.Equal(1, PlayerPrefs.GetInt("selectedTeam"));
            GameStart.Press("BottomBar/southButton/button");
            Assert.True(GenericPopup.Get.Visible);
            Assert.False(CareerRacesWindow.Get.Visible);

            // Past the last team, the first.
            GameStart.Press("GenericPopup/closeButton");
            // From the locked third team, next wraps to index 0; that team is open, so it is
            // selected and saved at once.
            GameStart.Press("TeamChooseWindow/nextTeamButton");
            Assert.Same(teams[0], CareerManager.Get.LatestSelectedTeam);
            Assert.Equal(0, PlayerPrefs.GetInt("selectedTeam"));
        }

        [Fact]
        public void TheChooseTeamTutorialShowsOnlyTheFirstTime()
        {
            GameStart.Press("HomeWindow/careerButton");
            Assert.True(TutorialChooseTeamPopup.Get.Visible);
            GameStart.Press("TutorialChooseTeamPopup/closeButton");
            Assert.False(TutorialChooseTeamPopup.Get.Visible);
            // Going home and entering the career again shows the tutorial is remembered across
            // visits, not just hidden once.
            GameStart.Press("TopBar/eastButton/button");
            Assert.True(HomeWindow.Get.Visible);

            GameStart.Press("HomeWindow/careerButton");

            Assert.True(TeamChooseWindow.Get.Visible);
            Assert.False(TutorialChooseTeamPopup.Get.Visible);
        }
    }
}
