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
            Assert.Equal(new[] { "Rally01" }, resources.RuntimeCarSetups.Select(s => s.carName));
            Assert.Equal(new[] { "Rally01-Bonnet-01", "Rally01-Bonnet-02" }, resources.RuntimeCarParts.Select(p => p.name));
            Assert.Equal(new[] { "rally01-d", "rally01-a" }, CarPresetsManager.Get.presets.Select(p => p.GetLocalSaveKey()));
            // Nothing saved yet: the unlocked preset is the one selected.
            Assert.Equal("rally01-d", CarPresetsManager.Get.SelectedPreset.GetLocalSaveKey());
            Assert.Equal("Team01", CareerManager.Get.LatestSelectedTeam.teamName);
            Assert.Equal("race01", CareerManager.Get.LatestSelectedRace.id);
            Assert.Equal("track01", BiomesManager.Get.SelectedTrack.normalDefinition.id);
        }
    }
}
