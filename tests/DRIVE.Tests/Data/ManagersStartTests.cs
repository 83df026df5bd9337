using System.Linq;
using DRIVE.Managers;
using DRIVE.Metagame;
using Xunit;

namespace DRIVE.Tests.Data
{
    public class ManagersStartTests : EngineTest
    {
        [Fact]
        public void TheStartLoadsTheContentIntoTheManagers()
        {
            GameStart.Run();

            Assert.True(MetaFlow.ManagersInitialized);
            var resources = CarSetupsManager.Get.resources;
            Assert.Equal(new[] { "Rally01", "Rally02" }, resources.RuntimeCarSetups.Select(s => s.carName));
            Assert.Equal(new[] { "rally01-d", "rally01-a", "rally01-s", "rally02-d", "rally02-a", "rally02-s" },
                CarPresetsManager.Get.presets.Select(p => p.GetLocalSaveKey()));
            // Each class fits a part of each type that the customize window goes through.
            Assert.Equal(new[] { "Bonnet", "Spoiler" }, CarSetupsManager.Get.carPartTypes.Select(t => t.partTypeName).OrderBy(n => n));
            Assert.All(CarPresetsManager.Get.presets, p => Assert.Equal(2, p.equippedParts.Count));
            // Nothing saved yet: the unlocked preset is the one selected.
            Assert.Equal("rally01-d", CarPresetsManager.Get.SelectedPreset.GetLocalSaveKey());
            Assert.Equal(new[] { "Team01", "Team02", "Team03" }, CareerManager.Get.RuntimeTeams.Select(t => t.teamName));
            Assert.Equal("Team01", CareerManager.Get.LatestSelectedTeam.teamName);
            Assert.Equal("race01", CareerManager.Get.LatestSelectedRace.id);
            Assert.Equal(2, BiomesManager.Get.biomes.Count);
            Assert.Equal("track01", BiomesManager.Get.SelectedTrack.normalDefinition.id);
        }
    }
}
