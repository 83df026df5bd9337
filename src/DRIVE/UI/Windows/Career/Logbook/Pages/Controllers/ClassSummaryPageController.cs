/*
 * Fills a class summary page from its details. Init stores the details, redraws the title,
 * magazine, photo, contract logo and background from them, then takes the page index and sets up
 * the flip buttons. The contract block is shown only once the class is completed, and only then is
 * the photo offered as the selectable element.
 */
using DRIVE.CarSetups.Core;
using DRIVE.UI.Windows.Career.Logbook.Controllers;
using DRIVE.UI.Windows.Career.Logbook.Pages.Data;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.UI.Windows.Career.Logbook.Pages.Controllers
{
    public class ClassSummaryPageController : PageController
    {
        [SerializeField] private TrackTitleController trackTitleController;
        [SerializeField] private Image contractTeamLogoImage;
        [SerializeField] private GameObject contractContainer;
        [SerializeField] private MagazineController magazineController;
        [SerializeField] private RacePhotoController photoController;
        
        public ClassSummaryPageDetails racesPageDetails;
        public bool ClassCompleted => racesPageDetails.completed;
        
        public void Init(ClassSummaryPageDetails pageDetails, int maxPageCount)
        {
	        // UpdatePage must follow this assignment. UpdateNavigation needs pageIndex set first,
	        // since it picks the side and the buttons from it.
	        racesPageDetails = pageDetails;
	        UpdatePage();
	        pageIndex = pageDetails.pageIndex;
	        UpdateNavigation(maxPageCount);
        }
        
        public override void UpdatePage()
        {
	        // Refreshes the title, note and completed flag before any element reads them.
	        racesPageDetails.UpdateData();
	        
	        contractContainer.SetActive(ClassCompleted);
	        contractTeamLogoImage.sprite = racesPageDetails.team.teamLogo;
	        trackTitleController.UpdateElement(racesPageDetails);
	        magazineController.UpdateElement(racesPageDetails);
	        photoController.UpdateElement(racesPageDetails);
	        
	        backgroundTeamLogoImage.sprite = racesPageDetails.team.teamLogoColor;
        }
        
        public override ClassType GetRaceClassType()
        {
	        return racesPageDetails.raceClass.classType;
        }

        public override Selectable GetSelectableElement()
        {
	        // Returns null while the class is not completed, so no element of this page takes
	        // selection.
	        return racesPageDetails.completed ? photoController.GetSelectableElement() : null;
        }
    }
}
