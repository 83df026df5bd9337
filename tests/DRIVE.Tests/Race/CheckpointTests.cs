using System.Collections.Generic;
using System.Linq;
using DRIVE.CarSetups.Core;
using DRIVE.Copilot;
using DRIVE.Managers;
using DRIVE.Start;
using DRIVE.TrackPaths.Configs;
using DRIVE.UI.Windows.Gameplay;
using UnityEngine.StandIn;
using Xunit;

namespace DRIVE.Tests.Race
{
    /// <summary>The stage timer, the gates' splits against the rivals, the finish, and the
    /// pacenote markers a driver's rides unlock.</summary>
    public class CheckpointTests : RaceTest
    {
        private readonly TrackPathDefinition track;

        public CheckpointTests()
        {
            track = race.Track();
        }

        /// <summary>The rivals' time for the leg up to the checkpoint, in the selected class.</summary>
        private static void RivalsTime(TrackPathCheckpoint checkpoint, float seconds)
        {
            checkpoint.checkpointTimes = new List<TrackPathCheckpoint.CheckpointTime>
            {
                new TrackPathCheckpoint.CheckpointTime { carClassType = ClassType.D, times = new List<float> { seconds } },
            };
        }

        private static TimeSplitNotification Split(string style) => Boot.Find("GameplayWindow/" + style).GetComponent<TimeSplitNotification>();

        private static string SplitText(string style) => Boot.Find($"GameplayWindow/{style}/timeText").GetComponent<TMPro.TMP_Text>().text;

        private float Mood => race.Copilot.GetComponent<CopilotVoiceOverController>().MoodRawValue;

        [Fact]
        public void EachGateRecordsItsLegAndShowsTheGapToTheBestRival()
        {
            // The rivals take 20 s (plus up to 1.9 s) to the first gate and 30 s more to the second.
            RivalsTime(track.checkpoints[0], 20f);
            RivalsTime(track.checkpoints[1], 30f);
            race.Start(track);
            race.Go();
            var gates = race.Gates;
            Assert.Equal(5, gates.Length);
            var mood = Mood;

            EngineLoop.RunSeconds(25f);
            race.Enter(gates[1]);

            // 25 s to the first gate, behind the best rival by 3.1 to 5 s.
            Assert.Equal(new[] { 25f }, race.Gameplay.playerLeaderboardEntry.checkpointTimes.Select(t => (float)System.Math.Round(t, 1)));
            Assert.True(Split("timeSplitHigh").IsPlaying);
            Assert.Matches(@"^\+ 00:0[345]\.\d{3}$", SplitText("timeSplitHigh"));
            Assert.Equal(mood - 0.1f, Mood, 2);
            Assert.InRange(race.Checkpoints.CheckpointTimer, 0f, 0.02f);

            // A gate counts once.
            race.Enter(gates[1]);
            Assert.Single(race.Gameplay.playerLeaderboardEntry.checkpointTimes);

            // 10 s more to the second gate: 35 s against the rivals' 50 s or more.
            EngineLoop.RunSeconds(10f);
            race.Enter(gates[2]);
            Assert.Equal(new[] { 25f, 10f }, race.Gameplay.playerLeaderboardEntry.checkpointTimes.Select(t => (float)System.Math.Round(t, 1)));
            Assert.True(Split("timeSplitLow").IsPlaying);
            Assert.Matches(@"^- 00:1\d\.\d{3}$", SplitText("timeSplitLow"));
            Assert.Equal(mood + 0.1f, Mood, 2);
            Assert.InRange(race.Checkpoints.Timer, 35f, 35.1f);
        }

        [Fact]
        public void TheFinishLineStopsTheTimerAndRecordsTheLastLeg()
        {
            race.Start(track);
            race.Go();
            EngineLoop.RunSeconds(2f);
            race.Enter(race.Gates[1]);
            EngineLoop.RunSeconds(3f);

            race.Enter(race.Gates[^1]);
            EngineLoop.RunFrames(1);
            // The finish camera eases the game down into slow motion.
            Assert.InRange(UnityEngine.Time.timeScale, 0.5f, 1f);

            var final = race.Checkpoints.Timer;
            Assert.InRange(final, 5f, 5.1f);
            Assert.Equal(new[] { 2f, 3f }, race.Gameplay.playerLeaderboardEntry.checkpointTimes.Select(t => (float)System.Math.Round(t, 1)));
            Assert.False(race.Input.inputEnabled);
            Assert.True(race.Gameplay.RaceEnded);
            EngineLoop.RunSeconds(1f);
            Assert.Equal(final, race.Checkpoints.Timer);
        }

        [Fact]
        public void TheTimerReadsMinutesSecondsAndMillisecondsAndTakesPenalties()
        {
            race.Start(track);
            race.Go();
            Assert.Equal("00:00.000", race.Window.timerText.text);

            EngineLoop.Run(() => race.Checkpoints.AddTestPenalty(62.5f));
            EngineLoop.Frame();

            Assert.Equal("01:02.516", race.Window.timerText.text);
            Assert.Equal("+62.50s", Boot.Find("GameplayWindow/penaltyNotification/penaltyText").GetComponent<TMPro.TMP_Text>().text);
        }

        [Fact]
        public void TheMoreRidesOfTheTrackTheMorePacenotesAreCalled()
        {
            // The calls need up to 9 rides; the speed calls none.
            var levels = track.pacenotes.Select(p => p.visible ? p.requiredLevel : -1).ToArray();
            Assert.Contains(levels, l => l > 5);
            Assert.All(track.pacenotes.Where(p => !p.visible), p => Assert.Equal(0, p.requiredLevel));

            race.Start(track);
            Assert.Equal(levels.Select(l => l <= 0), Active());

            BiomesManager.Get.SelectedTrack.SetTotalRides(5);
            race.Start(track);
            Assert.Equal(levels.Select(l => l <= 5), Active());

            IEnumerable<bool> Active() => race.Markers.Skip(race.Markers.Length - levels.Length).Select(m => m.gameObject.activeSelf);
        }
    }
}
