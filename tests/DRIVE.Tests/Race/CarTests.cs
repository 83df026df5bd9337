/*
 * Checks what the driver's input and the car's speed do to the four WheelController components,
 * the speedometer's gear label, the engine rpm and a connected steering wheel's effects. The tests
 * move the car in two ways: they set axes on InputSimulator, or they overwrite the rigidbody's
 * velocity through Speed, and then let EngineLoop run for some simulated time. Each test then
 * reads the wheels' torques and steer angles or the gear text. The constructor starts the race on
 * the track, and every accessor looks up the car's parts again on each read.
 */
using DRIVE.Rally.Car;
using Logitech.StandIn;
using DRIVE.Start;
using NWH.WheelController3D;
using Rewired.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace DRIVE.Tests.Race
{
    /// <summary>The player's car: the input through GameplayInputManager to the driving model,
    /// and what the model gives the wheels.</summary>
    public class CarTests : RaceTest
    {
        /// <summary>
        /// xUnit builds a new instance for each fact, so every test begins with the race freshly
        /// started on the track.
        /// </summary>
        public CarTests()
        {
            race.Start(race.Track());
        }

        private CarVisualController Visual => race.Car.GetComponent<CarVisualController>();
        /// <summary>
        /// The arrays are built again on every read. Front[0] is the front-left wheel, and the
        /// brake checks compare against it.
        /// </summary>
        private WheelController[] Front => new[] { Visual.wheelFLController, Visual.wheelFRController };
        private WheelController[] Rear => new[] { Visual.wheelRLController, Visual.wheelRRController };
        private WheelController[] All => new[] { Visual.wheelFLController, Visual.wheelFRController, Visual.wheelRLController, Visual.wheelRRController };

        /// <summary>
        /// Reads the label the player sees, such as "2" or "R", so the gear checks follow the
        /// display rather than an internal value.
        /// </summary>
        private static string Gear => Boot.Find("GameplayWindow/speedometr/gearText").GetComponent<TMPro.TMP_Text>().text;

        /// <summary>
        /// Overwrites whatever velocity the model had with one along the car's forward axis, then
        /// runs the loop. During those seconds the car is left to the driving model, so later calls
        /// start from the gear the previous one left.
        /// </summary>
        private void Speed(float metresPerSecond, float seconds)
        {
            race.Car.Rigidbody.velocity = race.Car.transform.forward * metresPerSecond;
            EngineLoop.RunSeconds(seconds);
        }

        [Fact]
        public void ThePedalsAndTheWheelReachTheWheels()
        {
            InputSimulator.SetAxis("Acceleration", 1f);
            InputSimulator.SetAxis("Steering", 0.55f);
            EngineLoop.RunSeconds(1f);

            // Four driven wheels; the front ones turn by the steering's half (past its dead zone)
            // of the 30 degree lock.
            Assert.All(All, w => Assert.True(w.motorTorque > 0f && w.brakeTorque == 0f));
            // Steering at 0.55 gives 15 degrees, checked to one decimal place.
            Assert.All(Front, w => Assert.Equal(15f, w.steerAngle, 1));
            Assert.All(Rear, w => Assert.Equal(0f, w.steerAngle));

            InputSimulator.SetAxis("Acceleration", 0f);
            InputSimulator.SetAxis("Brakes", 1f);
            EngineLoop.RunSeconds(0.2f);
            Assert.All(All, w => Assert.Equal(0f, w.motorTorque));
            Assert.True(Front[0].brakeTorque > 0f);
            // The rear wheels get half the front brake torque, so the same value reached from the
            // brake axis is split unevenly between the axles.
            Assert.All(Rear, w => Assert.Equal(Front[0].brakeTorque / 2, w.brakeTorque, 1));

            // The handbrake locks the rear wheels only.
            InputSimulator.SetAxis("Brakes", 0f);
            InputSimulator.SetAxis("Handbrake", 1f);
            EngineLoop.RunSeconds(0.2f);
            // The handbrake's rear torque only has to fall between 50 and 1000.
            Assert.All(Rear, w => Assert.InRange(w.brakeTorque, 50f, 1000f));
            Assert.All(Front, w => Assert.Equal(0f, w.brakeTorque));
        }

        [Fact]
        public void WithInputOffOnlyTheIntroThrottleRevsTheHeldCar()
        {
            // With input off, the axes set below still hold full values, but none of them may
            // reach the wheels.
            race.Input.inputEnabled = false;
            InputSimulator.SetAxis("Acceleration", 1f);
            InputSimulator.SetAxis("Steering", 1f);
            EngineLoop.RunSeconds(1f);
            Assert.All(All, w => Assert.True(w.motorTorque == 0f && w.steerAngle == 0f));

            // Held at the start, the intro's throttle revs the engine up to its limit in a second.
            race.Input.introInputEnabled = true;
            // Freezing the X and Z positions keeps the car from moving over the ground while the
            // intro throttle works, so only the engine responds.
            race.Car.Rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
            EngineLoop.RunSeconds(0.5f);
            var engine = race.CarEngineSound;
            // After 0.5 s the rpm is between 3000 and 4000. After 1.1 s in all, it sits at exactly
            // 7000.
            Assert.InRange(engine.engineCurrentRPM, 3000f, 4000f);
            EngineLoop.RunSeconds(0.6f);
            Assert.Equal(7000f, engine.engineCurrentRPM);
            Assert.All(All, w => Assert.True(w.steerAngle == 0f));
        }

        [Fact]
        public void TheAutomaticGearboxShiftsUpAndDownWithTheRevs()
        {
            // Just past first gear's up-shift (6000 rpm): second gear holds (3700 rpm).
            Speed(15f, 0.5f);
            // The order matters: 15 m/s reads "2", then 35 m/s reads "3", then dropping to 5 m/s
            // shifts back down to "1".
            Assert.Equal("2", Gear);
            Speed(35f, 0.5f);
            Assert.Equal("3", Gear);
            Speed(5f, 0.5f);
            Assert.Equal("1", Gear);
        }

        [Fact]
        public void TheLimiterCutsTheThrottleAtTheRedLine()
        {
            InputSimulator.SetAxis("Acceleration", 1f);
            // The throttle stays at 1 throughout, so any drop in motor torque at 70 m/s comes from
            // the limiter.
            Speed(50f, 2f);
            Assert.Equal("5", Gear);
            Assert.True(Front[0].motorTorque > 0f);

            // 70 m/s in fifth is past 7000 rpm.
            Speed(70f, 0.2f);
            // All four wheels get zero torque even though the acceleration axis is still 1.
            Assert.All(All, w => Assert.Equal(0f, w.motorTorque));
        }

        [Fact]
        public void TheAbsEasesTheBrakesOfSlippingWheelsAtSpeed()
        {
            // 12 m/s, steady in first gear.
            InputSimulator.SetAxis("Brakes", 1f);
            Speed(12f, 0.5f);
            // The brake torque at 12 m/s with no slip is the reference for the eased value.
            var full = Front[0].brakeTorque;
            Assert.True(full > 0f);

            // Forcing forward slip of 0.5 on every wheel makes the model treat them as slipping.
            foreach (var wheel in All) wheel.forwardFriction.slip = 0.5f;
            // At 12 m/s the ease is (12 - 5) / (15 - 5) = 0.7 of the way, so the factor is Lerp(1,
            // 0.01, 0.7) = 1 - 0.99 × 0.7 = 0.307 of the full torque, compared to whole units.
            EngineLoop.RunSeconds(0.1f);
            // Full at 5 m/s down to 1% from 15 m/s.
            Assert.Equal(full * Mathf.Lerp(1f, 0.01f, 0.7f), Front[0].brakeTorque, 0);
        }

        [Fact]
        public void AConnectedWheelFeelsTheSpeedTheBrakesTheRevsAndTheHits()
        {
            var wheel = SteeringWheelStandIn.Connect();
            InputSimulator.SetAxis("Brakes", 1f);
            // Braking at 12 m/s sets the spring, shake and LED effects at once.
            Speed(12f, 0.5f);

            // The spring stiffens with speed (full at 30 m/s); braking shakes it (full from 15 m/s).
            Assert.Equal((0, 30, 30), wheel.Spring);
            Assert.Equal(16, wheel.SlipperyRoad);
            // The wheel's LEDs start at 3000 rpm and reach the red line at 6000.
            Assert.Equal((3000f, 6000f), (wheel.Leds.Value.firstLed, wheel.Leds.Value.redLine));
            InputSimulator.SetAxis("Brakes", 0f);
            EngineLoop.RunSeconds(0.1f);
            // Releasing the brake clears the shake effect within 0.1 s.
            Assert.Null(wheel.SlipperyRoad);

            var wall = new GameObject("Wall", typeof(BoxCollider));
            // The wall's box collider is hit head-on at 10 m/s along the car's forward axis, with
            // the contact normal pointing back, and this hit drives the frontal collision effect.
            Contacts.Collide(race.CarCollider, wall.GetComponent<Collider>(), race.Car.transform.forward * 10f, wall.transform.position, Vector3.back);
            Assert.Equal(30, wheel.FrontalCollision);
        }
    }
}
