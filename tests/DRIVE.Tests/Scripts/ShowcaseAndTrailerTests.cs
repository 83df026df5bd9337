using System.Collections.Generic;
using System.Linq;
using NWH.WheelController3D;
using Showcase;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static DRIVE.Tests.Scripts.SceneObjects;

namespace DRIVE.Tests.Scripts
{
    /// <summary>Job 18, the showcase and trailer tools of the capture scenes.</summary>
    public class ShowcaseAndTrailerTests : EngineTest
    {
        /// <summary>A shot as the trailer scene holds it: off until it plays, with its own
        /// camera.</summary>
        private static TrailerCameraShot Shot(GameObject scene, string name, float duration, List<TrailerAdditionalCanvas> canvases)
        {
            var go = Child(scene, name, Vector3.zero, typeof(TrailerCameraShot));
            go.SetActive(false);
            var shot = go.GetComponent<TrailerCameraShot>();
            Set(shot, "cam", Child(go, "Camera", Vector3.zero, typeof(Camera)).GetComponent<Camera>());
            Set(shot, "duration", duration);
            // At about 60 frames a second, 0.1 a frame gives 6 for the 1 s shot and 3 for the 0.5
            // s one, as checked at the end.
            Set(shot, "localMovement", Vector3.forward);
            Set(shot, "localMovementSpeed", 0.1f);
            Set(shot, "additionalCanvases", canvases);
            return shot;
        }

        [Fact]
        public void TheTrailerPlaysItsShotsInOrderWithTheirTimedCanvases()
        {
            var scene = Root("Trailer");
            var title = Child(scene, "TitleCanvas", Vector3.zero);
            title.SetActive(false);
            // The title shows from 0.25 s to 0.5 s into shot 1: on at 0.4 s, off at 0.7 s.
            var first = Shot(scene, "Shot1", 1f, new List<TrailerAdditionalCanvas>
            {
                new TrailerAdditionalCanvas { canvas = title, delay = 0.25f, duration = 0.25f },
            });
            var second = Shot(scene, "Shot2", 0.5f, new List<TrailerAdditionalCanvas>());
            var trailer = scene.AddComponent<TrailerController>();
            Set(trailer, "shots", new List<SingleShot>
            {
                new SingleShot { index = 1, cameraShot = first },
                new SingleShot { index = 2, cameraShot = second },
            });
            scene.SetActive(true);
            var firstCamera = first.GetComponentInChildren<Camera>(true).transform;
            var secondCamera = second.GetComponentInChildren<Camera>(true).transform;

            var logged = Logged(() =>
            {
                trailer.PlayTrailer();
                EngineLoop.RunSeconds(0.4f);
                Assert.True(first.gameObject.activeSelf && title.activeSelf);
                Assert.False(second.gameObject.activeSelf);
                // A waiting shot's camera has not moved yet.
                Assert.Equal(Vector3.zero, secondCamera.localPosition);
                EngineLoop.RunSeconds(0.3f);
                Assert.False(title.activeSelf);

                // At 1.2 s the 1 s first shot is over and the 0.5 s second shot runs until 1.5 s.
                EngineLoop.RunSeconds(0.5f);
                Assert.False(first.gameObject.activeSelf);
                Assert.True(second.gameObject.activeSelf);
                EngineLoop.RunSeconds(0.5f);
            });

            Assert.Equal(new[] { "Starting shot 1", "Ended shot 1", "Starting shot 2", "Ended shot 2" },
                logged.Where(l => l.StartsWith("Starting shot") || l.StartsWith("Ended shot")));
            Assert.False(second.gameObject.activeSelf);
            // One step of 0.1 along the camera's forward a frame, for the shot's second.
            Assert.InRange(firstCamera.localPosition.z, 5.9f, 6.2f);
            Assert.InRange(secondCamera.localPosition.z, 2.9f, 3.2f);
        }

        [Fact]
        public void TheTrailersCarsAppearOneAfterAnotherAndDriveOffOnceTheCameraHasPassed()
        {
            var scene = Root("Trailer");
            var cars = new GameObject[3];
            for (var i = 0; i < cars.Length; i++)
            {
                cars[i] = Child(scene, "Car" + i, new Vector3(i * 5, 0, 0), typeof(Rigidbody), typeof(CarMoveFromView));
                // FreezeAll holds each car until its own delay releases it.
                cars[i].GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
                Set(cars[i].GetComponent<CarMoveFromView>(), "delay", 1f);
                cars[i].SetActive(false);
            }
            var switcher = scene.AddComponent<CarSwitcher>();
            // A car appears each second: the first at 1 s, the second at 2 s, the third at 3 s.
            Set(switcher, "delay", 1f);
            Set(switcher, "cars", cars);
            scene.SetActive(true);

            EngineLoop.RunSeconds(1.05f);
            Assert.Equal(new[] { true, false, false }, cars.Select(c => c.activeSelf));
            EngineLoop.RunSeconds(1.1f);
            Assert.Equal(new[] { true, true, false }, cars.Select(c => c.activeSelf));
            // Released a second after it appeared; the next one is still held.
            Assert.Equal(RigidbodyConstraints.None, cars[0].GetComponent<Rigidbody>().constraints);
            // Car 1 appeared at about 2 s and is released at about 3 s.
            Assert.Equal(RigidbodyConstraints.FreezeAll, cars[1].GetComponent<Rigidbody>().constraints);
            EngineLoop.RunSeconds(1.2f);
            Assert.All(cars, c => Assert.True(c.activeSelf));
        }

        [Fact]
        public void TheShowcaseGlitchesItsLogoMovesToTheNextCarEachTimeAndTurnsTheTurntable()
        {
            var scene = Root("Showcase");
            var mainLogo = Child(scene, "MainLogo", Vector3.zero);
            var otherLogos = new RectTransform[3];
            for (var i = 0; i < otherLogos.Length; i++)
            {
                var logo = new GameObject("Logo" + i, typeof(RectTransform));
                logo.transform.SetParent(scene.transform, false);
                logo.SetActive(false);
                otherLogos[i] = (RectTransform)logo.transform;
            }
            var switcher = Child(scene, "Cars", Vector3.zero, typeof(ShowcaseCarSwitcher)).GetComponent<ShowcaseCarSwitcher>();
            switcher.carsList = new List<ShowcaseCar>();
            for (var i = 0; i < 3; i++)
            {
                var car = Child(switcher.gameObject, "Car" + i, Vector3.zero);
                // Only the first car is shown at the start.
                car.SetActive(i == 0);
                switcher.carsList.Add(new ShowcaseCar { carObject = car, wheelObjects = new List<Transform>() });
            }
            var turntable = Child(scene, "Turntable", Vector3.zero, typeof(ShowcaseRotator));
            var animation = scene.AddComponent<ShowcaseLogoAnimation>();
            Set(animation, "mainLogo", mainLogo);
            Set(animation, "otherLogos", otherLogos);
            animation.showcaseCarSwitcher = switcher;
            animation.showcaseRotator = turntable.GetComponent<ShowcaseRotator>();
            scene.SetActive(true);
            bool[] Shown() => switcher.carsList.Select(c => c.carObject.activeSelf).ToArray();

            animation.PlayIt();
            // A second call changes nothing.
            animation.PlayIt();
            // Just before the three-second mark, nothing has changed yet.
            EngineLoop.RunSeconds(2.9f);
            Assert.Equal(new[] { true, false, false }, Shown());
            Assert.True(mainLogo.activeSelf);

            // After three seconds, a burst of other logos; the next car comes after the first.
            EngineLoop.RunSeconds(0.2f);
            Assert.False(mainLogo.activeSelf);
            // Exactly one of the other logos is shown during the burst.
            Assert.Single(otherLogos, l => l.gameObject.activeSelf);
            Assert.Equal(new[] { false, true, false }, Shown());
            // By 3.7 s the burst is over and the main logo is back.
            EngineLoop.RunSeconds(0.6f);
            Assert.True(mainLogo.activeSelf);
            Assert.DoesNotContain(otherLogos, l => l.gameObject.activeSelf);

            // The intro repeats; at the last car it stays there.
            EngineLoop.RunSeconds(8f);
            Assert.Equal(new[] { false, false, true }, Shown());
            // The turntable turns at 15°/s: 15 × 11.7 s = 175.5° about Y, within 1°.
            Assert.True(Quaternion.Angle(Quaternion.Euler(0, 15 * 11.7f, 0), turntable.transform.rotation) < 1f);
        }

        [Fact]
        public void TheShowcaseRigPutsItsWheelsUnderEachCarBodyInTurn()
        {
            // The driving rig with its four wheels and its own meshes, and two bodies to show.
            var rig = Root("Rig");
            // Each corner is a wheel name with the signs of its x and z.
            var corners = new[] { ("Wheel FL", -1, 1), ("Wheel FR", 1, 1), ("Wheel RL", -1, -1), ("Wheel RR", 1, -1) };
            var wheels = corners.Select(c => Child(rig, c.Item1, new Vector3(c.Item2, 0.3f, c.Item3), typeof(WheelController))
                .GetComponent<WheelController>()).ToArray();
            Child(rig, "Meshes", Vector3.zero);
            var showcase = Child(rig, "Showcase", Vector3.zero, typeof(ShowcaseCarGameplay)).GetComponent<ShowcaseCarGameplay>();
            showcase.wheels = new List<WheelController>();
            showcase.carsList = new List<ShowcaseCar>();
            showcase.carChangeDelay = 1f;
            for (var i = 0; i < 2; i++)
            {
                var body = Child(rig, "Body" + i, Vector3.zero);
                // Body 0 is (0.8, 0, 1.3) and body 1 (0.9, 0, 1.5); the corner signs place its
                // spots, e.g. body 1's RR at (0.9, 0, -1.5).
                var size = new Vector3(0.8f + 0.1f * i, 0f, 1.3f + 0.2f * i);
                var spots = corners.Select(c => Child(body, c.Item1, Vector3.Scale(size, new Vector3(c.Item2, 0, c.Item3))).transform).ToList();
                showcase.carsList.Add(new ShowcaseCar { carObject = body, wheelObjects = spots });
            }
            rig.SetActive(true);
            EngineLoop.Frame();

            // The rig's own meshes are hidden once a body's spots supply the wheel visuals.
            Assert.False(rig.transform.Find("Meshes").gameObject.activeSelf);
            // The wheel takes x and z from the body's spot and keeps its own height 0.3.
            Assert.Equal(new Vector3(-0.8f, 0.3f, 1.3f), wheels[0].transform.localPosition);
            Assert.Same(showcase.carsList[0].wheelObjects[3].gameObject, wheels[3].Visual);
            Assert.False(showcase.carsList[1].carObject.activeSelf);

            // The first body for five seconds and the change delay, then the next.
            showcase.PlayIt();
            // 5 s on the first body plus the 1 s change delay is 6 s; 6.1 leaves a margin.
            EngineLoop.RunSeconds(6.1f);

            Assert.False(showcase.carsList[0].carObject.activeSelf);
            Assert.True(showcase.carsList[1].carObject.activeSelf);
            // Body 1's RR spot (0.9, -1.5) at the wheel height 0.3.
            Assert.True(Vector3.Distance(new Vector3(0.9f, 0.3f, -1.5f), wheels[3].transform.localPosition) < 1e-5f);
            Assert.Same(showcase.carsList[1].wheelObjects[3].gameObject, wheels[3].Visual);
        }
    }
}
