/*
 * Drives one tile in a car part picker. UpdateElement records the car preset and the part, then
 * sets the logo, overlays, status label, class doodle and scale tween, and rewires the click
 * handler. A click asks to equip an owned part, opens a buy popup, or opens an explanatory popup
 * when money or class falls short. The flags are computed before the status text because
 * UpdateStatusText reads them.
 */
using System;
using System.Linq;
using TMPro;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using DRIVE.CarSetups.Core;
using DRIVE.CarSetups.Definitions;
using DRIVE.CarSetups.Presets;
using DRIVE.Managers;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.Utils;
using DRIVE.Utils.Extensions;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

namespace DRIVE.UI.Elements {
    public class CarPartSelectorElement : MonoBehaviour {
        [SerializeField] private Image               brandLogo;
        [SerializeField] private Button              button;
        [SerializeField] private GameObject          selectedContent;
        [SerializeField] private GameObject          lockedContent;
        [SerializeField] private GameObject          notAvailableContent;
        [SerializeField] private GameObject          equippedContent;
        [SerializeField] private Transform           classDoodleContainer;
        [SerializeField] private TMP_Text            statusText;
        [SerializeField] private Color               normalTextColor;
        [SerializeField] private Color               lockedTextColor;
        [SerializeField] private Color               unavailableTextColor;

        private                  PresetConfig      currentCarPresetConfig;
        private                  RectTransform     parentRectTransform;
        private                  bool              isSelected, isEquipped, isPurchased, isUnlocked, isEquippable;
        private                  LocalizedString   statusLocalizedString;

        public CarPartDefinition Part { get; private set; }

        [InstaBind] private Controller controller;

        private void Awake() {
            Insta.Init(this);
            parentRectTransform = transform.parent.GetComponent<RectTransform>();
        }

        public void UpdateElement(PresetConfig carPresetConfig, CarPartDefinition carPartDefinition, CarPartDefinition selectedPart, CarPartDefinition equippedPart) {
            currentCarPresetConfig = carPresetConfig;
            Part       = carPartDefinition;

            brandLogo.sprite = carPartDefinition.brandIcon;
            UpdateSelectionInfo(selectedPart, equippedPart);

            UpdateStatusText();

            UpdateClassDoodle(Part.classType);

            // A selected tile grows to 1.2 over 0.25 s and forces the parent layout to rebuild
            // every tween frame, so siblings reflow as it grows. Other tiles return to scale 1.
            if (selectedPart.ID.Equals(carPartDefinition.ID))
                transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.25f).OnUpdate(UpdateParentLayoutGroup).SetEase(Ease.OutSine);
            else
                transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.OutSine);

            // Clearing first leaves exactly one click handler after repeated updates.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(HandleElementClick);
        }

        private void UpdateSelectionInfo (CarPartDefinition selectedPart, CarPartDefinition equippedPart) {
            isSelected   = Part.ID.Equals(selectedPart.ID);
            isEquipped   = Part.ID.Equals(equippedPart.ID);

            isPurchased  = Part.IsPurchased;
            isEquippable = Part.IsEquippable;
            isUnlocked   = Part.IsUnlocked;

            selectedContent.SetActive(isSelected);

            // Compares enum order. For example, a part of class value 3 on a car of value 1 shows
            // only the not-available overlay, with neither the equipped nor the locked overlay.
            var levelCanEquip = (int)Part.classType <= (int)currentCarPresetConfig.classType;
            // The equipped badge needs the part to be both bought and currently equipped. The
            // selected highlight ignores class.
            equippedContent.SetActive(levelCanEquip && isPurchased && isEquipped);
            lockedContent.SetActive(levelCanEquip && !isPurchased);
            notAvailableContent.SetActive(!levelCanEquip);
        }

        private void UpdateStatusText() {
            // Label priority is equipped, then owned, then price.
            if (isEquipped) {
                statusText.text  = statusLocalizedString.GetString("button.equipped");
                statusText.color = normalTextColor;
            }
            else if (isPurchased) {
                statusText.text  = statusLocalizedString.GetString("button.owned");
                statusText.color = normalTextColor;
            }
            else {
                if (Part.IsPurchasable) {
                    // The interpolated string puts a literal dollar sign before the price, so 500
                    // shows as $500.
                    statusText.text  = $"${Part.price}";
                    statusText.color = normalTextColor;
                }
                else {
                    statusText.text  = $"${Part.price}";
                    // An unpurchasable part still shows its price. The label uses the unavailable
                    // colour when the car's class is below the part's, and the locked colour
                    // otherwise.
                    statusText.color = 
                        currentCarPresetConfig.classType < Part.classType ? unavailableTextColor : lockedTextColor;
                }
            }
        }

        private void HandleElementClick() {
            if (Part.IsPurchased && Part.IsEquippable)
                controller.RaiseEvent(new Windows.CustomizeCarWindow.SelectCarPartEvent(currentCarPresetConfig, this));
            else if ((int)Part.classType <= (int)CarPresetsManager.Get.PreviewPreset.classType) {
                // Equal money is enough: money 500 against price 500 opens the buy popup.
                if (EconomyManager.Get.Money >= Part.price)
                    controller.RaiseEvent(new OpenBuyPartPopupEvent(currentCarPresetConfig, Part));
                else {
                    var title = statusLocalizedString.GetString("popup.title.outOfMoney");
                    var message = statusLocalizedString.GetString("popup.description.outOfMoney");

                    controller.RaiseEvent(new OpenGenericPopupEvent(title, message));
                }
            }
            else {
                var title = statusLocalizedString.GetString("popup.title.lowClass");
                var messageFormat = statusLocalizedString.GetString("popup.description.lowClass");
                var partClassString = CarSetupsManager.Get.ClassTypeToString(Part.classType);
                var currentClassString = 
                    CarSetupsManager.Get.ClassTypeToString(currentCarPresetConfig.classType);
                
                // The format placeholders get the part type, then the part's class text, then the
                // car's class text.
                var message = string.Format(messageFormat, Part.carPartType, partClassString, currentClassString);
                controller.RaiseEvent(new OpenGenericPopupEvent(title, message));
            }
        }

        private void UpdateClassDoodle(ClassType classType) {
            // Clears old doodles from the last index down. Outside play mode DestroyImmediate is
            // used, since Destroy is not allowed in edit mode. Going backwards keeps the indices
            // valid as children vanish immediately.
            for (var i = classDoodleContainer.childCount - 1; i >= 0; i--)
            {
                var child = classDoodleContainer.GetChild(i);
                if (Application.isPlaying)
                    Destroy(child.gameObject);
                else
                    DestroyImmediate(child.gameObject);
            }

            // Uses the first class definition matching the part's class. If there is none, or it
            // has no prefab, the container stays empty.
            var definition = CarSetupsManager.Get.resources.classDefinitions.FirstOrDefault(c => c.classType == classType);
            if (definition != null && definition.doodlePrefab != null) {
                var doodleInstance = Instantiate(definition.doodlePrefab, classDoodleContainer);
                doodleInstance.SetColor(definition.accentColor);
            }
        }

        private void UpdateParentLayoutGroup() {
            LayoutRebuilder.ForceRebuildLayoutImmediate(parentRectTransform);
        }
    }
}
