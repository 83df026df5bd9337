using System.IO;
using System.Linq;
using DRIVE.Managers;
using DRIVE.PlayFab.Core;
using DRIVE.PlayFab.Services.Cache;
using DRIVE.PlayFab.Services.Leaderboards;
using DRIVE.PlayFab.Services.Replays;
using PlayFab.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace DRIVE.Tests.Online
{
    /// <summary>Replays uploaded with a time and downloaded as the ghost of a race.</summary>
    public class ReplayTests : OnlineTest
    {
        private static readonly byte[] RivalsRun = { 1, 2, 3, 250, 0, 42 };

        private static ReplaysService Replays => PFService.Get<ReplaysService>();

        private static string StatId => $"{BiomesManager.Get.SelectedBiome.biomeCountryKey}.{TrackId}.score";

        private static string TrackId => BiomesManager.Get.SelectedTrack.SelectedTrackDefinition.id;

        /// <summary>The other player posts a time with its replay on their own machine.</summary>
        private static void RivalPostsATime()
        {
            Start("Rival");
            LogIn();
            var preset = CarPresetsManager.Get.SelectedPreset;
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "replays", PFService.GetSaveKey(preset.classType) + ".replay"), RivalsRun);
            Assert.True(Await(() => PFService.Get<LeaderboardsService>().UploadLeaderboardData(61000, preset)));
            GameStart.Quit();
            Directory.Delete(Application.persistentDataPath, true);
        }

        /// <summary>As the loading window starts it before a race; true when a ghost is there.</summary>
        private static bool LoadGhost()
        {
            EngineLoop.Run(() => Replays.TryToLoadGhostReplayInBackground());
            return Await(async () => await Replays.replayDownloadTask.Task);
        }

        /// <summary>The downloaded ghost is kept in the cache, which the next start reads back.</summary>
        [Fact]
        public void ADownloadedGhostIsCachedForTheNextStart()
        {
            RivalPostsATime();
            var rivalsCharacter = PlayFabBackend.Accounts.Single().CharacterIdOf("d");
            Start("Driver");
            LogIn();
            Assert.True(LoadGhost());

            Start("Driver");
            LogIn();

            var cache = PFService.Get<CacheService>();
            Assert.True(cache.Replays.Has(rivalsCharacter));
            Assert.Equal(RivalsRun, File.ReadAllBytes(cache.Replays.Get(rivalsCharacter).replayFilePath));
        }

        /// <summary>A leaderboard entry whose replay the server does not hold: the download fails,
        /// there is no other replay, and the race starts without a ghost.</summary>
        [Fact]
        public void AFailedDownloadLeavesTheRaceWithoutAGhost()
        {
            var rival = PlayFabBackend.CreateAccount(displayName: "Rival");
            Start("Driver");
            LogIn();
            PlayFabBackend.PostScore(rival.PlayFabId, "d", StatId, TrackId, 61000, "{\"ugcFileId\":\"no-such-item\"}");

            Assert.False(LoadGhost());
            Assert.Equal("Rival", Replays.opponentReplayData.leaderboardEntryData.PlayerName);
            Assert.Null(Replays.opponentReplayData.replayFilePath);
        }
    }
}
