/*
 * Finish-line trigger for the last checkpoint and the end-of-race presentation. When a car enters,
 * it freezes input, stops the race timer, records the final segment time, mutes audio and then
 * awaits Show. Show builds the player's leaderboard entry, plays a randomly chosen finish camera
 * with the entry's crown content, and, for completed runs only, increments store stats and raises
 * the end-race event. A render texture sized to the game view is created on Awake and destroyed
 * with the object.
 */
using Cysharp.Threading.Tasks;
using DRIVE.CarSetups.Presets;
using DRIVE.Managers;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events.Gameplay;
using DRIVE.Rally.Car;
using DRIVE.Rally.Input;
using DRIVE.Rally.Managers;
using DRIVE.StoreSDKWrapper;
using DRIVE.StoreSDKWrapper.Core;
using DRIVE.UI.Core;
using DRIVE.UI.Windows.Career.Logbook.Leaderboards;
using DRIVE.UI.Windows.Gameplay;
using DRIVE.Utils;
using DRIVE.Utils.Extensions;
using DRIVE.Utils.UI;
using UnityEngine;
using UnityEngine.Localization;

namespace DRIVE.Checkpoints {
    public class FinalLineObject : CheckpointObject {
        private RenderTexture renderTexture;
        private LocalizedString localizedString;

        private void Awake() {
            Insta.Init(this);

            Vector2 size = RTSize.GetMainGameViewSize();
            // The texture is sized to the main game view with a 24-bit depth buffer, and OnDestroy
            // frees it.
            renderTexture = new RenderTexture((int)size.x, (int)size.y, 24);
        }

        private void OnDestroy() {
            Destroy(renderTexture);
        }

        public async UniTask Show(bool retired = false) {
            EndRaceEvent endRaceEvent = null;
            LeaderboardEntry playerRecord;

            // A retired run builds its own entry with rank -1 and localized retired text plus the
            // selected preset's car name and class. GameplayManager.EndRace is not called on this
            // path.
            if (retired) {
                string retiredText = localizedString.GetString("results.retired");
                PresetConfig currentSetup = CarPresetsManager.Get.SelectedPreset;
                playerRecord = new PlayerLeaderboardEntry(-1, retiredText, currentSetup.carSetupDefinition.carName,
                    currentSetup.classType.ToString());
            } else {
                GameplayManager.Get.EndRace();
                endRaceEvent = new EndRaceEvent();
                // For a finished run, the entry comes from the newly constructed EndRaceEvent
                // after GameplayManager.EndRace has run.
                playerRecord = endRaceEvent.playerRecord;
            }

            var finishLineCamera = GameplayManager.Get.CurrentCarController.finishLineCameras.PickRandom();
            finishLineCamera.gameObject.SetActive(true);
            finishLineCamera.InitPositionContent(playerRecord);

            DisableMotionBlur();

            // Waits for the camera's slow-down and for the start of its move. The stats below
            // follow that wait.
            await finishLineCamera.Play();

            if (!retired) {
                // Win and podium stats count only outside career. For example, rank 2 in a
                // non-career race raises Podium but not RacesWon, and rank 1 raises both.
                if (playerRecord.rank == 1 && !GameplayWindow.Get.isPlayingCareer) {
                    StoreManager.Get.IncrementStatValue(StatsConfigs.RacesWon);
                }

                if (playerRecord.rank <= 3 && !GameplayWindow.Get.isPlayingCareer) {
                    StoreManager.Get.IncrementStatValue(StatsConfigs.Podium);
                }

                // Only the four listed biomes have their own completion stat. Any other biome type
                // adds only StagesCompleted.
                switch (BiomesManager.Get.SelectedBiome.biomeType) {
                    case BiomesManager.BiomeEnum.Holzberg:
                        StoreManager.Get.IncrementStatValue(StatsConfigs.HolzbergRacesCompleted);
                        break;
                    case BiomesManager.BiomeEnum.DryCrumbs:
                        StoreManager.Get.IncrementStatValue(StatsConfigs.DryCrumbsRacesCompleted);
                        break;
                    case BiomesManager.BiomeEnum.Revontuli:
                        StoreManager.Get.IncrementStatValue(StatsConfigs.RevontuliRacesCompleted);
                        break;
                    case BiomesManager.BiomeEnum.VinhVang:
                        StoreManager.Get.IncrementStatValue(StatsConfigs.VinhVangRacesCompleted);
                        break;
                }

                StoreManager.Get.IncrementStatValue(StatsConfigs.StagesCompleted);

                // The event is raised last, after the camera and stat updates, and only for runs
                // that were not retired.
                controller.RaiseEvent(endRaceEvent);
            }
        }

        private void DisableMotionBlur() {
            var blur = FindFirstObjectByType<MotionBlurController>();

            if (blur) {
                blur.ToggleMotionBlur(false);
            }
        }

        protected override async void OnTriggerEnter(Collider other) {
            // Ignores any collider whose object has no CarController component.
            if (!other.GetComponent<CarController>()) {
                return;
            }

            GameplayInputManager.Get.inputEnabled = false;
            GameplayInputManager.Get.introInputEnabled = false;
            // The non-forced stop logs and saves the final time. CheckpointTimer must be read
            // before ResetCheckpointTimer so the career record gets the last segment's time rather
            // than zero.
            CheckpointsManager.Get.StopTimer(false);
            CareerManager.Get.AddTrackFinalLineTime(CheckpointsManager.Get.CheckpointTimer);
            CheckpointsManager.Get.ResetCheckpointTimer();
            GameplayManager.Get.MuteSfxAndVoiceOvers(true, true);
            GameplayManager.Get.CurrentCarController.HandleWheelSounds(true);

            await Show();
        }
    }
}
