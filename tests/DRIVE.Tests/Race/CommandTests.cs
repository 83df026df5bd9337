/*
 * Checks the in-race buttons end to end: reset, camera switch, slow motion and the manual gear
 * buttons. Each test starts a race, presses a button through InputSimulator, runs a few frames and
 * reads the result from the car's transform, the camera rig, PlayerPrefs, Time.timeScale or the
 * gear label.
 */
using System.Linq;
using DRIVE.Start;
using Rewired.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace DRIVE.Tests.Race
{
    /// <summary>The in-race commands: the player's buttons through GameplayInputManager, the
    /// race's event loop (GameplayWindow.Flow) and GameplayManager.</summary>
    public class CommandTests : RaceTest
    {
        private static string Gear => Boot.Find("GameplayWindow/speedometr/gearText").GetComponent<TMPro.TMP_Text>().text;

        /// <summary>
        /// After the press, three frames run so that the button is read and its command has taken
        /// effect before the test checks anything.
        /// </summary>
        private static void Press(string action)
        {
            InputSimulator.PressButton(action);
            EngineLoop.RunFrames(3);
        }

        [Fact]
        public void ResetPutsTheCarBackOnTheStart()
        {
            race.Run(race.Track());
            // Driving along the first waypoints takes the car away from the start, so the reset
            // has somewhere to bring it back from.
            race.DriveAlong(0, 40);

            Press("Car Reset");

            // The car lands half a metre below the spawn point, with the spawn point's rotation.
            Assert.Equal(race.TrackPath.SpawnPoint.position - Vector3.up * 0.5f, race.Car.transform.position);
            Assert.Equal(race.TrackPath.SpawnPoint.rotation, race.Car.transform.rotation);
            // It stays there, with no penalty.
            EngineLoop.RunFrames(10);
            Assert.Equal(race.TrackPath.SpawnPoint.position - Vector3.up * 0.5f, race.Car.transform.position);
            Assert.Equal(0f, race.Checkpoints.Timer);
        }

        [Fact]
        public void TheCameraButtonSwitchesBetweenBehindAndInsideWithTheirEngineSounds()
        {
            race.Run(race.Track());
            var behind = Boot.Find("CameraRig/cameraBehind");
            var inside = Boot.Find("CameraRig/cameraInside");
            Assert.True(behind.activeSelf && !inside.activeSelf);
            // From behind, the rig catches up with the car and turns the way it goes.
            race.DriveAlong(0, 30);
            EngineLoop.RunSeconds(2f);
            // The camera must be within 1 cm of the follower object, with its yaw matching the
            // car's to one decimal place.
            Assert.True(Vector3.Distance(race.Car.FollowerObject.transform.position, race.Camera.transform.position) < 0.01f);
            Assert.Equal(race.Car.transform.eulerAngles.y, race.Camera.transform.eulerAngles.y, 1);

            Press("Change Camera");
            Assert.True(inside.activeSelf && !behind.activeSelf);
            // The camera choice is saved to PlayerPrefs: 1 for inside, 0 for behind.
            Assert.Equal(1, PlayerPrefs.GetInt("settings:interiorCamera"));
            // The inside engine sound plays now, and the camera sits at the driver's head.
            var sounds = race.Car.GetComponentsInChildren<SoldaTec.RealisticEngineSound>(true).Where(s => s.name.StartsWith(RaceScene.EngineSound)).ToArray();
            // The sounds are found including inactive children, in hierarchy order. sounds[0]
            // belongs to the view from behind and sounds[1] to the inside view.
            Assert.True(!sounds[0].gameObject.activeSelf && sounds[1].gameObject.activeSelf);
            Assert.Equal(race.Car.HeadObject.transform.position, race.Camera.transform.position);

            Press("Change Camera");
            Assert.True(behind.activeSelf && !inside.activeSelf);
            Assert.Equal(0, PlayerPrefs.GetInt("settings:interiorCamera"));
            Assert.True(sounds[0].gameObject.activeSelf && !sounds[1].gameObject.activeSelf);
        }

        [Fact]
        public void SlowMotionSlowsTheGameToAFifthAndBack()
        {
            race.Run(race.Track());

            Press("Slow Motion");
            // A timeScale of 0.2 is a fifth of normal speed. The second press restores 1.
            Assert.Equal(0.2f, Time.timeScale);
            Press("Slow Motion");
            Assert.Equal(1f, Time.timeScale);

            // Not while the player cannot drive.
            race.Input.inputEnabled = false;
            // With inputEnabled false, the press leaves timeScale at 1.
            Press("Slow Motion");
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void TheManualGearboxShiftsOnTheGearButtonsAndReversesFromFirst()
        {
            // A transmission setting of 1 selects the manual gearbox. It must be set before
            // race.Run.
            PlayerPrefs.SetInt("settings:carTransmission", 1);
            race.Run(race.Track());
            EngineLoop.RunSeconds(0.5f);

            // Two GearUp presses, 0.3 s apart, move from first to third.
            Press("GearUp");
            EngineLoop.RunSeconds(0.3f);
            Press("GearUp");
            Assert.Equal("3", Gear);
            EngineLoop.RunSeconds(0.2f);
            // From third, two GearDown presses read "1". A third press goes into reverse.
            Press("GearDown");
            EngineLoop.RunSeconds(0.2f);
            Press("GearDown");
            Assert.Equal("1", Gear);
            EngineLoop.RunSeconds(0.3f);
            Press("GearDown");
            Assert.Equal("R", Gear);
            // From reverse, two GearUp presses are needed before the label reads "1" again.
            Press("GearUp");
            EngineLoop.RunSeconds(0.3f);
            Press("GearUp");
            Assert.Equal("1", Gear);
        }
    }
}
