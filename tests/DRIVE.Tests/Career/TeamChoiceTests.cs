using DRIVE.Managers;
using DRIVE.UI.Popups;
using DRIVE.UI.Windows;
using DRIVE.UI.Windows.Career;
using DRIVE.UI.Windows.Career.Definitions;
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

        [Fact]
        public void ChoosingATeamSelectsAndSavesItAndItsBiomeButALockedTeamIsNotChosen()
        {
            var northern = CareerSteps.AddTeam(1, BiomesManager.BiomeEnum.Revontuli, TeamDefinition.TeamStatus.NotCompleted);
            CareerSteps.AddTeam(2, BiomesManager.BiomeEnum.DryCrumbs, TeamDefinition.TeamStatus.Locked);
            BiomesManager.Get.biomes.Add(new BiomesManager.BiomeConfig { biomeType = BiomesManager.BiomeEnum.Revontuli });
            GameStart.Press("HomeWindow/careerButton");
            GameStart.Press("TutorialChooseTeamPopup/closeButton");

            GameStart.Press("TeamChooseWindow/nextTeamButton");

            Assert.Same(northern, CareerManager.Get.LatestSelectedTeam);
            Assert.Equal(1, PlayerPrefs.GetInt("selectedTeam"));
            Assert.Equal(BiomesManager.BiomeEnum.Revontuli, BiomesManager.Get.SelectedBiome.biomeType);

            GameStart.Press("TeamChooseWindow/nextTeamButton");

            Assert.Same(northern, CareerManager.Get.LatestSelectedTeam);
            Assert.Equal(1, PlayerPrefs.GetInt("selectedTeam"));
            GameStart.Press("BottomBar/southButton/button");
            Assert.True(GenericPopup.Get.Visible);
            Assert.False(CareerRacesWindow.Get.Visible);
        }

        [Fact]
        public void TheChooseTeamTutorialShowsOnlyTheFirstTime()
        {
            GameStart.Press("HomeWindow/careerButton");
            Assert.True(TutorialChooseTeamPopup.Get.Visible);
            GameStart.Press("TutorialChooseTeamPopup/closeButton");
            Assert.False(TutorialChooseTeamPopup.Get.Visible);
            GameStart.Press("TopBar/eastButton/button");
            Assert.True(HomeWindow.Get.Visible);

            GameStart.Press("HomeWindow/careerButton");

            Assert.True(TeamChooseWindow.Get.Visible);
            Assert.False(TutorialChooseTeamPopup.Get.Visible);
        }
    }
}
