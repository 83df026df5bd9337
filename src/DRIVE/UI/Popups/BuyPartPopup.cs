/*
 * Shows a confirmation popup for buying one car part and reports whether the purchase went
 * through. Flow stores the part, fills the title, body, logos and class doodle from it, then runs
 * an event loop until that loop ends, hides, and returns isUpdated. The buy button raises a
 * private BuyPartEvent, whose handler checks EconomyManager money against the part price; on
 * success it purchases the part, deducts the price, sets isUpdated and cancels the loop. The
 * cancel button raises a GoBackEvent instead.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using DRIVE.CarSetups.Core;
using DRIVE.CarSetups.Definitions;
using DRIVE.CarSetups.Presets;
using DRIVE.Managers;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.UI.Core;
using DRIVE.Utils;
using DRIVE.Utils.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

namespace DRIVE.UI.Popups {
    public class BuyPartPopup : ScreenSingleton<BuyPartPopup, VoidC> {
        [SerializeField] private Button buyPartButton;
        [SerializeField] private Button cancelButton;
        [SerializeField] private TMP_Text bodyText;
        [SerializeField] private TMP_Text titleText;
        [SerializeField] private Image carLogoImage;
        [SerializeField] private Image partTypeLogoImage;
        [SerializeField] private Transform doodleContainer;

        private PresetConfig currentPresetConfig;
        /// <summary>
        /// Set by Flow before UpdatePopupContent and the buy handler run, since both read it.
        /// </summary>
        private CarPartDefinition currentCarPartDefinition;
        /// <summary>
        /// Result returned by Flow; true only after a successful purchase in the current run.
        /// </summary>
        private bool isUpdated;

        private LocalizedString titleString;
        private LocalizedString descriptionString;


        private void Awake() {
            Insta.Init(this);
            InitializeButtons();
        }
        


        #region BUTTONS


        private void InitializeButtons() {
            // The button only raises the event; the money check and purchase happen in the
            // BuyPartEvent handler added in InitializeHandlers.
            buyPartButton.onClick.AddListener(() => { controller.RaiseEvent(new BuyPartEvent()); });
            cancelButton.onClick.AddListener(() => controller.RaiseEvent(new GoBackEvent()));
        }


        #endregion


        #region SETUP


        public async UniTask<bool> Flow(CarPartDefinition carPartDefinition, PresetConfig presetConfig) {
            // Reset first so a purchase from an earlier Flow call is not reported again.
            isUpdated = false;
            Show();

            currentPresetConfig = presetConfig;
            currentCarPartDefinition = carPartDefinition;
            // Must follow the field assignments because it reads currentCarPartDefinition.
            UpdatePopupContent();
            
            // START EVENT LOOP
            var eventLoop = new EventLoop("Buy Part Popup", this);
            InitializeHandlers(eventLoop);
            // Waits here until the loop is cancelled, for example by the successful purchase
            // handler.
            await controller.RunLoop(eventLoop);

            Hide();
            return isUpdated;
        }

        private void UpdatePopupContent() {
            // The key is built from the part type's string form, so a type written as X looks up
            // "car.part.X".
            var partTypeString = titleString.GetString("car.part." + currentCarPartDefinition.carPartType);
            titleText.text = string.Format(titleString.GetString("popup.title.buyNewPart"), partTypeString);
            // Placeholders are {0} part type text, {1} car name, {2} price.
            bodyText.text = string.Format(descriptionString.GetString("popup.description.buyNewPart"), partTypeString, currentCarPartDefinition.CarSetup.carName, currentCarPartDefinition.price);
            carLogoImage.sprite = currentCarPartDefinition.CarSetup.icon;
            // If no entry matches the part type, the null-conditional leaves the sprite null.
            partTypeLogoImage.sprite = CarSetupsManager.Get.carPartTypes.FirstOrDefault(p => p.carPartType == currentCarPartDefinition.carPartType)?.icon;
            UpdateClassDoodle(currentCarPartDefinition.classType);
        }
        
        private void UpdateClassDoodle(ClassType classType) {
            // Walks children backwards so remaining indices stay valid when DestroyImmediate
            // removes each child at once.
            for (int i = doodleContainer.childCount - 1; i >= 0; i--) {
                Transform child = doodleContainer.GetChild(i);
                // Destroy is deferred at play time; outside play mode Unity needs
                // DestroyImmediate.
                if (Application.isPlaying) {
                    Destroy(child.gameObject);
                } else {
                    DestroyImmediate(child.gameObject);
                }
            }

            // When no class definition or no prefab exists, the container is left empty.
            var classDef = CarSetupsManager.Get.resources.classDefinitions.FirstOrDefault(c => c.classType == classType);
            if (classDef != null) {
                if (classDef.doodlePrefab != null) {
                    var doodleInst = Instantiate(classDef.doodlePrefab, doodleContainer);
                    doodleInst.SetColor(classDef.accentColor);
                }
            }
        }
        

        #endregion


        protected override void InitializeHandlers(EventLoop eventLoop) {
            base.InitializeHandlers(eventLoop);

            eventLoop.AddHandler<BuyPartEvent>(async e => {
                // Money equal to the price is enough; with 500 money and a price of 800 nothing is
                // bought and the loop keeps the popup open.
                if (EconomyManager.Get.Money >= currentCarPartDefinition.price) {
                    currentCarPartDefinition.Purchase(true, true, true);
                    EconomyManager.Get.AddMoney(-currentCarPartDefinition.price);
                    isUpdated = true;
                    controller.CancelLoop(eventLoop);
                } else {
                    isUpdated = false;
                }
            });
        }


        #region EVENTS


        private class BuyPartEvent : IEvent { }


        #endregion
    }
}
