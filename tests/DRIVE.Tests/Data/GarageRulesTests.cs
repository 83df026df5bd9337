/*
 * Checks two garage rules against real content: a part is equippable only when its class is not
 * above the previewed preset's class, and with no car unlocked, class A of rally01 becomes the
 * selected preset. The first test boots the whole game; the second loads only the managers up to
 * the presets, over a test content folder.
 */
using System.Linq;
using DRIVE.CarSetups.Core;
using DRIVE.Managers;
using Xunit;

namespace DRIVE.Tests.Data
{
    public class GarageRulesTests : EngineTest
    {
        [Fact]
        public void APartAboveThePreviewedCarsClassIsNotEquippable()
        {
            GameStart.Run();
            var parts = CarSetupsManager.Get.resources.RuntimeCarParts;
            // Every part is bought first, so the class check alone decides IsEquippable.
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
        public void WithNoCarUnlockedTheFirstUnlockedSetupsClassAIsSelected()
        {
            GameStart.InitPresets(GameStart.TestContent("NoCarUnlocked"));

            var selected = CarPresetsManager.Get.SelectedPreset;
            Assert.Equal("rally01", selected.carSetupID);
            Assert.Equal(ClassType.A, selected.classType);
        }
    }
}
