/*
 * Runs the options screen. Flow sets the canvas camera, shows the window, shows one settings
 * section at a time and then awaits an event loop until it ends. Each section button raises
 * OpenOptionsSection through the controller. The handlers swap the visible content and point every
 * section button's right navigation into the current content. Other handlers run popups for
 * resetting progress or input mappings, changing the name and entering a code, and put the
 * previous selection back when each popup finishes.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.Rally.Managers;
using DRIVE.UI.Core;
using DRIVE.UI.Navigation.Glyphs.Core;
using DRIVE.UI.Popups;
using DRIVE.UI.Windows.Options;
using DRIVE.Utils;
using Rewired;
using Controller = DRIVE.Metagame.Core.Controller;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace DRIVE.UI.Windows
{
    public class OptionsWindow : ScreenSingleton<OptionsWindow, VoidC>
    {
        [SerializeField] private List<OptionSection> sections;

        /// <summary>
        /// Kept between Flow calls, so reopening the window shows the section that was last opened.
        /// Flow falls back to the first section when this or its content is null.
        /// </summary>
        private OptionSection currentSection;
        /// <summary>
        /// Holds the button of the last opened section. OnShow selects it, and Back selects it when
        /// focus is inside section content.
        /// </summary>
        private GameObject latestSelectedNavObject;

        [SerializeField] private Button redeemButton;

        [SerializeField] private GameObject restartPanel;
        
        private void Awake()
        {
            Insta.Init(this);
            InitializeButtons();
        }

        private void Start()
        {
            foreach (var section in sections)
            {
                // Each content's Init runs once here, while each section's Init runs on every Flow
                // call.
                section.content.Init();
            }
        }

        private void InitializeButtons()
        {
            // Listeners are cleared first so that one click raises exactly one
            // ShowEndlessCodePopupEvent.
            redeemButton.onClick.RemoveAllListeners();
            redeemButton.onClick.AddListener(() => controller.RaiseEvent(new ShowEndlessCodePopupEvent()));

        }

        
        public class OpenOptionsSection : IEvent
        {
            public readonly OptionSection section;

            public OpenOptionsSection(OptionSection targetSection)
            {
                section = targetSection;
            }
            
        }

        public class ResetProgressEvent : IEvent
        {
           
        }
        
        public class ShowChangeNamePopupEvent : IEvent
        {
           
        }
        
        
        public class ShowEndlessCodePopupEvent : IEvent
        {
           
        }

        public class ResetMappingEvent : IEvent
        {
            public ControllerType controllerType;

            public ResetMappingEvent(ControllerType selectedControllerType)
            {
                controllerType = selectedControllerType;
            }
        }

        public async UniTask Flow(bool isGameplay = false)
        {
            // The canvas camera is set before Show, so the window is drawn with the right camera
            // from the start. In gameplay this waits until a camera follower exists.
            await FixCanvasRenderMode(isGameplay);
            Show(true);
            
            if (isGameplay)
            {
                // Opened from gameplay, the pause popup is hidden and the redeem button is not
                // offered.
                PausePopup.Get.Hide(false);
                redeemButton.gameObject.SetActive(false);
            }
            else
            {
                redeemButton.gameObject.SetActive(true);
            }
            
            var eventLoop = new EventLoop("Options Window", this);
            // While the window is open, a held navigation input repeats after 0.3 seconds. After
            // the loop ends it is set to 9999 seconds, so a held input does not repeat in
            // practice.
            RewiredGlyphManager.Get.InputModule.repeatDelay = 0.3f;
            InitializeHandlers(eventLoop);
            InitializeDriveButton();
            
            InitializeSections();
            if (currentSection == null || currentSection.content == null)
            {
                currentSection = sections[0];
            }
            
            // All contents are hidden before the current one is shown, so only one section is
            // visible.
            foreach (var section in sections)
            {
                section.content.Hide();
            }
            
            currentSection.content.Show();
            
            // Runs after Show so that each button's right navigation targets the now-visible
            // content.
            UpdateSectionNavigation();

            await controller.RunLoop(eventLoop);
            RewiredGlyphManager.Get.InputModule.repeatDelay = 9999f;
            Hide(true);
            currentSection.content.Hide();
        }
        
        private async UniTask FixCanvasRenderMode(bool isGameplay)
        {
            var canvas = Window.canvasObject;
            
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.planeDistance = 2f;
            
            if (isGameplay)
            {
                // The follower is tested as a Unity object, so the wait lasts until a live
                // follower is present.
                await UniTask.WaitUntil(() => GameplayManager.Get.CurrentCameraFollower);
                canvas.worldCamera = GameplayManager.Get.CurrentCameraFollower.Camera;
            }
            else
            {
                canvas.worldCamera = CarPreviewRenderManager.Get.CanvasCamera;
            }
        }

        public override async void OnShow(bool playTransition)
        {
            base.OnShow(playTransition);
            EventSystem.current.sendNavigationEvents = true;
            // Selection waits until PostLateUpdate of a later frame, after the base show has run.
            // When nothing was selected before, the first section's button is used.
            await UniTask.Yield(PlayerLoopTiming.PostLateUpdate);
            if (latestSelectedNavObject == null)
            {
                latestSelectedNavObject = sections[0].button.gameObject;
            }
            EventSystem.current.SetSelectedGameObject(latestSelectedNavObject);
        }

        protected override void InitializeHandlers(EventLoop eventLoop)
        {
            eventLoop.AddHandler<OpenOptionsSection>(async (e) =>
            {
                // The old content is hidden before currentSection is replaced. Otherwise it would
                // stay visible.
                currentSection.content.Hide();
                latestSelectedNavObject = e.section.button.gameObject;
                currentSection = e.section;
                currentSection.content.Show();
                UpdateSectionNavigation();
            });
            
            eventLoop.AddHandler<GoBackEvent>(async(_) =>
            {
                // When focus is on something that is neither a section button nor null, Back
                // returns focus to the section button instead of leaving. Only with a section
                // button or nothing selected does OnGoBack run.
                if (sections.FirstOrDefault(s =>
                        s.button.gameObject == EventSystem.current.currentSelectedGameObject) == null &&
                    EventSystem.current.currentSelectedGameObject != null)
                {
                    EventSystem.current.SetSelectedGameObject(latestSelectedNavObject);
                    return;
                }
                
                await OnGoBack();
               
            });
            
            eventLoop.AddHandler<ResetProgressEvent>(async (e) =>
            {
                // The popup moves focus, so the selected element is saved and restored after the
                // popup closes.
                var selectedElement = EventSystem.current.currentSelectedGameObject;
                await GenericPopup.Get.Flow("popup.title.resetProgress", "popup.description.resetProgress", async () =>
                {
                    // Clears every PlayerPrefs key, then shows the restart panel and quits.
                    PlayerPrefs.DeleteAll();
                    await DelayedQuit();
                }, true);
                EventSystem.current.SetSelectedGameObject(selectedElement);
            });
            
            eventLoop.AddHandler<ResetMappingEvent>(async (e) =>
            {
                var selectedElement = EventSystem.current.currentSelectedGameObject;
                
                await GenericPopup.Get.Flow("popup.title.resetMapping", "popup.description.resetMapping", () =>
                {
                    
                    // Loads player 0's default maps for the chosen controller type. It saves only
                    // when a user data store exists, then cancels the controller's latest loop.
                    ReInput.players.GetPlayer(0).controllers.maps.LoadDefaultMaps(e.controllerType);
                    ReInput.userDataStore?.Save();
                    
                    controller.CancelLatestLoop();
                }, true);
                EventSystem.current.SetSelectedGameObject(selectedElement);
            });
            
            eventLoop.AddHandler<ShowChangeNamePopupEvent>(async (_) =>
            {
                await ChangeNamePopup.Get.Flow();
                // Only the first section whose content is GameSettingsContent is refreshed. If
                // there is none, nothing changes.
                var section = sections.FirstOrDefault(s => s.content is GameSettingsContent)?.content as GameSettingsContent;
                section?.UpdateDisplayName();
            });
            
            eventLoop.AddHandler<ShowEndlessCodePopupEvent>(async (_) =>
            {
                await EndlessCodePopup.Get.Flow();
            });
        }

        private async UniTask DelayedQuit()
        {
            restartPanel.SetActive(true);
            // The restart panel stays up for 3000 ms (3 seconds) before the application quits.
            await UniTask.Delay(3000);
            Application.Quit();
        }

        private void UpdateSectionNavigation()
        {
            foreach (var section in sections)
            {
                section.Update(currentSection);
            }
        }

        private void InitializeDriveButton()
        {
            // The south button gets an empty callback, so it only shows the "button.drive" label
            // here.
            BottomBar.southButton.Init(() => { }, "button.drive", true);
        }

        private void InitializeSections()
        {
            foreach (var section in sections)
            {
                section.Init(controller);
            }
        }
        
        [System.Serializable]
        public class OptionSection
        {
            public Button button;
            public SettingsContent content;
            
            public void Update(OptionSection currentSection)
            {
                // Navigation is a struct, so it is copied, changed and assigned back. Changing the
                // copy alone would not affect the button.
                var navigation = button.navigation;

                navigation.selectOnRight = currentSection.content.GetSelectableElement();

                button.navigation = navigation;
            }

            public void Init(Controller controller)
            {
                // The click raises an event that carries this section, which the
                // OpenOptionsSection handler then shows.
                button.onClick.AddListener(() => controller.RaiseEvent(new OpenOptionsSection(this)));
            }
        }
    }
}
