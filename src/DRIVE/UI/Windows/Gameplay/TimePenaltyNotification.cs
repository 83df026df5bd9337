/*
 * Penalty banner that writes text such as "+5s" and the career player name, then calls base Play,
 * which only skips reactivation when the banner is already showing.
 */
using DRIVE.Managers;
using TMPro;
using UnityEngine;

namespace DRIVE.UI.Windows.Gameplay
{
    public class TimePenaltyNotification : IngameNotification
    {
        [SerializeField] TMP_Text timeText;
        [SerializeField] TMP_Text playerNameText;
        
        public void Play(int seconds)
        {
            timeText.text = $"+{seconds}s";
            playerNameText.text = CareerManager.GetPlayerName();
            
            Play();
        }
    }
}
