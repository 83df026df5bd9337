/*
 * Posts a time to the selected track's leaderboard for the car's class through
 * LeaderboardsService, against a PlayFabBackend that OnlineTest empties for each test, and reads
 * the board back. An upload needs the run's replay file, which RecordReplay writes under the
 * persistent data path, named by the class's save key. Without that file nothing reaches the
 * leaderboard entries or the uploads. StatId and TrackId build the board's keys from the selected
 * biome and track.
 */
using System.IO;
using System.Linq;
using DRIVE.CarSetups.Core;
using DRIVE.Managers;
using DRIVE.PlayFab.Core;
using DRIVE.PlayFab.Services.Leaderboards;
using PlayFab.StandIn;
using UnityEngine;
using Xunit;

namespace DRIVE.Tests.Online
{
    /// <summary>Times posted to the track's leaderboard of the car's class and read back.</summary>
    public class LeaderboardTests : OnlineTest
    {
        private static LeaderboardsService Leaderboards => PFService.Get<LeaderboardsService>();

        /// <summary>The selected track's stat id, "biome.track.score".</summary>
        private static string StatId => $"{BiomesManager.Get.SelectedBiome.biomeCountryKey}.{TrackId}.score";

        private static string TrackId => BiomesManager.Get.SelectedTrack.SelectedTrackDefinition.id;

        /// <summary>The replay of the run, where the race leaves it for the selected car.</summary>
        private static void RecordReplay(ClassType classType)
        {
            // Two bytes are enough for the upload to go through; the test later checks the catalog
            // item the upload made, not the bytes.
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "replays", PFService.GetSaveKey(classType) + ".replay"), new byte[] { 7, 7 });
        }

        [Fact]
        public void AnUploadedTimeIsRankedOnItsClassLeaderboard()
        {
            var rival = PlayFabBackend.CreateAccount(displayName: "Rival");
            Start("Driver");
            LogIn();
            var preset = CarPresetsManager.Get.SelectedPreset;
            // The rival holds a faster d time, 61000 against the uploaded 65000, and an a-class
            // time that must not appear on the D board.
            PlayFabBackend.PostScore(rival.PlayFabId, "d", StatId, TrackId, 61000);
            PlayFabBackend.PostScore(rival.PlayFabId, "a", StatId, TrackId, 30000);
            RecordReplay(preset.classType);

            Assert.True(Await(() => Leaderboards.UploadLeaderboardData(65000, preset)));
            var board = Await(() => Leaderboards.GetTrackClassLeaderboards(ClassType.D));

            // The lower score ranks first: 61000 is at position 1 and 65000 at 2, and the a-class
            // 30000 is absent.
            Assert.Equal(new[] { "Rival", "Driver" }, board.Select(e => e.PlayerName));
            Assert.Equal(new[] { 1, 2 }, board.Select(e => e.Position));
            Assert.Equal(new[] { 61000, 65000 }, board.Select(e => e.Score));
            var own = board[1];
            // The entry is keyed by the player's d character; Accounts.Last() is the Driver
            // account, which was created at login after the rival's.
            Assert.Equal(PlayFabBackend.Accounts.Last().CharacterIdOf("d"), own.StatId);
            Assert.Equal("rally01", own.Data.CarName);
            // The entry's data points at the uploaded replay through the backend's only catalog
            // item.
            Assert.Equal(PlayFabBackend.CatalogItems.Single().Id, own.Data.ugcFileId);
        }

        /// <summary>Without the run's replay file nothing is posted.</summary>
        [Fact]
        public void NoTimeIsPostedWithoutItsReplay()
        {
            Start();
            LogIn();

            // The upload returns false and adds neither a leaderboard entry nor an upload.
            Assert.False(Await(() => Leaderboards.UploadLeaderboardData(65000, CarPresetsManager.Get.SelectedPreset)));
            Assert.Empty(PlayFabBackend.LeaderboardEntries);
            Assert.Empty(PlayFabBackend.Uploads);
        }
    }
}
