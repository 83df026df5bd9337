/*
 * Fills one row of a leaderboard list from a LeaderboardEntry, which is wrapped as a
 * PlayFabLeaderboardEntry and kept for later refreshes. Rank, name, team, car and time texts are
 * written first. Then every label and the background are tinted by whether the row is the player's
 * own. Optional labels and the play button are null-checked, so a prefab may leave them out. When
 * the entry carries a non-empty ugcFileId, the play button raises a PlayDuelEvent with the stored
 * record.
 */
using DRIVE.CarSetups.Definitions;
using DRIVE.Managers;
using DRIVE.Metagame.Core;
using DRIVE.PlayFab.Services;
using DRIVE.PlayFab.Services.Leaderboards;
using DRIVE.UI.Windows.Career.Logbook.Leaderboards;
using DRIVE.Utils;
using Newtonsoft.Json;
using System;
using System.Configuration.Assemblies;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.UI.Windows.FinalScreen
{
    public class FinalScreenRecordElement : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text positionText;
        [SerializeField]
        private TMP_Text driverNameText;
        [SerializeField]
        private TMP_Text carTypeText;
        [SerializeField]
        private TMP_Text teamText;
        [SerializeField]
        private TMP_Text totalTimeText;
        [SerializeField]
        private TMP_Text gapText;
        [SerializeField]
        private Button playButton;
        [SerializeField]
        private Image backgroundImage;

        /// <summary>
        /// Four tint colors, all white by default; the player pair applies when
        /// record.isPlayerRecord is true, and the default pair applies otherwise.
        /// </summary>
        public Color playerAccentColor = new Color(1, 1, 1, 1);
        public Color defaultAccentColor = new Color(1, 1, 1, 1);
        public Color backgroundAccentColor = new Color(1, 1, 1, 1);
        public Color backgroundDefaultAccentColor = new Color(1, 1, 1, 1);

        [InstaBind(true)]
        private Controller controller;

        /// <summary>
        /// Set only by UpdateElement and reused when it is called again without an argument.
        /// </summary>
        private PlayFabLeaderboardEntry record;

        private Color GetAccentColor()
        {
            if (!record.isPlayerRecord)
                return defaultAccentColor;

            return playerAccentColor;
        }

        private Color GetBackgroundAccentColor()
        {
            if (!record.isPlayerRecord)
                return backgroundDefaultAccentColor;

            return backgroundAccentColor;
        }

        private void Awake()
        {
            Insta.Init(this);
        }

        /// <summary>
        /// Puts the row into a placeholder state: every text is blank except the name label, which
        /// reads LOADING.... Colors and the play button keep whatever they had.
        /// </summary>
        public void LoadingElement()
        {
            positionText.text = "";
            driverNameText.text = "LOADING...";
            carTypeText.text = "";
            teamText.text = "";
            totalTimeText.text = "";
            gapText.text = "";
        }

        public void UpdateElement(LeaderboardEntry finalScreenRecord = null)
        {
            // A null argument keeps the previous record, so a call with no argument re-renders it.
            // If no record was ever set, the method returns without touching the object's active
            // state.
            if (finalScreenRecord != null)
                record = new PlayFabLeaderboardEntry(finalScreenRecord);

            if (record == null)
                return;

            gameObject.SetActive(true);

            // A negative rank, such as a retired run, shows as X. instead of a number.
            positionText.text = record.rank >= 0 ? $"{record.rank}." : "X.";
            driverNameText.text = record.playerName;

            if (teamText != null)
            {
                teamText.text = record.teamName;
            }

            if (carTypeText != null)
            {
                // Looks up the car setup whose lower-cased name equals record.carName and shows
                // that setup's name; with no match, the raw record name is shown.
                CarSetupDefinition car = MonoBehaviourSingleton<CarSetupsManager>.Get.resources.RuntimeCarSetups.FirstOrDefault(
                    s => s.carName.ToLower().Equals(record.carName));

                carTypeText.text = car != null ? car.carName : record.carName;
            }

            // The score in seconds is split into minutes, seconds and milliseconds, each floored:
            // 83.5 gives 1, 23 and 500, shown as 01:23.500. The gap goes through the same steps. A
            // score of zero or less shows placeholders for both.
            if (record.GetScore() > 0f)
            {
                float score = record.GetScore();
                int minutes = Mathf.FloorToInt(score / 60);
                int seconds = Mathf.FloorToInt(score - (minutes * 60));
                int milliseconds = Mathf.FloorToInt((score - (minutes * 60) - seconds) * 1000);
                totalTimeText.text = $"{minutes:D2}:{seconds:D2}.{milliseconds:D3}";

                float gapScore = record.gap;
                minutes = Mathf.FloorToInt(gapScore / 60);
                seconds = Mathf.FloorToInt(gapScore - (minutes * 60));
                milliseconds = Mathf.FloorToInt((gapScore - (minutes * 60) - seconds) * 1000);
                gapText.text = $"{minutes:D2}:{seconds:D2}.{milliseconds:D3}";
            }
            else
            {
                totalTimeText.text = "XX:XX.XXX";
                gapText.text = "XX:XX.XXX";
            }

            positionText.color = GetAccentColor();
            driverNameText.color = GetAccentColor();

            if (carTypeText != null)
            {
                carTypeText.color = GetAccentColor();
            }

            if (teamText != null)
            {
                teamText.color = GetAccentColor();
            }

            totalTimeText.color = GetAccentColor();
            gapText.color = GetAccentColor();

            backgroundImage.color = GetBackgroundAccentColor();

            if (playButton != null)
            {
                // Old listeners are removed first so that repeated updates of a reused row never
                // stack several duel handlers.
                playButton.onClick.RemoveAllListeners();

                if (record.pfEntryData?.Data != null && record.pfEntryData.Data.ugcFileId.IsNOTNullOrEmpty())
                {
                    playButton.interactable = true;
                    playButton.onClick.AddListener(async () =>
                    {
                        controller.RaiseEvent(new QuickRaceWindow.PlayDuelEvent(record));
                    });
                }
                else
                    playButton.interactable = false;
            }
        }
    }
}
