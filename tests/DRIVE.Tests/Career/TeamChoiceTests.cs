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

        /// <summary>A team beside the content's one, sharing its cars, co-driver and classes.</summary>
        private static TeamDefinition AddTeam(int index, BiomesManager.BiomeEnum biome, TeamDefinition.TeamStatus status)
        {
            var content = CareerManager.Get.RuntimeTeams[0];
            var team = ScriptableObject.CreateInstance<TeamDefinition>();
            team.name = team.teamName = "Team0" + (index + 1);
            team.index = index;
            team.biomeType = biome;
            team.status = status;
            team.teamCar = content.teamCar;
            team.copilotConfig = content.copilotConfig;
            team.raceClasses = content.raceClasses;
            CareerManager.Get.RuntimeTeams.Add(team);
            return team;
        }

        [Fact]
        public void ChoosingATeamSelectsAndSavesItAndItsBiomeButALockedTeamIsNotChosen()
        {
            var northern = AddTeam(1, BiomesManager.BiomeEnum.Revontuli, TeamDefinition.TeamStatus.NotCompleted);
            AddTeam(2, BiomesManager.BiomeEnum.DryCrumbs, TeamDefinition.TeamStatus.Locked);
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
