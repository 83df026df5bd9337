using System.Collections.Generic;
using System.Linq;
using DRIVE.CarSetups.Core;
using DRIVE.Managers;
using DRIVE.PlayFab.Core;
using DRIVE.PlayFab.Services.Authentication;
using DRIVE.SaveSystem;
using DRIVE.SaveSystem.Data;
using DRIVE.UI.Windows.Career.Definitions;
using UnityEngine.StandIn;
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
            var preset = CarPresetsManager.Get.presets.Single(p => p.classType == ClassType.A);
            var part = CarSetupsManager.Get.resources.RuntimeCarParts.Single(p => p.classType == ClassType.D);
            preset.Purchase(true, true, false);
            part.Purchase(true, true, false);
            preset.Equip(part);

            GameStart.Run();

            preset = CarPresetsManager.Get.presets.Single(p => p.classType == ClassType.A);
            part = CarSetupsManager.Get.resources.RuntimeCarParts.Single(p => p.classType == ClassType.D);
            Assert.True(preset.Status.isUnlocked);
            Assert.True(preset.Status.isPurchased);
            Assert.True(part.IsPurchased);
            Assert.Equal(new[] { part }, preset.equippedParts);
        }

        [Fact]
        public void ARemovedPresetStartsAfreshAtTheNextStart()
        {
            GameStart.Run();
            var preset = CarPresetsManager.Get.presets.Single(p => p.classType == ClassType.A);
            preset.Purchase(true, true, false);
            CarPresetsManager.Get.RemovePreset(preset);

            GameStart.Run();

            preset = CarPresetsManager.Get.presets.Single(p => p.classType == ClassType.A);
            Assert.False(preset.Status.isPurchased);
        }

        /// <summary>Kept on the server too: the next start's login reads it back.</summary>
        [Fact]
        public void MoneyAddedComesBack()
        {
            GameStart.Run();
            EconomyManager.Get.AddMoney(250);

            GameStart.Run();
            Assert.True(EngineLoop.RunUntil(() => PFService.Get<AuthService>().IsLoggedIn));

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
