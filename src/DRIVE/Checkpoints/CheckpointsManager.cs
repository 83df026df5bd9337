/*
 * Runs the timing and checkpoint layout of a rally stage. RaceStart loads the track's asset
 * prefab, clears the checkpoint container, and builds one object per checkpoint, with a generated
 * start line first and end line last. StartTimer sets raceOn so that Update advances the race
 * timer and checkpoint timer and writes the formatted time to the gameplay window. StopTimer and
 * EndRace close the run. Callers share the public Timer, CheckpointTimer and Distance values, and
 * the penalty methods push extra seconds into both timers.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using DRIVE.Managers;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.Metagame.Events.Gameplay;
using DRIVE.Rally.Managers;
using DRIVE.StoreSDKWrapper;
using DRIVE.TrackPaths.Configs;
using DRIVE.TrackPaths.Utils;
using DRIVE.UI.Core;
using DRIVE.UI.Windows.FinalScreen;
using DRIVE.UI.Windows.Gameplay;
using DRIVE.Utils;
using GeNa.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.Rendering;
using Random = UnityEngine.Random;

namespace DRIVE.Checkpoints {
    public class CheckpointsManager : MonoBehaviourSingleton<CheckpointsManager> {
        [SerializeField] private List<CheckpointObject> checkpointObjects = new();
        [SerializeField] private CheckpointObject checkpointObjectPrefab;
        [SerializeField] private FinalLineObject endLineObjectPrefab;
        [SerializeField] private CheckpointObject startLineObjectPrefab;
        [SerializeField] private Transform checkpointsContainer;
        [SerializeField] private List<TrackPathNode> pathNodes = new();

        public float progress;

        /// <summary>
        /// Sum of straight-line moves of the current car between frames. Update adds to it whether
        /// or not raceOn is set, so StartTimer and ResetTimer zero it, and StopTimer copies it into
        /// Distance.
        /// </summary>
        private float distance;
        private float timer;
        /// <summary>
        /// Time since the last ResetCheckpointTimer. It runs alongside timer and receives the same
        /// penalties, so it measures only the current segment.
        /// </summary>
        private float checkpointTimer;
        private bool raceOn;
        private float testPenalty;

        /// <summary>
        /// Time.time of the last checkpoint voice-over, compared against lastCheckpointThreshold in
        /// CheckIfCheckpointVO.
        /// </summary>
        private float lastCheckpointTime;

        [InstaBind] private Controller controller;

        private readonly int physicsVersion = 6;
        public List<TrackPathNode> PathNodes => pathNodes;

        private Vector3 lastPosition = Vector3.zero;

        public float Distance { get; private set; }
        private GameObject trackAssets;

        private GameObject trackAssetsObject;
        private float lastCheckpointThreshold = 80f;

        public float Timer => timer;

        public float CheckpointTimer => checkpointTimer;

        public override void Awake() {
            base.Awake();
            Insta.Init(this);
        }

        private void Update() {
            if (GameplayManager.Get.CurrentCarController == null) {
                return;
            }

            var currentPosition = GameplayManager.Get.CurrentCarController.transform.position;
            // Distance is summed from positions sampled once per frame, so it is a polyline length
            // rather than a track length.
            distance += Vector3.Distance(currentPosition, lastPosition);
            // StartTimer and ResetTimer also reseat lastPosition, so a teleport or car swap before
            // a run does not add one long jump to distance.
            lastPosition = currentPosition;
            UpdateTimer();
        }

        public void ChangeCar() {
            if (raceOn) {
                controller.RaiseEvent(new EndRaceEvent());
            }
        }

        private void UpdateTimer() {
            if (!raceOn) {
                return;
            }

            timer += Time.deltaTime;
            checkpointTimer += Time.deltaTime;

            // Splits the float seconds into display parts, e.g. timer 75.1234 gives minutes 1,
            // seconds 15, milliseconds floor(0.1234 * 1000) = 123, shown as "01:15.123".
            int minutes = Mathf.FloorToInt(timer / 60f);
            int seconds = Mathf.FloorToInt(timer - minutes * 60);
            int miliseconds = Mathf.FloorToInt((timer - minutes * 60 - seconds) * 1000.0f);

            GameplayWindow.Get.timerText.text = $"{minutes:D2}:{seconds:D2}.{miliseconds:D3}";
        }

        public async UniTask StartTimer() {
            distance = 0f;
            progress = 0f;
            timer = 0f;
            checkpointTimer = 0f;
            raceOn = true;

            GameplayWindow.Get.timerText.text = $"00:00.000";
            lastPosition = GameplayManager.Get.CurrentCarController.transform.position;

            // Backdating by 50 s against the 80 s threshold lets the first checkpoint voice-over
            // become eligible 30 s after the start instead of 80 s.
            lastCheckpointTime = Time.time - 50f;
            testPenalty = 0f;
        }

        public bool CheckIfCheckpointVO() {
            // Both conditions must hold: at least 80 s since the last played line, then a 65%
            // roll. The random roll is taken again on every call.
            return Time.time - lastCheckpointTime > lastCheckpointThreshold && Random.value > 0.35f;
        }

        public void CheckpointVOPlayed() {
            lastCheckpointTime = Time.time;
        }

        /// <summary>
        /// Unlike StartTimer, this leaves raceOn and lastCheckpointTime unchanged, so a running
        /// race keeps counting from zero.
        /// </summary>
        public void ResetTimer() {
            distance = 0f;
            progress = 0f;
            timer = 0f;
            checkpointTimer = 0f;

            GameplayWindow.Get.timerText.text = $"00:00.000";
            lastPosition = GameplayManager.Get.CurrentCarController.transform.position;
            testPenalty = 0f;
        }

        void DestroyOldRacingAssets(GameObject oldAssets) {
            Object.Destroy(oldAssets);
        }

        public void RaceStart(TrackPathDefinition definition) {
            // The prefab is loaded only while nothing is cached, so later calls reuse the first
            // loaded track asset whatever definition is passed.
            if (trackAssetsObject == null) {
                trackAssetsObject = Resources.Load("TrackAssets/" + definition.name) as GameObject;
            }

            if (trackAssetsObject != null) {
                if (trackAssets) {
                    DestroyOldRacingAssets(trackAssets);
                }

                trackAssets = Instantiate(trackAssetsObject);
            } else {
                Debug.LogError("No assets for " + definition.name + "!");
            }

            // Walks children from the end because DestroyImmediate removes a child at once and
            // would shift the remaining indices.
            for (int i = checkpointsContainer.childCount - 1; i >= 0; i--) {
                var child = checkpointsContainer.GetChild(i);

                if (Application.isPlaying) {
                    Destroy(child.gameObject);
                } else {
                    DestroyImmediate(child.gameObject);
                }
            }

            checkpointObjects = new();

            pathNodes = definition.nodes;
            // A copy, so inserting the start and end lines does not change the definition's own
            // checkpoint list.
            var checkpoints = new List<TrackPathCheckpoint>(definition.checkpoints);

            AddStartLineCheckpoint(definition.nodes, ref checkpoints);
            AddEndLineCheckpoint(definition.nodes, ref checkpoints);

            foreach (var checkpoint in checkpoints) {
                CheckpointObject checkpointObject;
                // Position in the expanded list picks the prefab: the first entry gets the
                // start-line prefab, the last gets the final-line prefab, and all others get the
                // normal checkpoint prefab.
                if (checkpoint == checkpoints[0]) {
                    checkpointObject = Instantiate(startLineObjectPrefab, checkpointsContainer);
                } else if (checkpoint == checkpoints[^1]) {
                    checkpointObject = Instantiate(endLineObjectPrefab, checkpointsContainer);
                } else {
                    checkpointObject = Instantiate(checkpointObjectPrefab, checkpointsContainer);
                }

                checkpointObject.transform.position = checkpoint.position;
                checkpointObject.transform.forward = checkpoint.forward;
                // The index counts the inserted start line, so the definition's first checkpoint
                // asks for best time 1 and the start line asks for best time 0.
                checkpoint.bestTime = GameplayManager.Get.GetBestCheckpointTime(checkpoints.IndexOf(checkpoint));
                checkpointObject.Init(checkpoint);
                checkpointObject.gameObject.SetActive(true);
                checkpointObjects.Add(checkpointObject);
            }
        }

        /// <summary>
        /// Needs at least one checkpoint and two nodes. The start line takes an id one below the
        /// first checkpoint's id and sits at the first node.
        /// </summary>
        void AddStartLineCheckpoint(List<TrackPathNode> nodes, ref List<TrackPathCheckpoint> checkpoints) {
            TrackPathCheckpoint startLine = new TrackPathCheckpoint() {
                position = nodes[0].position,
                id = checkpoints[0].id - 1,
                isStartLine = true,
            };

            var spline = GameplayManager.Get.trackPathController.CurrentBiomeSpline;
            // Samples the spline 1% of the way between the first two nodes, so the start line
            // faces along the track's direction at the start.
            var sample = TrackPathUtils.GetSample(ref spline, nodes[0].genaNodeId, nodes[1].genaNodeId, 0.01f);
            startLine.forward = sample.Forward;

            checkpoints.Insert(0, startLine);
        }

        void AddEndLineCheckpoint(List<TrackPathNode> nodes, ref List<TrackPathCheckpoint> checkpoints) {
            TrackPathCheckpoint endLine = new TrackPathCheckpoint() {
                position = nodes[^1].position,
                id = checkpoints[^1].id + 1,
                isEndLine = true,
            };

            var spline = GameplayManager.Get.trackPathController.CurrentBiomeSpline;
            // Samples 99% of the way between the last two nodes, so the end line faces along the
            // track's direction where it ends.
            var sample = TrackPathUtils.GetSample(ref spline, nodes[^2].genaNodeId, nodes[^1].genaNodeId, 0.99f);
            endLine.forward = sample.Forward;

            checkpoints.Add(endLine);
        }

        /// <summary>
        /// A forced stop skips the log lines and SaveTime but still clears raceOn and publishes
        /// Distance.
        /// </summary>
        public void StopTimer(bool forced) {
            if (!forced) {
                Debug.Log("Rally ended.");
                Debug.Log($"Final time: {timer:F3}");

                SaveTime(timer);
            }

            raceOn = false;

            Distance = distance;
        }

        /// <summary>
        /// Hides every checkpoint object except the last two, which include the final line. With
        /// two or fewer objects, nothing is hidden.
        /// </summary>
        public void EndRace() {
            Debug.LogError($"Track distance: {distance:F2}m. Ending race...");

            // Disable checkpoints but last two
            for (int i = 0; i < checkpointObjects.Count - 2; i++) {
                checkpointObjects[i].gameObject.SetActive(false);
            }
        }

        private void SaveTime(float rallyTime) {
        }

        public void SaveTimePlaytests(string trackId, int checkpointId, float rallyTime, string carClass) {
        }

        public FinalLineObject GetFinalLineObject() {
            // Returns the last built object cast with as, so it is null if that object is not a
            // FinalLineObject. It needs RaceStart to have filled the list.
            return checkpointObjects[^1] as FinalLineObject;
        }

        public void AddTimePenalty(float seconds) {
            timer += seconds;
            checkpointTimer += seconds;
        }

        /// <summary>
        /// Adds to both timers like AddTimePenalty, and also shows the penalty amount in the
        /// gameplay window.
        /// </summary>
        public void AddTestPenalty(float seconds) {
            timer += seconds;
            checkpointTimer += seconds;

            GameplayWindow.Get.ShowTestPenalty(seconds);
        }

        public void ResetCheckpointTimer() {
            checkpointTimer = 0f;
        }
    }
}
