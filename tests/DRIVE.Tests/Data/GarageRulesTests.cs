using System.Linq;
using DRIVE.CarSetups.Core;
using DRIVE.Managers;
using UnityEngine;
using Xunit;

namespace DRIVE.Tests.Data
{
    public class GarageRulesTests : EngineTest
    {
        [Theory]
        [InlineData(ClassType.D, "CL")]
        [InlineData(ClassType.A, "RS")]
        [InlineData(ClassType.S, "XR")]
        public void EachClassHasItsShortName(ClassType classType, string shortName)
        {
            var manager = new GameObject("CarSetupsManager").AddComponent<CarSetupsManager>();

            Assert.Equal(shortName, manager.ClassTypeToString(classType));
        }

        [Fact]
        public void APartAboveThePreviewedCarsClassIsNotEquippable()
        {
            GameStart.Run();
            var parts = CarSetupsManager.Get.resources.RuntimeCarParts;
            parts.ForEach(p => p.Purchase(true, true, false));
            var partD = parts.Single(p => p.name == "Rally01-Bonnet-01");
            var partA = parts.Single(p => p.name == "Rally01-Bonnet-02");
            var presets = CarPresetsManager.Get;

            presets.PreviewPreset = presets.presets.Single(p => p.GetLocalSaveKey() == "rally01-d");
            Assert.True(partD.IsEquippable);
            Assert.False(partA.IsEquippable);

            presets.PreviewPreset = presets.presets.Single(p => p.GetLocalSaveKey() == "rally01-a");
            Assert.True(partD.IsEquippable);
            Assert.True(partA.IsEquippable);
        }

        [Fact]
        public void TheCarSelectedAtQuitIsSelectedAtTheNextStart()
        {
            GameStart.Run();
            // As the garage selects a car.
            var preset = CarPresetsManager.Get.presets.Single(p => p.GetLocalSaveKey() == "rally01-a");
            preset.Select(true);
            CarPresetsManager.Get.SelectedPreset = preset;
            GameStart.Quit();

            GameStart.Run();

            Assert.Equal("rally01-a", CarPresetsManager.Get.SelectedPreset.GetLocalSaveKey());
        }

        [Fact]
        public void WithNoCarUnlockedTheFirstUnlockedSetupsClassAIsSelected()
        {
            GameStart.InitPresets(GameStart.TestContent("NoCarUnlocked"));

            var selected = CarPresetsManager.Get.SelectedPreset;
            Assert.Equal("rally01", selected.carSetupID);
            Assert.Equal(ClassType.A, selected.classType);
        }
    }
}
