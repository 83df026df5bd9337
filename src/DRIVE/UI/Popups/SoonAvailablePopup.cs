/*
 * A popup telling the player that content is not yet available, with a cancel button and optional
 * developer unlock and purchase buttons. Flow shows the screen, fills in the title and
 * description, shows the unlock buttons only when a preset config is passed, and then awaits the
 * controller's event loop. When that loop returns, Flow hides the screen. Both unlock buttons buy
 * either the car part, when one is given, or the preset; they then go back and queue a car class
 * change.
 */
using Cysharp.Threading.Tasks;
using UnityEngine.Localization;
using DRIVE.Managers;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.UI.Core;
using DRIVE.UI.Windows;
using DRIVE.Utils;
using DRIVE.Utils.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;
using DRIVE.CarSetups.Presets;
using DRIVE.CarSetups.Definitions;

namespace DRIVE.UI.Popups
{

    public class SoonAvailablePopup : ScreenSingleton<SoonAvailablePopup, VoidC>
    { 
        [SerializeField] private Button cancelButton;
        [SerializeField] private TMP_Text titleText;
        [SerializeField] private TMP_Text descriptionText;
        [SerializeField] private Button unlockButton;
        [SerializeField] private Button purchaseButton;
        
        private LocalizedString titleString;
        private LocalizedString descriptionString;

        void Awake()
        {
            Insta.Init(this);
            InitializeButtons();
        }
        
        private void InitializeButtons()
        {
            cancelButton.onClick.AddListener(() =>
            {
                // Cancel only raises GoBackEvent on the controller; hiding is left to Flow after
                // RunLoop returns.
                controller.RaiseEvent(new GoBackEvent());
            });
        }
        
        public async UniTask Flow(string titleLocalizationKey, string descriptionLocalizationKey, PresetConfig presetConfig = null, CarPartDefinition carPartDefinition = null)
        {
            Show();

            EventLoop eventLoop = new EventLoop("Soon Available Popup", this);

            // Updates title and description
            UpdatePopupContent(titleLocalizationKey, descriptionLocalizationKey);
            
            // Shows developers unlock buttons if the preset config is provided
            ShowDevUnlockButtons(presetConfig, carPartDefinition);

            // Initializes events
            InitializeHandlers(eventLoop);
            // Everything after this line runs only once the controller's loop has returned.
            await controller.RunLoop(eventLoop);
            
            // Hide the page
            Hide();
        }

        private void UpdatePopupContent(string titleLocalizationKey, string descriptionLocalizationKey)
        {
            titleText.text = titleString.GetString(titleLocalizationKey);
            descriptionText.text = descriptionString.GetString(descriptionLocalizationKey);
        }
        
        private void ShowDevUnlockButtons(PresetConfig presetConfig, CarPartDefinition carPartDefinition)
        {
            // Only presetConfig decides visibility: a car part passed without a preset keeps both
            // buttons hidden.
            bool showUnlockButtons = presetConfig != null;
            unlockButton.gameObject.SetActive(showUnlockButtons);
            purchaseButton.gameObject.SetActive(showUnlockButtons);
            
            if (showUnlockButtons)
            {
                // Listeners are cleared first, so each Flow call leaves exactly one handler per
                // button, bound to this call's arguments.
                unlockButton.onClick.RemoveAllListeners();
                purchaseButton.onClick.RemoveAllListeners();
                
                unlockButton.onClick.AddListener(() =>
                {
                    // The car part wins when both are given; the preset is used only when no part
                    // is passed.
                    if (!carPartDefinition)
                        presetConfig.Purchase();
                    else
                        carPartDefinition.Purchase();

                    // Going back is raised right away, while the car class change with argument 0
                    // is enqueued on the controller.
                    controller.RaiseEvent(new GoBackEvent());
                    controller.EnqueueEvent(new GarageWindow.ChangeCarClassEvent(0));

                });
                
                purchaseButton.onClick.AddListener(() =>
                {
                    // Makes the same choice as the unlock button, but calls Purchase with purchase
                    // set to true.
                    if (!carPartDefinition)
                        presetConfig.Purchase(purchase: true);
                    else
                        carPartDefinition.Purchase(purchase: true);

                    controller.RaiseEvent(new GoBackEvent());
                    controller.EnqueueEvent(new GarageWindow.ChangeCarClassEvent(0));
                });
            }
        }
        
    }
}
