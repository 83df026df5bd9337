/*
 * Shows one track's stats in a quick race track list and turns its three buttons into events
 * raised on the shared controller. UpdateState fills every text from a track config, or puts the
 * unavailable text into each field when the config is null. The button listeners read currentTrack
 * when clicked, so they refer to the track from the latest UpdateState. SetSelectionDoodle marks
 * either the normal or the reversed variant as chosen and leaves only the other one clickable.
 */
using System;
using DRIVE.Managers;
using DRIVE.Metagame;
using DRIVE.Metagame.Core;
using DRIVE.Utils.Extensions;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;
using TMPro;

namespace DRIVE.UI.Windows.QuickRace
{
    public class QuickRaceTrackElement : MonoBehaviour
    {
        [SerializeField] private Image biomeColorLogo;
        [SerializeField] private TMP_Text trackNumberText;
        [SerializeField] private TMP_Text trackDistanceText;
        [SerializeField] private TMP_Text normalTrackRecordText;
        [SerializeField] private TMP_Text normalTrackTotalRidesText;
        [SerializeField] private GameObject normalTrackSelectedDoodleGameObject;
        [SerializeField] private GameObject reversedTrackContent;
        [SerializeField] private TMP_Text reversedTrackRecordText;
        [SerializeField] private TMP_Text reversedTrackTotalRidesText;
        [SerializeField] private GameObject reversedTrackSelectedDoodleGameObject;
        [SerializeField] private Button leaderboardButton;
        [SerializeField] private Button normalTrackSelectionButton;
        [SerializeField] private Button reversedTrackSelectionButton;

        /// <summary>
        /// Track from the latest UpdateState; null when no track is available, which also hides the
        /// leaderboard button.
        /// </summary>
        private BiomesManager.TrackConfig currentTrack;
        private LocalizedString localizedString;

        [InstaBind] private Controller controller;

        private void Awake()
        {
            Insta.Init(this);

            // The lambdas capture the field rather than its value, so a click sends whichever
            // track is current at that moment.
            leaderboardButton.onClick.AddListener(() => controller.RaiseEvent(new QuickRaceWindow.OpenLeaderboardEvent(currentTrack)));

            normalTrackSelectionButton.onClick.AddListener(() => controller.RaiseEvent(new QuickRaceWindow.SelectTrackEvent(currentTrack, false)));
            reversedTrackSelectionButton.onClick.AddListener(() => controller.RaiseEvent(new QuickRaceWindow.SelectTrackEvent(currentTrack, true)));
        }

        public void UpdateState(BiomesManager.TrackConfig trackConfig, BiomesManager.BiomeConfig biomeConfig, int maxTracks)
        {
            // The selection resets only when the track changes. A reversed choice therefore
            // survives repeated refreshes of the same track, and a new track starts on normal.
            if (currentTrack != trackConfig)
            {
                this.currentTrack = trackConfig;
                SetSelectionDoodle();
            }
            
            biomeColorLogo.sprite = biomeConfig.biomeLogoColor;
            // Reversed content shows only when the track has a reversed path definition; the
            // null-conditional hides it when trackConfig is null.
            reversedTrackContent.SetActive(trackConfig?.normalDefinition.reversedPathDefinition != null);
            // This is null only if trackConfig is null, which happens when no track is available.
            if (currentTrack != null)
            {
                leaderboardButton.gameObject.SetActive(true);
                // Index is zero-based, so Index 2 with maxTracks 10 shows "3/10".
                trackNumberText.text = $"{currentTrack.Index + 1}/{maxTracks}";
                // Distance is divided by 1000 and rounded to two decimals, so 12345 becomes "12.35
                // km".
                trackDistanceText.text = $"{currentTrack.Distance / 1000f:F2} km";
                normalTrackRecordText.text = GetTimeString(currentTrack.BestTimeNormal);
                normalTrackTotalRidesText.text = $"{currentTrack.TotalRidesNormal}";
                reversedTrackRecordText.text = GetTimeString(currentTrack.BestTimeReversed);
                reversedTrackTotalRidesText.text = $"{currentTrack.TotalRidesReversed}";
            }
            else
            {
                leaderboardButton.gameObject.SetActive(false);
                trackNumberText.text = localizedString.GetString("track.stat.unavailable");
                trackDistanceText.text = localizedString.GetString("track.stat.unavailable");
                normalTrackRecordText.text = localizedString.GetString("track.stat.unavailable");
                normalTrackTotalRidesText.text =
                    localizedString.GetString("track.stat.unavailable");
                reversedTrackRecordText.text = localizedString.GetString("track.stat.unavailable");
                reversedTrackTotalRidesText.text =
                    localizedString.GetString("track.stat.unavailable");
            }
        }

        /// <summary>
        /// Called with no argument, it selects normal. The selected variant's button becomes
        /// non-interactable and the other becomes interactable, so the variant already chosen
        /// cannot be chosen again.
        /// </summary>
        public void SetSelectionDoodle(bool reversed = false)
        {
            reversedTrackSelectedDoodleGameObject.SetActive(reversed);
            normalTrackSelectedDoodleGameObject.SetActive(!reversed);

            reversedTrackSelectionButton.interactable = !reversed;
            normalTrackSelectionButton.interactable = reversed;
        }

        /// <summary>
        /// Each part is floored, so 83.4567 gives 1 minute, then 23 seconds, then (0.4567 × 1000)
        /// floored to 456, which prints "01:23.456". D2 is only a minimum width, so 100 or more
        /// minutes print in full.
        /// </summary>
        private string GetTimeString(float totalTime)
        {
            var minutes = Mathf.FloorToInt(totalTime / 60f);
            var seconds = Mathf.FloorToInt(totalTime - minutes * 60);
            var millis = Mathf.FloorToInt((totalTime - minutes * 60 - seconds) * 1000f);

            return $"{minutes:D2}:{seconds:D2}.{millis:D3}";
        }

        /// <summary>
        /// Zero and negative numbers come back without a suffix. Endings 11 to 13 are checked
        /// before the last digit, so 112 gives "112th" while 102 gives "102nd".
        /// </summary>
        private string GetPositionOrdinal(int number)
        {
            if (number <= 0) return number.ToString();

            var lastTwo = number % 100;
            if (lastTwo is >= 11 and <= 13)
                return number + "th";

            var lastOne = number % 10;
            return lastOne switch
            {
                1 => number + "st",
                2 => number + "nd",
                3 => number + "rd",
                _ => number + "th"
            };
        }
    }
}
