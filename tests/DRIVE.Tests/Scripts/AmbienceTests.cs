using CaltaTo.UnityTools;
using DRIVE.UI.Windows;
using SoldaTec;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.StandIn;
using Xunit;
using static DRIVE.Tests.Scripts.SceneObjects;

namespace DRIVE.Tests.Scripts
{
    /// <summary>Job 16, level ambience: the level crossing, reverb zones, rotators and movers,
    /// the menu and location music.</summary>
    public class AmbienceTests : EngineTest
    {
        /// <summary>
        /// Raised barrier pose; the tests tell lowered (identity) from raised (80° about Z) by
        /// angle, within 0.01°.
        /// </summary>
        private static readonly Quaternion Raised = Quaternion.Euler(0, 0, 80);

        private GameObject crossing, barrierFront, trainObject, soundSignal;
        private GameObject[] lights;
        private Collider trigger;

        /// <summary>A level crossing as a biome scene holds it: two triggers on the road, a train
        /// out of sight, raised barriers, two warning lights and the bell, all off.</summary>
        private TrainController BuildCrossing()
        {
            crossing = Root("Crossing");
            var train = crossing.AddComponent<TrainController>();
            var triggers = new OnTriggerEnterEvent[2];
            for (var i = 0; i < 2; i++)
            {
                var go = Child(crossing, "Trigger" + i, new Vector3(0, 0, i == 0 ? -20 : 20), typeof(BoxCollider), typeof(OnTriggerEnterEvent));
                triggers[i] = go.GetComponent<OnTriggerEnterEvent>();
                triggers[i].onTriggerEnter = new UnityEvent<Collider>();
            }
            trigger = triggers[0].GetComponent<Collider>();
            trainObject = Child(crossing, "Train", new Vector3(7, 1, 0));
            // The train starts hidden, so its appearing shows the car's trigger started it.
            trainObject.SetActive(false);
            barrierFront = Child(crossing, "BarrierFront", new Vector3(-4, 0, 0));
            var barrierBack = Child(crossing, "BarrierBack", new Vector3(4, 0, 0));
            barrierFront.transform.localRotation = barrierBack.transform.localRotation = Raised;
            lights = new[] { Child(crossing, "Light1", Vector3.zero), Child(crossing, "Light2", Vector3.zero) };
            soundSignal = Child(crossing, "Bell", Vector3.zero);
            // Lights and bell start off, so the crossing switching them on can be seen.
            foreach (var go in new[] { lights[0], lights[1], soundSignal }) go.SetActive(false);

            Set(train, "trigger", triggers[0]);
            Set(train, "trigger2", triggers[1]);
            Set(train, "train", trainObject.transform);
            // With speed 60, the train goes from x = -60 to x = 0 in one second; 120 m of travel
            // takes 2 s in all.
            Set(train, "startPosition", -60f);
            Set(train, "barrierFront", barrierFront.transform);
            Set(train, "barrierBack", barrierBack.transform);
            Set(train, "distanceToMove", 120f);
            Set(train, "speed", 60f);
            Set(train, "lightObjects", lights);
            // The two lights swap every 0.5 s, which the test checks by the swap at 0.5 s.
            Set(train, "lightDelay", 0.5f);
            Set(train, "soundSignal", soundSignal);
            return train;
        }

        /// <summary>The car that drives over the crossing.</summary>
        private static Collider Car()
        {
            var car = new GameObject("Car", typeof(Rigidbody), typeof(BoxCollider));
            return car.GetComponent<Collider>();
        }

        /// <summary>Seeds Random so that the next Random.value is above (or not above) one half.</summary>
        private static void NextRandomValueAboveHalf(bool above)
        {
            // The loop ends only once a seed gives the wanted side of one half.
            for (var seed = 1; ; seed++)
            {
                Random.InitState(seed);
                // `>` binds before `!=`, so this compares the draw's side with the wanted one.
                if (Random.value > 0.5f != above) continue;
                // Seeding again rewinds the sequence, so the draw just tested is the next one the
                // code under test takes.
                Random.InitState(seed);
                return;
            }
        }

        [Fact]
        public void TheCrossingsTriggerStartsItsBarriersLightsAndTrain()
        {
            BuildCrossing();
            var car = Car();
            // Seeding before activation, so the crossing's draw on waking lands above one half.
            NextRandomValueAboveHalf(true);
            crossing.SetActive(true);
            EngineLoop.Frame();

            Assert.True(Quaternion.Angle(Quaternion.identity, barrierFront.transform.localRotation) < 0.01f);
            Assert.True(soundSignal.activeSelf);
            Assert.True(lights[0].activeSelf);
            Assert.False(lights[1].activeSelf);
            EngineLoop.RunSeconds(0.5f);
            Assert.False(lights[0].activeSelf);
            Assert.True(lights[1].activeSelf);
            Assert.False(trainObject.activeSelf);

            Contacts.TriggerEnter(trigger, car);

            Assert.True(trainObject.activeSelf);
            // After it fires, the first trigger's object is switched off.
            Assert.False(trigger.gameObject.activeSelf);
            EngineLoop.RunSeconds(1f);
            // From x = -60 at 60 m/s along its local X.
            var position = trainObject.transform.localPosition;
            // -60 + 60 × 1 = 0; the ±1.5 band allows for the frame step.
            Assert.InRange(position.x, -1.5f, 1.5f);
            // Only local x moves; y and z keep the start values 1 and 0.
            Assert.Equal((1f, 0f), (position.y, position.z));
            // 2.1 s after the trigger, past the 2 s the 120 m take, the train is hidden again.
            EngineLoop.RunSeconds(1.1f);
            Assert.False(trainObject.activeSelf);
        }

        [Fact]
        public void OnTheOtherHalfOfTheLoadsTheCrossingStaysIdle()
        {
            BuildCrossing();
            var car = Car();
            NextRandomValueAboveHalf(false);
            crossing.SetActive(true);
            // A second before the car arrives, so a delayed start would also show.
            EngineLoop.RunSeconds(1f);

            Contacts.TriggerEnter(trigger, car);
            EngineLoop.RunSeconds(1f);

            Assert.True(Quaternion.Angle(Raised, barrierFront.transform.localRotation) < 0.01f);
            Assert.False(soundSignal.activeSelf);
            Assert.False(lights[0].activeSelf || lights[1].activeSelf);
            Assert.False(trainObject.activeSelf);
            // The start position -60 is never applied; the train stays where it was built.
            Assert.Equal(new Vector3(7, 1, 0), trainObject.transform.localPosition);
            Assert.True(trigger.gameObject.activeSelf);
        }

        [Fact]
        public void RotatorsAndMoversTurnAndMoveTheirObjectByTheirSpeedEachSecond()
        {
            var level = Root("Level");
            var rotator = Child(level, "Windmill", Vector3.zero, typeof(SimpleRotator));
            Set(rotator.GetComponent<SimpleRotator>(), "rotationSpeed", new Vector3(0, 90, 0));
            var spinner = Child(level, "Sign", Vector3.zero, typeof(AutoRotate));
            spinner.GetComponent<AutoRotate>().speed = new Vector3(0, 0, 45);
            // A cloud that drifts along its own forward axis, turned to face world +X.
            var cloud = Child(level, "Cloud", new Vector3(0, 50, 0), typeof(ObjectTranslate));
            // A 90° yaw turns local +Z onto world +X, so 10 m/s in Space.Self moves the cloud 10 m
            // along world X: (10, 50, 0) after one second.
            cloud.transform.localRotation = Quaternion.Euler(0, 90, 0);
            var drift = cloud.GetComponent<ObjectTranslate>();
            drift.translate = true;
            drift.speed = new Vector3(0, 0, 10);
            drift.space = Space.Self;
            var parked = Child(level, "ParkedCloud", new Vector3(0, 50, 0), typeof(ObjectTranslate));
            // Same speed but translate left at its default, so this cloud must not move.
            parked.GetComponent<ObjectTranslate>().speed = new Vector3(0, 0, 10);
            level.SetActive(true);

            EngineLoop.RunSeconds(1f);

            // 90°/s about Y for one second gives a 90° yaw; the 0.5° band allows for frame steps.
            Assert.True(Quaternion.Angle(Quaternion.Euler(0, 90, 0), rotator.transform.rotation) < 0.5f);
            Assert.True(Quaternion.Angle(Quaternion.Euler(0, 0, 45), spinner.transform.rotation) < 0.5f);
            Assert.True(Vector3.Distance(new Vector3(10, 50, 0), cloud.transform.position) < 0.01f);
            Assert.Equal(new Vector3(0, 50, 0), parked.transform.position);
        }

        [Fact]
        public void AReverbZoneIsOnWhileTheCarIsInside()
        {
            var tunnel = Root("Tunnel");
            tunnel.AddComponent<BoxCollider>();
            var zone = tunnel.AddComponent<AudioReverbZone>();
            // The zone starts disabled so that the trigger enabling it can be seen.
            zone.enabled = false;
            tunnel.AddComponent<Reverb_Triggerer>();
            var car = Car();
            tunnel.SetActive(true);
            EngineLoop.Frame();

            Contacts.TriggerEnter(tunnel.GetComponent<Collider>(), car);
            EngineLoop.Frame();
            Assert.True(zone.enabled);

            Contacts.TriggerExit(tunnel.GetComponent<Collider>(), car);
            EngineLoop.Frame();
            Assert.False(zone.enabled);
        }

        [Fact]
        public void TheMenuMusicPlaysInTheMenusAndALocationStopsIt()
        {
            GameStart.Run();
            Assert.True(EngineLoop.RunUntil(() => WelcomePopup.Get.Visible));
            GameStart.Press("WelcomePopup/backButton");
            Assert.True(EngineLoop.RunUntil(() => HomeWindow.Get.Visible));
            var music = Object.FindObjectOfType<MenuMusic>().audioSource;
            // On the home window itself the menu music is not playing.
            Assert.False(music.isPlaying);

            // The garage, as the other menus, brings the menu's art and music back.
            GameStart.Press("HomeWindow/garageButton");
            Assert.True(music.isPlaying);

            // A biome scene's LocationMusic.
            var location = Root("Location");
            location.AddComponent<LocationMusic>();
            location.SetActive(true);
            EngineLoop.Frame();
            Assert.False(music.isPlaying);
        }

        [Fact]
        public void PlayingTheMenuMusicAgainDoesNotRestartIt()
        {
            var go = Root("MenuMusic");
            var menuMusic = go.AddComponent<MenuMusic>();
            menuMusic.audioSource = go.AddComponent<AudioSource>();
            go.SetActive(true);

            menuMusic.PlayMusic();
            EngineLoop.RunSeconds(2f);
            // A second call while the clip plays leaves its time at about 2 s instead of starting
            // over.
            menuMusic.PlayMusic();

            Assert.True(menuMusic.audioSource.isPlaying);
            Assert.InRange(menuMusic.audioSource.time, 1.9f, 2.1f);
        }
    }
}
