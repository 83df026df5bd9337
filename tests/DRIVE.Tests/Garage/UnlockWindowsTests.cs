/*
 * Opens the car unlock and part unlock windows through their Flow methods, as a career reward
 * would, on a game the constructor boots for each test. Each flow is started inside EngineLoop.Run
 * and its UniTask kept. The test can then check the window while the flow runs, and check that the
 * task has succeeded once continue is pressed. Shown lists the names of the objects spawned under
 * a window's preview container, which tells which car pieces the window built.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using DRIVE.CarSetups.Core;
using DRIVE.Managers;
using DRIVE.Start;
using DRIVE.UI.Windows;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace DRIVE.Tests.Garage
{
    /// <summary>The car and part unlock windows, as a career reward opens them.</summary>
    public class UnlockWindowsTests : EngineTest
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test runs on a fresh boot.
        /// </summary>
        public UnlockWindowsTests()
        {
            GarageStart.Run();
        }

        /// <summary>The names of the car's pieces the window's preview holds.</summary>
        private static string[] Shown(string window) => Boot.Find($"{window}/carPreviewHolder/container")
            .GetComponentsInChildren<Transform>(true).Skip(1).Select(t => t.name).ToArray();

        [Fact]
        public void TheCarUnlockWindowShowsTheCarUntilContinued()
        {
            // Single throws unless exactly one runtime setup is named Rally02.
            var car = CarSetupsManager.Get.resources.RuntimeCarSetups.Single(c => c.carName == "Rally02");
            var flow = default(UniTask);

            // Five frames pass after the flow starts so the window can build its preview before it
            // is read.
            EngineLoop.Run(() => flow = CarUnlockWindow.Get.Flow(car, ClassType.A));
            EngineLoop.RunFrames(5);

            Assert.True(CarUnlockWindow.Get.Visible);
            // Preview pieces are instantiated objects, so Unity names them with the "(Clone)"
            // suffix.
            Assert.Contains("Rally02-Common-body(Clone)", Shown("CarUnlockWindow"));
            Assert.Contains("Rally02-Bonnet-03(Clone)", Shown("CarUnlockWindow"));
            GameStart.Press("CarUnlockWindow/continueButton");
            Assert.False(CarUnlockWindow.Get.Visible);
            // The task has succeeded right after the press, so continue is what ends the flow.
            Assert.Equal(UniTaskStatus.Succeeded, flow.Status);
        }

        [Fact]
        public void ThePartUnlockWindowShowsThePartOnItsClassUntilContinued()
        {
            // Not the part its class's car has on.
            var part = CarSetupsManager.Get.resources.RuntimeCarParts.Single(p => p.name == "Rally02-Bonnet-02");
            var flow = default(UniTask);
            // Every preset's saved string is taken before the flow and compared afterwards, to
            // show the window writes no save.
            var saves = CarPresetsManager.Get.presets.Select(p => PlayerPrefs.GetString(p.GetLocalSaveKey())).ToArray();

            EngineLoop.Run(() => flow = CarPartUnlockWindow.Get.Flow(part));
            EngineLoop.RunFrames(30);

            Assert.True(CarPartUnlockWindow.Get.Visible);
            Assert.Contains("Rally02-Bonnet-02(Clone)", Shown("CarPartUnlockWindow"));
            // The unlocked bonnet takes the place of the one the class's car wears, so that one is
            // absent from the preview.
            Assert.DoesNotContain("Rally02-Bonnet-01(Clone)", Shown("CarPartUnlockWindow"));
            GameStart.Press("CarPartUnlockWindow/continueButton");
            Assert.False(CarPartUnlockWindow.Get.Visible);
            Assert.Equal(UniTaskStatus.Succeeded, flow.Status);
            // Shown only: no car's save changes, and customize still previews the selected car.
            Assert.Equal(saves, CarPresetsManager.Get.presets.Select(p => PlayerPrefs.GetString(p.GetLocalSaveKey())));
            // PreviewPreset is still the selected rally01-d, so the window's Rally02 preview did
            // not carry over into customize.
            Assert.Equal("rally01-d", CarPresetsManager.Get.PreviewPreset.GetLocalSaveKey());
        }
    }
}
