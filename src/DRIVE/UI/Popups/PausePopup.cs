/*
 * Runs the pause menu during a drive. Flow waits for the gameplay camera follower, then shows the
 * popup, swaps to the menu light, hides copilot subtitles, switches glyphs to menu mode and pauses
 * gameplay. It then draws the track map and runs an event loop until a handler cancels it. Buttons
 * only raise events, except resume, which also undoes the pause state itself. The handlers
 * registered on the loop retire to the race summary, restart through the intro, open photo mode or
 * settings, or unload the biome scene and return to the garage, hiding the 3D map and pins before
 * each hand-off.
 */
using Cysharp.Threading.Tasks;
using DRIVE.Checkpoints;
using DRIVE.Copilot;
using DRIVE.IntroOutro;
using DRIVE.Managers;
using DRIVE.Metagame.Events;
using DRIVE.Metagame.Core;
using DRIVE.Metagame;
using DRIVE.PhotoMode;
using DRIVE.Rally.Managers;
using DRIVE.TrackPaths;
using DRIVE.UI.Core;
using DRIVE.UI.Navigation.Glyphs.Core;
using DRIVE.UI.Windows.Gameplay;
using DRIVE.UI.Windows;
using DRIVE.Utils.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DRIVE.Utils;

namespace DRIVE.UI.Popups
{
    public class PausePopup : ScreenSingleton<PausePopup, VoidC>
    {
        [SerializeField] private Button resumeButton;
        [SerializeField] private Material mapMaterial;
        [SerializeField] private Button restartButton;
        [SerializeField] private Button photoModeButton;
        [SerializeField] private Button retireButton;
        [SerializeField] private Button optionsButton;
        [SerializeField] private Button mainMenuButton;
        [SerializeField] private Image biomeLogo;
        [SerializeField] private TMP_Text trackPathProgressText;
        [SerializeField] private TrackPathSpriteGenerator trackPathGeneratorFull;
        [SerializeField] private TrackPathSpriteGenerator trackPathGeneratorCurrentProgress;
        [SerializeField] private Window3DElementsAnimator map3DAnimator;
        [SerializeField] private Window3DElementsAnimator pins3DAnimator;

        private void Awake()
        {
            // The 3D map and pins start hidden so that they only appear when OnShow animates them
            // in. Listeners are added here once, so Flow can run many times without stacking
            // duplicate listeners.
            Insta.Init(this);
            map3DAnimator.Hide();
            pins3DAnimator.Hide();
            InitializeButtons();
        }

        private void InitializeButtons()
        {
            retireButton.onClick.AddListener(() => { controller.RaiseEvent(new OpenEndingScreenWindowEvent()); });
            // Resume undoes the steps Flow applied: glyphs back to gameplay, unpause, hide the car
            // preview, restore subtitles and the gameplay light. GoBackEvent has no handler in
            // this class, so its effect comes from the handlers added by base.InitializeHandlers.
            resumeButton.onClick.AddListener(() =>
            {
                ScreenTransition.Get.Play(TransitionPresetType.Hard);
                controller.RaiseEvent(new GoBackEvent());
                RewiredGlyphManager.Get.ChangeGameMode(RewiredGlyphManager.Mode.Gameplay);
                GameplayManager.Get.PauseGame(false);
                CarPreviewRenderManager.Get.gameObject.SetActive(false);
                CopilotController.Instance.ToggleSubtitles(true);
                SetMenuLightning(false);
            });
            photoModeButton.onClick.AddListener(() => { controller.RaiseEvent(new PhotoModeWindow.OpenPhotoModeEvent()); });
            restartButton.onClick.AddListener(() => { controller.RaiseEvent(new GameplayRestartEvent()); });
            optionsButton.onClick.AddListener(() => { controller.RaiseEvent(new OpenSettingsWindowEvent()); });
            mainMenuButton.onClick.AddListener(() => { controller.RaiseEvent(new OpenHomeWindowEvent()); });
        }

        public async UniTask Flow()
        {
            await FixCanvasRenderMode();
            Show(true);
            SetMenuLightning(true);
            CopilotController.Instance.ToggleSubtitles(false);
            RewiredGlyphManager.Get.ChangeGameMode(RewiredGlyphManager.Mode.Menu);
            GameplayManager.Get.PauseGame(true);
            // The progress label is copied once when pausing and is not refreshed while the popup
            // stays open.
            trackPathProgressText.text = GameplayWindow.Get.progressText.text;

            //Map stuff
            InitializeMap();

            var loop = new EventLoop("Pause Popup", this);
            InitializeHandlers(loop);
            CarPreviewRenderManager.Get.gameObject.SetActive(true);
            CarPreviewRenderManager.Get.CustomUpdateLookAt(CarPreviewCameraPositionType.Pause, true);
            // Blocks until the loop is cancelled, for example by the restart handler or, in career
            // mode, by the retire handler.
            await controller.RunLoop(loop);

            // Cleanup for when the loop ends; restart has already hidden the popup, so Hide runs a
            // second time in that path.
            map3DAnimator.Hide();
            pins3DAnimator.Hide();
            Hide(true);
        }

        /// <summary>
        /// The canvas updates its Render Mode every time the main camera is changed.
        /// We needed to delay the Pause Popup a bit in order for the stacked main camera to change properly,
        /// so this waits until the gameplay camera follower is available.
        /// </summary>
        private async UniTask FixCanvasRenderMode()
        {
            // The follower is a Unity object used as a bool, so the wait ends on the first Update
            // where it exists and has not been destroyed.
            await UniTask.WaitUntil(() => GameplayManager.Get.CurrentCameraFollower, PlayerLoopTiming.Update);
        }

        protected override void InitializeHandlers(EventLoop eventLoop)
        {
            base.InitializeHandlers(eventLoop);

            // The game is unpaused first so the finish-line sequence and summary play in a running
            // game. The run is also flagged as retired before the UI changes.
            eventLoop.AddHandler<OpenEndingScreenWindowEvent>(async e =>
            {
                GameplayManager.Get.PauseGame(false);
                GameplayWindow.Get.isRetired = true;
                SetMenuLightning(false);
                await UniTask.Yield(PlayerLoopTiming.PostLateUpdate); // Need 1 frame to update UI screen Camera.

                Hide(false);

                // Read before the awaits below, so the summary and the later cancel decision use
                // the value from the moment of retiring.
                bool isPlayingCareer = GameplayWindow.Get.isPlayingCareer;

                //Disabling 3D Elements
                map3DAnimator.Hide();
                pins3DAnimator.Hide();

                var endingScreenDisplay = CheckpointsManager.Get.GetFinalLineObject().Show(true);
                await endingScreenDisplay;

                await RaceSummaryWindow.Get.Flow(null, isPlayingCareer);
                // Only career runs cancel the latest loop after the summary. Otherwise this loop
                // keeps running after the summary returns.
                if (isPlayingCareer)
                {
                    controller.CancelLatestLoop();
                }
            });

            // Timers and player times are reset before the intro replays. The loop is cancelled
            // only after the restart intro finishes, and that lets Flow reach its cleanup.
            eventLoop.AddHandler<GameplayRestartEvent>(async eventData =>
            {
                Hide(true);

                //Disabling 3D Elements
                map3DAnimator.Hide();
                pins3DAnimator.Hide();

                CarPreviewRenderManager.Get.gameObject.SetActive(false);
                SetMenuLightning(false);
                CopilotController.Instance.ToggleSubtitles(true);
                CheckpointsManager.Get.ResetTimer();
                GameplayManager.Get.ResetPlayerTimes();
                
                await IntroWindow.Get.FlowRestart();
                controller.CancelLoop(eventLoop);
            });
            
            // The popup itself is left up here and only the 3D elements, the car preview and the
            // menu light are turned off. After photo mode returns they are restored and the popup
            // is shown again without a transition.
            eventLoop.AddHandler<PhotoModeWindow.OpenPhotoModeEvent>(async eventData =>
            {
                map3DAnimator.Hide();
                pins3DAnimator.Hide();
                CarPreviewRenderManager.Get.gameObject.SetActive(false);
                SetMenuLightning(false);
                await PhotoModeWindow.Get.Flow();
                SetMenuLightning(true);
                CarPreviewRenderManager.Get.gameObject.SetActive(true);
                Show(false);
            });

            // The gameplay UI, subtitles, car preview and 3D elements are turned off for the
            // options window. Afterwards the pause is applied again, the preview and gameplay UI
            // are restored, and the top bar is hidden before the popup reappears.
            eventLoop.AddHandler<OpenSettingsWindowEvent>(async eventData =>
            {
                GameplayWindow.Get.ToggleUI(false);
                CopilotController.Instance.ToggleSubtitles(false);
                CarPreviewRenderManager.Get.gameObject.SetActive(false);
                map3DAnimator.Hide();
                pins3DAnimator.Hide();
                await OptionsWindow.Get.Flow(true);
                GameplayManager.Get.PauseGame(true);
                CarPreviewRenderManager.Get.gameObject.SetActive(true);
                GameplayWindow.Get.ToggleUI(true);
                TopBar.Get.Hide(true);
                Show(false);
            });

            // Order matters in this handler. Navigation is disabled, the game is unpaused, and one
            // frame passes for the UI camera. Windows close back to the garage, the loop stack is
            // cancelled, and the loading screen shows. Only then is the biome scene unloaded.
            eventLoop.AddHandler<OpenHomeWindowEvent>(async eventData =>
            {
                //Disable Event System Navigation Events to avoid trigger errors.
                EventSystem.current.sendNavigationEvents = false;
                EventSystem.current.SetSelectedGameObject(null);

                //Resume flow.
                GameplayManager.Get.PauseGame(false);
                GameplayWindow.Get.isRetired = true;
                await UniTask.Yield(PlayerLoopTiming.PostLateUpdate); // Need 1 frame to update UI screen Camera.
                
                //Close all other windows until reaching the GarageWindow
                //(Important to update main camera's UACD properly)
                UIManager.Get.CloseUntil<GarageWindow>();

                //Cancel loop 
                controller.CancelLoopStack(GarageWindow.Get);
                GameplayWindow.Get.ShowLoading();

                //Disable 3d Elements
                map3DAnimator.Hide();
                pins3DAnimator.Hide();

                //Unload Scene
                if (MetaFlow.ManagersInitialized)
                    await SceneManager.UnloadSceneAsync(BiomesManager.Get.SelectedBiome.sceneName, UnloadSceneOptions.UnloadAllEmbeddedSceneObjects);

                Object.FindObjectOfType<MenuMusic>().audioSource.Stop();
            });
        }

        private async void InitializeMap()
        {
            // Both generators draw the selected track. The second one is limited to the part
            // already driven: with progress 1500 and distance 3000 it draws 0.5, and any overshoot
            // is clamped to 1.
            BiomesManager.TrackConfig trackConfig = BiomesManager.Get.SelectedTrack;

            await trackPathGeneratorFull.Render(trackConfig.SelectedTrackDefinition);
            var progress = Mathf.Clamp(CheckpointsManager.Get.progress / trackConfig.SelectedTrackDefinition.distance, 0, 1);
            await trackPathGeneratorCurrentProgress.Render(trackConfig.SelectedTrackDefinition, progress);

            biomeLogo.sprite = BiomesManager.Get.SelectedBiome.biomeLogoColor;
            mapMaterial.SetTexture("_BaseMap", BiomesManager.Get.SelectedBiome.biomeMap.texture);


            // Pins are placed after the full path has been drawn. OnShow places them again once
            // the map animation finishes.
            trackPathGeneratorFull.UpdatePinPositions();
        }

        /// <summary>
        /// Gives focus to the resume button so that gamepad navigation has a starting point. The
        /// pins only appear after the map's show animation has finished.
        /// </summary>
        public override async void OnShow(bool playTransition)
        {
            base.OnShow(playTransition);
            // This subscription is removed again in OnFinish, so the handler stays registered only
            // while the popup is shown.
            RewiredGlyphManager.ControllerChanged += UpdateNavigationElement;
            EventSystem.current.sendNavigationEvents = true;
            EventSystem.current.SetSelectedGameObject(resumeButton.gameObject);

            await map3DAnimator.ShowAsync();
            pins3DAnimator.Show();
            trackPathGeneratorFull.UpdatePinPositions();
        }

        public override void OnFinish(bool playTransition)
        {
            base.OnFinish(playTransition);
            RewiredGlyphManager.ControllerChanged -= UpdateNavigationElement;
        }

        private void UpdateNavigationElement()
        {
            // Focus is restored only when nothing is selected. Switching controllers therefore
            // never overrides a selection that is already there.
            if (EventSystem.current.currentSelectedGameObject == null)
            {
                EventSystem.current.sendNavigationEvents = true;
                EventSystem.current.SetSelectedGameObject(resumeButton.gameObject);
            }
        }

        private void SetMenuLightning(bool active)
        {
            // Exactly one light is on at a time: true turns on the home window's menu light, false
            // turns on the gameplay main light.
            ArtController.Instance.MainLight.gameObject.SetActive(!active);
            HomeWindow.Get.mainLight.gameObject.SetActive(active);
        }
    }
}
