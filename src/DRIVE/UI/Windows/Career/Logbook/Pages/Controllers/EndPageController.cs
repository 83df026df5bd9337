/*
 * Draws the end page the same way as the class summary page, but without the magazine. Init stores
 * the end page details, redraws the title, photo, contract logo and background from them, then
 * applies the page index to navigation. The contract block and the selectable photo depend on the
 * completed flag.
 */
using DRIVE.CarSetups.Core;
using DRIVE.UI.Windows.Career.Logbook.Controllers;
using DRIVE.UI.Windows.Career.Logbook.Pages.Data;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.UI.Windows.Career.Logbook.Pages.Controllers
{
    public class EndPageController : PageController
    {
        [SerializeField] private TrackTitleController trackTitleController;
        [SerializeField] private Image contractTeamLogoImage;
        [SerializeField] private GameObject contractContainer;
        [SerializeField] private RacePhotoController photoController;
        
        public EndPageDetails racesPageDetails;
        public bool ClassCompleted => racesPageDetails.completed;
        
        public void Init(EndPageDetails pageDetails, int maxPageCount)
        {
	        racesPageDetails = pageDetails;
	        UpdatePage();
	        pageIndex = pageDetails.pageIndex;
	        UpdateNavigation(maxPageCount);
        }
        
        public override void UpdatePage()
        {
	        // Recomputes completed before ClassCompleted is read for the contract block.
	        racesPageDetails.UpdateData();
	        
	        contractContainer.SetActive(ClassCompleted);
	        contractTeamLogoImage.sprite = racesPageDetails.team.teamLogo;
	        trackTitleController.UpdateElement(racesPageDetails);
	        photoController.UpdateElement(racesPageDetails);
	        
	        backgroundTeamLogoImage.sprite = racesPageDetails.team.teamLogoColor;
        }
        
        public override ClassType GetRaceClassType()
        {
	        return racesPageDetails.raceClass.classType;
        }

        public override Selectable GetSelectableElement()
        {
	        // Returns null until the race is completed.
	        return racesPageDetails.completed ? photoController.GetSelectableElement() : null;
        }
    }
}
