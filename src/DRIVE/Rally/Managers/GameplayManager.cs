/*
 * Runs one rally stage for the player. Init loads the track path, builds a local leaderboard of
 * eleven generated rivals plus the player, spawns the car and ghost, sets up the camera and starts
 * the checkpoint and pacenote managers. The On...Event methods react to input by changing gears,
 * camera, time scale, car, quality or race state. Each frame Update takes the nearest waypoint and
 * off-road distance from the track path controller. It uses them for wrong-way warnings, for
 * putting back a car that is too far off the road, and for adding to the checkpoint manager's
 * progress. Init must run before Update, ToggleGhost or PauseGame, which use the car, ghost and
 * camera it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using DRIVE.CarSetups;
using DRIVE.CarSetups.Definitions;
using DRIVE.CarSetups.Presets;
using DRIVE.Checkpoints;
using DRIVE.Copilot;
using DRIVE.Managers;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.Pacenotes;
using DRIVE.Rally.Camera;
using DRIVE.Rally.Car;
using DRIVE.Rally.Input;
using DRIVE.TrackPaths;
using DRIVE.TrackPaths.Configs;
using DRIVE.UI.Core;
using DRIVE.UI.Windows;
using DRIVE.UI.Windows.Career.Logbook.Leaderboards;
using DRIVE.UI.Windows.Gameplay;
using DRIVE.Utils;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Profiling;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace DRIVE.Rally.Managers
{
    public class GameplayManager : MonoBehaviourSingleton<GameplayManager>
    {
        [Header("Cars")]
        [SerializeField] private CarController[] availableCars;
        [SerializeField] private GhostCarPlayback ghostCarPlaybackPrefab;
        [SerializeField]private AudioMixer mixer;

        public GameResources resources;
        public TrackPathController trackPathController;
        
        /// <summary>
        /// First child of the spawned ghost. ToggleGhost hides only this child, so the playback
        /// object itself stays active.
        /// </summary>
        private GameObject ghostBody;
        /// <summary>
        /// Index into availableCars. It is read only when Init gets no preset.
        /// </summary>
        private int currentCar = 0;
        
        private PresetConfig currentCarPresetConfig;
        private TrackPathDefinition currentTrackPathDefinition;
        public CarController CurrentCarController { get; private set; }
        public GhostCarPlayback GhostCarPlayback { get; private set; }
        public CameraCarFollower CurrentCameraFollower { get; private set; }
        public CarSetupDefinition CarSetup { get => CurrentCarController.CarSetup; }
        public TestCanvas TestCanvas { get; private set; }

        /// <summary>
        /// Minimum seconds, by Time.time, between two wrong-way warnings and between hiding the
        /// warning.
        /// </summary>
        private float wrongThreshold = 3f;
        /// <summary>
        /// Waypoint index from the last GetOffroadDistance result. It is passed back into that call
        /// each frame and compared with the new result to tell the direction of travel.
        /// </summary>
        [SerializeField] private int currentWaypoint = 0;
        public float CurrentWaypoint { get => currentWaypoint; }
        [SerializeField] private float distanceToRoad =0;
        public float DistanceToRoad { get => distanceToRoad; }
        /// <summary>
        /// Gates the automatic off-road reset in Update. Nothing here changes it, so it keeps its
        /// serialized value.
        /// </summary>
        [SerializeField] private bool carOnTrack = true;
        /// <summary>
        /// Seconds spent in a row more than 12 units from the road. It drops to 0 as soon as the
        /// car is closer.
        /// </summary>
        private float timeAwayFromRoad = 0;
        /// <summary>
        /// Goes down by one each frame the waypoint index moves backward and is reset to 0 when it
        /// moves forward. Frames with an unchanged index leave it as it is, so a warning needs at
        /// least four backward steps (-4 &lt; -3).
        /// </summary>
        private float wrongWay;
        private float wrongWayTime;
        [NonSerialized]
        public TrackPathDefinition.TrackTimes trackTimes;
        [NonSerialized]
        public PlayerLeaderboardEntry playerLeaderboardEntry;
        
        [SerializeField]  private bool raceEnded = false;
        public bool RaceEnded { get => raceEnded; }

        void Start()
        {
            Insta.Init(this);
        }

        [SerializeField] private CarController carControllerPrefab;


        /// <summary>
        /// trackPathController.Init must come before InitLocalTrackTimes, which reads the
        /// controller's current track path name. A null definition is replaced by the controller's
        /// current path only after that.
        /// </summary>
        public void Init(PresetConfig presetConfig, TrackPathDefinition trackPathDefinition)
        {
            currentCarPresetConfig = presetConfig;
            currentTrackPathDefinition = trackPathDefinition;
            // Both counters start at 0, so wrong-way checks and progress counting begin from the
            // first waypoint.
            currentWaypoint = 0;
            latestWaypointID = 0;
            trackPathController.Init(trackPathDefinition);
            InitLocalTrackTimes();
            if (trackPathDefinition == null)
            {
                currentTrackPathDefinition = trackPathController.currentTrackPath;
            }

            CarController controller;
            // With a preset, the single carControllerPrefab is used. Without one, the car comes
            // from availableCars at currentCar, which is how OnCarChangeEvent picks the next car.
            if (presetConfig != null)
            {
                availableCars = new[] { carControllerPrefab };
                controller = carControllerPrefab;
            }
            else
            {
                controller = availableCars[currentCar];
            }
            
            FindObjectOfType<CopilotController>()
                .ToggleUI(false);

            CurrentCarController = Instantiate(controller, trackPathController.SpawnPoint.position, trackPathController.SpawnPoint.rotation);
            
            CurrentCarController.Init(presetConfig);
            
            GhostCarPlayback = Instantiate(ghostCarPlaybackPrefab);
            ghostBody = GhostCarPlayback.transform.GetChild(0).gameObject;
            // The ghost is shown unless the saved setting is something other than 1. When no
            // setting is saved, it defaults to shown.
            ToggleGhost(PlayerPrefs.GetInt("settings:ghostReplay", 1) == 1);
            
            CurrentCameraFollower = FindObjectOfType<CameraCarFollower>();
            // The camera offsets come from the new car's setup and are set before both resets
            // below.
            CurrentCameraFollower.SetCameraPositions(CurrentCarController.CameraSetup);
            
            
            CurrentCarController.ResetCar(trackPathController.SpawnPoint, false);
            CurrentCameraFollower.ResetCamera(CurrentCarController);
            
            // Only the checkpoints manager is checked. When it exists, both it and the pacenotes
            // manager start the race on the resolved path.
            if (CheckpointsManager.Get)
            {
                CheckpointsManager.Get.RaceStart(currentTrackPathDefinition);
                PacenotesManager.Get.RaceStart(currentTrackPathDefinition);
            }
        }

        public void ToggleGhost(bool active)
        {
            ghostBody.SetActive(active);
        }

        /// <summary>
        /// A time scale of 0 freezes scaled time and physics. Unpausing sets 1 again and restores
        /// the saved volumes through MuteSfxAndVoiceOvers.
        /// </summary>
        public void PauseGame(bool status)
        {
            Time.timeScale = status ? 0 : 1;
            MuteSfxAndVoiceOvers(status, status);
            CurrentCarController.HandleWheelSounds(status);
        }

        public void MuteSfxAndVoiceOvers(bool sfxStatus, bool voiceOverStatus)
        {
            // Saved volumes are on a 0–100 scale. Muting uses 0, which ConvertToDecibel clamps to
            // its floor.
            var realVol = sfxStatus ? 0 : PlayerPrefs.GetFloat("settings:sfxAudio", 100f);
            
            // The mixer parameter is looked up by the name of SoundManager's sfx mixer object, so
            // the exposed parameter must carry that same name.
            mixer.SetFloat(SoundManager.Get.sfxMixer.name, ConvertToDecibel(realVol / 100f));

            realVol = voiceOverStatus ? 0 : PlayerPrefs.GetFloat("settings:voiceOverAudio", 100f);
            
            mixer.SetFloat(SoundManager.Get.voiceOversMixer.name, ConvertToDecibel(realVol / 100f));
        }
        /// <summary>
        /// Turns linear gain into decibels as 20·log10(value). The 0.0001 floor keeps 0 from giving
        /// -infinity: 0 gives -80 dB, 0.5 about -6 dB and 1 gives 0 dB.
        /// </summary>
        static float ConvertToDecibel(float value)
        {
            return Mathf.Log10(Mathf.Max(value, 0.0001f)) * 20;
        }

        public void OnGearUpEvent()
        {
            CurrentCarController.GearUp();
        }
        
        public void OnGearDownEvent()
        {
            CurrentCarController.GearDown();
        }
        
        public void OnResetCarEvent()
        {
            // The off-road watch starts again from the first waypoint, where the car now is.
            currentWaypoint = 0;
            CurrentCarController.ResetCar(trackPathController.SpawnPoint, false);
            CurrentCameraFollower.ResetCamera();
        }
        
        public void OnSloMoEvent()
        {
            // Toggles between 1 and 0.2. Any other scale, such as 0 while paused, goes to 1,
            // because only a scale of 1 passes the epsilon test.
            Time.timeScale = Mathf.Abs(Time.timeScale - 1) < Mathf.Epsilon ? 0.2f : 1f;
        }

        public void OnChangeCameraEvent()
        {
            CameraType camType = CurrentCameraFollower.ChangeCamera();
            // The inside camera switches the car to its interior sounds, and every other camera
            // switches back.
            CurrentCarController.ChangeSounds(camType == CameraType.Inside);
        }

        public void OnChangeDiffEvent()
        {
            CurrentCarController.ChangeDiff();
        }
        
        //CHEAT
        public void OnCarChangeEvent()
        {
            // With fewer than two cars there is nothing to switch to, and the current car is left
            // alone.
            if (availableCars.Length < 2)
                return;

            // The old car is destroyed before Init spawns the next one at the spawn point.
            Destroy(CurrentCarController.gameObject);
            currentCar++;

            // The index wraps around. With three cars, index 2 goes to 3 and then back to 0.
            if (currentCar >= availableCars.Length)
                currentCar = 0;
            
            // A null preset makes Init take the car from availableCars at the new index.
            Init(null, currentTrackPathDefinition);
            
            CheckpointsManager.Get.ChangeCar();
        }

        public void OnQualityChangeEvent()
        {
            int currentQualityLevel = QualitySettings.GetQualityLevel();
            currentQualityLevel++;
            // Cycles through all quality levels and wraps from the last back to 0.
            if (currentQualityLevel >= QualitySettings.count)
                currentQualityLevel = 0;
            QualitySettings.SetQualityLevel(currentQualityLevel, true);
        }

        /// <summary>
        /// Clears the race state and both waypoint counters, turns input back on, restarts both
        /// managers, then puts the car back at the spawn point through OnResetCarEvent.
        /// </summary>
        public void OnStartRaceEvent()
        {
            raceEnded = false;
            currentWaypoint = 0;
            latestWaypointID = 0;
            GameplayInputManager.Get.inputEnabled = true;
            GameplayInputManager.Get.introInputEnabled = true;
            CheckpointsManager.Get.RaceStart(currentTrackPathDefinition);
            PacenotesManager.Get.RaceStart(currentTrackPathDefinition);
            OnResetCarEvent();
        }

        public void EndRace()
        {
            raceEnded = true;
        }
        
        public async UniTask OnEndRaceEvent(bool forced)
        {
            // The timer stops before input is turned off and before the wait, so the delay is not
            // counted in the race time.
            CheckpointsManager.Get.StopTimer(forced);
            
            // Input stops at once. A non-forced end waits 5 seconds of real time (the finish
            // camera leaves the game frozen) before the checkpoint and pacenote managers end the
            // race.
            GameplayInputManager.Get.inputEnabled = false;
            GameplayInputManager.Get.introInputEnabled = false;
            await UniTask.Delay(forced ? 0: 5000, true);
            
            CheckpointsManager.Get.EndRace();
            PacenotesManager.Get.EndRace();
        }

        /// <summary>
        /// Highest waypoint for which progress has been added. Within a race it only increases.
        /// </summary>
        int latestWaypointID;
        void Update()
        {
            // While the loading window is shown, input is off or there is no biome spline, no
            // tracking, reset or progress happens.
            if (ScreenSingleton<GameLoadingWindow, VoidC>.Get.Visible)
            {
                return;
            }
            
            if(!GameplayInputManager.Get.inputEnabled)
                return;
            
            if (!trackPathController.CurrentBiomeSpline)
                return;
            
            if (trackPathController == null)
            {
                Debug.LogError("trackPathController null");
            }
            if (CurrentCarController == null)
            {
                Debug.LogError("CurrentCarController null");
            }

            // Key is the nearest waypoint index and Value is the car's distance from the road.
            var offRoadData = trackPathController.GetOffroadDistance(CurrentCarController.transform.position, currentWaypoint);

            if (currentWaypoint > offRoadData.Key)
            {
                wrongWay--;
                
                // The warning and voice reaction fire once the counter is below -3 and more than
                // wrongThreshold seconds have passed since the last warning or hide.
                if (wrongWay < -3f && Time.time - wrongWayTime > wrongThreshold)
                {
                    wrongWayTime = Time.time;
                    
                    FindObjectOfType<CopilotController>()
                        .PlayReaction(VoiceOverTypeEnum.WrongWay, 15);

                    if (ScreenSingleton<GameplayWindow, VoidC>.Get.Visible)
                    {
                        ScreenSingleton<GameplayWindow, VoidC>.Get.ShowWrongWay();
                    }
                }
            } 
            else if (currentWaypoint < offRoadData.Key )
            {
                wrongWay = 0;
                if (Time.time - wrongWayTime >  wrongThreshold)
                {
                    wrongWayTime = Time.time;

                    if (ScreenSingleton<GameplayWindow, VoidC>.Get.Visible)
                    {
                        ScreenSingleton<GameplayWindow, VoidC>.Get.CloseWrongWay();
                    }
                }
            }
            
            currentWaypoint = offRoadData.Key;
            distanceToRoad = offRoadData.Value;
            

            // While the car is beyond 12 units, the off-road reaction is requested every frame and
            // the time away from the road grows.
            if (distanceToRoad > 12f)
            {
                timeAwayFromRoad += Time.deltaTime;
                FindObjectOfType<CopilotController>()
                    .PlayReaction(VoiceOverTypeEnum.OffRoad, 15);
            }
            else
                timeAwayFromRoad = 0;

            if (carOnTrack)
            {
                // Two cases put the car back: more than 5 seconds beyond 12 units, or more than 20
                // units at once. For example, 15 units for 5 seconds triggers a reset, and 21
                // units triggers one in the same frame.
                if (timeAwayFromRoad > 5f || DistanceToRoad > 20f)
                {
                    CurrentCarController.ResetCar(trackPathController.GetWayPoint(currentWaypoint), true);
                    CurrentCameraFollower.ResetCamera();
                    timeAwayFromRoad = 0;

                    if (ScreenSingleton<GameplayWindow, VoidC>.Get.Visible)
                    {
                        ScreenSingleton<GameplayWindow, VoidC>.Get.ShowTimePenalty();
                    }
                }
            }

            // Progress is the straight-line distance between the last counted waypoint and the new
            // one. A jump from 10 to 12 adds the distance between waypoints 10 and 12 directly.
            // The fraction of the path's length is clamped to 0–1 for the window.
            if (currentWaypoint > latestWaypointID)
            {
                Vector3 lastwaypoint = trackPathController.GetWayPoint(latestWaypointID).position;
                Vector3 newwaypoint = trackPathController.GetWayPoint(currentWaypoint).position;
                latestWaypointID = currentWaypoint;
                var distance = Vector3.Distance(lastwaypoint, newwaypoint);
                CheckpointsManager.Get.progress += distance;
                var percentage = Mathf.Clamp(CheckpointsManager.Get.progress / currentTrackPathDefinition.distance, 0, 1);
                ScreenSingleton<GameplayWindow, VoidC>.Get.UpdateProgress(percentage);
            }
        }

        /// <summary>
        /// Does the same reset and time-penalty display as the automatic off-road reset in Update,
        /// for other callers.
        /// </summary>
        public void GivePenalty()
        {
            CurrentCarController.ResetCar(trackPathController.GetWayPoint(currentWaypoint), true);
            CurrentCameraFollower.ResetCamera();
            timeAwayFromRoad = 0;

            if (ScreenSingleton<GameplayWindow, VoidC>.Get.Visible)
            {
                ScreenSingleton<GameplayWindow, VoidC>.Get.ShowTimePenalty();
            }
        }

        /// <summary>
        /// Returns the best rival's total time up to the checkpoint before checkpointIndex.
        /// Checkpoint 0 gives 0. The entry with the smallest total among ids 0–10 is chosen. With
        /// times [30, 25, 40], index 2 sums the first two for 55, and index 5 is capped at the last
        /// time for 95.
        /// </summary>
        public float GetBestCheckpointTime(int checkpointIndex)
        {
            if (checkpointIndex == 0)
                return 0;
            checkpointIndex -= 1;

            LeaderboardEntry fasterEntry = null;
            float sectorTime = float.PositiveInfinity;
            //find the fastest best time among the ones stored
            for (int i = 0; i < 11; i++)
            {
                var entry = trackTimes.entries.FirstOrDefault(x => x.id == i);
                var totalTime = entry.checkpointTimes.Sum();
                if (totalTime < sectorTime)
                {
                    sectorTime = totalTime;
                    fasterEntry = entry;
                }
            }
            
            // An entry with no times sums to 0 and so wins the search. This check then returns 0
            // for it.
            if (fasterEntry == null || fasterEntry.checkpointTimes.Count == 0)
            {
                return 0;
            }

            float time = 0;
            for (int i = 0; i <= Mathf.Min(fasterEntry.checkpointTimes.Count - 1, checkpointIndex); i++)
            {
                time += fasterEntry.checkpointTimes[i];
            }
            return time;
        }
        
        /// <summary>
        /// Builds eleven generated rival entries with ids 0–10, then adds the player entry, all
        /// under the current track path name and the selected preset's class.
        /// </summary>
        private void InitLocalTrackTimes()
        {
            trackTimes = new TrackPathDefinition.TrackTimes()
            {
                trackName = trackPathController.currentTrackPath.name,
                carClassType = CarPresetsManager.Get.SelectedPreset.classType,
                entries = new List<LeaderboardEntry>()
            };
            
            for (int i = 0; i < 11; i++)
            {
                var client = GenerateLeaderboardEntry();
                client.id = i;
                trackTimes.AddLeaderboardEntry(client);
            }
            
          
            //GENERATE THE PLAYER
            var preset = CarPresetsManager.Get.SelectedPreset;
            playerLeaderboardEntry = new PlayerLeaderboardEntry(0, CareerManager.GetPlayerName(), preset.carSetupDefinition.carName, preset.classType.ToString());
            trackTimes.AddLeaderboardEntry(playerLeaderboardEntry);
        }

        /// <summary>
        /// Clears only the player's checkpoint times. The rival entries keep theirs.
        /// </summary>
        public void ResetPlayerTimes()
        {
            playerLeaderboardEntry.checkpointTimes.Clear();
        }

        /// <summary>
        /// The car class comes from the preset given to Init. When Init got no preset, it comes
        /// from the currently selected preset.
        /// </summary>
        private LocalLeaderboardEntry GenerateLeaderboardEntry()
        {
            var createdRecord = new LocalLeaderboardEntry(currentTrackPathDefinition, currentCarPresetConfig != null ? currentCarPresetConfig.classType : CarPresetsManager.Get.SelectedPreset.classType);
            return createdRecord;
        }
    }
}
