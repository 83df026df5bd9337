using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRIVE.Managers;
using DRIVE.PlayFab.Core;
using DRIVE.PlayFab.Services.Leaderboards;
using DRIVE.PlayFab.Services.Replays;
using DRIVE.Rally.Car;
using DRIVE.Tests.Online;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace DRIVE.Tests.Race
{
    /// <summary>Ghost replays: a run recorded, kept when best, sent to the game's server with its
    /// time, and raced against on another player's machine as a ghost.</summary>
    public class GhostTests : OnlineTest
    {
        private static ReplaysService Replays => PFService.Get<ReplaysService>();

        /// <summary>The player's machine, started and logged in, with the race scene loaded and the
        /// ghost looked for, as the stage loading does.</summary>
        private static RaceScene Machine(string player)
        {
            Start(player);
            LogIn();
            var race = RaceScene.Build();
            EngineLoop.Run(() => Replays.TryToLoadGhostReplayInBackground());
            Assert.True(EngineLoop.RunUntil(() => Replays.replayDownloadTask.Task.Status != Cysharp.Threading.Tasks.UniTaskStatus.Pending, 600));
            return race;
        }

        /// <summary>The race summary's end of the recording: kept when it is the best time.</summary>
        private static void Finish(RaceScene race, bool best, float seconds)
            => EngineLoop.Run(() => race.Car.GetComponent<PlayerCarRecorder>().StopRecording(best, seconds));

        private static string KeptReplay => Path.Combine(Application.persistentDataPath, "replays",
            PFService.GetSaveKey(CarPresetsManager.Get.SelectedPreset.classType) + ".replay");

        [Fact]
        public void ARivalsBestRunComesBackAsTheGhostOnAnotherMachine()
        {
            // The rival drives 60 waypoints from the start; the intro started the recording.
            var race = Machine("Rival");
            race.Run(race.Track());
            race.DriveAlong(0, 60);
            var path = race.TrackPath.WayPoints.Take(61).Select(w => w.position - Vector3.up * 0.5f).ToList();
            Finish(race, true, 61f);
            var kept = File.ReadAllBytes(KeptReplay);

            // A slower run later is not kept.
            race.Run(race.Track());
            race.DriveAlong(0, 10);
            Finish(race, false, 75f);
            Assert.Equal(kept, File.ReadAllBytes(KeptReplay));

            Assert.True(Await(() => PFService.Get<LeaderboardsService>().UploadLeaderboardData(61000, CarPresetsManager.Get.SelectedPreset)));
            GameStart.Quit();
            Directory.Delete(Application.persistentDataPath, true);

            // The driver's race: the ghost follows the rival's path.
            race = Machine("Driver");
            Assert.True(Replays.replayDownloadTask.Task.GetAwaiter().GetResult());
            race.Run(race.Track());
            var ghost = Object.FindObjectOfType<GhostCarPlayback>();
            var seen = new List<Vector3>();
            while (ghost.gameObject.activeSelf && seen.Count < 2000)
            {
                EngineLoop.Frame();
                seen.Add(ghost.transform.position);
            }

            Assert.All(new[] { 0, 20, 40, 60 }, i => Assert.Contains(seen, p => Vector3.Distance(p, path[i]) < 0.01f));
            Assert.Equal(path[60], seen[^1]);
        }
    }
}
