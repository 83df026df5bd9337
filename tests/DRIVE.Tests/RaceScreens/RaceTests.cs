using System.IO;
using System.Linq;
using DRIVE.Managers;
using DRIVE.PlayFab.Core;
using DRIVE.PlayFab.Services.Replays;
using DRIVE.Start;
using DRIVE.UI.Windows;
using DRIVE.UI.Windows.FinalScreen;
using DRIVE.UI.Windows.Gameplay;
using PlayFab.StandIn;
using Rewired.StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace DRIVE.Tests.RaceScreens
{
    /// <summary>A quick race through its screens: the stage loading, the intro and countdown, the
    /// HUD, the finish, the race summary and the final screen.</summary>
    public class RaceTests : RaceScreensTest
    {
        private static string Row(Component row, string text) => row.transform.Find(text).GetComponent<TMPro.TMP_Text>().text;

        private static bool Shown(string intro) => Boot.Find("IntroWindow/" + intro).GetComponent<Graphic>().color.a == 1f;

        private static bool Playing(string notification) => Boot.Find("GameplayWindow/" + notification).GetComponent<TimeSplitNotification>().IsPlaying;

        /// <summary>No online screen is opened before: the boot's login is what uploads the
        /// time.</summary>
        [Fact]
        public void AQuickRaceRunsFromTheStageLoadingToTheFinalScreen()
        {
            ToQuickRace();
            Drive();

            // The stage is loaded behind the loading window, which waits for the player.
            Assert.True(SceneManager.GetSceneByName("Holzberg").isLoaded);
            EngineLoop.RunSeconds(2f);
            Assert.True(GameLoadingWindow.Get.Visible);
            Assert.Null(race.Car);

            // The intro shows the stage's region, name and length; then it counts down, and its
            // "go" starts the timer.
            GameStart.Press("GameLoadingWindow/continueButton");
            Assert.True(EngineLoop.RunUntil(() => Shown("trackDistance"), 300));
            Assert.True(Shown("biomeLogoImage") && Shown("trackName"));
            Assert.Equal("Distance: 1.50km", Text("IntroWindow/trackDistance"));
            EngineLoop.RunSeconds(5.5f);
            Assert.False(GameLoadingWindow.Get.Visible);
            Assert.True(race.Intro.Visible);
            Assert.Equal(0f, race.Checkpoints.Timer);
            Assert.True(EngineLoop.RunUntil(() => race.Checkpoints.Timer > 0f, 120));
            EngineLoop.RunSeconds(4f);
            Assert.False(race.Intro.Visible);
            Assert.True(race.Window.Visible);

            // The player's throttle reaches the car; the HUD shows its speed.
            InputSimulator.SetAxis("Acceleration", 1f);
            race.Car.Rigidbody.velocity = race.Car.transform.forward * 25f;
            EngineLoop.RunSeconds(1f);
            Assert.True(race.Car.GetComponentsInChildren<NWH.WheelController3D.WheelController>().All(w => w.motorTorque > 0f));
            Assert.Equal("90", Text("speedometr/speedText"));

            // The first gate, ahead of the rivals' 20 s or more: the split shows the gap; the
            // progress grows along the road.
            race.DriveAlong(0, 20);
            Assert.Matches(@"^[1-9]\d?%$", Text("GameplayWindow/progressText"));
            race.Enter(race.Gates[1]);
            Assert.True(Playing("timeSplitLow"));
            Assert.Matches(@"^- 00:1\d\.\d{3}$", Text("timeSplitLow/timeText"));

            // Off the road for more than five seconds: back on the road, with 3 s on the clock.
            var waypoint = race.TrackPath.WayPoints[20];
            race.Place(waypoint.position + Vector3.right * 15f, Vector3.forward);
            var timer = race.Checkpoints.Timer;
            EngineLoop.RunSeconds(5.1f);
            Assert.Equal(waypoint.position - Vector3.up * 0.5f, race.Car.transform.position);
            Assert.Equal(timer + 5.1f + 3f, race.Checkpoints.Timer, 1);
            Assert.Equal("+3.00s", Text("penaltyNotification/penaltyText"));

            // The other gates, then the finish.
            foreach (var gate in race.Gates.Skip(2))
            {
                EngineLoop.RunSeconds(5f);
                race.Enter(gate);
            }
            var time = race.Checkpoints.Timer;
            Assert.True(EngineLoop.RunUntil(() => RaceSummaryWindow.Get.Visible, 900));

            // The summary: the winner's money, the header, the best time and the ride saved, the
            // time uploaded to the class's leaderboard with its replay.
            Assert.Equal("1000", Text("RaceSummaryWindow/moneyRewardText"));
            Assert.Equal(1000, EconomyManager.Get.Money);
            Assert.Equal("1", Text("top3ContentController/positionText"));
            Assert.Equal($"00:{(int)time:00}:{(int)(time * 1000) % 1000:000}", Text("top3ContentController/timeText"));
            var track = BiomesManager.Get.SelectedTrack;
            Assert.Equal(time, track.BestTimeNormal, 3);
            Assert.Equal(1, track.TotalRidesNormal);
            Assert.Equal(1, track.BestPositionNormal);
            Assert.True(EngineLoop.RunUntil(() => PlayFabBackend.LeaderboardEntries.Count > 0, 300));
            var upload = Assert.Single(PlayFabBackend.LeaderboardEntries);
            Assert.Equal(("track01", Mathf.FloorToInt(time * 1000)), (upload.TrackId, upload.Score));
            Assert.True(File.Exists(Assert.Single(PlayFabBackend.Uploads).FilePath));

            // The final screen names the region and lists the player first among the rivals, then
            // goes back to the garage; the race was not retired.
            GameStart.Press("BottomBar/southButton/button");
            Assert.True(FinalScreenWindow.Get.Visible);
            Assert.Equal(("Holzberg CL Rally", "Holzberg"), (Text("leaderboardsContentController/stageNameText"), Text("leaderboardsContentController/stageLocationNameText")));
            var rows = Boot.Find("leaderboardsContentController/resultsContainer").GetComponentsInChildren<FinalScreenRecordElement>();
            Assert.Equal(12, rows.Length);
            Assert.Equal(("1.", "Driver"), (Row(rows[0], "positionText"), Row(rows[0], "driverNameText")));
            Assert.Equal(new[] { "2.", "12." }, new[] { Row(rows[1], "positionText"), Row(rows[11], "positionText") });
            // The rivals' four legs: 20 s or so each.
            Assert.Matches(@"^01:2\d\.\d{3}$", Row(rows[1], "totalTimeText"));
            Assert.Equal($"00:{(int)time:00}.{(int)(time * 1000) % 1000:000}", Text("leaderboardsContentController/recordText"));
            GameStart.Press("BottomBar/southButton/button");
            Assert.True(EngineLoop.RunUntil(() => GarageWindow.Get.Visible));
            Assert.False(SceneManager.GetSceneByName("Holzberg").isLoaded);
            Assert.False(race.Window.isRetired);
        }

        [Fact]
        public void AMapCameraOfTheIntroStaysOnForItsWholeFlight()
        {
            ToQuickRace();
            Drive();
            var camera = race.MapCamera(2.5f).gameObject;
            GameStart.Press("GameLoadingWindow/continueButton");
            Assert.True(EngineLoop.RunUntil(() => camera.activeSelf, 300));
            var shown = Time.time;
            Assert.True(EngineLoop.RunUntil(() => !camera.activeSelf, 300));
            // Its whole 2.5 s, and up to three frames the loop's two delays add: each starts
            // counting the frame after it is made, and 1/60 s steps sum just short of 2.25 s.
            Assert.InRange(Time.time - shown, 2.5f, 2.55f);
        }

        [Fact]
        public void ASlowRunIsPaidByItsPlaceAndLeavesTheBestTimeAndTheLeaderboardAlone()
        {
            SignIn();
            BiomesManager.Get.SelectedTrack.SetBestTime(50f, false);
            StartQuickRace();
            EngineLoop.RunSeconds(100f);
            race.Enter(race.Gates[^1]);

            // Last of twelve, behind every rival's 80 s or so: the rewards end at the sixth place.
            Assert.True(EngineLoop.RunUntil(() => RaceSummaryWindow.Get.Visible, 900));
            Assert.Equal(("100", "12"), (Text("RaceSummaryWindow/moneyRewardText"), Text("top3ContentController/positionText")));
            Assert.Equal(100, EconomyManager.Get.Money);
            var track = BiomesManager.Get.SelectedTrack;
            Assert.Equal((50f, 1, 12), (track.BestTimeNormal, track.TotalRidesNormal, track.BestPositionNormal));
            EngineLoop.RunSeconds(2f);
            Assert.Empty(PlayFabBackend.LeaderboardEntries);
        }

        [Fact]
        public void ARivalsRowOnTheFinalScreenStartsADuelAgainstTheirRun()
        {
            SignIn();
            StartQuickRace();
            EngineLoop.RunSeconds(30f);
            race.Enter(race.Gates[^1]);
            Assert.True(EngineLoop.RunUntil(() => RaceSummaryWindow.Get.Visible && PlayFabBackend.LeaderboardEntries.Count > 0, 900));
            // A slower rival whose run is on the server (the player's uploaded one stands in).
            var rival = PlayFabBackend.CreateAccount(displayName: "Rival");
            PlayFabBackend.PostScore(rival.PlayFabId, "d", "de.track01.score", "track01", 61250, PlayFabBackend.LeaderboardEntries[0].DetailsJson);
            GameStart.Press("BottomBar/southButton/button");
            GameStart.Press("leaderboardsContentController/globalRecordsButton");
            var rows = Boot.Find("leaderboardsContentController/resultsContainer").GetComponentsInChildren<FinalScreenRecordElement>();
            Assert.Equal(new[] { "Driver", "Rival" }, rows.Select(r => Row(r, "driverNameText")));

            var stage = race;
            rows[1].transform.Find("playButton").GetComponent<Button>().OnPointerClick(new PointerEventData(EventSystem.current));

            // The stage loads again for the duel, the rival's run its ghost.
            Assert.True(EngineLoop.RunUntil(() => race != stage && Boot.Find("GameLoadingWindow/pressToContinueContent").activeSelf, 300));
            Assert.False(FinalScreenWindow.Get.Visible);
            var replays = PFService.Get<ReplaysService>();
            Assert.True(EngineLoop.RunUntil(() => replays.replayDownloadTask.Task.Status != Cysharp.Threading.Tasks.UniTaskStatus.Pending));
            Assert.True(replays.replayDownloadTask.Task.GetAwaiter().GetResult());
            Assert.Equal(rival.PlayFabId, replays.opponentReplayData.leaderboardEntryData.PlayerId);
        }
    }
}
