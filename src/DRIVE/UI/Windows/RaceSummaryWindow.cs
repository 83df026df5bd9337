/*
 * Runs the results screen after a race. Flow moves the canvas onto the car's finish camera and
 * builds a single retired entry when no records arrive. It then shows the top-three block, saves
 * track progress, awards placement money and waits on an event loop until the continue button
 * raises ShowFinalScreen. For a retired run, that event's handler unloads the biome scene and
 * cancels back to the garage or the latest career loop; otherwise it hands the records to the
 * final screen. Flow sets localRecords, isRetired and isPlayingCareer before the steps and handler
 * that read them. After the loop, Flow restores time settings and the overlay, then hides.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using DRIVE.CarSetups.Core;
using DRIVE.CarSetups.Definitions;
using DRIVE.Checkpoints;
using DRIVE.Copilot;
using DRIVE.Managers;
using DRIVE.Metagame;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.PlayFab.Core;
using DRIVE.PlayFab.Services.Leaderboards;
using DRIVE.PlayFab.Services.Replays;
using DRIVE.Rally.Car;
using DRIVE.Rally.Managers;
using DRIVE.UI.Core;
using DRIVE.UI.Navigation.Glyphs.Core;
using DRIVE.UI.Windows.Career;
using DRIVE.UI.Windows.Career.Logbook.Leaderboards;
using DRIVE.UI.Windows.FinalScreen;
using DRIVE.UI.Windows.Gameplay;
using DRIVE.Utils;
using DRIVE.Utils.Extensions;
using DRIVE.Utils.UI;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.SceneManagement;

namespace DRIVE.UI.Windows
{
    public class RaceSummaryWindow : ScreenSingleton<RaceSummaryWindow, VoidC>
    {
        [SerializeField] private GameObject menuMainLight;
        [SerializeField] private RectTransform doodleContainer;
        [SerializeField] private TMP_Text moneyRewardText;
        [SerializeField] private TMP_Text totalMoneyText;
        [SerializeField] private Top3ContentController top3ContentController;

        [SerializeField] private Window3DElementsAnimator elements3DAnimator;

        private LocalizedString localizedString;
        /// <summary>
        /// Records of the finished race, kept for progress saving and the final screen; when
        /// retired, it holds the one entry built in Flow.
        /// </summary>
        private List<LeaderboardEntry> localRecords;
        private bool isPlayingCareer;
        /// <summary>
        /// Set in Flow when records were null or empty; it zeroes the money reward and sends the
        /// continue handler down the unload path.
        /// </summary>
        private bool isRetired;

        private void Awake()
        {
            Insta.Init(this);

            if (elements3DAnimator)
                elements3DAnimator.Hide();
        }

        /// <summary>
        /// Whether the records are given or built here, they must contain an entry with
        /// isPlayerRecord set, or First throws InvalidOperationException.
        /// </summary>
        public async UniTask Flow(List<LeaderboardEntry> records, bool isCareer)
        {
            BottomBar.southButton.Disable();

            BottomBar.SetScreenSpaceOverlay(true);

            await FixCanvasRenderMode();

            // Without initialized managers Flow stops here, after the bottom bar changes and
            // before the window is shown.
            if (!MetaFlow.ManagersInitialized)
                return;

            if (records.IsNullOrEmpty())
            {
                var localizedRetiredString = localizedString.GetString("results.retired");
                var currentPresetConfig = CarPresetsManager.Get.SelectedPreset;
                // Gives the rest of the flow a player row: the localized retired text with the
                // selected preset's car name and class.
                records = new List<LeaderboardEntry>
                {
                    new PlayerLeaderboardEntry(-1, localizedRetiredString,
                        currentPresetConfig.carSetupDefinition.carName, currentPresetConfig.classType.ToString())
                };
                isRetired = true;
            }
            else
            {
                isRetired = false;
            }

            localRecords = records;
            var playerRecord = localRecords.First(r => r.isPlayerRecord);
            isPlayingCareer = isCareer;
            if (isPlayingCareer)
            {
                // Career runs stamp the track times with the latest selected race class before
                // that race's leaderboard data is updated from them.
                GameplayManager.Get.trackTimes.carClassType = CareerManager.Get.LatestSelectedRaceClass.classType;
                CareerManager.Get.LatestSelectedRace.UpdateLeaderboardData(GameplayManager.Get.trackTimes);
            }

            RewiredGlyphManager.Get.ChangeGameMode(RewiredGlyphManager.Mode.Menu);
            CopilotController.Instance.ToggleSubtitles(false);
            CopilotController.Instance.ToggleUI(false);
            GameplayManager.Get.CurrentCameraFollower.gameObject.SetActive(false);
            Show(false);

            var eventLoop = new EventLoop("Race Summary Window", this);

            top3ContentController.Init(playerRecord);

            InitializeHandlers(eventLoop);
            // SaveTrackFinishProgress is async void, so it runs up to its first await and any
            // upload finishes while the event loop is already running.
            SaveTrackFinishProgress();
            SetDoodlePrefab();
            AddMoneyForPlacement(playerRecord);

            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
            // Binding the continue button only after this yield keeps ShowFinalScreen from being
            // raised in the same frame the window was shown.
            InitializeSelectButton();

            // Returns once the loop is cancelled; for career, the ShowFinalScreen handler does
            // this with CancelLatestLoop.
            await controller.RunLoop(eventLoop);
            
            CarPreviewRenderManager.Get.CustomUpdateLookAt(CarPreviewCameraPositionType.Front, true);

            Time.timeScale = 1;
            Time.fixedDeltaTime = 0.01f;
            BottomBar.SetScreenSpaceOverlay(false);
            Hide();
        }

        protected override void InitializeHandlers(EventLoop eventLoop)
        {
            // Without initialized managers, not even the base handlers are registered.
            if (!MetaFlow.ManagersInitialized)
                return;

            base.InitializeHandlers(eventLoop);

            eventLoop.AddHandler<ShowFinalScreen>(async _ =>
            {
                if (isRetired)
                {
                    ScreenSingleton<GameplayWindow, VoidC>.Get.ShowLoading();

                    if (MetaFlow.ManagersInitialized)
                        await SceneManager.UnloadSceneAsync(BiomesManager.Get.SelectedBiome.sceneName,
                            UnloadSceneOptions.UnloadAllEmbeddedSceneObjects);

                    FindObjectOfType<MenuMusic>().audioSource.Stop();

                    // Outside career, the UI closes down to the garage and loops are cancelled up
                    // to the garage's; in career, only the latest loop is cancelled.
                    if (!this.isPlayingCareer)
                    {
                        UIManager.Get.CloseUntil<GarageWindow>();
                        controller.CancelLoopStack(ScreenSingleton<GarageWindow, VoidC>.Get);
                    }
                    else
                    {
                        controller.CancelLatestLoop();
                    }
                }
                else
                {
                    await ScreenSingleton<FinalScreenWindow, VoidC>.Get.Flow(localRecords, isPlayingCareer);
                }

                // In career this runs after either branch, including after the final screen's Flow
                // has completed.
                if (isPlayingCareer)
                    controller.CancelLatestLoop();
            });
        }

        /// <summary>
        /// Waits until a camera follower exists, then renders the canvas through the first active
        /// finish line camera at plane distance 2. If none is active, it activates the first one,
        /// so finishLineCameras must not be empty.
        /// </summary>
        private async UniTask FixCanvasRenderMode()
        {
            await UniTask.WaitUntil(() => GameplayManager.Get.CurrentCameraFollower);
            var canvas = this.Window.canvasObject;
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.planeDistance = 2;
            var enabledFinishCamera = GameplayManager.Get
                .CurrentCarController
                .finishLineCameras
                .FirstOrDefault(c => c.gameObject.activeSelf);

            if (enabledFinishCamera == null)
            {
                enabledFinishCamera = GameplayManager
                    .Get
                    .CurrentCarController
                    .finishLineCameras[0];
                enabledFinishCamera.gameObject.SetActive(true);
            }

            canvas.worldCamera = enabledFinishCamera.cam;
        }

        private void InitializeSelectButton()
        {
            this.BottomBar.southButton.Init(() => { controller.RaiseEvent(new ShowFinalScreen()); }, "button.continue");
        }

        public override async void OnShow(bool playTransition)
        {
            base.OnShow(playTransition);

            if (elements3DAnimator)
                elements3DAnimator.Show();
        }

        private void AddMoneyForPlacement(LeaderboardEntry playerRecord)
        {
            var moneyReward = 0;
            // The total is read before AddMoney, so the texts start at the old total and the
            // animation counts up to the new one.
            var totalMoney = EconomyManager.Get.Money;
            if (!isRetired)
            {
                moneyReward = EconomyManager.Get.GetMoneyForPlacement(playerRecord.rank, isPlayingCareer);
                EconomyManager.Get.AddMoney(moneyReward);
            }

            moneyRewardText.text = $"{moneyReward}";
            totalMoneyText.text = $"{totalMoney}";
            StartCoroutine(AnimateTotal(totalMoney, moneyReward));
        }

        /// <summary>
        /// After 0.5 s of real time, the timer grows by half the unscaled delta each frame, so the
        /// count runs for about 2 s whatever the time scale. With total 1000 and reward 250, the
        /// count reads 1125 at timer 0.5. The loop exits before reaching 1, so the exact sum is
        /// written afterwards.
        /// </summary>
        private IEnumerator AnimateTotal(int total, int reward)
        {
            yield return new WaitForSecondsRealtime(0.5f);

            var timer = 0f;
            while (timer < 1f)
            {
                var lerped = Mathf.FloorToInt(Mathf.Lerp(total, total + reward, timer));
                totalMoneyText.text = $"{lerped}";
                timer += Time.unscaledDeltaTime * 0.5f;
                yield return null;
            }

            totalMoneyText.text = $"{total + reward}";
        }

        private void SetDoodlePrefab()
        {
            var currentClassType = CarPresetsManager.Get.SelectedPreset.classType;
            var currentClassDefinition = CarSetupsManager.Get.resources.classDefinitions
                .FirstOrDefault(c =>
                    c.classType ==
                    currentClassType);

            // Children are walked from last to first because DestroyImmediate removes each one at
            // once, which shifts later indices. In play mode, Destroy defers removal to the end of
            // the frame.
            for (var i = doodleContainer.childCount - 1; i >= 0; i--)
            {
                var child = doodleContainer.GetChild(i);
                if (Application.isPlaying)
                {
                    Destroy(child.gameObject);
                }
                else
                {
                    DestroyImmediate(child.gameObject);
                }
            }

            // A doodle is created only when the selected class has a definition with a prefab, and
            // it is tinted with that class's accent color.
            if (currentClassDefinition is { doodlePrefab: not null })
            {
                var doodleInstance = Instantiate(currentClassDefinition.doodlePrefab, this.doodleContainer);
                doodleInstance.SetColor(currentClassDefinition.accentColor);
            }
        }

        private async void SaveTrackFinishProgress()
        {
            var currentTrack = BiomesManager.Get.SelectedTrack;
            var checkpointsManager = CheckpointsManager.Get;

            // The track receives the checkpoint distance and a ride count of 1 before any time is
            // compared.
            currentTrack.SetTotalDistance(checkpointsManager.Distance);
            currentTrack.SetTotalRides(1);

            var playerRecord = localRecords.FirstOrDefault(r => r is PlayerLeaderboardEntry);
            if (playerRecord != null)
            {
                var currentScore = playerRecord.GetScore();
                currentTrack.SetBestPosition(playerRecord.rank);

                var replaysService = PFService.Get<ReplaysService>();
                var selfReplay = replaysService.selfReplayData;
                var remoteTimeInSeconds = 0f;
                if (selfReplay != null && selfReplay.leaderboardEntryData != null)
                {
                    // The remote score is in milliseconds; 83456 becomes 83.456 s, the unit of the
                    // local score.
                    remoteTimeInSeconds = selfReplay.leaderboardEntryData.Score / 1000f;
                }

                // A positive remote time that beats this run becomes the best time, and the
                // recording is stopped without being kept.
                if (remoteTimeInSeconds > 0 && remoteTimeInSeconds < currentScore)
                {
                    currentTrack.SetBestTime(remoteTimeInSeconds, isPlayingCareer);
                    Debug.Log($"Setting best time from remote: {remoteTimeInSeconds}");
                    
                    GameplayManager.Get.CurrentCarController.GetComponent<PlayerCarRecorder>()
                        .StopRecording(false, playerRecord.GetScore());
                }
                else
                {
                    currentTrack.SetBestTime(currentScore, isPlayingCareer);
                    var currentBestTime = currentTrack.selectedReversed
                        ? currentTrack.BestTimeReversed
                        : currentTrack.BestTimeNormal;
                    var currentBestCareerTime = currentTrack.selectedReversed
                        ? currentTrack.BestCareerTimeReversed
                        : currentTrack.BestCareerTimeNormal;
                    // A run is a new best when its positive score equals the stored best for the
                    // selected direction after SetBestTime, or, in career, the stored career best.
                    // Approximately absorbs float differences.
                    var isPlayerNewBest = currentScore > 0 &&
                                          (Mathf.Approximately(currentBestTime, currentScore) || this.isPlayingCareer && Mathf.Approximately(currentBestCareerTime, currentScore));

                    var shouldRecord = isPlayerNewBest;
                    GameplayManager.Get.CurrentCarController.GetComponent<PlayerCarRecorder>()
                        .StopRecording(shouldRecord, playerRecord.GetScore());

                    Debug.Log($"Player Score: {currentScore}, Is New Record: {isPlayerNewBest}");

                    if (shouldRecord)
                    {
                        // Seconds go back to whole milliseconds for upload, so 83.4567 becomes
                        // 83456.
                        var totalScore = Mathf.FloorToInt(currentScore * 1000);
                        var presetConfig = CarPresetsManager.Get.SelectedPreset;
                        await PFService.Get<LeaderboardsService>().UploadLeaderboardData(totalScore, presetConfig);
                    }
                }
            }
        }

        private class ShowFinalScreen : IEvent
        {
        }
    }
}
