/*
 * Runs the photo mode screen as an event loop. Flow points the canvas at the gameplay camera,
 * hides the gameplay HUD and subtitles, and shows this window. It then initializes the camera and
 * sticker controllers and registers one handler per nested event type. Next it awaits
 * controller.RunLoop, and once that returns it restores the menu glyph mode, camera priority and
 * HUD. Most button listeners installed by UpdatePhotoModeInputs or UpdateStickerModeInputs only
 * raise events, so those actions run inside the loop. Update polls the analog axes every frame and
 * sends them to either the stickers or the camera, depending on which controller is active.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.UI.Windows.Gameplay;
using DRIVE.UI.Popups;
using DRIVE.UI.Core;
using DRIVE.Utils;
using DRIVE.Metagame;
using DRIVE.Rally.Managers;
using DRIVE.UI.Navigation.Glyphs.Core;
using UnityEngine.EventSystems;
using System.IO;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using DRIVE.StoreSDKWrapper.Core;
using DRIVE.StoreSDKWrapper;
using DRIVE.Copilot;

namespace DRIVE.PhotoMode
{
    public class PhotoModeWindow : ScreenSingleton<PhotoModeWindow, VoidC>
    {
        [Header("Photo Mode References")]
        [SerializeField] private PhotoModeController photoModeController;

        [Header("Sticker Mode References")]
        [SerializeField] private PhotoModeStickerController stickerController;

        [Header("Inputs")]
        [SerializeField] private PhotoModeInputs inputs;
        [SerializeField] private EventSystem eventSystem;

        /// <summary>
        /// Frame overlay last shown through ChangeFrameEvent. The handler hides it before
        /// activating a new one, so frames switched this way replace each other.
        /// </summary>
        private GameObject currentFrame;
        /// <summary>
        /// Activated after every screenshot request; nothing in this class turns it off again.
        /// </summary>
        [SerializeField] private GameObject shutterEffect;

        /// <summary>
        /// Unscaled time of the last folder open, used to allow at most one open per second. It
        /// starts at 0, so requests during the first second of unscaled time are ignored.
        /// </summary>
        private float folderOpenTime;

        #region MonoBehaviour

        private void Awake()
        {
            Insta.Init(this);
            // The same flag gates InitializeHandlers in Flow.
            if (MetaFlow.ManagersInitialized) eventSystem.enabled = false;
        }
        
        #endregion
        
        #region Public Methods
        
        public class OpenPhotoModeEvent : IEvent
        {
        }

        /// <summary>
        /// These events carry no data; each is raised by an input listener and consumed by the
        /// matching handler registered in Flow.
        /// </summary>
        public class ToggleStickerModeEvent : IEvent
        {
        }

        public class OpenFolderEvent : IEvent
        {
        }

        public class TakeScreenshotEvent : IEvent
        {
        }

        public class ToggleUIEvent : IEvent
        {
        }

        public class ResetPhotoModeEvent : IEvent
        {
        }

        public class StampStickerEvent : IEvent
        {
        }

        public class ChangeStickerSpriteEvent : IEvent
        {
            /// <summary>
            /// Step passed to ChangeStickerSprite: the left d-pad raises -1 and the right d-pad
            /// raises 1.
            /// </summary>
            public int index;

            public ChangeStickerSpriteEvent(int targetIndex)
            {
                index = targetIndex;
            }
        }

        public class DeleteStickerEvent : IEvent
        {
        }

        public class ChangeFrameEvent : IEvent
        {
            /// <summary>
            /// Must be non-null: the handler calls SetActive on it without a check. ChangeFrame
            /// raises this event only for a non-null frame.
            /// </summary>
            public GameObject frame;

            public ChangeFrameEvent(GameObject targetFrame)
            {
                frame = targetFrame;
            }
        }

        private void RaiseToggleStickerMode()
        {
            controller.RaiseEvent(new ToggleStickerModeEvent());
        }

        /// <summary>
        /// Completes only when controller.RunLoop returns. Everything before that call is setup,
        /// and everything after it undoes that setup, including removing the ControllerChanged
        /// subscription.
        /// </summary>
        public async UniTask Flow()
        {
            // Waits until a camera follower exists, so Flow cannot continue without a camera to
            // render the canvas.
            await FixCanvasRenderMode();
            
            // Refreshes both bottom bars whenever the glyph manager reports a controller change.
            // This is unsubscribed at the end of Flow.
            RewiredGlyphManager.ControllerChanged += UpdateBottomBars;
            
            RewiredGlyphManager.Get.ChangeGameMode(RewiredGlyphManager.Mode.PhotoMode);

            GameplayWindow.Get.ToggleUI(false);
            CopilotController.Instance.ToggleSubtitles(false);
            Show(true);

            // The focus object and the photo mode button bindings are set before either controller
            // is initialized.
            photoModeController.SetFocusObject(GameplayManager.Get.CurrentCarController.gameObject);
            // Photo mode is the starting state. The toggle handler relies on this, because it
            // picks its direction from photoModeController.isActiveAndEnabled.
            UpdatePhotoModeInputs();
            photoModeController.Initialize();
            stickerController.Initialize();

            // Resumes at the last post-late-update stage, so the window shown above has been
            // through a frame before its bottom bar layouts are rebuilt.
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
            await photoModeController.RebuildBottomBarLayouts();
            await stickerController.RebuildBottomBarLayouts();

            PausePopup.Get.Hide(false);

            EventLoop eventLoop = new EventLoop("PhotoMode Window", this);

            // Extra handlers are registered only when the managers are initialized, matching the
            // EventSystem check in Awake.
            if (MetaFlow.ManagersInitialized) InitializeHandlers(eventLoop);
            
            // If the camera controller is active, the handler binds sticker inputs, activates
            // stickers and deactivates the camera controller; otherwise it does the reverse.
            // Buttons are rebound before the controllers swap, and only the newly active
            // controller's bottom bar is rebuilt.
            eventLoop.AddHandler<ToggleStickerModeEvent>(async _ => 
            {
                if (photoModeController.isActiveAndEnabled)
                {
                    UpdateStickerModeInputs();
                    stickerController.Activate(true);
                    photoModeController.Activate(false);
                    await stickerController.RebuildBottomBarLayouts();
                }
                else
                {
                    UpdatePhotoModeInputs();
                    stickerController.Activate(false);
                    photoModeController.Activate(true);
                    await photoModeController.RebuildBottomBarLayouts();
                }
            });
            
            // Both controllers toggle their UI regardless of which mode is active.
            eventLoop.AddHandler<ToggleUIEvent>(async _ => 
            {
                photoModeController.ToggleUI();
                stickerController.ToggleUI();
            });
            
            eventLoop.AddHandler<ResetPhotoModeEvent>(async _ =>
            {
                ResetPhotoMode();
            });

            eventLoop.AddHandler<StampStickerEvent>(async e =>
            {
                stickerController.StampSticker();
            });

            eventLoop.AddHandler<ChangeStickerSpriteEvent>(async e =>
            {
                stickerController.ChangeStickerSprite(e.index);
            });

            eventLoop.AddHandler<DeleteStickerEvent>(async e =>
            {
                stickerController.DeleteSticker();
            });


            eventLoop.AddHandler<ChangeFrameEvent>(async e =>
            {
                if (currentFrame != null) currentFrame.SetActive(false);

                currentFrame = e.frame;

                currentFrame.SetActive(true);

            });

            // Throttle example: with folderOpenTime at 10 and a request at 10.5, 10 + 1 > 10.5, so
            // the request is dropped. A request at 11.2 passes and stores 11.2.
            eventLoop.AddHandler<OpenFolderEvent>(async e =>
            {
                if (folderOpenTime + 1f > Time.unscaledTime) return;
                
                folderOpenTime = Time.unscaledTime;
                
                // This is the same Screenshots folder under Application.dataPath that the
                // screenshot handler writes to. It is created if missing, so the file browser
                // always has a folder to open.
                var path = Path.Combine(Application.dataPath, "Screenshots");
                                                                                         
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                
                // Opens the folder through the Windows Explorer helper.
                OpenInWinFileBrowser(path);
            });

            eventLoop.AddHandler<TakeScreenshotEvent>(async e =>
            {
                // Resumes at the PostLateUpdate stage before capturing.
                await UniTask.Yield(PlayerLoopTiming.PostLateUpdate);
                // Month-day-year followed by 24-hour time, separated with hyphens rather than
                // colons. Two captures within the same second get the same file name.
                var fileName = DateTime.Now.ToString("MM-dd-yy (HH-mm-ss)");
                var path = Path.Combine(Application.dataPath, "Screenshots");
                                                                                         
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }                                                                           
                
                // With superSize 2, Unity captures at twice the screen resolution, so a 1920×1080
                // screen yields a 3840×2160 PNG.
                ScreenCapture.CaptureScreenshot($"{path}/screenshot-{fileName}.png", 2);

                // Counted when the capture is requested, once per event.
                StoreManager.Get.IncrementStatValue(StatsConfigs.PhotosTaken, 1);

                shutterEffect.SetActive(true);
            });
            
            // Blocks here until the loop ends; the lines below are teardown.
            await controller.RunLoop(eventLoop);
            
            RewiredGlyphManager.Get.ChangeGameMode(RewiredGlyphManager.Mode.Menu);
            photoModeController.ResetCameraPriority();
            Hide(true);

            GameplayWindow.Get.ToggleUI(true);
            CopilotController.Instance.ToggleSubtitles(true);
            photoModeController.ProjectCinemachineConfig(false);
            RewiredGlyphManager.ControllerChanged -= UpdateBottomBars;
        }
        
        /// <summary>
        /// WaitUntil checks once per Update until CurrentCameraFollower is non-null. The canvas is
        /// then rendered in ScreenSpaceCamera mode by that camera, 2 units in front of it.
        /// </summary>
        private async UniTask FixCanvasRenderMode()
        {
            await UniTask.WaitUntil(() => GameplayManager.Get.CurrentCameraFollower, PlayerLoopTiming.Update);
            
            var canvas = Window.canvasObject;
            canvas.worldCamera = GameplayManager.Get.CurrentCameraFollower.Camera;
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.planeDistance = 2;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Runs every frame, even outside Flow. In sticker mode the look axis is negated and moves
        /// stickers. Otherwise the look axis cranes the camera and the move axis rotates it.
        /// </summary>
        private void Update()
        {
            if (stickerController.IsActive())
            {
                stickerController.MoveStickers(-inputs.lookAxis);
            }
            else
            {
                photoModeController.CraneCamera(inputs.lookAxis);
                photoModeController.RotateCamera(inputs.moveAxis);
            }
        }

        /// <summary>
        /// Clears camera values and stickers and switches sticker mode off. It does not rebind the
        /// buttons.
        /// </summary>
        private void ResetPhotoMode()
        {
            photoModeController.ResetValues();
            stickerController.ResetStickers();
            stickerController.Activate(false);

            // SetEventSystemSelectedObj dereferences EventSystem.current without a null check.
            if (EventSystem.current != null)
            {
                SetEventSystemSelectedObj(photoModeController.viewRollSlider.gameObject);
            }
        }

        private void SetEventSystemSelectedObj(GameObject obj)
        {
            // SetSelectedGameObject does nothing when the object is already selected. Clearing the
            // selection first forces the deselect and select callbacks to run again.
            EventSystem.current.SetSelectedGameObject(null);
            EventSystem.current.SetSelectedGameObject(obj);
        }

        /// <summary>
        /// Clears all eleven button events, then binds six of them. Both d-pad events, the left
        /// shoulder 1 event and both shoulder 2 events are left with no listeners in this mode.
        /// </summary>
        private void UpdatePhotoModeInputs()
        {
            inputs.westButtonEvent.RemoveAllListeners();
            inputs.eastButtonEvent.RemoveAllListeners();
            inputs.northButtonEvent.RemoveAllListeners();
            inputs.southButtonEvent.RemoveAllListeners();
            inputs.leftDButtonEvent.RemoveAllListeners();
            inputs.rightDButtonEvent.RemoveAllListeners();
            inputs.selectButtonEvent.RemoveAllListeners();
            inputs.leftShoulder1ButtonEvent.RemoveAllListeners();
            inputs.leftShoulder2ButtonEvent.RemoveAllListeners();
            inputs.rightShoulder1ButtonEvent.RemoveAllListeners();
            inputs.rightShoulder2ButtonEvent.RemoveAllListeners();

            inputs.westButtonEvent.AddListener(() =>
            {
                controller.RaiseEvent(new ToggleUIEvent());
            });

            inputs.eastButtonEvent.AddListener(() =>
            {
                controller.RaiseEvent(new GoBackEvent());
            });

            inputs.southButtonEvent.AddListener(() =>
            {
                controller.RaiseEvent(new ResetPhotoModeEvent());
            });

            inputs.northButtonEvent.AddListener(() =>
            {
                controller.RaiseEvent(new ToggleStickerModeEvent());
            });

            inputs.rightShoulder1ButtonEvent.AddListener(() =>
            {
                controller.RaiseEvent(new OpenFolderEvent());
            });

            inputs.selectButtonEvent.AddListener(() =>
            {
                controller.RaiseEvent(new TakeScreenshotEvent());
            });
            
            // Controller navigation starts on the view roll slider.
            SetEventSystemSelectedObj(photoModeController.viewRollSlider.gameObject);
        }

        /// <summary>
        /// Rebinds all eleven button events for sticker mode. The east button toggles back to photo
        /// mode. The shoulder listeners call the sticker controller directly instead of going
        /// through the event loop, reading shoulder1Value or shoulder2Value at the moment of the
        /// press. The left and right shoulders share the same actions.
        /// </summary>
        private void UpdateStickerModeInputs()
        {
            inputs.westButtonEvent.RemoveAllListeners();
            inputs.eastButtonEvent.RemoveAllListeners();
            inputs.northButtonEvent.RemoveAllListeners();
            inputs.southButtonEvent.RemoveAllListeners();
            inputs.leftDButtonEvent.RemoveAllListeners();
            inputs.rightDButtonEvent.RemoveAllListeners();
            inputs.selectButtonEvent.RemoveAllListeners();
            inputs.leftShoulder1ButtonEvent.RemoveAllListeners();
            inputs.leftShoulder2ButtonEvent.RemoveAllListeners();
            inputs.rightShoulder1ButtonEvent.RemoveAllListeners();
            inputs.rightShoulder2ButtonEvent.RemoveAllListeners();
            inputs.westButtonEvent.AddListener(() =>
            {
                controller.RaiseEvent(new ToggleUIEvent());
            });

            inputs.eastButtonEvent.AddListener(() =>
            {
                controller.RaiseEvent(new ToggleStickerModeEvent());
            });

            inputs.southButtonEvent.AddListener(() =>
            {
                controller.RaiseEvent(new StampStickerEvent());
            });

            inputs.northButtonEvent.AddListener(() =>
            {
                controller.RaiseEvent(new DeleteStickerEvent());
            });

            inputs.leftDButtonEvent.AddListener(() =>
            {
                controller.RaiseEvent(new ChangeStickerSpriteEvent(-1));
            });

            inputs.rightDButtonEvent.AddListener(() =>
            {
                controller.RaiseEvent(new ChangeStickerSpriteEvent(1));
            });

            inputs.selectButtonEvent.AddListener(() =>
            {
                controller.RaiseEvent(new TakeScreenshotEvent());
            });

            inputs.leftShoulder1ButtonEvent.AddListener(() =>
            {
                stickerController.ScaleStickers(inputs.shoulder1Value);
            });

            inputs.leftShoulder2ButtonEvent.AddListener(() =>
            {
                stickerController.RotateStickers(inputs.shoulder2Value);
            });

            inputs.rightShoulder1ButtonEvent.AddListener(() =>
            {
                stickerController.ScaleStickers(inputs.shoulder1Value);
            });

            inputs.rightShoulder2ButtonEvent.AddListener(() =>
            {
                stickerController.RotateStickers(inputs.shoulder2Value);
            });
        }

        #endregion

        /// <summary>
        /// Ignored until controller exists. A null frame hides the current one directly without raising an
        /// event, and currentFrame still refers to it.
        /// </summary>
        public void ChangeFrame(GameObject frame)
        {
            if(controller == null) return;
            
            if (frame != null)
            {
                controller.RaiseEvent(new ChangeFrameEvent(frame));
            }
            else
            {
                if (currentFrame != null) currentFrame.SetActive(false);
            }
        }

        /// <summary>
        /// Adds value to the slider's current value, reinitializes the slider with the sum and
        /// applies it. For example, a slider at 5 with value 0.5 becomes 5.5. Calls made while the
        /// camera controller is inactive are ignored.
        /// </summary>
        public void UpdateCameraDistance(float value)
        {
            if (photoModeController.isActiveAndEnabled)
            {
                float val = photoModeController.camDistanceSlider.slider.value + value;
                photoModeController.camDistanceSlider.Init(val);
                photoModeController.CameraDistance(photoModeController.camDistanceSlider);
            }
        }

        /// <summary>
        /// Glyph change callback that refreshes the bottom bars of both controllers.
        /// </summary>
        private void UpdateBottomBars()
        {
            stickerController.UpdateBottomBar();
            photoModeController.UpdateBottomBar();
        }
        
        /// <summary>
        /// Normalizes slashes, then adds a leading and a trailing quote only where each is missing,
        /// turning a/b into "a/b". It runs open -R, which reveals the path in Finder. If the
        /// process cannot start, the Win32Exception is swallowed.
        /// </summary>
        public static void OpenInMacFileBrowser(string path)
        {
            var macPath = path.Replace("\\", "/"); // mac finder doesn't like backward slashes

            if (!macPath.StartsWith("\""))
            {
                macPath = "\"" + macPath;
            }

            if (!macPath.EndsWith("\""))
            {
                macPath = macPath + "\"";
            }

            string arguments = "-R " + macPath;

            try
            {
                Process.Start("open", arguments);
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                e.HelpLink = ""; // do anything with this variable to silence warning about not using it
            }
        }
        
        /// <summary>
        /// This function works by passing the path that you want to open.
        /// </summary>
        /// <param name="path"></param>
        public static void OpenInLinuxFileBrowser (string path)
        {        
            // Passes the slash-normalized path in quotes to xdg-open. If the process cannot start,
            // the exception is swallowed.
            var linuxPath = path.Replace("\\", "/"); // linux explorer doesn't like back slashes

            try
            {
                Process.Start ("xdg-open", "\"" + linuxPath + "\"");
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                e.HelpLink = ""; // do anything with this variable to silence warning about not using it
            }
        }
 
        /// <summary>
        /// This function works by passing the path to what you want to show.
        /// </summary>
        /// <param name="path"></param>
        public static void OpenInWinFileBrowser(string path)
        {
            // Converts forward slashes to backslashes and passes "/root,<path>" to Explorer, so
            // the window opens rooted at that folder. If the process cannot start, the exception
            // is swallowed.
            string winPath = path.Replace("/", "\\"); // explorer doesn't like front slashes
                       
            try
            {
                Process.Start("explorer.exe", "/root," + winPath);
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                e.HelpLink = ""; // do anything with this variable to silence warning about not using it
            }
        }
    }
}
