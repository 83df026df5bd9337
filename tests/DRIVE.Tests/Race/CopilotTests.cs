/*
 * Checks the co-driver. Entering a pacenote marker shows its icon, then a subtitle for each call,
 * with set gaps between calls. Asking CopilotVoiceOverController for a clip returns a take that
 * follows the mood, the mood asked for, or a fallback. The mood itself is moved by resets,
 * reversing and speed calls. The constructor takes the track before any race starts, so a test can
 * rewrite its pacenotes before race.Start builds the markers.
 */
using System.Collections.Generic;
using System.Linq;
using DRIVE.Copilot;
using DRIVE.Pacenotes.Configs;
using DRIVE.TrackPaths.Configs;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace DRIVE.Tests.Race
{
    /// <summary>The co-driver: the calls at the pacenote markers, the take he picks for his mood,
    /// and his mood.</summary>
    public class CopilotTests : RaceTest
    {
        /// <summary>
        /// This is held as a field so that pacenote edits made in a test are in place when
        /// race.Start reads the track.
        /// </summary>
        private readonly TrackPathDefinition track;

        public CopilotTests()
        {
            track = race.Track();
            // Enough rides of the track for every call.
            DRIVE.Managers.BiomesManager.Get.SelectedTrack.SetTotalRides(10);
        }

        private CopilotVoiceOverController Voice => race.Copilot.GetComponent<CopilotVoiceOverController>();

        /// <summary>
        /// The first visible pacenote. The invisible ones are speed calls such as Speed100.
        /// </summary>
        private TrackPathPacenotes FirstCall => track.pacenotes.First(p => p.visible);

        /// <summary>
        /// Looks up a call's definition in GameplayManager's resources. First throws if the type is
        /// missing.
        /// </summary>
        private static PacenoteTypeDefinition Type(PacenoteTypeDefinition.PacenoteEnum type)
            => DRIVE.Rally.Managers.GameplayManager.Get.resources.pacenotes.First(p => p.pacenoteType == type);

        [Fact]
        public void AMarkerMakesTheCoDriverCallItsBendAndShowsItsIcon()
        {
            var call = FirstCall.pacenoteTypeDefinition[0];
            race.Start(track);
            // Finds the marker built for that same pacenote.
            var marker = race.Markers.First(m => m.pacenotes == FirstCall);

            race.Enter(marker);

            // The marker turns itself off once it has been entered.
            Assert.False(marker.gameObject.activeSelf);
            var icon = Object.FindObjectsOfType<Image>().First(i => i.name == "PacenoteImage0");
            Assert.Same(call.icon, icon.sprite);
            EngineLoop.RunSeconds(0.5f);
            // The subtitle shows the call's type name followed by take 1 or 2.
            Assert.Matches($"^{call.pacenoteType} [12]$", race.Subtitle.text);
            EngineLoop.RunSeconds(1.6f);
            // By 2.1 s after entering, the icon is hidden.
            Assert.False(icon.gameObject.activeSelf);
            // The subtitle goes 3 s after it showed.
            EngineLoop.RunSeconds(1.5f);
            Assert.Equal("", race.Subtitle.text);
        }

        /// <summary>Left1 takes 2 s to say, Into 1 s: Into follows 0.7 s after Left1 ends, the
        /// second call 0.7 s after Into ends; each subtitle shows 0.5 s after its line.</summary>
        [Fact]
        public void ASecondCallOnTheMarkerFollowsAfterIntoAndTheNextCallSaysTheOtherTake()
        {
            // The first two visible calls are rewritten as Left1 then Right3, and the neutral
            // takes get fixed lengths, so the timeline can be traced.
            var calls = track.pacenotes.Where(p => p.visible).Take(2).ToList();
            foreach (var call in calls)
            {
                call.pacenoteTypeDefinition = new List<PacenoteTypeDefinition>
                {
                    Type(PacenoteTypeDefinition.PacenoteEnum.Left1), Type(PacenoteTypeDefinition.PacenoteEnum.Right3),
                };
            }
            var neutral = race.Voice.voiceOvers[CopilotMoodEnum.Neutral];
            foreach (var take in neutral[VoiceOverTypeEnum.Left1].audioClips) RaceScene.Set(take, "lengthSeconds", 2f);
            foreach (var take in neutral[VoiceOverTypeEnum.Into].audioClips) RaceScene.Set(take, "lengthSeconds", 1f);
            race.Start(track);

            race.Enter(race.Markers.First(m => m.pacenotes == calls[0]));

            // Left1's subtitle shows at 0.5 s and the line ends at 2.0 s. Into starts at 2.7 s and
            // its subtitle shows at 3.2 s, so 0.55 + 2.5 = 3.05 is still Left1. At 3.3 s it is
            // Into.
            EngineLoop.RunSeconds(0.55f);
            var first = race.Subtitle.text;
            Assert.StartsWith("Left1 ", first);
            EngineLoop.RunSeconds(2.5f);
            Assert.Equal(first, race.Subtitle.text);
            EngineLoop.RunSeconds(0.25f);
            Assert.StartsWith("Into ", race.Subtitle.text);
            // Into ends at 3.7 s, Right3 starts at 4.4 s and its subtitle shows at 4.9 s, so at
            // 4.8 s it is still Into and at 5.05 s it is Right3.
            EngineLoop.RunSeconds(1.5f);
            Assert.StartsWith("Into ", race.Subtitle.text);
            EngineLoop.RunSeconds(0.25f);
            Assert.StartsWith("Right3 ", race.Subtitle.text);

            race.Enter(race.Markers.First(m => m.pacenotes == calls[1]));
            EngineLoop.RunSeconds(0.55f);
            Assert.StartsWith("Left1 ", race.Subtitle.text);
            // The second marker's Left1 uses the other take, so its subtitle differs from the
            // first one.
            Assert.NotEqual(first, race.Subtitle.text);
        }

        [Fact]
        public void TheCoDriverNeverRepeatsTheTakeHeSaidLast()
        {
            // Eight Hit clips are asked for in a row, with no race started.
            var takes = Enumerable.Range(0, 8).Select(_ => Voice.GetAudioClip(VoiceOverTypeEnum.Hit).name).ToList();

            // Only two takes ever come back and no two in a row match, so they alternate.
            Assert.Equal(new[] { "Hit_1", "Hit_2" }, takes.Distinct().OrderBy(n => n));
            for (var i = 1; i < takes.Count; i++) Assert.NotEqual(takes[i - 1], takes[i]);
        }

        [Fact]
        public void TheTakeFollowsTheMoodOrTheMoodAsked()
        {
            // The starting mood gives the plain Hit_ takes. Naming Excited explicitly overrides
            // the mood.
            Assert.Equal("Hit_", Voice.GetAudioClip(VoiceOverTypeEnum.Hit).name[..4]);
            Assert.Equal("HitExcited_1", Voice.GetAudioClip(VoiceOverTypeEnum.Hit, CopilotMoodEnum.Excited).name);

            // Each UpdateMood shifts the mood by its amount: +0.6 reads positive, and a further
            // +0.4 reads excited.
            race.Copilot.UpdateMood(0.6f);
            Assert.Equal("HitPositive_1", Voice.GetAudioClip(VoiceOverTypeEnum.Hit).name);
            race.Copilot.UpdateMood(0.4f);
            Assert.Equal("HitExcited_1", Voice.GetAudioClip(VoiceOverTypeEnum.Hit).name);
            // With no excited take, the positive one.
            race.Voice.voiceOvers[CopilotMoodEnum.Excited].Remove(VoiceOverTypeEnum.Hit);
            // With Excited's Hit entry removed, the positive take is returned instead.
            Assert.Equal("HitPositive_1", Voice.GetAudioClip(VoiceOverTypeEnum.Hit).name);

            // Mood stays within -1 and 1.
            race.Copilot.UpdateMood(-5f);
            // The -5 shift is held at -1, which picks the angry take. Adding 0.4 then gives -0.6,
            // which picks the negative take.
            Assert.Equal(-1f, Voice.MoodRawValue);
            Assert.Equal("HitAngry_1", Voice.GetAudioClip(VoiceOverTypeEnum.Hit).name);
            race.Copilot.UpdateMood(0.4f);
            Assert.Equal("HitNegative_1", Voice.GetAudioClip(VoiceOverTypeEnum.Hit).name);
        }

        [Fact]
        public void TheMoodFallsOnResetsAndReversingAndRisesWithSpeedOnTheStraights()
        {
            race.Start(track);
            var mood = Voice.MoodRawValue;

            // The reset event is raised inside the engine loop and lowers the mood by 0.1.
            EngineLoop.Run(() => race.Gameplay.OnResetCarEvent());
            Assert.Equal(mood - 0.1f, Voice.MoodRawValue, 3);

            // Held on the brake at a standstill, the automatic gearbox goes into reverse.
            Rewired.StandIn.InputSimulator.SetAxis("Brakes", 1f);
            // Half a second on the brake at a standstill switches to reverse and costs a further
            // 0.05, for -0.15 in all.
            EngineLoop.RunSeconds(0.5f);
            Assert.False(race.Car.DriveForward);
            Assert.Equal(mood - 0.15f, Voice.MoodRawValue, 3);
            Rewired.StandIn.InputSimulator.SetAxis("Brakes", 0f);

            // 40 m/s through a speed call of 100.
            race.Car.Rigidbody.velocity = race.Car.transform.forward * 40f;
            // One frame lets the new speed register before the speed marker is entered.
            EngineLoop.Frame();
            var fast = race.Markers.First(m => !m.pacenotes.visible && m.pacenotes.pacenoteTypeDefinition[0].pacenoteType == PacenoteTypeDefinition.PacenoteEnum.Speed100);
            race.Enter(fast);
            // Passing the Speed100 call at 40 m/s raises the mood by 0.06, from -0.15 to -0.09.
            Assert.Equal(mood - 0.09f, Voice.MoodRawValue, 3);
        }
    }
}
