/*
 * Checks the logbook's completed pages through the buttons a player presses. Reward cards unlock
 * their car or part and open its unlock window, leaderboard cards list entries by rank, the photo
 * card opens its popup, and the summary pages show cover texts and the player's places. Each test
 * first marks the first class's race completed while in the main menu, optionally with a
 * three-driver leaderboard per track, and then opens the logbook so its pages are drawn from that
 * state. Pages are found by side and index, such as LeftPage-0 for the first track, LeftPage-2 for
 * the race summary and RightPage-3 for the class summary. Each page turn is finished with
 * EndPageTurn.
 */
using System.Collections.Generic;
using System.Linq;
using DRIVE.Managers;
using DRIVE.SaveSystem.Data;
using DRIVE.Start;
using DRIVE.UI.Windows;
using DRIVE.UI.Windows.Career;
using DRIVE.UI.Windows.Career.Definitions;
using DRIVE.UI.Windows.Career.Logbook;
using DRIVE.UI.Windows.Career.Logbook.Pages.Controllers;
using DRIVE.UI.Windows.Career.Logbook.Pages.Data;
using DRIVE.UI.Windows.FinalScreen;
using TMPro;
using UnityEngine.StandIn;
using Xunit;

namespace DRIVE.Tests.Career
{
    /// <summary>The cards of the logbook's completed pages: rewards, leaderboards and photos.</summary>
    public class LogbookCardsTests : EngineTest
    {
        public LogbookCardsTests()
        {
            // Unlocking a car and completing a championship count Steam stats, and the game quits
            // outside Steam.
            CareerSteps.ToMainMenu("Driver");
        }

        /// <summary>
        /// The first race of the given class in the first team.
        /// </summary>
        private static RaceDefinition Race(int classIndex) => CareerManager.Get.RuntimeTeams[0].raceClasses[classIndex].races[0];

        /// <summary>Completes the race's tracks, each with a leaderboard as a race's summary stores
        /// it when a time is given: the player and two rivals, the player stored first.</summary>
        private static void Complete(RaceDefinition race, float playerTime = 0)
        {
            foreach (var track in race.raceTracks.Select(t => t.trackPathDefinition))
            {
                race.UpdateTrackStatus(track, RaceDefinition.RaceTrackStatus.Completed);
                // Without a positive playerTime, the track is only marked Completed and its saved
                // leaderboard is left as it is.
                if (playerTime <= 0) continue;
                // The times are Rival2 59, the player the given time (60 in these tests) and
                // Rival1 61, so the player ranks second. The entries are stored out of rank order,
                // so the pages must sort them.
                race.saveData.racesData[track.name].leaderboardEntries = new List<LeaderboardEntryData>
                {
                    new LeaderboardEntryData { id = 9999, playerName = "Driver", time = playerTime, isPlayerRecord = true },
                    new LeaderboardEntryData { id = 1, playerName = "Rival1", time = 61f },
                    new LeaderboardEntryData { id = 2, playerName = "Rival2", time = 59f },
                };
            }
        }

        /// <summary>Opens the logbook and turns back to its first spread.</summary>
        private static void OpenLogbookAtTheStart()
        {
            CareerSteps.ToTeamChoice();
            CareerSteps.ToLogbook();
            // Turns back one spread at a time until the left page is page 0. Each press needs its
            // turn ended before Spread reports the new pages.
            while (CareerSteps.Spread.Item1 > 0)
            {
                GameStart.Press($"LeftPage-{CareerSteps.Spread.Item1}/prevButton");
                CareerSteps.EndPageTurn();
            }
        }

        private static string Text(string path) => Boot.Find(path).GetComponent<TMP_Text>().text;

        /// <summary>
        /// Gives each row as its position text joined to its driver name, such as "1.Rival2", in
        /// the order the popup's container holds the rows.
        /// </summary>
        private static string[] Rows(string popup) => Boot.Find(popup + "/entriesContainer").GetComponentsInChildren<FinalScreenRecordElement>()
            .Select(e => e.transform.Find("positionText").GetComponent<TMP_Text>().text + e.transform.Find("driverNameText").GetComponent<TMP_Text>().text)
            .ToArray();

        [Fact]
        public void ACarRewardCardUnlocksTheCarAndShowsItsUnlockWindow()
        {
            // Completed without times, since only the reward's state is checked.
            Complete(Race(0));
            OpenLogbookAtTheStart();
            var preset = CarPresetsManager.Get.presets.Single(p => p.GetLocalSaveKey() == "rally01-a");
            Assert.False(preset.Status.isUnlocked);

            // The first track's car reward card: one press both unlocks the car and opens its
            // window.
            GameStart.Press("LeftPage-0/trackCarRewardController/rewardButton");

            Assert.True(CarUnlockWindow.Get.Visible);
            Assert.True(preset.Status.isUnlocked);
        }

        [Fact]
        public void TheTrackLeaderboardListsItsEntriesInRankOrder()
        {
            Complete(Race(0), 60f);
            OpenLogbookAtTheStart();

            GameStart.Press("LeftPage-0/trackLeaderboardController/leaderboardButton");

            Assert.True(LeaderboardPopup.Get.Visible);
            // Ranked by time: Rival2 59, Driver 60, Rival1 61.
            Assert.Equal(new[] { "1.Rival2", "2.Driver", "3.Rival1" }, Rows("LeaderboardPopup"));
        }

        [Fact]
        public void APartRewardCardUnlocksThePartAndShowsItsUnlockWindow()
        {
            Complete(Race(0));
            OpenLogbookAtTheStart();
            // The second track's reward is a part, and its card is on the right page of the first
            // spread.
            var part = Race(0).raceTracks[1].reward.carPartDefinition;
            Assert.False(part.IsPurchased);

            GameStart.Press("RightPage-1/trackCarPartRewardController/rewardButton");

            Assert.True(CarPartUnlockWindow.Get.Visible);
            Assert.True(part.IsPurchased);
        }

        [Fact]
        public void TheRallyLeaderboardListsItsTotalsInRankOrderAndThePhotoOpens()
        {
            Complete(Race(0), 60f);
            OpenLogbookAtTheStart();
            // The race's summary is on the next spread, as LeftPage-2.
            GameStart.Press("RightPage-1/nextButton");
            CareerSteps.EndPageTurn();

            GameStart.Press("LeftPage-2/raceLeaderboardController/leaderboardButton");

            Assert.True(LeaderboardPopup.Get.Visible);
            // The rally totals over the two tracks are Rival2 118, Driver 120 and Rival1 122, so
            // the order matches a single track's.
            Assert.Equal(new[] { "1.Rival2", "2.Driver", "3.Rival1" }, Rows("LeaderboardPopup"));
            GameStart.Press("LeaderboardPopup/backButton");
            Assert.False(LeaderboardPopup.Get.Visible);

            GameStart.Press("LeftPage-2/racePhotoController/viewPhotoButton");

            Assert.True(ViewPhotoPopup.Get.Visible);
        }

        /// <summary>The class's summary page, each time it is drawn: a magazine cover with one of the
        /// magazine titles, and a title with its own subtitle, each pair in turn.</summary>
        [Fact]
        public void TheClassCoverShowsATitleWithItsSubtitle()
        {
            Complete(Race(0));
            CareerSteps.ToTeamChoice();
            CareerSteps.ToLogbook();
            // One turn back from the spread the logbook opens at brings the class summary page,
            // RightPage-3, into view.
            GameStart.Press($"LeftPage-{CareerSteps.Spread.Item1}/prevButton");
            CareerSteps.EndPageTurn();
            var page = Boot.Find("RightPage-3").GetComponent<ClassSummaryPageController>();
            string Cover(string text) => Boot.Find("RightPage-3/magazineController/" + text).GetComponent<TMP_Text>().text;

            // Redraws the page twenty times and keeps the distinct texts. Every title drawn must
            // belong to the allowed set, and both titles must appear.
            var covers = Enumerable.Range(0, 20).Select(_ =>
            {
                page.UpdatePage();
                return (Cover("magazineTitle"), (Cover("classSummaryTitle"), Cover("classSummarySubtitle")));
            }).ToList();

            Assert.Equal(new[] { "Kings of the Gravel", "The Class Is Yours" }, covers.Select(c => c.Item1).Distinct().OrderBy(t => t));
            // Titles and subtitles come in fixed pairs: a subtitle never shows under the other
            // title.
            Assert.Equal(new[] { ("Clean sweep", "Not a second lost on any stage"), ("Down to the wire", "The last stage decided it") },
                covers.Select(c => c.Item2).Distinct().OrderBy(c => c.Item1));
        }

        /// <summary>The race's summary page places the player on each track by time, as the
        /// track's page does, whatever order the race stored the entries in. Each track's page
        /// shows a co-driver note from the table.</summary>
        [Fact]
        public void TheSummaryPagePlacesThePlayerOnEachTrackAsTheTrackPageDoes()
        {
            Complete(Race(0), 60f);
            OpenLogbookAtTheStart();
            var pages = Boot.Find("CareerRacesWindow/pagesController").GetComponent<LogbookPagesController>().pageDetails;

            // In pageDetails, index 0 is the first track's page and index 2 the race's summary.
            // With 60 against 59 and 61, the player places second on both tracks.
            Assert.Equal(2, ((RacePageDetails)pages[0]).position);
            Assert.Equal(new[] { 2, 2 }, ((RacePageSummaryDetails)pages[2]).trackPositions);
            var notes = new[] { "Brake early, the gravel is loose in the bends.", "Keep left over the crests, the road drops right." };
            // Either line of the co-driver table is accepted on each track's page.
            Assert.Contains(Text("LeftPage-0/trackCopilotExpressionController/copilotText"), notes);
            Assert.Contains(Text("RightPage-1/trackCopilotExpressionController/copilotText"), notes);
        }
    }
}
