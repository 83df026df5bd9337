/*
 * Tests the pause popup of a quick race under way. The constructor starts the race through
 * RaceScreensTest, drives to waypoint 20, runs 2 s, passes the second gate and presses pause.
 * Every test therefore starts with the popup open and a clock above zero. Each one then presses a
 * single popup button and checks the time scale, the race clock, the visible windows and whether
 * the stage scene is still loaded.
 */
using DRIVE.Managers;
using DRIVE.Start;
using DRIVE.UI.Popups;
using DRIVE.UI.Windows;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace DRIVE.Tests.RaceScreens
{
    /// <summary>The pause menu of a quick race under way: resume, options, retire, restart and
    /// the main menu.</summary>
    public class PauseTests : RaceScreensTest
    {
        public PauseTests()
        {
            StartQuickRace();
            race.DriveAlong(0, 20);
            EngineLoop.RunSeconds(2f);
            // Passing this gate before pausing means there is a split recorded when the tests
            // begin.
            race.Enter(race.Gates[1]);
            GameStart.Press("GameplayWindow/pauseButton");
            // Every test depends on this: the popup must already be open.
            Assert.True(PausePopup.Get.Visible);
        }

        [Fact]
        public void PauseFreezesTheRaceUntilResumed()
        {
            // The clock as it stands when pause is pressed; later reads are compared with it.
            var timer = race.Checkpoints.Timer;
            EngineLoop.RunSeconds(2f);
            // A time scale of 0 is what holds the clock still through the 2 s just run.
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(timer, race.Checkpoints.Timer);
            // The popup repeats the progress the HUD shows.
            Assert.Equal(Text("GameplayWindow/progressText"), Text("PausePopup/trackPathProgressText"));

            // The options open over the paused race, without the progress reset, and back
            // returns to the pause menu.
            GameStart.Press("PausePopup/optionsButton");
            Assert.True(OptionsWindow.Get.Visible);
            Assert.False(PausePopup.Get.Visible);
            // The options screen opened from a race hides its progress-reset button.
            Assert.False(Boot.Find("game/resetProgressButton").activeSelf);
            GameStart.Press("TopBar/eastButton/button");
            Assert.False(OptionsWindow.Get.Visible);
            Assert.True(PausePopup.Get.Visible);
            // Opening and closing the options leaves the race paused and its clock unchanged.
            Assert.Equal(timer, race.Checkpoints.Timer);

            GameStart.Press("PausePopup/resumeButton");
            Assert.False(PausePopup.Get.Visible);
            EngineLoop.RunSeconds(1f);
            // After resuming, 1 s of running adds 1 to 1.1 s; a clock of 12.0 must read between
            // 13.0 and 13.1.
            Assert.InRange(race.Checkpoints.Timer, timer + 1f, timer + 1.1f);
        }

        [Fact]
        public void RetiringEndsTheRaceWithNoMoneyAndNoRecordThenGoesBackToTheGarage()
        {
            GameStart.Press("PausePopup/retireButton");

            Assert.True(EngineLoop.RunUntil(() => RaceSummaryWindow.Get.Visible, 600));
            Assert.Equal("0", Text("RaceSummaryWindow/moneyRewardText"));
            Assert.Equal(0, EconomyManager.Get.Money);
            // A retired run shows placeholder digits instead of a time.
            Assert.Equal("XX:XX:XXX", Text("top3ContentController/timeText"));
            // No best time is stored, so it stays at 0.
            Assert.Equal(0f, BiomesManager.Get.SelectedTrack.BestTimeNormal);
            GameStart.Press("BottomBar/southButton/button");
            Assert.True(EngineLoop.RunUntil(() => GarageWindow.Get.Visible));
            Assert.False(FinalScreenWindow.Get.Visible);
            Assert.False(SceneManager.GetSceneByName("Holzberg").isLoaded);
            // The gameplay window keeps the retired flag after the return to the garage.
            Assert.True(race.Window.isRetired);
        }

        [Fact]
        public void RestartingRunsTheIntroAgainFromTheStartWithTheClockAtZero()
        {
            GameStart.Press("PausePopup/restartButton");

            Assert.False(PausePopup.Get.Visible);
            Assert.True(race.Intro.Visible);
            // Restarting leaves the pause, so the time scale is back to 1.
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal("00:00.000", race.Window.timerText.text);
            Assert.Empty(race.Gameplay.playerLeaderboardEntry.checkpointTimes);
            // The car is put back on the spawn point, 0.5 m below it.
            Assert.Equal(race.TrackPath.SpawnPoint.position - Vector3.up * 0.5f, race.Car.transform.position);
            EngineLoop.RunSeconds(8f);
            // Through 8 s of intro the clock stays at zero, and it starts only after the
            // countdown.
            Assert.Equal(0f, race.Checkpoints.Timer);
            Assert.True(EngineLoop.RunUntil(() => race.Checkpoints.Timer > 0f, 120));
        }

        [Fact]
        public void TheMainMenuButtonLeavesTheRaceForTheGarage()
        {
            GameStart.Press("PausePopup/mainMenuButton");

            Assert.True(EngineLoop.RunUntil(() => GarageWindow.Get.Visible));
            Assert.False(PausePopup.Get.Visible);
            // The main menu unloads the stage scene.
            Assert.False(SceneManager.GetSceneByName("Holzberg").isLoaded);
            // Leaving from the pause still restores normal time.
            Assert.Equal(1f, Time.timeScale);
        }
    }
}
