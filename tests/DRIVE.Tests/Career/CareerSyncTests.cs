/*
 * Checks which copy of a team's career a new start keeps when both the local save and the server's
 * user data hold one. Each test writes two copies that differ in the first track's status and in
 * age, restarts the game, and reads the status the running career ends with. Saved builds each
 * copy from the live team and then restores the live status, so building copies leaves the running
 * career as it was.
 */
using System;
using DRIVE.Managers;
using DRIVE.PlayFab.Utils;
using DRIVE.SaveSystem;
using DRIVE.SaveSystem.Data;
using DRIVE.Tests.Online;
using DRIVE.UI.Windows.Career.Definitions;
using PlayFab.StandIn;
using UnityEngine.StandIn;
using Xunit;

namespace DRIVE.Tests.Career
{
    /// <summary>A team's career is saved locally and on the server; at a start the copy saved
    /// last wins.</summary>
    public class CareerSyncTests : OnlineTest
    {
        private const string SaveKey = "career_data_team01";

        private static RaceDefinition Race => CareerManager.Get.RuntimeTeams[0].raceClasses[0].races[0];

        private static RaceDefinition.RaceTrackStatus Status => Race.GetRallyTrackStatus(Race.raceTracks[0].trackPathDefinition);

        /// <summary>The team's career as the game saves it, with the first track at this status,
        /// saved this long ago.</summary>
        private static CareerData Saved(RaceDefinition.RaceTrackStatus status, TimeSpan ago)
        {
            var before = Status;
            Race.UpdateTrackStatus(Race.raceTracks[0].trackPathDefinition, status);
            // The timestamp is the current time moved back by ago, as UTC file time, so a smaller
            // ago gives the newer copy: one minute ago beats one hour ago.
            var data = new CareerData(CareerManager.Get.RuntimeTeams[0]) { timestamp = DateTime.Now.Subtract(ago).ToFileTimeUtc() };
            var copy = data.ToJsonCompress().FromJsonDecompress<CareerData>();
            Race.UpdateTrackStatus(Race.raceTracks[0].trackPathDefinition, before);
            return copy;
        }

        /// <summary>
        /// Quits and starts again, logged in, so the start-up choice between the two copies runs; a
        /// few frames pass before the test reads the result.
        /// </summary>
        private static void NextStart()
        {
            GameStart.Quit();
            Start();
            LogIn();
            EngineLoop.RunFrames(5);
        }

        [Fact]
        public void ANewerCareerOnTheServerWinsOverAnOlderLocalSave()
        {
            Start();
            LogIn();
            // The server copy is Completed and one minute old; the local copy is NotCompleted and
            // one hour old, so the server's copy is the newer.
            PlayFabBackend.Accounts[0].UserData[SaveKey] = Saved(RaceDefinition.RaceTrackStatus.Completed, TimeSpan.FromMinutes(1)).ToJsonCompress();
            new SaveLoadService().SaveCompressed(Saved(RaceDefinition.RaceTrackStatus.NotCompleted, TimeSpan.FromHours(1)), SaveKey);

            NextStart();

            Assert.Equal(RaceDefinition.RaceTrackStatus.Completed, Status);
            // The newer copy also replaces the local save, not only the running career.
            Assert.Equal(RaceDefinition.RaceTrackStatus.Completed, new SaveLoadService().LoadCompressed<CareerData>(SaveKey)
                .rallyData[Race.name].racesData[Race.raceTracks[0].trackPathDefinition.name].status);
        }

        [Fact]
        public void ANewerLocalSaveWinsOverAnOlderCareerOnTheServer()
        {
            Start();
            LogIn();
            // The ages are swapped: the server's NotCompleted copy is an hour old and the local
            // Completed copy a minute old.
            PlayFabBackend.Accounts[0].UserData[SaveKey] = Saved(RaceDefinition.RaceTrackStatus.NotCompleted, TimeSpan.FromHours(1)).ToJsonCompress();
            new SaveLoadService().SaveCompressed(Saved(RaceDefinition.RaceTrackStatus.Completed, TimeSpan.FromMinutes(1)), SaveKey);

            NextStart();

            Assert.Equal(RaceDefinition.RaceTrackStatus.Completed, Status);
        }
    }
}
