/*
 * Runs the in-race HUD and the race's event loop. Flow resets per-race state, initializes the
 * gameplay manager, moves the canvas onto the car camera, builds the rev dial from the gearbox RPM
 * range and plays the intro if one exists. It then registers handlers and awaits
 * controller.RunLoop until that loop is cancelled, returning whether the race ended forced. The
 * public Show, Update and Toggle methods drive the speedometer, progress, split, penalty and
 * wrong-way displays. Pause from the Rewired action and from the on-screen button runs the same
 * steps and raises OpenPauseMenuPopupEvent.
 */
using Cysharp.Threading.Tasks;
using DRIVE.CarSetups.Presets;
using DRIVE.Checkpoints;
using DRIVE.Copilot;
using DRIVE.IntroOutro;
using DRIVE.Metagame;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.Metagame.Events.Gameplay;
using DRIVE.PhotoMode;
using DRIVE.Rally.Managers;
using DRIVE.StoreSDKWrapper;
using DRIVE.StoreSDKWrapper.Core;
using DRIVE.TrackPaths.Configs;
using DRIVE.UI.Core;
using DRIVE.UI.Navigation.Glyphs.Core;
using DRIVE.UI.Popups;
using DRIVE.Utils;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.UI.Windows.Gameplay
{
    public class GameplayWindow : ScreenSingleton<GameplayWindow, VoidC>
    {
        #region ClassLifeCycles

        /// <summary>
        /// Input hooks are added here once per object lifetime rather than in Flow, so repeated
        /// Flow calls do not stack pause delegates.
        /// </summary>
        private void Awake()
        {
            Insta.Init(this);

            InitializeButtons();
        }

        [SerializeField] private Button pauseButton;
        
        [SerializeField] TimeSplitNotification timeSplitLow;
        [SerializeField] TimeSplitNotification timeSplitHigh;
        [SerializeField] TimeSplitNotification timeSplitNormal;

        [SerializeField] PenaltyNotification penaltyNotification;
        
        [SerializeField] TimeSplitNotification wrongWay;

        [SerializeField] private GameObject subtitlesContent;
        [SerializeField] private GameObject uiContent;

        public TMP_Text gearText;
        public TMP_Text speedText;
        public TMP_Text progressText;
        public TMP_Text timerText;

        public Image handbrakeImage;
        
        /// <summary>
        /// Copied from Flow's arguments; isPlayingCareer also decides whether a finish ends the
        /// event loop and is passed to the race summary.
        /// </summary>
        public bool isPlayingCareer;
        public bool isPlayingLastTrack;
        
        [SerializeField] SpeedometrController speedometr;
        
        /// <summary>
        /// Reset at the start of each Flow and set by the EndRaceEvent handler; Flow returns it,
        /// and the pause handler reads it to end a career loop.
        /// </summary>
        public bool isRetired;

        Player player;

        [SerializeField] private GameObject loadingPanel;

        /// <summary>
        /// Cached copy of the MaxSpeed stat, so the store is written only when a new integer record
        /// is reached.
        /// </summary>
        private float maxSpeed;

        /// <summary>
        /// Kept so OnDestroy can remove exactly the delegate added in InitializeButtons.
        /// </summary>
        private System.Action<InputActionEventData> pauseInput;

        private void OnDestroy()
        {
            player?.RemoveInputEventDelegate(pauseInput);
        }

        private void InitializeButtons()
        {
            player = ReInput.players.GetPlayer(0);
            
            //button cannot be pressed from controller, using input event
            player.AddInputEventDelegate(pauseInput = _ =>
            {
                // Banners are stopped before the RaceEnded check, so pressing pause clears them
                // even after the finish, when no pause menu opens.
                timeSplitHigh.ForceStop();
                timeSplitLow.ForceStop();
                timeSplitNormal.ForceStop();
                wrongWay.ForceStop();

                if (MonoBehaviourSingleton<GameplayManager>.Get.RaceEnded) return;

                controller.RaiseEvent(new OpenPauseMenuPopupEvent());
            }, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Pause");
            
            pauseButton.onClick.AddListener(() =>
            {
                timeSplitHigh.ForceStop();
                timeSplitLow.ForceStop();
                timeSplitNormal.ForceStop();
                wrongWay.ForceStop();

                if (MonoBehaviourSingleton<GameplayManager>.Get.RaceEnded) return;

                controller.RaiseEvent(new OpenPauseMenuPopupEvent());
            });
        }

        /// <summary>
        /// When the metagame managers are not initialized, the window starts a race by itself: it
        /// registers a Controller if none exists and runs Flow with no track or preset. With
        /// managers up, Flow is left to its caller.
        /// </summary>
        async void OnEnable()
        {
            if (MetaFlow.ManagersInitialized) return;
            
            if (!Insta.Has<Metagame.Core.Controller>())
                Insta.Install(Insta.New<Metagame.Core.Controller>());

            await Flow(null, null);
        }
        #endregion

        public async UniTask<bool> Flow(TrackPathDefinition trackPathDefinition, PresetConfig carPreset, bool isCareer = false, bool isLastTrack = false)
        {
            isRetired = false;
            isPlayingCareer = isCareer;
            isPlayingLastTrack = isLastTrack;
            
            maxSpeed = MonoBehaviourSingleton<StoreManager>.Get.GetStatValue(StatsConfigs.MaxSpeed, 0);
            
            UpdateProgress(0f);

            // With the keys never saved, subtitles are on and the HUD is visible; a saved
            // cinematicMode of 1 hides uiContent, as ToggleCinematic(true) does.
            var subtitlesActive = PlayerPrefs.GetInt("settings:subtitles", 1) == 1;

            ToggleSubtitles(subtitlesActive);

            var hudVisible = PlayerPrefs.GetInt("settings:cinematicMode", 0) == 0;
            uiContent.SetActive(hudVisible);

            // An exception from Init is only logged, so Flow goes on to wait for a camera follower
            // and to read the car controller anyway.
            try
            {
                MonoBehaviourSingleton<GameplayManager>.Get.Init(carPreset, trackPathDefinition);
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }

            // Awaited, so nothing below runs until the manager has a camera follower.
            await FixCanvasRenderMode();

            var gearboxSetup = MonoBehaviourSingleton<GameplayManager>.Get.CurrentCarController.GearboxSetup;
            speedometr.GenerateSpeedometr(gearboxSetup.minEngineRPM, gearboxSetup.maxEngineRPM);

            if (IntroWindow.Get != null)
                await IntroWindow.Get.Flow(trackPathDefinition);

            // The on-screen pause button is shown only with managers initialized, the same
            // condition under which InitializeHandlers registers the pause popup handler.
            pauseButton.gameObject.SetActive(MetaFlow.ManagersInitialized);

            var eventLoop = new EventLoop("Gameplay Window", this);

            InitializeHandlers(eventLoop);

            eventLoop.AddHandler<GearUpEvent>(async _ =>
            {
                // Each input handler ignores its event while Time.timeScale is 0, so gear, reset,
                // camera and similar commands do nothing while the game is paused.
                if (Time.timeScale == 0) return;

                MonoBehaviourSingleton<GameplayManager>.Get.OnGearUpEvent();
            });

            eventLoop.AddHandler<GearDownEvent>(async _ =>
            {
                if (Time.timeScale == 0) return;

                MonoBehaviourSingleton<GameplayManager>.Get.OnGearDownEvent();
            });

            eventLoop.AddHandler<ResetCarEvent>(async _ =>
            {
                if (Time.timeScale == 0) return;

                MonoBehaviourSingleton<GameplayManager>.Get.OnResetCarEvent();
            });

            eventLoop.AddHandler<SloMoEvent>(async _ =>
            {
                if (Time.timeScale == 0) return;

                MonoBehaviourSingleton<GameplayManager>.Get.OnSloMoEvent();
            });

            eventLoop.AddHandler<ChangeCameraEvent>(async _ =>
            {
                if (Time.timeScale == 0) return;

                MonoBehaviourSingleton<GameplayManager>.Get.OnChangeCameraEvent();
            });

            eventLoop.AddHandler<ChangeDiffEvent>(async _ =>
            {
                if (Time.timeScale == 0) return;

                MonoBehaviourSingleton<GameplayManager>.Get.OnChangeDiffEvent();
            });

            eventLoop.AddHandler<ChangeCarEvent>(async _ =>
            {
                if (Time.timeScale == 0) return;

                MonoBehaviourSingleton<GameplayManager>.Get.OnCarChangeEvent();
            });

            eventLoop.AddHandler<ChangeQualityEvent>(async _ =>
            {
                if (Time.timeScale == 0) return;

                MonoBehaviourSingleton<GameplayManager>.Get.OnQualityChangeEvent();
            });

            eventLoop.AddHandler<StartRaceEvent>(async _ =>
            {
                if (Time.timeScale == 0) return;

                MonoBehaviourSingleton<GameplayManager>.Get.OnStartRaceEvent();
            });

            // A finish crossed on the road is not forced: only then do the co-driver reaction play
            // and the drive count rise.
            eventLoop.AddHandler<EndRaceEvent>(async e =>
            {
                await MonoBehaviourSingleton<GameplayManager>.Get.OnEndRaceEvent(e.forced);

                if (!e.forced)
                {
                    if(SimpleAnalytics.Instance) SimpleAnalytics.Instance.AddDrive();

                    var copilot = FindObjectOfType<CopilotController>();
                    // Cases are tested in order: 1 is a win, <= 3 then covers 2 and 3, <= 6 covers
                    // 4 to 6, and places above 6 get the same neutral reaction as 4 to 6.
                    switch (e.playerPlace)
                    {
                        case 1:
                            copilot.PlayReaction(VoiceOverTypeEnum.RaceWin, 100, CopilotMoodEnum.Excited);
                            break;
                        case <= 3:
                            copilot.PlayReaction(VoiceOverTypeEnum.PositiveResult, 100, CopilotMoodEnum.Excited);
                            break;
                        case <= 6:
                            copilot.PlayReaction(VoiceOverTypeEnum.NeutralResult, 100, CopilotMoodEnum.Neutral);
                            break;
                        default:
                            copilot.PlayReaction(VoiceOverTypeEnum.NeutralResult, 100, CopilotMoodEnum.Neutral);
                            break;
                    }
                }
                
                // Runs after the co-driver reaction is started and before the loop is cancelled.
                await RaceSummaryWindow.Get.Flow(e.records, isPlayingCareer);
                
                // The loop ends on a forced end or in career; a finish outside career keeps it
                // running after the summary.
                if(e.forced || isPlayingCareer)
                    controller.CancelLatestLoop();

                // Set after the summary so Flow returns true only for a forced end.
                isRetired = e.forced;
            });

            eventLoop.AddHandler<PhotoModeWindow.OpenPhotoModeEvent>(async e =>
            {
                var gameplayManager = MonoBehaviourSingleton<GameplayManager>.Get;

                // Photo mode opens only before the race ends; for its duration the game is paused
                // and glyphs switch to menu mode, then gameplay glyphs are restored and the game
                // is unpaused.
                if (!gameplayManager.RaceEnded)
                {
                    var prevMode = RewiredGlyphManager.Mode.Gameplay;
                    MonoBehaviourSingleton<RewiredGlyphManager>.Get.ChangeGameMode(RewiredGlyphManager.Mode.Menu);
                
                    gameplayManager.PauseGame(true);
                    await PhotoModeWindow.Get.Flow();
                
                    MonoBehaviourSingleton<RewiredGlyphManager>.Get.ChangeGameMode(prevMode);
                    gameplayManager.PauseGame(false);
                }
            });

            // Flow waits here until the loop is cancelled, for instance by the EndRaceEvent
            // handler or by the pause handler in career; the result is isRetired at that point.
            var loop = controller.RunLoop(eventLoop);
            await loop;

            return isRetired;
        }

        private async UniTask FixCanvasRenderMode()
        {
            // Polled every Update until CurrentCameraFollower is a live object; Unity's implicit
            // bool conversion treats a missing or destroyed follower as false.
            await UniTask.WaitUntil(() => MonoBehaviourSingleton<GameplayManager>.Get.CurrentCameraFollower, PlayerLoopTiming.Update);
            
            var canvas = Window.canvasObject;

            canvas.worldCamera = MonoBehaviourSingleton<GameplayManager>.Get.CurrentCameraFollower.Camera;
            // Screen Space - Camera with a plane distance of 2 draws the HUD 2 units in front of
            // the follower's camera.
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.planeDistance = 2f;
        }

        protected override void InitializeHandlers(EventLoop eventLoop)
        {
            // Without managers, the base handlers and the pause popup handler are skipped, so
            // pause input raises an event that no handler here takes.
            if (!MetaFlow.ManagersInitialized) return;

            base.InitializeHandlers(eventLoop);

            eventLoop.AddHandler<OpenBuyCarPopupEvent>(async e =>
            {
            });

            eventLoop.AddHandler<OpenPauseMenuPopupEvent>(async e =>
            {
                await PausePopup.Get.Flow();
                // If isRetired is already true when the popup closes and this is a career race,
                // the loop is cancelled here too, so Flow returns true.
                if(isRetired && isPlayingCareer)
                    controller.CancelLatestLoop();
            });
        }

        public void ToggleSubtitles(bool active)
        {
            subtitlesContent.SetActive(active);
        }

        public void ToggleCinematic(bool active)
        {
            // The argument is inverted: cinematic mode on hides the HUD.
            uiContent.SetActive(!active);
        }

        /// <summary>
        /// Starts at 60, the check threshold, and is never reset, so the record check runs on every
        /// UpdateSpeedometr call.
        /// </summary>
        float maxSpeedCheckCooldown = 60f;
        
        public void UpdateSpeedometr(float engineRPM, float carSpeed, bool handbrakeActive, string gear)
        {
            speedometr.UpdateSpeedometr(engineRPM, carSpeed, handbrakeActive, gear);

            maxSpeedCheckCooldown += Time.fixedUnscaledDeltaTime;
            
            if (maxSpeedCheckCooldown >= 60f)
            {
                // Floored before comparing: a speed of 183.7 against a record of 180 writes 183 to
                // the store and to the cache.
                int intSpeed = Mathf.FloorToInt(carSpeed);

                if (maxSpeed < intSpeed)
                {
                    MonoBehaviourSingleton<StoreManager>.Get.SetStatValue(StatsConfigs.MaxSpeed, intSpeed);
                    maxSpeed = intSpeed;
                }
            }
        }
        public void UpdateProgress(float normalizedValue)
        {
            // F0 rounds to a whole percent: 0.456 gives "46%".
            progressText.text = $"{(normalizedValue * 100):F0}%";
        }

        public void ToggleUI(bool active)
        {
            Window.SetActive(active);
            // The copilot UI is hidden whatever the value of active.
            FindObjectOfType<CopilotController>().ToggleUI(false);
        }

        public void ShowLoading()
        {
            loadingPanel.SetActive(true);
        }

        public void ShowTimePenalty()
        {
            // Sends a fixed 3-second penalty to CheckpointsManager.AddTestPenalty; this method
            // itself displays nothing.
            int penaltySeconds = 3;
            MonoBehaviourSingleton<CheckpointsManager>.Get.AddTestPenalty(penaltySeconds);
        }

        public void ShowTestPenalty(float penalty)
        {
            penaltyNotification.AddPenalty(penalty);
        }

        public void ShowWrongWay()
        {
            // Repeated calls while the banner is showing have no effect, because
            // IngameNotification.Play returns early.
            wrongWay.Play();
        }

        public void CloseWrongWay()
        {
            // Sets the animator's close flag instead of hiding the banner at once.
            wrongWay.Stop();
        }

        public void ShowTimeSplit(float gapTime)
        {
            // A gap of 1 or more uses the high banner, a negative gap the low one, and 0 up to 1
            // the normal one: 1.2 is high, -0.3 is low, 0.5 is normal.
            switch (gapTime)
            {
                case >= 1:
                    timeSplitHigh.Play(gapTime);
                    break;
                case < 0:
                    timeSplitLow.Play(gapTime);
                    break;
                default:
                    timeSplitNormal.Play(gapTime);
                    break;
            }
        }

        public class ShowTimePenaltyEvent : IEvent
        {
            public readonly int seconds;

            public ShowTimePenaltyEvent(int targetSeconds)
            {
                seconds = targetSeconds;
            }
        }
    }
}
