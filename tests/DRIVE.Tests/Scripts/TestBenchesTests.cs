/*
 * Tests here drive scene components frame by frame through EngineLoop and check what they log,
 * hold or show. Body builds the car and its AccTimer. Drive moves the body each frame by setting
 * its velocity and advancing its position by the same amount. Seconds reads the time figure out of
 * the one logged line for a reading, taken from the lines Logged returns for that test's own
 * actions. The steering and canvas tests reach private fields by name through Get and Set, so
 * those strings must match the components' field names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using DRIVE.Rally.Car;
using Rewired.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static DRIVE.Tests.Scripts.SceneObjects;

namespace DRIVE.Tests.Scripts
{
    /// <summary>Job 19, the physics and input test benches and the debug canvases.</summary>
    public class TestBenchesTests : EngineTest
    {
        /// <summary>A car body with the acceleration timer, as the bench scene holds it.</summary>
        private static Rigidbody Body(out AccTimer timer)
        {
            // The timer is added while the object is still inactive, and activating the object
            // afterwards starts the timer along with the rest of the car.
            var car = Root("TestCar");
            timer = car.AddComponent<AccTimer>();
            car.SetActive(true);
            return car.GetComponent<Rigidbody>();
        }

        /// <summary>Drives the body for the frames at this speed (m/s) each frame.</summary>
        private static void Drive(Rigidbody body, float seconds, Func<float, float> speedAt)
        {
            var start = Time.time;
            // The 1 ms margin stops float drift from adding a frame. After 25 frames of 0.02 s the
            // elapsed time can read 0.4999998, and without the margin that would still count as
            // under 0.5 s.
            while (Time.time - start < seconds - 0.001f)
            {
                var speed = speedAt(Time.time - start);
                body.velocity = new Vector3(0, 0, speed);
                // The position is advanced by hand to match the velocity, so speed and distance
                // agree. For example, 10 m/s over a 0.02 s frame moves the body 0.2 m.
                body.position += new Vector3(0, 0, speed * Time.deltaTime);
                // Time.time only moves on inside Frame, so without this call the loop would never
                // end.
                EngineLoop.Frame();
            }
        }

        private static float Seconds(IEnumerable<string> logged, string reading)
        {
            // Single throws if the reading was logged zero times or more than once, so each lookup
            // also checks that it was reported exactly once.
            var line = logged.Single(l => l.StartsWith(reading));
            // The regex takes the digits and dots just before the closing "s", so "100kph
            // acceleration time: 2.78s" gives 2.78. The invariant culture keeps the dot as the
            // decimal separator on every machine.
            return float.Parse(Regex.Match(line, @"([0-9.]+)s$").Groups[1].Value, CultureInfo.InvariantCulture);
        }

        [Fact]
        public void TheAccelerationTimerReportsItsTimesForABodyThatSpeedsUp()
        {
            var body = Body(out var timer);

            // 10 m/s² from standstill: 100 km/h at 2.78 s, a quarter mile at 8.97 s.
            var logged = Logged(() =>
            {
                timer.StartTimer();
                // Half a second at rest comes first, because the timer only measures a run that
                // begins from a standstill.
                Drive(body, 0.5f, _ => 0f);
                Drive(body, 10f, t => 10f * t);
            });

            // The expected times count from the moment the body starts moving, not from
            // StartTimer, so the half second at rest is not included. Each range allows ±0.04 s
            // for frame steps.
            Assert.InRange(Seconds(logged, "100kph acceleration time: "), 2.74f, 2.82f);
            // 150 km/h is 41.67 m/s, which is reached at 4.17 s. 200 km/h is 55.56 m/s, which is
            // reached at 5.56 s.
            Assert.InRange(Seconds(logged, "150kph acceleration time: "), 4.13f, 4.21f);
            Assert.InRange(Seconds(logged, "200kph acceleration time: "), 5.52f, 5.60f);
            Assert.InRange(Seconds(logged, "1/4mile time: "), 8.92f, 9.02f);
        }

        [Fact]
        public void TheTimerWaitsForTheBodyToStopAndARestartDropsTheRunningMeasure()
        {
            var body = Body(out var timer);

            // The body is already rolling at 5 m/s when the timer starts, and it never stops
            // during the first run.
            body.velocity = new Vector3(0, 0, 5);
            var rolling = Logged(() =>
            {
                timer.StartTimer();
                Drive(body, 1f, _ => 5f);
            });
            var logged = Logged(() =>
            {
                // Calling StartTimer again drops the first run. That run was still waiting for a
                // stop.
                timer.StartTimer();
                Drive(body, 0.5f, _ => 0f);
                Drive(body, 4f, t => 10f * t);
            });

            // Because the body never stood still, the first run never reported a reset.
            Assert.DoesNotContain("Acceleration timer reset.", rolling);
            Assert.Single(logged, "Acceleration timer reset.");
            // Four seconds at 10 m/s² reach 40 m/s, or 144 km/h. So only the 100 km/h reading can
            // appear, and it appears just once.
            Assert.Single(logged, l => l.StartsWith("100kph acceleration time: "));
        }

        private static float Field(SteeringInputTest bench, string name) => Get<float>(bench, name);

        [Fact]
        public void TheSteeringBenchSmoothsRewiredSteeringPastItsDeadzone()
        {
            var bench = Root("SteeringBench");
            var steering = bench.AddComponent<SteeringInputTest>();
            // The linear curves pass the deadzone-rescaled input through unchanged, so the
            // expected values can be worked out by hand.
            steering.keyboardInputCurve = AnimationCurve.Linear(0, 0, 1, 1);
            steering.gamepadInputCurve = AnimationCurve.Linear(0, 0, 1, 1);
            bench.SetActive(true);

            InputSimulator.SetAxis("Steering", 0.55f);
            // A full second lets the smoothed values settle before they are read.
            EngineLoop.RunSeconds(1f);
            Assert.Equal(0.55f, Field(steering, "keyboardRewiredInput"), 3);
            // (0.55 - 0.1) / 0.9 through a linear curve.
            Assert.Equal(0.5f, Field(steering, "keyboardModifiedInput"), 2);

            // 0.05 is inside the 0.1 deadzone, so the modified input must fall to zero.
            InputSimulator.SetAxis("Steering", 0.05f);
            EngineLoop.RunSeconds(1f);
            Assert.Equal(0f, Field(steering, "keyboardModifiedInput"), 2);
        }

        [Fact]
        public void TheDebugCanvasesShowTheDeviceAndTheCarCount()
        {
            var hud = Root("TestCanvas");
            var canvas = hud.AddComponent<TestCanvas>();
            canvas.idText = Child(hud, "Id", Vector3.zero, typeof(Text)).GetComponent<Text>();
            var changer = hud.AddComponent<CarChanger>();
            var cars = new CarController[3];
            for (var i = 0; i < cars.Length; i++)
            {
                var car = Child(hud, "Car" + i, Vector3.zero);
                car.SetActive(false);
                cars[i] = car.AddComponent<CarController>();
                // Each car is given an empty wheel-axle array rather than leaving the field unset.
                Set(cars[i], "wheelAxles", new WheelAxle[0]);
            }
            Set(changer, "carControllers", cars);
            Set(changer, "currentCarText", Child(hud, "CarCount", Vector3.zero, typeof(Text)).GetComponent<Text>());
            hud.SetActive(true);

            Assert.Equal(SystemInfo.deviceUniqueIdentifier, canvas.idText.text);
            // "1/3" is the first car shown as a one-based index over the three cars in the array.
            Assert.Equal("1/3", Get<Text>(changer, "currentCarText").text);
            // Activating the canvas also registers the changer as the static Instance.
            Assert.Same(changer, CarChanger.Instance);

            // The "Hide UI" key hides the canvases.
            var ui = hud.AddComponent<Canvas>();
            InputSimulator.PressKey(Rewired.KeyboardKeyCode.F2);
            // One frame lets the simulated key press be read.
            EngineLoop.Frame();
            Assert.False(ui.enabled);
        }
    }
}
