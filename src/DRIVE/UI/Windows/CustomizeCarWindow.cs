/*
 * Drives the car customization screen: Flow shows the window, builds one selector per part of the
 * current car setup and part type, then runs an event loop until the loop ends. Button clicks
 * become events, and their handlers change selectedPart and equippedPart, equip parts on the
 * presets, open buy or info popups, and call UpdateWindow to refresh the selectors, the car
 * preview and the bottom button. Browsing equips a part on the preset at once, so when the loop
 * ends Flow re-equips the last confirmed part unless the browsed part is a purchased, unlocked,
 * allowed and equipped one. Part lists are built in several places with the same filter and class
 * ordering, and selector indexes depend on that shared order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using DRIVE.CarSetups.Core;
using DRIVE.CarSetups.Definitions;
using DRIVE.CarSetups.Presets;
using DRIVE.Managers;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.StoreSDKWrapper;
using DRIVE.StoreSDKWrapper.Core;
using DRIVE.UI.Elements;
using DRIVE.UI.Popups;
using DRIVE.UI.Core;
using DRIVE.Utils;
using DRIVE.Utils.Extensions;
using DRIVE.Utils.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DRIVE.UI.Windows
{
    public class CustomizeCarWindow : ScreenSingleton<CustomizeCarWindow, VoidC>
    {
        [SerializeField] private Button nextPartTypeButton = default;
        [SerializeField] private Button prevPartTypeButton = default;
        [SerializeField] private Image partTypeLogoImage = default;
        [SerializeField] private Button nextPartButton = default;
        [SerializeField] private Button prevPartButton = default;
        [SerializeField] private RectTransform partsContainer = default;
        [SerializeField] private CarPartSelectorElement partSelectorElementPrefab = default;
        [SerializeField] private ScrollRect scrollRect = default;
        
        [Space]
        [SerializeField] private Window3DElementsAnimator elements3DAnimator = default;
        
        /// <summary>
        /// Assigned from CarPresetsManager's SelectedPreset at the start of each Flow, and preview
        /// equips go through it.
        /// </summary>
        private PresetConfig currentCarPresetConfig = default;
        private CarPartTypeDefinition currentCarPartTypeDefinition = default;
        /// <summary>
        /// selectedPart is the part being browsed, which need not be owned; equippedPart is the
        /// part last confirmed for the current part type, which Flow and HandleChangePartType put
        /// back.
        /// </summary>
        private CarPartDefinition selectedPart = default;
        private CarPartDefinition equippedPart = default;
        /// <summary>
        /// Built in the same order as the filtered, class-sorted part list, so an index into that
        /// list is also an index into this one.
        /// </summary>
        private List<CarPartSelectorElement> partsSelectors = new List<CarPartSelectorElement>();
        private CarPartSelectorElement currentPartSelector = default;
        private global::UnityEngine.Localization.LocalizedString actionLocalizedString = default;
        private bool isUpdated = default;

        private void Awake()
        {
            Insta.Init(this);
            elements3DAnimator.Hide();
            InitializeButtons();
        }

        private void InitializeButtons()
        {
            // The buttons only raise events carrying a step of +1 or -1, and the handlers added in
            // InitializeHandlers do the work inside the event loop.
            nextPartButton.onClick.AddListener(() => controller.RaiseEvent(new PreviewCarPartEvent(1)));
            prevPartButton.onClick.AddListener(() => controller.RaiseEvent(new PreviewCarPartEvent(-1)));

            nextPartTypeButton.onClick.AddListener(() => controller.RaiseEvent(new ChangePartTypeEvent(1)));
            prevPartTypeButton.onClick.AddListener(() => controller.RaiseEvent(new ChangePartTypeEvent(-1)));
        }

        public async UniTask<bool> Flow()
        {
            EventLoop eventLoop = new EventLoop("Customize Car Window", this);
            EventSystem.current.SetSelectedGameObject(null);
            isUpdated = false;
            elements3DAnimator.Show();

            Show();
            currentCarPresetConfig = CarPresetsManager.Get.SelectedPreset;
            // Setting the last type first makes the next call, with the first type, differ from it
            // when there are at least two types, so InitializeCarParts rebuilds the selectors
            // instead of taking its early return.
            currentCarPartTypeDefinition = CarSetupsManager.Get.carPartTypes[CarSetupsManager.Get.carPartTypes.Count - 1];
            InitializeCarParts(CarSetupsManager.Get.carPartTypes[0]);
            InitializeHandlers(eventLoop);
            UpdateWindow();
            await controller.RunLoop(eventLoop);


            // Undoes a browsing preview by re-equipping the confirmed part on both presets
            // whenever the browsed part could not have been kept as it is.
            if (!selectedPart.IsPurchased ||
                !selectedPart.IsUnlocked ||
                selectedPart.classType > currentCarPresetConfig.classType ||
                selectedPart.ID != equippedPart.ID)
            {
                CarPresetsManager.Get.SelectedPreset.Equip(equippedPart);
                CarPresetsManager.Get.PreviewPreset.Equip(equippedPart);
            }

            elements3DAnimator.Hide();
            Hide();
            return isUpdated;
        }

        protected override void InitializeHandlers(EventLoop eventLoop)
        {
            base.InitializeHandlers(eventLoop);
            eventLoop.AddHandler<SelectCarPartEvent>(HandleSelectCarPart);
            eventLoop.AddHandler<PreviewCarPartEvent>(HandlePreviewCarPart);
            eventLoop.AddHandler<ChangePartTypeEvent>(HandleChangePartType);
            eventLoop.AddHandler<OpenBuyPartPopupEvent>(HandleOpenBuyPartPopup);
            eventLoop.AddHandler<OpenGenericPopupEvent>(HandleGenericPopup);
        }

        private async UniTask HandlePreviewCarPart(PreviewCarPartEvent e)
        {
            await UniTask.SwitchToMainThread();

            List<CarPartDefinition> carParts = CarSetupsManager.Get.resources.RuntimeCarParts
                .Where(p => p.CarSetup.ID == currentCarPresetConfig.carSetupDefinition.ID && p.carPartType == currentCarPartTypeDefinition.carPartType)
                .OrderBy(p => p.classType)
                .ToList();

            // Wraps around in both directions: with 4 parts and the selected one at index 0, a
            // step of -1 gives (0 - 1 + 4) % 4 = 3. If selectedPart is missing from the list,
            // IndexOf returns -1 and a +1 step lands on index 0.
            int index = (carParts.IndexOf(selectedPart) + e.index + carParts.Count) % carParts.Count;

            selectedPart = carParts[index];
            // Equipping here gives an immediate preview. Nothing is bought or confirmed, and Flow
            // or HandleChangePartType reverts it.
            currentCarPresetConfig.Equip(selectedPart);
            currentPartSelector = partsSelectors[index];
            
            UpdateWindow();
        }

        private async UniTask HandleChangePartType(ChangePartTypeEvent e)
        {
            // A browsed but unconfirmed part may still be on the preset, so the confirmed part is
            // restored before the type changes.
            if (!currentCarPresetConfig.equippedParts.Contains(equippedPart))
            {
                currentCarPresetConfig.Equip(equippedPart);
            }

            int index = (CarSetupsManager.Get.carPartTypes.IndexOf(currentCarPartTypeDefinition) + e.index + CarSetupsManager.Get.carPartTypes.Count) % CarSetupsManager.Get.carPartTypes.Count;

            InitializeCarParts(CarSetupsManager.Get.carPartTypes[index]);

            // First throws if no selector's part is equipped on the preset. Queuing the select
            // event runs the new type's equipped part through HandleSelectCarPart like a user
            // choice.
            CarPartSelectorElement cpse = partsSelectors.First(p => currentCarPresetConfig.equippedParts.Contains(p.Part));
            controller.EnqueueEvent(new SelectCarPartEvent(currentCarPresetConfig, cpse));
        }
        
        private async UniTask HandleOpenBuyPartPopup(OpenBuyPartPopupEvent e)
        {
            await BuyPartPopup.Get.Flow(e.carPartDefinition, e.carPresetConfig);
            UpdateWindow();
        }
        
        private async UniTask HandleGenericPopup(OpenGenericPopupEvent e)
        {
            await GenericPopup.Get.Flow(e.title, e.description, null, false);
            UpdateWindow();
        }

        private async UniTask HandleSelectCarPart(SelectCarPartEvent e)
        {
            // Only purchased parts become selected and equipped, and they are equipped on both
            // presets. For any other part the window is only refreshed.
            if (e.selectorElement.Part.IsPurchased)
            {
                selectedPart = e.selectorElement.Part;
                equippedPart = e.selectorElement.Part;
                
                CarPresetsManager.Get.SelectedPreset.Equip(selectedPart);
                CarPresetsManager.Get.PreviewPreset.Equip(selectedPart);
                
                StoreManager.Get.IncrementStatValue(StatsConfigs.CarCustomized, 1);
            }

            UpdateWindow();
            
        }

        private void InitializeCarParts(CarPartTypeDefinition selectedCarPartTypeDefinition)
        {
            // Same type: no rebuild, only the preview camera is aimed at that type's view.
            if (currentCarPartTypeDefinition == selectedCarPartTypeDefinition)
            {
                CarPreviewRenderManager.Get.CustomUpdateLookAt(currentCarPartTypeDefinition.previewType, true);
                return;
            }
            
            foreach (CarPartSelectorElement cpse in partsSelectors)
            {
                Destroy(cpse.gameObject);
            }
            partsSelectors.Clear();
            
            currentCarPartTypeDefinition = selectedCarPartTypeDefinition;
            // FirstOrDefault yields null when the preset has no part of this type, and later code
            // reads members of selectedPart and equippedPart.
            selectedPart = currentCarPresetConfig.equippedParts.FirstOrDefault(p => p.carPartType == currentCarPartTypeDefinition.carPartType);
            equippedPart = selectedPart;

            List<CarPartDefinition> carParts = CarSetupsManager.Get.resources.RuntimeCarParts
                .Where(p => p.CarSetup.ID == currentCarPresetConfig.carSetupDefinition.ID && p.carPartType == currentCarPartTypeDefinition.carPartType)
                .OrderBy(p => p.classType)
                .ToList();
            
            partsSelectors = carParts.Select(part =>
            {
                CarPartSelectorElement cpse = Instantiate(partSelectorElementPrefab, partsContainer);
                cpse.UpdateElement(currentCarPresetConfig, part, selectedPart, equippedPart);
                return cpse;
            }).ToList();

            // Throws if none of the new selectors holds a part equipped on the preset.
            currentPartSelector = partsSelectors.First(p => currentCarPresetConfig.equippedParts.Contains(p.Part));
            
            // If the button shares partsContainer with the selectors, this keeps it after the
            // newly instantiated ones.
            nextPartTypeButton.transform.SetAsLastSibling();
            CarPreviewRenderManager.Get.CustomUpdateLookAt(currentCarPartTypeDefinition.previewType, true);
        }

        private void UpdateWindow()
        {
            RefreshBarsVisibility();
            UpdatePartsSelector();
            UpdateCarPreview();
            UpdateButtons();
        }

        private void UpdatePartsSelector()
        {
            List<CarPartDefinition> carParts = CarSetupsManager.Get.resources.RuntimeCarParts
                .Where(p => p.CarSetup.ID == currentCarPresetConfig.carSetupDefinition.ID && p.carPartType == currentCarPartTypeDefinition.carPartType)
                .OrderBy(p => p.classType)
                .ToList();

            // Walks the freshly built list and indexes partsSelectors with the same i, so both
            // must have the same count and order.
            for (int i = 0; i < carParts.Count; i++)
            {
                CarPartDefinition part = carParts[i];
                partsSelectors[i].UpdateElement(CarPresetsManager.Get.SelectedPreset, part, selectedPart, equippedPart);
            }

            partTypeLogoImage.sprite = currentCarPartTypeDefinition.icon;
            
            // Moves UI focus to the current selector, then scrolls it into view.
            EventSystem.current.SetSelectedGameObject(currentPartSelector.gameObject);
            AutoScrollRect();
        }

        private void UpdateButtons()
        {
            bool isEquipped = selectedPart.ID.Equals(equippedPart.ID);
            bool isPurchased = selectedPart.IsPurchased;
            bool isUnlocked = selectedPart.IsUnlocked;

            // Class is checked first: a part above the car's class only opens an explanation
            // popup. Otherwise an unpurchased part offers buying or an out-of-money popup, an
            // equipped part gets a button that does nothing, and any other owned part gets an
            // equip button.
            if (selectedPart.classType <= currentCarPresetConfig.classType)
            {
                if (!isPurchased)
                {
                    // Equal money is enough: with 800 money and a price of 800 the buy popup
                    // opens, while with 799 the out-of-money popup opens.
                    if (EconomyManager.Get.Money >= selectedPart.price)
                    {
                        BottomBar.southButton.Init(() => controller.RaiseEvent(new OpenBuyPartPopupEvent(currentCarPresetConfig, selectedPart)), $"${selectedPart.price}");
                        return;
                    }

                    // The popup shows its text as given, so it receives translated text.
                    BottomBar.southButton.Init(() => controller.RaiseEvent(new OpenGenericPopupEvent(actionLocalizedString.GetString("popup.title.outOfMoney"), actionLocalizedString.GetString("popup.description.outOfMoney"))), $"${selectedPart.price}");
                    return;
                }

                if (isEquipped)
                {
                    BottomBar.southButton.Init(() => { }, "button.equipped", true);
                    return;
                }

                BottomBar.southButton.Init(() => controller.RaiseEvent(new SelectCarPartEvent(currentCarPresetConfig, currentPartSelector)), "button.equip", true);
            }
            else
            {
                string lowClassTitleString = actionLocalizedString.GetString("popup.title.lowClass");
                string lowClassDescriptionUnformatted = actionLocalizedString.GetString("popup.description.lowClass");

                string lowClassRequiredPartTypeString = CarSetupsManager.Get.ClassTypeToString(selectedPart.classType);
                string lowClassCurrentPartLevelString = CarSetupsManager.Get.ClassTypeToString(currentCarPresetConfig.classType);

                // Placeholders {0}, {1} and {2} receive the part type, the part's class text and
                // the car's class text.
                string description = string.Format(lowClassDescriptionUnformatted, selectedPart.carPartType, lowClassRequiredPartTypeString, lowClassCurrentPartLevelString);

                BottomBar.southButton.Init(() => controller.RaiseEvent(new OpenGenericPopupEvent(lowClassTitleString, description)), "button.high.class", true);
            }
        }

        /// <summary>
        /// async void: UpdateWindow does not wait for the car to finish loading, and the next
        /// refresh can start another load before this one completes.
        /// </summary>
        private async void UpdateCarPreview()
        {
            await CarPreviewRenderManager.Get.CarVisualController.Load(currentCarPresetConfig);
        }

        private void AutoScrollRect()
        {
            RectTransform target = currentPartSelector.gameObject.GetComponent<RectTransform>();
            Vector2 snapToPositionToBringChildIntoView = GetSnapToPositionToBringChildIntoView(target);
            // Tweens the content's local X to the target over 0.2 seconds instead of jumping.
            scrollRect.content.DOLocalMoveX(snapToPositionToBringChildIntoView.x, 0.2f);
        }
        
        private Vector2 GetSnapToPositionToBringChildIntoView(RectTransform child)
        {
            // Forces layout to run, so selectors instantiated this frame have real positions
            // before they are read.
            Canvas.ForceUpdateCanvases();
            Vector2 viewportLocalPosition = scrollRect.viewport.localPosition;
            Vector2 childLocalPosition = child.localPosition;
            // Target X is the negative of the child's offset, clamped to [-hidden width, 0].
            // Example: content 1000 wide and viewport 400 wide give 600 hidden; a child at 700
            // gives -700, which clamps to -600, and a child at 100 gives -100.
            float scrollToX = 0 - (viewportLocalPosition.x + childLocalPosition.x);
            float hiddenContentSizeX = scrollRect.content.rect.width - scrollRect.viewport.rect.width;

            float percentageX = scrollToX;

            if (scrollToX > 0)
            {
                percentageX = 0;
            }
            else if (scrollToX < -hiddenContentSizeX)
            {
                percentageX = -hiddenContentSizeX;
            }
            
            return new Vector2(percentageX, 0);
        }
        
        /// <summary>
        /// index is a step through the sorted part list, +1 or -1 from the buttons.
        /// </summary>
        private class PreviewCarPartEvent : IEvent
        {
            public readonly int index;

            public PreviewCarPartEvent(int i)
            {
                index = i;
            }
        }
        
        /// <summary>
        /// index is a step through the part types, +1 or -1 from the buttons, wrapped around by
        /// HandleChangePartType.
        /// </summary>
        private class ChangePartTypeEvent : IEvent
        {
            public readonly int index;

            public ChangePartTypeEvent(int i)
            {
                index = i;
            }
        }


        /// <summary>
        /// Raised by the equip button and queued by HandleChangePartType. HandleSelectCarPart reads
        /// only the selector element.
        /// </summary>
        public class SelectCarPartEvent : IEvent
        {
            public readonly PresetConfig carPresetConfig;
            public readonly CarPartSelectorElement selectorElement;

            public SelectCarPartEvent(PresetConfig selectedCarPresetConfig, CarPartSelectorElement source)
            {
                carPresetConfig = selectedCarPresetConfig;
                selectorElement = source;
            }
        }
    }
}
