/*
 * Shows a race's summary page from RacePageSummaryDetails. Init stores the details, redraws the
 * title, copilot expression, race leaderboard, photo and background, then applies the page index
 * to navigation. Selection goes to the leaderboard only once the whole race is completed.
 */
using DRIVE.CarSetups.Core;
using DRIVE.UI.Windows.Career.Logbook.Controllers;
using DRIVE.UI.Windows.Career.Logbook.Pages.Data;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.UI.Windows.Career.Logbook.Pages.Controllers
{
    public class RaceSummaryPageController : PageController
    {
        [SerializeField] private TrackTitleController trackTitleController;
        [SerializeField] private TrackCopilotExpressionController trackCopilotExpressionController;
        [SerializeField] private RaceLeaderboardController raceLeaderboardController;
        [SerializeField] private RacePhotoController racePhotoController;
        
        public RacePageSummaryDetails racesPageDetails;
        
        public bool RaceCompleted => racesPageDetails.completed;
        
        public void Init(RacePageSummaryDetails details, int maxPageCount)
        {
	        racesPageDetails = details;
	        UpdatePage();
	        // The index is taken from the details after the redraw, just before UpdateNavigation
	        // reads it.
	        pageIndex = details.pageIndex;
	        UpdateNavigation(maxPageCount);
        }
        
        public override void UpdatePage()
        {
	        // Refreshes the total time, per-track positions and completion before the elements
	        // read them.
	        racesPageDetails.UpdateData();
	        
	        trackTitleController.UpdateElement(racesPageDetails);
	        trackCopilotExpressionController.UpdateElement(racesPageDetails);
	        raceLeaderboardController.UpdateElement(racesPageDetails);
	        racePhotoController.UpdateElement(racesPageDetails);
	        
	        backgroundTeamLogoImage.sprite = racesPageDetails.team.teamLogoColor;
        }
        
        public override ClassType GetRaceClassType()
        {
	        return racesPageDetails.raceClass.classType;
        }

        public override Selectable GetSelectableElement()
        {
	        return RaceCompleted ? raceLeaderboardController.GetSelectableElement() : null;
        }
    }
}
