/*
 * Writes the given position string unchanged into the sticker's text field; no formatting happens
 * here.
 */
using TMPro;
using UnityEngine;

namespace DRIVE.UI.Windows.Career.Logbook.Elements
{
    public class LeaderboardStickerElement : MonoBehaviour
    {
        [SerializeField] private TMP_Text positionText;

        public void Init(string position)
        {
            positionText.text = position;
        }
    }
}
