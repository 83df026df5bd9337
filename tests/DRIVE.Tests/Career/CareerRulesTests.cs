/*
 * Builds a race definition in the test rather than loading one, and checks that the rally's local
 * leaderboard ranks drivers by the sum of their times over all tracks.
 */
using System.Collections.Generic;
using System.Linq;
using DRIVE.SaveSystem.Data;
using DRIVE.UI.Windows.Career.Definitions;
using UnityEngine;
using Xunit;

namespace DRIVE.Tests.Career
{
    /// <summary>The career's rules, on definitions the tests make.</summary>
    public class CareerRulesTests : EngineTest
    {
        /// <summary>Two drivers over a rally of two tracks: the rival wins the first track, the
        /// player the rally.</summary>
        [Fact]
        public void TheRallyLeaderboardRanksTheDriversByTheirTimesSummedOverTheTracks()
        {
            var race = ScriptableObject.CreateInstance<RaceDefinition>();
            // One track's saved result: the player's entry, with id 9999 and flagged as the
            // player's record, and one rival.
            RaceData Track(float player, float rival) => new RaceData
            {
                leaderboardEntries = new List<LeaderboardEntryData>
                {
                    new LeaderboardEntryData { id = 9999, playerName = "Driver", time = player, isPlayerRecord = true },
                    new LeaderboardEntryData { id = 1, playerName = "Rival1", time = rival },
                },
            };
            // On Track01 the rival is faster (50 against 60), and on Track02 the player is (60
            // against 80), so the winner of a track and the winner of the rally differ.
            race.saveData = new RallyData
            {
                racesData = new Dictionary<string, RaceData> { ["Track01"] = Track(60f, 50f), ["Track02"] = Track(60f, 80f) },
            };

            var board = race.GetRaceLocalLeaderboard();

            // Totals are Driver 60 + 60 = 120 and Rival1 50 + 80 = 130. The lower total ranks
            // first, and gap is each total minus the leader's: 0 and 10.
            Assert.Equal(new[] { "Driver", "Rival1" }, board.Select(e => e.playerName));
            Assert.Equal(new[] { 120f, 130f }, board.Select(e => e.GetScore()));
            Assert.Equal(new[] { 0f, 10f }, board.Select(e => e.gap));
        }
    }
}
