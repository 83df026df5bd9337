using System.Collections.Generic;
using DRIVE.CarSetups.Core;
using DRIVE.Managers;
using DRIVE.PlayFab.Core;
using DRIVE.PlayFab.Services.Authentication;
using DRIVE.PlayFab.Services.Cache;
using DRIVE.Start;
using DRIVE.Tests.Race;
using DRIVE.TrackPaths.Configs;
using DRIVE.UI.Windows;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace DRIVE.Tests.RaceScreens
{
    /// <summary>
    /// The race's screens as the player reaches them: the game started over the repo's content
    /// (two regions, each with its stage scene, the second locked; a second track that can be
    /// driven reversed, a third locked), launched by Steam, with a fresh game server. When the
    /// stage loading loads a region's scene, the test makes what that scene holds (RaceScene, with
    /// its intro's countdown) and authors the selected track over its road, the rivals of class D
    /// taking 20 s for each of its legs to the last checkpoint (the content's 20 s from there to
    /// the finish).
    /// </summary>
    public abstract class RaceScreensTest : EngineTest
    {
        /// <summary>The stage the stage loading loaded, once it has.</summary>
        internal RaceScene race;

        protected RaceScreensTest()
        {
            GameStart.Run();
            SceneManager.sceneLoaded += (scene, _) =>
            {
                if (scene.name != BiomesManager.Get.SelectedBiome.sceneName) return;
                race = RaceScene.BuildIn(scene);
                race.CountDown();
                Rivals(race.Track(), 20f);
            };
        }

        /// <summary>The track's rivals in class D at its checkpoints: the same time for each leg,
        /// plus up to 1.9 s.</summary>
        private static void Rivals(TrackPathDefinition track, float legSeconds)
        {
            foreach (var checkpoint in track.checkpoints)
            {
                checkpoint.checkpointTimes = new List<TrackPathCheckpoint.CheckpointTime>
                {
                    new TrackPathCheckpoint.CheckpointTime { carClassType = ClassType.D, times = new List<float> { legSeconds } },
                };
            }
        }

        /// <summary>Runs until the boot's sign-in to the game's server has answered.</summary>
        protected static void SignIn()
        {
            Assert.True(EngineLoop.RunUntil(() => PFService.Get<AuthService>().IsLoggedIn && PFService.Get<CacheService>().Stats.Get("d") != null, 300));
        }

        /// <summary>From the main menu to the garage, and its drive button to the quick race.</summary>
        protected static void ToQuickRace()
        {
            Assert.True(EngineLoop.RunUntil(() => HomeWindow.Get.Visible || WelcomePopup.Get.Visible));
            if (WelcomePopup.Get.Visible) GameStart.Press("WelcomePopup/backButton");
            Assert.True(EngineLoop.RunUntil(() => HomeWindow.Get.Visible));
            GameStart.Press("HomeWindow/garageButton");
            GameStart.Press("BottomBar/southButton/button");
            Assert.True(QuickRaceWindow.Get.Visible);
        }

        /// <summary>The quick race's drive button: the stage loads behind the loading window, which
        /// waits for the player to continue.</summary>
        protected void Drive()
        {
            GameStart.Press("BottomBar/southButton/button");
            Assert.True(EngineLoop.RunUntil(() => Boot.Find("GameLoadingWindow/pressToContinueContent").activeSelf));
        }

        /// <summary>The quick race from the garage: its stage loads, the player continues, the
        /// intro counts down to "go" and closes; the race is on.</summary>
        protected void StartQuickRace()
        {
            ToQuickRace();
            Drive();
            GameStart.Press("GameLoadingWindow/continueButton");
            Assert.True(EngineLoop.RunUntil(() => race.Checkpoints.Timer > 0f && !race.Intro.Visible, 1200));
            EngineLoop.Frame();
        }

        protected static string Text(string path) => Boot.Find(path).GetComponent<TMP_Text>().text;
    }
}
