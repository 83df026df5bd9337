/*
 * Draws a single track's page from its RacePageDetails. Init stores the details, and UpdatePage
 * refreshes the data and pushes it into the title, copilot, reward, leaderboard, drive, map and
 * details elements. Navigation is then set from the page index. Availability and completion decide
 * which element takes selection, and SetAvailable redraws the page after making it available.
 */
using System;
using DRIVE.CarSetups.Core;
using DRIVE.UI.Windows.Career.Definitions;
using DRIVE.UI.Windows.Career.Logbook.Controllers;
using DRIVE.UI.Windows.Career.Logbook.Pages.Data;
using DRIVE.Utils;
using DRIVE.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.UI.Windows.Career.Logbook.Pages.Controllers
{
    public class RacePageController : PageController
    {
        [SerializeField] private TrackMapController trackMapController;
        [SerializeField] private TrackDetailsController trackDetailsController;
        [SerializeField] private TrackCarRewardController trackCarRewardController;
        [SerializeField] private TrackCarPartRewardController trackCarPartRewardController;
        [SerializeField] private TrackCopilotExpressionController trackCopilotExpressionController;
        [SerializeField] private TrackLeaderboardController trackLeaderboardController;
        [SerializeField] private TrackDriveController trackDriveController;
        [SerializeField] private TrackTitleController trackTitleController;

        public RacePageDetails racePageDetails;
        public bool RaceCompleted => racePageDetails.completed;
        public bool RaceAvailable => racePageDetails.available;

        public void Init(PageDetails pageDetails, int maxPageCount)
        {
	        // The as cast yields null for details of any other type, so callers must pass a
	        // RacePageDetails.
	        Init(pageDetails as RacePageDetails, maxPageCount);
        }
        
        public void Init(RacePageDetails pageDetails, int maxPageCount)
        {
	        racePageDetails = pageDetails;
	        UpdatePage();
	        // pageIndex is copied after the redraw and before UpdateNavigation, which reads it.
	        pageIndex = pageDetails.pageIndex;
	        UpdateNavigation(maxPageCount);
        }
        
        public override void UpdatePage()
        {
	        // This runs before the try, so its exceptions are not caught below.
	        racePageDetails.UpdateData();
	        
	        // A null reference thrown by any element update is logged, and the updates after it in
	        // this block are skipped. The background logo is still set.
	        try
	        {
		        trackTitleController.UpdateElement(racePageDetails);
		        trackCopilotExpressionController.UpdateElement(racePageDetails);
		        
		        // A car setup reward shows the car reward element, and every other reward type
		        // shows the car part element instead. Only the shown element is updated.
		        if (racePageDetails.raceTrack.reward.type == RaceReward.RaceRewardType.CarSetup)
		        {
			        trackCarPartRewardController.gameObject.SetActive(false);
			        trackCarRewardController.gameObject.SetActive(true);
			        trackCarRewardController.UpdateElement(racePageDetails);
		        }
		        else
		        {
			        trackCarPartRewardController.gameObject.SetActive(true);
			        trackCarRewardController.gameObject.SetActive(false);
			        trackCarPartRewardController.UpdateElement(racePageDetails);
		        }
		        
		        trackLeaderboardController.UpdateElement(racePageDetails);
		        trackDriveController.UpdateElement(racePageDetails);
		        trackMapController.UpdateElement(racePageDetails);
		        trackDetailsController.UpdateElement(racePageDetails);
	        }
	        catch (NullReferenceException e)
	        {
		        Debug.LogError(e);
	        }
	        
	        backgroundTeamLogoImage.sprite = racePageDetails.team.teamLogoColor;
        }
        
        public void SetAvailable()
        {
	        // Only available is set here; completed is recomputed by UpdatePage.
	        racePageDetails.available = true;
	        UpdatePage();
        }
        
        public override ClassType GetRaceClassType()
        {
	        return racePageDetails.raceClass.classType;
        }

        public override Selectable GetSelectableElement()
        {
	        // An open, unfinished race offers the drive button, a completed one offers its
	        // leaderboard, and otherwise nothing is offered.
	        if (RaceAvailable && !RaceCompleted)
		        return trackDriveController.GetSelectableElement();
	        
	        return RaceCompleted ? trackLeaderboardController.GetSelectableElement() : null;
        }

        private bool IsRaceDetailsNotNull()
        {
	        return racePageDetails != null;
        }
    }
}
