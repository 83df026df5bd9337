/*
 * Shows a confirmation popup for buying a car preset and reports whether a purchase happened. Flow
 * resets the result flag and shows the screen. It stores the preset and fills the title, body,
 * logo and class doodle, then awaits an event loop and hides the screen when the loop returns. The
 * buy button raises BuyCarEvent. Its handler charges the price only when the player has enough
 * money, marks the result and cancels the loop. Without enough money the popup stays open.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using DRIVE.CarSetups.Presets;
using DRIVE.Managers;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.UI.Core;
using DRIVE.UI.Windows.Career.Logbook.Elements;
using DRIVE.Utils;
using DRIVE.Utils.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

namespace DRIVE.UI.Popups
{
    public class BuyCarPopup : ScreenSingleton<BuyCarPopup, VoidC>
    {
        [SerializeField]
        private Button buyCarButton;

        [SerializeField]
        private Button cancelButton;

        [SerializeField]
        private TMP_Text bodyText;

        [SerializeField]
        private TMP_Text titleText;

        [SerializeField]
        private Image carLogoImage;

        [SerializeField]
        private Transform doodleContainer;

        private PresetConfig currentPresetConfig;
        private LocalizedString descriptionString;

        /// <summary>
        /// True only after a successful purchase during the current Flow call. This is the value
        /// Flow returns.
        /// </summary>
        private bool isUpdated;
        private LocalizedString titleString;

        private void Awake()
        {
            Insta.Init(this);
            InitializeButtons();
        }

        private void InitializeButtons()
        {
            buyCarButton.onClick.AddListener(() => { controller.RaiseEvent(new BuyCarEvent()); });
            cancelButton.onClick.AddListener(() => { controller.RaiseEvent(new GoBackEvent()); });
        }

        public async UniTask<bool> Flow(PresetConfig presetConfig)
        {
            // The field outlives each call, so it is cleared first. Otherwise a purchase from an
            // earlier opening would be reported again.
            isUpdated = false;
            Show(true);
            // Kept in a field because the BuyCarEvent handler reads it later to check and charge
            // the price.
            currentPresetConfig = presetConfig;
            UpdatePopupContent();
            var eventLoop = new EventLoop("Buy Car Popup", this);
            InitializeHandlers(eventLoop);
            await controller.RunLoop(eventLoop);
            Hide(true);
            return isUpdated;
        }

        private void UpdatePopupContent()
        {
            titleText.text = titleString.GetString("popup.title.buyNewCar");
            string classString = MonoBehaviourSingleton<CarSetupsManager>.Get.ClassTypeToString(currentPresetConfig.classType);
            // Format arguments are the car name as {0}, the class label as {1} and the price as
            // {2}. The localized text decides which of them appear.
            bodyText.text = string.Format(descriptionString.GetString("popup.description.buyNewCar"), currentPresetConfig.carSetupDefinition.carName, classString, currentPresetConfig.GetPrice());
            carLogoImage.sprite = currentPresetConfig.carSetupDefinition.icon;
            UpdateClassDoodle(currentPresetConfig.classType);
        }
        
        private void UpdateClassDoodle(CarSetups.Core.ClassType classType)
        {
            // Children are removed from the last index down, so the remaining indices stay valid.
            // Outside play mode DestroyImmediate is used, because Destroy is deferred and meant
            // for play mode.
            for (int i = doodleContainer.childCount - 1; i >= 0; i--)
            {
                Transform child = doodleContainer.GetChild(i);
                if (Application.isPlaying)
                {
                    Destroy(child.gameObject);
                }
                else
                {
                    DestroyImmediate(child.gameObject);
                }
            }

            // Takes the first class definition with a matching type. If there is none, or it has
            // no prefab, the container is left empty.
            var classDefinition = MonoBehaviourSingleton<CarSetupsManager>.Get.resources.classDefinitions.FirstOrDefault(c => c.classType == classType);
            if (classDefinition != null && classDefinition.doodlePrefab != null)
            {
                ClassDoodleElement classDoodle = Instantiate(classDefinition.doodlePrefab, doodleContainer);
                classDoodle.SetColor(classDefinition.accentColor);
            }
        }

        protected override void InitializeHandlers(EventLoop eventLoop)
        {
            base.InitializeHandlers(eventLoop);
            eventLoop.AddHandler<BuyCarEvent>(async e =>
            {
                // Money is compared with the price. For example, with money 5000 and price 4000
                // the car is bought and 1000 remains. With money 3000 nothing is charged.
                if (MonoBehaviourSingleton<EconomyManager>.Get.Money >= currentPresetConfig.GetPrice())
                {
                    
                    currentPresetConfig.Purchase(true, true, true);
                    // The price is removed by adding its negative.
                    MonoBehaviourSingleton<EconomyManager>.Get.AddMoney(-currentPresetConfig.GetPrice());
                    isUpdated = true;
                    // Cancelling the loop lets the awaited RunLoop in Flow return, so the popup
                    // hides and Flow returns true.
                    controller.CancelLoop(eventLoop);

                }
                else
                {
                    // The loop is not cancelled here, so the player can still cancel or try again.
                    isUpdated = false;
                }
                
            });
        }

        /// <summary>
        /// Private, so only this popup's buy button can raise it.
        /// </summary>
        private class BuyCarEvent : IEvent
        {
        }
    }
}
