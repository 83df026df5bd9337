using System.Collections.Generic;
using System.Linq;
using DRIVE.Managers;
using DRIVE.SaveSystem;
using DRIVE.SaveSystem.Data;
using DRIVE.UI.Windows.Career.Definitions;
using Xunit;

namespace DRIVE.Tests.Data
{
    /// <summary>What the game saves comes back at its next start over the same saves.</summary>
    public class SavesTests : EngineTest
    {
        private static CareerData CompletedRace() => new CareerData
        {
            timestamp = 42,
            rallyData = new Dictionary<string, RallyData>
            {
                ["Race01"] = new RallyData
                {
                    racesData = new Dictionary<string, RaceData>
                    {
                        ["Track01"] = new RaceData { status = RaceDefinition.RaceTrackStatus.Completed },
                    },
                },
            },
        };

        [Fact]
        public void SaveLoadServiceRoundTripsPlainJson()
        {
            var service = new SaveLoadService();

            service.Save(CompletedRace(), "career");
            var loaded = service.Load<CareerData>("career");

            Assert.Equal(42, loaded.timestamp);
            Assert.True(CareerData.IsEqual(CompletedRace(), loaded));
        }

        [Fact]
        public void SaveLoadServiceRoundTripsCompressedJson()
        {
            var service = new SaveLoadService();

            service.SaveCompressed(CompletedRace(), "career");
            var loaded = service.LoadCompressed<CareerData>("career");

            Assert.Equal(42, loaded.timestamp);
            Assert.True(CareerData.IsEqual(CompletedRace(), loaded));
        }

        [Fact]
        public void ATeamsCareerProgressComesBack()
        {
            GameStart.Run();
            var race = CareerManager.Get.LatestSelectedRace;
            race.UpdateTrackStatus(race.raceTracks[0].trackPathDefinition, RaceDefinition.RaceTrackStatus.Completed);
            CareerManager.Get.Save();

            GameStart.Run();

            race = CareerManager.Get.LatestSelectedRace;
            Assert.Equal(RaceDefinition.RaceTrackStatus.Completed, race.GetRallyTrackStatus(race.raceTracks[0].trackPathDefinition));
        }

        /// <summary>Bought and unlocked locally, as a career reward or a remote unlock does it (the
        /// remote branch also counts store stats).</summary>
        [Fact]
        public void ABoughtCarAndItsEquippedPartComeBack()
        {
            GameStart.Run();
            var preset = CarPresetsManager.Get.presets.Single(p => p.GetLocalSaveKey() == "rally01-a");
            var part = CarSetupsManager.Get.resources.RuntimeCarParts.Single(p => p.name == "Rally01-Bonnet-01");
            preset.Purchase(true, true, false);
            part.Purchase(true, true, false);
            preset.Equip(part);

            GameStart.Run();

            preset = CarPresetsManager.Get.presets.Single(p => p.GetLocalSaveKey() == "rally01-a");
            part = CarSetupsManager.Get.resources.RuntimeCarParts.Single(p => p.name == "Rally01-Bonnet-01");
            Assert.True(preset.Status.isUnlocked);
            Assert.True(preset.Status.isPurchased);
            Assert.True(part.IsPurchased);
            Assert.Equal(new[] { "Rally01-Bonnet-01", "Rally01-Spoiler-03" }, preset.equippedParts.Select(p => p.name));
        }

        [Fact]
        public void ARemovedPresetStartsAfreshAtTheNextStart()
        {
            GameStart.Run();
            var preset = CarPresetsManager.Get.presets.Single(p => p.GetLocalSaveKey() == "rally01-a");
            preset.Purchase(true, true, false);
            CarPresetsManager.Get.RemovePreset(preset);

            GameStart.Run();

            preset = CarPresetsManager.Get.presets.Single(p => p.GetLocalSaveKey() == "rally01-a");
            Assert.False(preset.Status.isPurchased);
        }

        [Fact]
        public void MoneyAddedComesBack()
        {
            GameStart.Run();
            EconomyManager.Get.AddMoney(250);

            GameStart.Run();

            Assert.Equal(250, EconomyManager.Get.Money);
        }

        [Fact]
        public void ATracksBestTimeSavedAtQuitComesBack()
        {
            GameStart.Run();
            BiomesManager.Get.SelectedTrack.SetBestTime(62.5f, false);
            GameStart.Quit();

            GameStart.Run();

            Assert.Equal(62.5f, BiomesManager.Get.SelectedTrack.BestTimeNormal);
        }
    }
}
