/*
 * A one-time popup for the team selection tutorial. Flow shows it only while a PlayerPrefs flag is
 * unset, runs the controller's event loop, and hides the popup when the loop returns; the close
 * button raises a GoBackEvent.
 */
using Cysharp.Threading.Tasks;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.UI.Core;
using DRIVE.Utils;
using DRIVE.Utils.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

namespace DRIVE.UI.Popups
{
    public class TutorialChooseTeamPopup : ScreenSingleton<TutorialChooseTeamPopup, VoidC>
    { 
        [SerializeField] private Button closeButton;
        
        private LocalizedString titleString;
        private LocalizedString descriptionString;

        void Awake()
        {
            Insta.Init(this);
            InitializeButtons();
        }
        
        private void InitializeButtons()
        {
            closeButton.onClick.AddListener(() =>
            {
                controller.RaiseEvent(new GoBackEvent());
            });
        }

        public async UniTask Flow()
        {
            if (PlayerPrefs.GetInt("tutorial.chooseTeam.shown", 0) != 0)
                return;
            // The flag is stored before the popup is shown, so it counts as seen even if the loop
            // never finishes normally.
            PlayerPrefs.SetInt("tutorial.chooseTeam.shown", 1);
            
            Show();

            EventLoop eventLoop = new EventLoop("Tutorial Choose Team Popup", this);
            InitializeHandlers(eventLoop);
            await controller.RunLoop(eventLoop);
            
            // Hide the page
            Hide();
        }

        
    }
}
