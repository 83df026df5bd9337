/*
 * Drives the garage window through its buttons the way a player would, after GarageStart boots the
 * game and opens the garage. Each test compares the preset the window shows with the one
 * CarPresetsManager holds as selected; both are read as save keys of the form car-class. Browsing
 * changes the window's preset on every press, but the selection moves only to a class that is
 * bought. Two tests boot a second time within the same test to check that the selection and the
 * transmission setting survive a restart.
 */
using System.Linq;
using DRIVE.CarSetups.Core;
using DRIVE.Managers;
using DRIVE.UI.Windows;
using UnityEngine;
using Xunit;

namespace DRIVE.Tests.Garage
{
    /// <summary>Job 5: browse cars and classes, the transmission setting, select a car.</summary>
    public class GarageTests : EngineTest
    {
        /// <summary>
        /// Save key of the preset the garage window is showing; it moves with every car or class
        /// button press.
        /// </summary>
        private static string Current => GarageWindow.Get.currentCarPresetConfig.GetLocalSaveKey();

        /// <summary>
        /// Save key of the manager's selected preset, which these tests expect to move only onto a
        /// bought class.
        /// </summary>
        private static string Selected => CarPresetsManager.Get.SelectedPreset.GetLocalSaveKey();

        [Fact]
        public void TheGarageOpensOnTheSelectedCarFromTheMainMenu()
        {
            GarageStart.Run();

            GarageStart.ToGarage();

            Assert.Equal("rally01-d", Current);
            // The window holds the manager's own preset object, not a copy with the same key.
            Assert.Same(CarPresetsManager.Get.SelectedPreset, GarageWindow.Get.currentCarPresetConfig);
            Assert.Equal("4WD", GarageStart.Text("GarageWindow/carStatsPanel/drivetrain/statValueText"));
            Assert.Equal("button.drive", GarageStart.Text("BottomBar/southButton/label"));
            // IsType both checks that the preview is a RenderTexture and returns it, so the next
            // line can check that the preview camera draws into that same texture.
            var preview = Assert.IsType<RenderTexture>(GarageWindow.Get.carPreviewImage.texture);
            Assert.Same(preview, CarPreviewRenderManager.Get.CanvasCamera.targetTexture);
        }

        [Fact]
        public void TheCarAndClassButtonsMoveTheSelectionAndWrapAround()
        {
            GarageStart.Run();
            GarageStart.ToGarage();

            GameStart.Press("GarageWindow/nextCarClassButton");
            Assert.Equal("rally01-s", Current);
            GameStart.Press("GarageWindow/prevCarClassButton");
            Assert.Equal("rally01-d", Current);
            GameStart.Press("GarageWindow/nextCarButton");
            Assert.Equal("rally02-d", Current);
            // Next from rally02 wraps back to rally01, and prev from rally01 wraps to rally02.
            GameStart.Press("GarageWindow/nextCarButton");
            Assert.Equal("rally01-d", Current);
            GameStart.Press("GarageWindow/prevCarButton");
            Assert.Equal("rally02-d", Current);

            GameStart.Press("GarageWindow/nextCarClassButton");
            Assert.Equal("rally02-s", Current);
            GameStart.Press("GarageWindow/prevCarClassButton");
            Assert.Equal("rally02-d", Current);
            // On both cars the class buttons step from d to s going forward and from d to a going
            // back.
            GameStart.Press("GarageWindow/prevCarClassButton");
            Assert.Equal("rally02-a", Current);

            // None of Rally02's classes is bought: the selected car stays.
            Assert.Equal("rally01-d", Selected);
        }

        [Fact]
        public void ABoughtClassBrowsedToIsTheSelectedCarAtTheNextStart()
        {
            GarageStart.Run();
            // As a career reward gives it.
            CarPresetsManager.Get.UnlockCar(CarPresetsManager.Get.SelectedPreset.carSetupDefinition, ClassType.A);
            GarageStart.ToGarage();

            // Prev from d gives a, as in the browse test. Because it is bought, it becomes the
            // selection on this press alone, with no drive button.
            GameStart.Press("GarageWindow/prevCarClassButton");
            Assert.Equal("rally01-a", Selected);
            // Quitting and booting again makes the selection come back from the saves rather than
            // from memory.
            GameStart.Quit();

            GarageStart.Run();

            Assert.Equal("rally01-a", Selected);
            // Only one preset carries isSelected after the reload, so rally01-d's flag was cleared
            // and not left beside the new one.
            Assert.Equal(new[] { "rally01-a" }, CarPresetsManager.Get.presets.Where(p => p.Status.isSelected).Select(p => p.GetLocalSaveKey()));
        }

        [Fact]
        public void TheTransmissionToggleIsSavedAndShown()
        {
            const string transmission = "GarageWindow/carStatsPanel/transmission/statValueText";
            GarageStart.Run();
            GarageStart.ToGarage();
            Assert.Equal("car.stat.transmission.auto", GarageStart.Text(transmission));

            GameStart.Press("GarageWindow/transmissionButton");
            // The toggle writes settings:carTransmission straight to PlayerPrefs: 1 with manual
            // shown, 0 with auto shown.
            Assert.Equal(1, PlayerPrefs.GetInt("settings:carTransmission"));
            Assert.Equal("car.stat.transmission.manual", GarageStart.Text(transmission));

            // The restart reads the stored 1 back, so the label opens on manual. The second press
            // turns it back to 0.
            GarageStart.Run();
            GarageStart.ToGarage();
            Assert.Equal("car.stat.transmission.manual", GarageStart.Text(transmission));
            GameStart.Press("GarageWindow/transmissionButton");
            Assert.Equal(0, PlayerPrefs.GetInt("settings:carTransmission"));
        }
    }
}
