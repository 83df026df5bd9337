/*
 * Checks the career logbook through the real UI: the championships tutorial, how the logbook's
 * pages are built from the first team's race classes, and how page turns and class tabs move
 * between spreads. Every test starts at the main menu through the constructor, then walks to the
 * team choice and the logbook via CareerSteps. Team and Pages read live game state, so they are
 * only meaningful after that walk. Spreads are compared as pairs of left and right page indices.
 */
using System.Linq;
using DRIVE.Managers;
using DRIVE.Start;
using DRIVE.UI.Popups;
using DRIVE.UI.Windows;
using DRIVE.UI.Windows.Career;
using DRIVE.UI.Windows.Career.Definitions;
using DRIVE.UI.Windows.Career.Logbook;
using DRIVE.UI.Windows.Career.Logbook.Pages;
using DRIVE.UI.Windows.Career.Logbook.Pages.Data;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace DRIVE.Tests.Career
{
    /// <summary>The logbook of the content's first team: class D (race 1 of two tracks, a car and a
    /// part reward) and class A (race 2 of one track, a part reward).</summary>
    public class LogbookTests : EngineTest
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test starts from the main menu over the
        /// emptied data path that EngineTest prepares.
        /// </summary>
        public LogbookTests()
        {
            CareerSteps.ToMainMenu();
        }

        /// <summary>
        /// Read on every access, so it always reflects the CareerManager of the current start.
        /// </summary>
        private static TeamDefinition Team => CareerManager.Get.RuntimeTeams[0];

        /// <summary>
        /// Found by object path when used, so it only resolves once the races window exists, that
        /// is after the logbook is opened.
        /// </summary>
        private static LogbookPagesController Pages => Boot.Find("CareerRacesWindow/pagesController").GetComponent<LogbookPagesController>();

        [Fact]
        public void TheChampionshipsTutorialGoesThroughItsStepsOnce()
        {
            // Entering the races window from team choice brings up the tutorial before the logbook
            // has a left page, which the null check confirms.
            CareerSteps.ToTeamChoice();
            GameStart.Press("BottomBar/southButton/button");
            Assert.True(TutorialChampionshipsPopup.Get.Visible);
            Assert.False(CareerRacesWindow.Get.GetLeftPage() != null);

            // Step 1's next hides step 1 but keeps the popup open; step 2's next closes the popup
            // and leaves the races window showing.
            GameStart.Press("step1NextButton/button");
            Assert.False(Boot.Find("TutorialChampionshipsPopup/step1").activeSelf);
            Assert.True(TutorialChampionshipsPopup.Get.Visible);
            GameStart.Press("step2NextButton/button");

            Assert.False(TutorialChampionshipsPopup.Get.Visible);
            Assert.True(CareerRacesWindow.Get.Visible);
            // Going back to team choice and entering again checks the tutorial does not return.
            GameStart.Press("TopBar/eastButton/button");
            Assert.True(TeamChooseWindow.Get.Visible);
            GameStart.Press("BottomBar/southButton/button");
            Assert.False(TutorialChampionshipsPopup.Get.Visible);
            Assert.True(CareerRacesWindow.Get.Visible);
        }

        /// <summary>Seven pages: an end page makes the last spread whole. A track's page is titled
        /// with its region.</summary>
        [Fact]
        public void PagesAreBuiltForEachTrackWithRaceAndClassSummariesAndOpenOnTheFirstUncompletedTrack()
        {
            // Completing both tracks of class D's race 1 leaves class A's track as the first
            // uncompleted one, so the logbook should open on spread (4, 5) rather than (0, 1).
            var race1 = Team.raceClasses[0].races[0];
            race1.raceTracks.ForEach(t => race1.UpdateTrackStatus(t.trackPathDefinition, RaceDefinition.RaceTrackStatus.Completed));
            // The statuses are set on the runtime race definitions before the logbook is built, so
            // the page layout sees them.
            CareerSteps.ToTeamChoice();

            CareerSteps.ToLogbook();

            // Indices 0 to 3 are class D's two track pages, its race summary and its class
            // summary; 4 to 6 are class A's single track page, race summary and class summary; 7
            // is the end page.
            Assert.Equal(new[] { typeof(RacePageDetails), typeof(RacePageDetails), typeof(RacePageSummaryDetails), typeof(ClassSummaryPageDetails),
                    typeof(RacePageDetails), typeof(RacePageSummaryDetails), typeof(ClassSummaryPageDetails), typeof(EndPageDetails) },
                Pages.pageDetails.Select(p => p.GetType()));
            // Summary and end pages carry the race of the track pages before them, which is why
            // Race02 runs to the last index.
            Assert.Equal(new[] { "Race01", "Race01", "Race01", "Race01", "Race02", "Race02", "Race02", "Race02" }, Pages.pageDetails.Select(p => p.race.name));
            Assert.Equal((4, 5), CareerSteps.Spread);
            // Index 4 is the left page of spread (4, 5), class A's uncompleted track, so its drive
            // control is shown.
            Assert.True(Boot.Find("LeftPage-4/trackDriveController").activeInHierarchy);
            Assert.Equal("Holzberg RS Rally 1/1", Boot.Find("LeftPage-4/trackTitleController/raceNameText").GetComponent<TMPro.TMP_Text>().text);
        }

        [Fact]
        public void FlippingAndTheClassTabsMoveThroughTheSpreads()
        {
            CareerSteps.ToTeamChoice();
            CareerSteps.ToLogbook();
            // Nothing is completed here, so the logbook opens on the first spread.
            Assert.Equal((0, 1), CareerSteps.Spread);

            // Next on the right page and previous on the left page each move by one spread;
            // EndPageTurn is called after each press before the spread is read.
            GameStart.Press("RightPage-1/nextButton");
            CareerSteps.EndPageTurn();
            Assert.Equal((2, 3), CareerSteps.Spread);
            GameStart.Press("LeftPage-2/prevButton");
            CareerSteps.EndPageTurn();
            Assert.Equal((0, 1), CareerSteps.Spread);

            // A class tab jumps to that class's first spread, (4, 5) for class A, and saves the
            // class key as selectedRaceClass.
            GameStart.Press("CareerRacesWindow/classA/button");
            CareerSteps.EndPageTurn();
            Assert.Equal((4, 5), CareerSteps.Spread);
            Assert.Equal("team01-a", PlayerPrefs.GetString("selectedRaceClass"));
            GameStart.Press("CareerRacesWindow/classD/button");
            CareerSteps.EndPageTurn();
            Assert.Equal((0, 1), CareerSteps.Spread);
            Assert.Equal("team01-d", PlayerPrefs.GetString("selectedRaceClass"));
        }
    }
}
