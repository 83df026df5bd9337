/*
 * Builds the final screen's leaderboard panel: FinalScreenRecordElement rows under
 * resultsContainer, a stage header, and two buttons that switch between local and global records.
 * Local rows arrive through InitializeLocalElements. Global rows arrive through
 * InitializeGlobalElements, which may be preceded by PrepareGlobalElements to show a single
 * loading row. Each fill clears the old rows, reads the selected car, biome and track from the
 * manager singletons for the header, and rebinds the buttons. localRecordsShowing and
 * loadingGlobalRecords are shared with the button handlers and decide which clicks raise events on
 * the controller.
 */
using DRIVE.Managers;
using DRIVE.Metagame.Core;
using DRIVE.UI.Windows.Career.Logbook.Leaderboards;
using DRIVE.Utils;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.UI.Windows.FinalScreen
{
    public class LeaderboardsContentController : MonoBehaviour
    {
        [SerializeField]
        private Image biomeLogoImage;
        [SerializeField]
        private TMP_Text stageNameText;
        [SerializeField]
        private TMP_Text stageLocationNameText;
        [SerializeField]
        private TMP_Text distanceText;
        [SerializeField]
        private TMP_Text recordText;
        [SerializeField]
        private RectTransform resultsContainer;
        [SerializeField]
        private FinalScreenRecordElement resultElementPrefab;
        [SerializeField]
        private Button localRecordsButton;
        [SerializeField]
        private Button globalRecordsButton;

        /// <summary>
        /// Every row this panel created, so that ClearRecordElements can destroy them all before
        /// the next fill.
        /// </summary>
        private readonly List<FinalScreenRecordElement> recordElements = new List<FinalScreenRecordElement>();

        [InstaBind(true)]
        private Controller controller;

        private UnityEngine.Localization.LocalizedString localizedString;

        /// <summary>
        /// True while local records are listed; starts true and is set by each Initialize method.
        /// </summary>
        private bool localRecordsShowing = true;
        /// <summary>
        /// Set by PrepareGlobalElements and cleared by InitializeGlobalElements; while it is set,
        /// the local button handler ignores clicks.
        /// </summary>
        private bool loadingGlobalRecords = false;

        private void Awake()
        {
            Insta.Init(this);
        }

        /// <summary>
        /// Replaces all rows with one per entry in list order, then refreshes the header and the
        /// buttons. An empty list leaves the container with no rows.
        /// </summary>
        public void InitializeLocalElements(List<LeaderboardEntry> records)
        {
            localRecordsShowing = true;

            ClearRecordElements();

            foreach (var record in records)
            {
                var newElement = Instantiate(resultElementPrefab, resultsContainer);
                newElement.UpdateElement(record);
                recordElements.Add(newElement);
            }

            UpdateStageInfo();
            InitializeButtons();
        }

        public void InitializeGlobalElements(List<PlayFabLeaderboardEntry> records)
        {
            // Clearing the loading flag here ends the wait begun by PrepareGlobalElements, so the
            // local button responds again.
            localRecordsShowing = false;
            loadingGlobalRecords = false;

            ClearRecordElements();

            foreach (var record in records)
            {
                var newElement = Instantiate(resultElementPrefab, resultsContainer);
                newElement.UpdateElement(record);
                recordElements.Add(newElement);
            }

            UpdateStageInfo();
            InitializeButtons();
        }

        /// <summary>
        /// Replaces the rows with one LOADING... row. The showing flag and the button states are
        /// not changed here.
        /// </summary>
        public void PrepareGlobalElements()
        {
            loadingGlobalRecords = true;

            ClearRecordElements();

            var loadingElement = Instantiate(resultElementPrefab, resultsContainer);
            loadingElement.LoadingElement();
            recordElements.Add(loadingElement);
        }

        /// <summary>
        /// Runs after every list fill and replaces the listeners each time, so only one handler
        /// per button is active; the showing and loading flags make unwanted clicks return
        /// early.
        /// </summary>
        private void InitializeButtons()
        {
            // Only the button for the list that is not currently showing can be pressed.
            localRecordsButton.interactable = !localRecordsShowing;
            globalRecordsButton.interactable = localRecordsShowing;

            localRecordsButton.onClick.RemoveAllListeners();
            globalRecordsButton.onClick.RemoveAllListeners();

            localRecordsButton.onClick.AddListener(() =>
            {
                if (localRecordsShowing || loadingGlobalRecords)
                    return;

                localRecordsButton.interactable = false;
                globalRecordsButton.interactable = true;
                controller.RaiseEvent(new FinalScreenWindow.ShowLocalScores());
            });

            globalRecordsButton.onClick.AddListener(() =>
            {
                if (!localRecordsShowing)
                    return;

                localRecordsButton.interactable = true;
                globalRecordsButton.interactable = false;
                controller.RaiseEvent(new FinalScreenWindow.ShowGlobalRecords());
            });
        }

        private void UpdateStageInfo()
        {
            var selectedCar = MonoBehaviourSingleton<CarPresetsManager>.Get.SelectedPreset;
            var classType = selectedCar.classType;
            var classString = MonoBehaviourSingleton<CarSetupsManager>.Get.ClassTypeToString(classType);

            stageNameText.text = MonoBehaviourSingleton<BiomesManager>.Get.SelectedBiome.biomeName + " " + classString + " Rally";
            // The track distance is divided by 1000 and printed with two decimals followed by km.
            distanceText.text = $"{(MonoBehaviourSingleton<BiomesManager>.Get.SelectedTrack.Distance / 1000):F2} km";
            biomeLogoImage.sprite = MonoBehaviourSingleton<BiomesManager>.Get.SelectedBiome.biomeLogoStickerColor;
            stageLocationNameText.text = MonoBehaviourSingleton<BiomesManager>.Get.SelectedBiome.biomeName;

            // The record shown is the best time for the direction the selected track is set to
            // run, reversed or normal.
            float recordTime = MonoBehaviourSingleton<BiomesManager>.Get.SelectedTrack.selectedReversed ?
                MonoBehaviourSingleton<BiomesManager>.Get.SelectedTrack.BestTimeReversed : MonoBehaviourSingleton<BiomesManager>.Get.SelectedTrack.BestTimeNormal;

            // Same floored split as the rows: 125.25 seconds gives 2, 5 and 250, shown as
            // 02:05.250.
            int minutes = Mathf.FloorToInt(recordTime / 60);
            int seconds = Mathf.FloorToInt(recordTime - (minutes * 60));
            int milliseconds = Mathf.FloorToInt((recordTime - (minutes * 60) - seconds) * 1000);
            recordText.text = $"{minutes:D2}:{seconds:D2}.{milliseconds:D3}";


        }

        private void ClearRecordElements()
        {
            // Walks the rows backwards. It uses Destroy in play mode and DestroyImmediate in edit
            // mode, where Destroy is not allowed. Afterwards the list is emptied so destroyed rows
            // are not referenced again.
            for (var i = recordElements.Count - 1; i >= 0; i--)
            {
                if (Application.isPlaying)
                {
                    Destroy(recordElements[i].gameObject);
                }
                else
                {
                    DestroyImmediate(recordElements[i].gameObject);
                }
            }
            recordElements.Clear();
        }

        private void OnDestroy()
        {
            // Drops the click handlers added by InitializeButtons when the panel is destroyed.
            localRecordsButton.onClick.RemoveAllListeners();
            globalRecordsButton.onClick.RemoveAllListeners();
        }
    }
}
