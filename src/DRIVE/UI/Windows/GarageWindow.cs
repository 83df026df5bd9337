/*
 * Runs the garage screen, where the player browses cars and their classes, buys them, opens
 * customization or starts a quick race. Flow shows the window, builds one selector element per car
 * setup, loads the stored selection, then runs an event loop until it ends. Button clicks raise
 * events, and handlers on that loop change currentCarPresetConfig and redraw the logo, class
 * doodle, 3D preview, selectors and buttons. Only purchased presets are written back to
 * CarPresetsManager as the selected and preview preset, so browsing locked or unpaid cars leaves
 * the stored selection unchanged.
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
using DRIVE.UI.Core;
using DRIVE.UI.Elements;
using DRIVE.UI.Popups;
using DRIVE.UI.Windows.Career.Logbook.Elements;
using DRIVE.Utils;
using DRIVE.Utils.Extensions;
using DRIVE.Utils.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DRIVE.UI.Windows {
    public class GarageWindow : ScreenSingleton<GarageWindow, VoidC> {
        [SerializeField] private Button actionButton;
        [SerializeField] private TMPro.TMP_Text actionButtonText;
        [SerializeField] private Button nextCarButton;
        [SerializeField] private Button prevCarButton;
        [SerializeField] private Button nextCarClassButton;
        [SerializeField] private Button prevCarClassButton;
        [SerializeField] private Button transmissionButton;
        [SerializeField] private CarStatsPanel carStatsPanel;
        [SerializeField] private Image carLogoImage;
        [SerializeField] private RectTransform classDoodleContainer;
        [SerializeField] private RectTransform carSelectorsContainer;
        [SerializeField] private CarSelectorElement carSelectorElementPrefab;
        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] public RawImage carPreviewImage;
        [SerializeField] private Window3DElementsAnimator elements3DAnimator;

        /// <summary>
        /// Index i of this list is drawn from the i-th car setup after ordering by index, so the
        /// two orderings must stay in step.
        /// </summary>
        private List<CarSelectorElement> carSelectors = new List<CarSelectorElement>();


        /// <summary>
        /// The preset on screen; it can be a locked or unpaid car or class, which is then never
        /// written to CarPresetsManager.
        /// </summary>
        public PresetConfig currentCarPresetConfig;

        /// <summary>
        /// Set by UpdateSelectors to the element whose setup matches currentCarPresetConfig;
        /// ChangeCarEvent and the auto-scroll start from it.
        /// </summary>
        private CarSelectorElement currentCarSelectorElement;

        /// <summary>
        /// PlayerPrefs slot holding 0 or 1; the stats panel gets true while it is 0, and a missing
        /// key counts as 0.
        /// </summary>
        private const string CarTransmissionSaveKey = "settings:carTransmission";

        private UnityEngine.Localization.LocalizedString actionLocalizedString;


        /// <summary>
        /// Hides the 3D elements and wires the buttons once, so later Flow runs reuse the same
        /// listeners.
        /// </summary>
        private void Awake() {
            Metagame.Core.Insta.Init(this);
            elements3DAnimator.Hide();
             
            InitializeButtons();
        }

        /// <summary>
        /// The buttons only raise events, and the state changes happen in the handlers registered
        /// on the active event loop.
        /// </summary>
        private void InitializeButtons() {
            nextCarButton.onClick.AddListener(() => {
                controller.RaiseEvent(new ChangeCarEvent(1));
            });

            prevCarButton.onClick.AddListener(() => {
                controller.RaiseEvent(new ChangeCarEvent(-1));
            });

            nextCarClassButton.onClick.AddListener(() => {
                controller.RaiseEvent(new ChangeCarClassEvent(-1));
            });
            
            prevCarClassButton.onClick.AddListener(() => {
                controller.RaiseEvent(new ChangeCarClassEvent(+1));
            });

            transmissionButton.onClick.AddListener(() => {
                controller.RaiseEvent(new ChangeTransmissionEvent());
            });
            actionButton.onClick.AddListener(() => {
                // Checked in this order, so a locked car shows the coming-soon popup even if other
                // status flags are set; if no branch matches, the click does nothing.
                if ( !currentCarPresetConfig.Status.isUnlocked ) {
                    controller.RaiseEvent(new OpenGenericPopupEvent("popup.title.newCarSoon", "popup.description.newCarSoon"));
                    return;
                }

                if ( currentCarPresetConfig.Status.IsPurchasable )
                {
                    controller.RaiseEvent(new OpenBuyCarPopupEvent(currentCarPresetConfig));
                    return;
                }
                
                if ( currentCarPresetConfig.Status.isPurchased ) {
                    controller.RaiseEvent(new OpenCustomizeCarWindowEvent(currentCarPresetConfig));
                    return;
                }
            });
        }


        /// <summary>
        /// Clears UI focus so that UpdateSelectors can later focus the current car's selector.
        /// </summary>
        public async UniTask Flow() {
            EventSystem.current.SetSelectedGameObject(null);
            HomeWindow.Get.UpdateArtController();
            
            Show();
            // Binds the preview texture before LoadCar starts loading the car model into it.
            carPreviewImage.texture = CarPreviewRenderManager.Get.RenderTexture;
            
            InitializeCarSelectorElements();
            LoadCar();
            
            var eventLoop = new EventLoop("Garage Window", this);

            InitializeHandlers(eventLoop);
            
            UpdateButtons();
            // Blocks here until the loop ends; the hiding below runs only after that.
            await controller.RunLoop(eventLoop);

            elements3DAnimator.Hide();
            
            Hide();
        }

        protected override void InitializeHandlers(EventLoop eventLoop) {
            base.InitializeHandlers(eventLoop);

            eventLoop.AddHandler<OpenCustomizeCarWindowEvent>(async _ => {
                // Hides without a transition while the customize window runs, then restores the
                // front camera view and redraws everything, because customizing may have changed
                // the preset.
                Hide(false);
                elements3DAnimator.Hide();
                
                await CustomizeCarWindow.Get.Flow();
                
                Show(false);
                CarPreviewRenderManager.Get.CustomUpdateLookAt(CarPreviewCameraPositionType.Front);
                
                RefreshBarsVisibility();
                UpdateCarPreview();
                UpdateSelectors();
                UpdateButtons();
            });
            
            eventLoop.AddHandler<SelectCarEvent>(async e => {

                // Picking the car already shown acts like pressing the bottom bar's south button,
                // so it runs whatever action UpdateButtons last bound (locked popup, buy, or
                // drive).
                if (currentCarPresetConfig.carSetupID == e.carPresetConfig.carSetupID) {
                    BottomBar.southButton.button.onClick.Invoke();
                } else {
                    currentCarPresetConfig = e.carPresetConfig;

                    // An unpurchased car only becomes the viewed preset; a purchased one is also
                    // marked selected, stored as SelectedPreset, and given a fresh PreviewPreset
                    // built from it.
                    if (currentCarPresetConfig.Status.isPurchased) {
                        e.carPresetConfig.Select(true);
                        CarPresetsManager.Get.SelectedPreset = currentCarPresetConfig;
                        CarPresetsManager.Get.PreviewPreset = new PresetConfig(CarPresetsManager.Get.SelectedPreset);
                    }

                    carLogoImage.sprite = currentCarPresetConfig.carSetupDefinition.iconColor;

                    UpdateClassDoodle();
                    RefreshBarsVisibility();
                    UpdateCarPreview();
                    UpdateSelectors();
                    UpdateButtons();
                }
            });
            
            eventLoop.AddHandler<ChangeCarClassEvent>(async e => {
                // Adds the step to the class value and wraps around: stepping past S gives D,
                // stepping below D gives S.
                var newClass = (ClassType)( currentCarPresetConfig.classType + e.index);

                if ( (int)newClass > (int)ClassType.S)
                    newClass = ClassType.D;
                else if ( (int)newClass < (int)ClassType.D )
                    newClass = ClassType.S;

                // Unmarks the old preset before looking up the same car in the new class; the new
                // one is marked only if it has been purchased.
                currentCarPresetConfig.Select(false);
                currentCarPresetConfig = CarPresetsManager.Get.GetPreset(currentCarPresetConfig.carSetupDefinition, newClass);
                if (currentCarPresetConfig.Status.isPurchased) {
                    currentCarPresetConfig.Select(true);
                    CarPresetsManager.Get.SelectedPreset = currentCarPresetConfig;
                    CarPresetsManager.Get.PreviewPreset = new PresetConfig(CarPresetsManager.Get.SelectedPreset);
                }
                UpdateClassDoodle();
                RefreshBarsVisibility();
                UpdateCarPreview();
                UpdateSelectors();
                UpdateButtons();
            });
            
            eventLoop.AddHandler<ChangeCarEvent>(async e => {
                // Wraps around the selector list: with 5 selectors, index 4 plus 1 gives 0 and
                // index 0 minus 1 gives 4. If the current element is not in the list, IndexOf
                // gives -1, so +1 lands on 0.
                var carPresetIndex = carSelectors.IndexOf(currentCarSelectorElement) + e.index; 

                if ( carPresetIndex >= carSelectors.Count )
                    carPresetIndex = 0;
                else if ( carPresetIndex < 0 )
                    carPresetIndex = carSelectors.Count - 1;

                // Queued rather than handled inline, so the normal SelectCarEvent handler does the
                // selection and redraw.
                controller.EnqueueEvent(new SelectCarEvent(carSelectors[carPresetIndex].PresetConfig));
            });
            
            eventLoop.AddHandler<ChangeTransmissionEvent>(async e => {
                var index = PlayerPrefs.GetInt(CarTransmissionSaveKey, 0);

                // Flips between 0 and 1; any stored value other than 0 becomes 0.
                index = index == 0 ? 1 : 0;
                
                PlayerPrefs.SetInt(CarTransmissionSaveKey, index);
                // Redraws the selectors and passes the new transmission flag to the stats panel.
                UpdateSelectors();
            });

            eventLoop.AddHandler<PlayQuickRace>(async _ => {
                // Only a purchased car is stored as the selected preset before the race starts.
                if (currentCarPresetConfig.Status.isPurchased) {
                    CarPresetsManager.Get.SelectedPreset = currentCarPresetConfig;
                }

                elements3DAnimator.Hide();
                Hide(false);
                await QuickRaceWindow.Get.Flow();
                // Turns the preview car back on after the quick race window closes, before the
                // garage is shown again.
                CarPreviewRenderManager.Get.SetActiveCar(true);
                Show(false);
                RefreshBarsVisibility();
                UpdateButtons();
            });
            
            eventLoop.AddHandler<OpenBuyCarPopupEvent>(async _ => {
                // The popup result alone is not enough; the car is marked selected only if its
                // status also reports it as purchased.
                var purchased = await BuyCarPopup.Get.Flow(currentCarPresetConfig);

                if ( purchased && currentCarPresetConfig.Status.isPurchased ){
                    currentCarPresetConfig.Select(true);
                    CarPresetsManager.Get.SelectedPreset = currentCarPresetConfig;
                    CarPresetsManager.Get.PreviewPreset = new PresetConfig(CarPresetsManager.Get.SelectedPreset);
                }
                
                carLogoImage.sprite = currentCarPresetConfig.carSetupDefinition.iconColor;

                UpdateClassDoodle();
                RefreshBarsVisibility();
                UpdateCarPreview();
                UpdateSelectors();
                UpdateButtons();
                // Refocuses the current car's selector after the popup; UpdateSelectors has just
                // updated currentCarSelectorElement.
                EventSystem.current.SetSelectedGameObject(currentCarSelectorElement.gameObject);
            });

            eventLoop.AddHandler<OpenGenericPopupEvent>(async e => {
                await GenericPopup.Get.Flow(e.title, e.description, null);
            });
        }

        /// <summary>
        /// index is added to the current class value; the class buttons send +1 or -1.
        /// </summary>
        public class ChangeCarClassEvent : IEvent {
            public readonly int index;

            public ChangeCarClassEvent(int i) {
                index = i;
            }
        }
        
        /// <summary>
        /// index is the step through carSelectors; the car buttons send +1 or -1.
        /// </summary>
        private class ChangeCarEvent : IEvent {
            public readonly int index;

            public ChangeCarEvent(int i) {
                index = i;
            }
        }
        
        private class ChangeTransmissionEvent : IEvent {
        }
        
        /// <summary>
        /// Carries the preset to show; ChangeCarEvent queues it, and selecting the car already
        /// shown is handled as a confirm.
        /// </summary>
        public class SelectCarEvent  : IEvent {
            public readonly PresetConfig carPresetConfig;
            
            public SelectCarEvent(PresetConfig selectedPresetConfig) {
                this.carPresetConfig = selectedPresetConfig;
            }   
        }

        /// <summary>
        /// Selector elements are instantiated only when the list is empty, so their count is fixed
        /// by the number of car setups at the first call.
        /// </summary>
        private void InitializeCarSelectorElements() {
            var orderedCarSetupDefinitions = MonoBehaviourSingleton<CarSetupsManager>.Get.resources.RuntimeCarSetups
                .OrderBy(c => c.index).ToList();
            
            if (carSelectors == null || carSelectors.Count == 0) {
                carSelectors = new List<CarSelectorElement>();
                
                for (int i = 0; i < orderedCarSetupDefinitions.Count; i++) {
                    var carSelectorElement = Instantiate(carSelectorElementPrefab, carSelectorsContainer);
                    carSelectors.Add(carSelectorElement);
                }
                
                // Moves the next-car button to the end of its parent's children after the
                // selectors are added.
                nextCarButton.transform.SetAsLastSibling();
            }
            
            currentCarPresetConfig = CarPresetsManager.Get.SelectedPreset;
            
            UpdateSelectors();
        }

        /// <summary>
        /// Declared async void, so callers go on without waiting and the auto-scroll happens after
        /// this frame's late update.
        /// </summary>
        private async void UpdateSelectors() {
            var carSetupDefinitions = MonoBehaviourSingleton<CarSetupsManager>.Get.resources.RuntimeCarSetups
                .OrderBy(c => c.index).ToList();
            
            for (int i = 0; i < carSetupDefinitions.Count; i++) {
                // Each selector shows the stored selected preset for its car, except the current
                // car, which shows currentCarPresetConfig even when that class is not purchased.
                var presetConfig = CarPresetsManager.Get.GetSelectedPreset(carSetupDefinitions[i]);
                var status = CarSelectorStatus.Locked;

                if (!presetConfig.Status.isUnlocked) {
                    status = CarSelectorStatus.Locked;
                }
                
                // Matching uses carSetupID only, so any class of the current car marks its
                // selector as selected and gives it UI focus.
                if (presetConfig.carSetupID == currentCarPresetConfig.carSetupID)
                {
                    status = CarSelectorStatus.Selected;
                    currentCarSelectorElement = carSelectors[i];
                    presetConfig = currentCarPresetConfig;
                    EventSystem.current.SetSelectedGameObject(currentCarSelectorElement.gameObject);
                }
                else if (presetConfig.Status.isUnlocked) {
                    status = CarSelectorStatus.NotSelected;
                }

                carSelectors[i].UpdateElement(presetConfig, status);
            }

            carStatsPanel.UpdatePanel(currentCarPresetConfig, PlayerPrefs.GetInt(CarTransmissionSaveKey, 0) == 0);
            
            // Waits until after this frame's late update so the updated elements are laid out
            // before the scroll target is measured.
            await UniTask.Yield(PlayerLoopTiming.PostLateUpdate);

            AutoScrollRect();
        }

        private void AutoScrollRect() {
            // Scrolls the content horizontally over 0.2 seconds to bring the current selector into
            // view.
            var element = currentCarSelectorElement.gameObject.GetComponent<RectTransform>();
            var pos = GetSnapToPositionToBringChildIntoView(element);
            
            scrollRect.content.DOLocalMoveX(pos.x, 0.2f);
        }
        
        /// <summary>
        /// Forces a canvas update so that local positions and rect sizes reflect the latest layout.
        /// </summary>
        private Vector2 GetSnapToPositionToBringChildIntoView(RectTransform child)
        {
            Canvas.ForceUpdateCanvases();
            Vector2 viewportLocalPosition = scrollRect.viewport.localPosition;
            Vector2 childLocalPosition = child.localPosition;
            // Offsets the content by the child's position plus the viewport's position, then
            // limits it to the range from -Width to 0 so it never scrolls past either end.
            // Example: content 1000 wide, viewport 400 wide at x 0 gives Width 600; a child at x
            // 100 gives -100, and a child at x 800 gives -800, which is limited to -600.
            float x = 0 - (viewportLocalPosition.x + childLocalPosition.x);
            float Width = scrollRect.content.rect.width - scrollRect.viewport.rect.width;
            float lesserValue;
            if ( x > 0 )
                lesserValue = 0;
            else if ( x < -Width )
                lesserValue = -Width;
            else
                lesserValue = x;
            
            Vector2 result = new Vector2( lesserValue , 0);
            return result;
        }

        /// <summary>
        /// Binds the action label and the bottom bar's south button for the three states, checked
        /// in order: locked, purchasable, purchased. If no branch matches, the bottom bar keeps its
        /// previous binding.
        /// </summary>
        private void UpdateButtons() {
            actionButton.gameObject.SetActive(true);

            if ( !currentCarPresetConfig.Status.isUnlocked ) {
                actionButtonText.text = actionLocalizedString.GetString("button.locked");
                BottomBar.southButton.Init(() => {
                    controller.EnqueueEvent(new OpenGenericPopupEvent("popup.title.newCarSoon", "popup.description.newCarSoon"));
                }, "button.locked", true);
                return;
            }

            if (currentCarPresetConfig.Status.IsPurchasable) {
                actionButtonText.text = actionLocalizedString.GetString("button.buy");
                BottomBar.southButton.Init(() => {
                    // A balance exactly equal to the price is enough to open the buy popup;
                    // otherwise the out-of-money popup is queued instead.
                    if (EconomyManager.Get.Money >= currentCarPresetConfig.GetPrice())
                    {
                        controller.EnqueueEvent(new OpenBuyCarPopupEvent(currentCarPresetConfig));
                    }
                    else
                    {
                        controller.EnqueueEvent(new OpenGenericPopupEvent("popup.title.outOfMoney", "popup.description.outOfMoney"));
                    }
                }, string.Format("${0}", currentCarPresetConfig.GetPrice()), false);
                return;
            }
            
            if (currentCarPresetConfig.Status.isPurchased) {
                actionButtonText.text = actionLocalizedString.GetString("button.customize");
                BottomBar.southButton.Init(() => {
                    controller.EnqueueEvent(new PlayQuickRace());
                }, "button.drive", true);
                return;
            }
        }
        
        /// <summary>
        /// Resets the view to the stored SelectedPreset, discarding any unpurchased car viewed
        /// earlier, before the redraws.
        /// </summary>
        private void LoadCar() {
            currentCarPresetConfig = CarPresetsManager.Get.SelectedPreset;
            carLogoImage.sprite = currentCarPresetConfig.carSetupDefinition.iconColor;

            UpdateClassDoodle();
            UpdateCarPreview();
            UpdateSelectors();
            UpdateButtons();
        }

        /// <summary>
        /// Declared async void, so callers go on without waiting; the car's transform is reset to
        /// the origin only after the load finishes.
        /// </summary>
        private async void UpdateCarPreview() {
            var carPresetPreviewHolder = CarPreviewRenderManager.Get.CarVisualController;
            await carPresetPreviewHolder.Load(currentCarPresetConfig);
            
            CarPreviewRenderManager.Get.SetActiveCar(true);
            carPresetPreviewHolder.transform.localPosition = Vector3.zero;
            carPresetPreviewHolder.transform.localRotation = Quaternion.identity;
        }

        private void UpdateClassDoodle() {
            // Iterates backward because destroying a child in edit mode removes it from the list
            // at once. In play mode, Destroy waits until the end of the frame.
            for (int i = classDoodleContainer.childCount - 1; i >= 0; i--) {
                var child = classDoodleContainer.GetChild(i);

                if (Application.isPlaying) {
                    Destroy(child.gameObject);
                } else {
                    DestroyImmediate(child.gameObject);
                }
            }
            
            var classDefinition = MonoBehaviourSingleton<CarSetupsManager>.Get.resources.classDefinitions
                .FirstOrDefault(c => c.classType == currentCarPresetConfig.classType);
            
            // If no class definition or doodle prefab matches, the container is left empty.
            if (classDefinition != null && classDefinition.doodlePrefab != null) {
                var instance = Instantiate(classDefinition.doodlePrefab, classDoodleContainer);
                instance.SetColor(classDefinition.accentColor);
            }
        }
        /// <summary>
        /// Shows the 3D elements whenever the window is shown, including the Show(false) calls made
        /// after returning from sub-windows.
        /// </summary>
        public override async void OnShow(bool playTransition) {
            base.OnShow(playTransition);
            elements3DAnimator.Show();
            HomeWindow.Get.UpdateArtController();
        }

        /// <summary>
        /// Tells each selector element how to draw itself: as the current car, as an unlocked car,
        /// or as a locked car.
        /// </summary>
        public enum CarSelectorStatus {
            NotSelected,
            Selected,
            Locked
        }
    }
}
