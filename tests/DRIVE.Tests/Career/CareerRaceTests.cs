using System.Linq;
using DRIVE.CarSetups.Core;
using DRIVE.Managers;
using DRIVE.Metagame.Core;
using DRIVE.SaveSystem;
using DRIVE.SaveSystem.Data;
using DRIVE.Start;
using DRIVE.Tests.Race;
using DRIVE.UI.Windows;
using DRIVE.UI.Windows.Career;
using DRIVE.UI.Windows.Career.Definitions;
using DRIVE.UI.Windows.Gameplay;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace DRIVE.Tests.Career
{
    /// <summary>
    /// A career race from the logbook's drive button: the career sends its race and car into the
    /// race's screens, which run on the stage the test makes (RaceScene), and the race window's
    /// result comes back to the career. The race itself is the race's own tests'; here the test
    /// ends the race window with its result, finished or retired.
    /// </summary>
    public class CareerRaceTests : EngineTest
    {
        private RaceDefinition Race => CareerManager.Get.RuntimeTeams[0].raceClasses[0].races[0];

        private RaceDefinition.RaceTrackStatus Status => Race.GetRallyTrackStatus(Race.raceTracks[0].trackPathDefinition);

        private RaceDefinition.RaceTrackStatus SavedStatus => new SaveLoadService().LoadCompressed<CareerData>("career_data_team01")
            .rallyData[Race.name].racesData[Race.raceTracks[0].trackPathDefinition.name].status;

        public CareerRaceTests()
        {
            // Unlocking a car counts Steam stats, and the game quits outside Steam.
            CareerSteps.ToMainMenu("Driver");
            CareerSteps.ToTeamChoice();
            CareerSteps.ToLogbook();
        }

        /// <summary>Drives the first track: the stage loads, the test makes its objects, and the
        /// race window runs once the player continues.</summary>
        private void DriveTheFirstTrack()
        {
            Assert.True(Boot.Press("LeftPage-0/trackDriveController/driveButton", out var reason), reason);
            var stage = RaceScene.Build();
            stage.Track();
            // The stage's camera hears the race.
            stage.Camera.CameraBrain.gameObject.AddComponent<AudioListener>();
            Assert.True(EngineLoop.RunUntil(() => GameLoadingWindow.Get.Visible));
            GameStart.Press("GameLoadingWindow/continueButton");
            Assert.True(EngineLoop.RunUntil(() => GameplayWindow.Get.Visible, 300));
        }

        /// <summary>The race window ends with its result: retired or not.</summary>
        private static void EndTheRace(bool retired)
        {
            GameplayWindow.Get.isRetired = retired;
            EngineLoop.Run(() => Insta.Get<Controller>().CancelLatestLoop());
            EngineLoop.RunFrames(30);
        }

        [Fact]
        public void AFinishedRaceCompletesTheTrackSavesTheCareerAndUnlocksItsCarReward()
        {
            var menuCar = CarPresetsManager.Get.SelectedPreset;
            var rewardCar = CarPresetsManager.Get.presets.Single(p => p.GetLocalSaveKey() == "rally01-a");
            Assert.False(rewardCar.Status.isUnlocked);

            DriveTheFirstTrack();

            Assert.Same(Race, CareerManager.Get.LatestSelectedRace);
            Assert.Equal(ClassType.D, CarPresetsManager.Get.SelectedPreset.classType);
            EndTheRace(false);

            Assert.Equal(RaceDefinition.RaceTrackStatus.Completed, Status);
            Assert.Equal(RaceDefinition.RaceTrackStatus.Completed, SavedStatus);
            Assert.Same(menuCar, CarPresetsManager.Get.SelectedPreset);
            Assert.True(CarUnlockWindow.Get.Visible);
            Assert.True(rewardCar.Status.isUnlocked);

            GameStart.Press("CarUnlockWindow/continueButton");

            // The rally's next track, on the right page.
            Assert.True(EngineLoop.RunUntil(() => CareerRacesWindow.Get.Visible && CareerSteps.Spread == (0, 1)));
            Assert.Equal(RaceDefinition.RaceTrackStatus.NotCompleted, Race.GetRallyTrackStatus(Race.raceTracks[1].trackPathDefinition));
        }

        [Fact]
        public void ARetiredRaceLeavesTheTrackNotCompleted()
        {
            DriveTheFirstTrack();

            EndTheRace(true);

            Assert.Equal(RaceDefinition.RaceTrackStatus.NotCompleted, Status);
            Assert.Equal(RaceDefinition.RaceTrackStatus.NotCompleted, SavedStatus);
            Assert.False(CarUnlockWindow.Get.Visible);
            Assert.True(EngineLoop.RunUntil(() => CareerRacesWindow.Get.Visible && CareerSteps.Spread == (0, 1)));
        }
    }
}
