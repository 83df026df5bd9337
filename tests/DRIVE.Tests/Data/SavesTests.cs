/*
 * Checks that saved state survives a restart: SaveLoadService round-trips CareerData through
 * compressed storage, a preset removed from the presets manager comes back unpurchased, and a
 * track's best time saved at quit is read back. The last two tests call GameStart.Run twice over
 * the same persistentDataPath, so the second run is the game's next start reading what the first
 * wrote.
 */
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
        /// <summary>
        /// A minimal career: Race01 with one completed Track01; built fresh per call so the
        /// expected copy is separate from the saved one.
        /// </summary>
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
        public void SaveLoadServiceRoundTripsCompressedJson()
        {
            // Used on its own, without booting the game.
            var service = new SaveLoadService();

            service.SaveCompressed(CompletedRace(), "career");
            var loaded = service.LoadCompressed<CareerData>("career");

            Assert.Equal(42, loaded.timestamp);
            Assert.True(CareerData.IsEqual(CompletedRace(), loaded));
        }

        [Fact]
        public void ARemovedPresetStartsAfreshAtTheNextStart()
        {
            GameStart.Run();
            var preset = CarPresetsManager.Get.presets.Single(p => p.GetLocalSaveKey() == "rally01-a");
            // Bought first, so the check after the restart shows the removal discarded the
            // purchase, not that it was never bought.
            preset.Purchase(true, true, false);
            CarPresetsManager.Get.RemovePreset(preset);

            GameStart.Run();

            preset = CarPresetsManager.Get.presets.Single(p => p.GetLocalSaveKey() == "rally01-a");
            Assert.False(preset.Status.isPurchased);
        }

        [Fact]
        public void ATracksBestTimeSavedAtQuitComesBack()
        {
            GameStart.Run();
            BiomesManager.Get.SelectedTrack.SetBestTime(62.5f, false);
            // The test relies on the quit to write the best time before the next start reads it.
            GameStart.Quit();

            GameStart.Run();

            Assert.Equal(62.5f, BiomesManager.Get.SelectedTrack.BestTimeNormal);
        }
    }
}
