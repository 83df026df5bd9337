/*
 * Shows the drive button only on a track that is available and not yet completed, and turns a
 * click into a choose-race event carrying that page's details.
 */
using DG.Tweening;
using DRIVE.Metagame.Core;
using DRIVE.UI.Windows.Career.Logbook.Pages.Data;
using DRIVE.Utils;
using DRIVE.Utils.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.UI.Windows.Career.Logbook.Controllers
{
    public class TrackDriveController : TrackElementController<RacePageDetails>
    {
        [SerializeField] private Button driveButton = null;
        
        
        private RacePageDetails racePageDetails;
        
        [InstaBind] private Metagame.Core.Controller controller;
        
        public override Selectable GetSelectableElement()
        {
            return driveButton;
        }

        private void Awake()
        {
            Insta.Init(this);
            
            // Clearing first leaves this as the button's only runtime listener.
            driveButton.onClick.RemoveAllListeners();
            // The handler reads racePageDetails at click time, so it sends the page stored by the
            // latest UpdateElement, not the one present at Awake.
            driveButton.onClick.AddListener(() =>
                                            {
                                                controller.RaiseEvent(
                                                    new CareerRacesWindow.ChooseRaceEvent(racePageDetails)
                                                    );
                                            }
                                           );
        }

        public override void UpdateElement(RacePageDetails pageDetails)
        {
            racePageDetails = pageDetails;
            // The element is hidden and non-interactable for completed or locked tracks, so only
            // an upcoming track can start a race from here.
            if (!pageDetails.completed && pageDetails.available)
            {
                gameObject.SetActive(true);
                driveButton.interactable = true;
            }
            else
            {
                gameObject.SetActive(false);
                driveButton.interactable = false;
            }
        }
    }
}
