/*
 * Shows the player's result at the top of the final screen. Init passes the entry to
 * PlayerHeaderContent together with a sprite set chosen by the rank's English ordinal suffix. It
 * then shows the crown for first place and the middle positions content for any other rank. The
 * header writes name, time and position, then swaps each doodle image to the sprite at the index
 * that its current sprite name ends with.
 */
using System.Collections.Generic;
using System.Text;
using DRIVE.UI.Windows.Career.Logbook.Leaderboards;
using DRIVE.Utils;
using DRIVE.Utils.Extensions;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

namespace DRIVE.UI.Windows.FinalScreen
{
    [System.Serializable]
    public class Top3ContentController : MonoBehaviour
    {
        [SerializeField] private PlayerHeaderContent playerHeaderContent;
        public GameObject middlePositionsContent;
        public GameObject middleCrownContent;
        /// <summary>
        /// One sprite set per ordinal suffix: st, nd, rd and th.
        /// </summary>
        public List<Sprite> stSprites = new List<Sprite>(4);
        public List<Sprite> ndSprites = new List<Sprite>(4);
        public List<Sprite> rdSprites = new List<Sprite>(4);
        public List<Sprite> thSprites = new List<Sprite>(4);

        private LocalizedString localizedString;

        [System.Serializable]
        public class PlayerHeaderContent
        {
            public TMP_Text nameText;
            public TMP_Text timeText;
            public TMP_Text positionText;
            public LogoAnimation positionDoodleImage;
            
            private LocalizedString localizedString;

            /// <summary>
            /// A negative rank counts as retired: the time shows XX:XX:XXX and the position uses
            /// the localized results.retired string. Otherwise the time is split by flooring into
            /// minutes, seconds and milliseconds joined with colons, so 83.5 becomes 01:23:500.
            /// </summary>
            public void UpdateContent(LeaderboardEntry entry, List<Sprite> sprites)
            {
                if (nameText != null)
                {
                    nameText.text = entry.playerName;
                }

                float score = entry.GetScore();
                int minutes = Mathf.FloorToInt(score / 60);
                int seconds = Mathf.FloorToInt(score - (minutes * 60));
                int milliseconds = Mathf.FloorToInt((score - (minutes * 60) - seconds) * 1000);
                
                var isDNF = entry.rank < 0;
                timeText.text = isDNF ? $"XX:XX:XXX" : $"{minutes:00}:{seconds:00}:{milliseconds:000}";

                positionText.text = isDNF ? localizedString.GetString("results.retired") : entry.rank.ToString();
                UpdateDoodlePositionImage(sprites);
            }
            
            private void UpdateDoodlePositionImage(List<Sprite> sprites)
            {
                // An empty or missing sprite set, as returned for a rank of zero or less, hides
                // the doodle.
                if (sprites.IsNullOrEmpty())
                {
                    positionDoodleImage.gameObject.SetActive(false);
                    return;
                }

                positionDoodleImage.gameObject.SetActive(true);
                Image logoImage = positionDoodleImage.mainLogo.GetComponent<Image>();
                UpdateSprite(logoImage, sprites);

                foreach (RectTransform element in positionDoodleImage.otherLogos)
                {
                    logoImage = element.GetComponent<UnityEngine.UI.Image>();
                    UpdateSprite(logoImage, sprites);
                }
            }

            private void UpdateSprite(Image image, List<Sprite> sprites)
            {
                // The current sprite name decides which entry of the new set is used: a name
                // ending in _2 takes sprites[2]. A name whose last part is not a number keeps its
                // sprite.
                string[] nameSplitted = image.sprite.name.Split('_');
                if (int.TryParse(nameSplitted[^1], out int spriteIndex))
                {
                    image.sprite = sprites[spriteIndex];
                }
            }
        }

        public void Init(LeaderboardEntry playerRecord)
        {
            
            playerHeaderContent.UpdateContent(playerRecord, GetDoodlePositionSprites(playerRecord.rank));

            var isFirstPlace = playerRecord.rank == 1;
            middleCrownContent.SetActive(isFirstPlace);
            if (middlePositionsContent != null)
            {
                middlePositionsContent.SetActive(!isFirstPlace);
            }
        }

        private List<Sprite> GetDoodlePositionSprites(int rank)
        {
            // Ranks ending in 11, 12 or 13 within each hundred take th; all other ranks go by
            // their last digit. For example, 22 gives nd, 112 gives th and 101 gives st.
            if (rank <= 0)
                return new List<Sprite>();

            if (rank % 100 == 11 || rank % 100 == 12 || rank % 100 == 13)
            {
                return thSprites;
            }

            return (rank % 10) switch
            {
                1 => stSprites,
                2 => ndSprites,
                3 => rdSprites,
                _ => thSprites
            };
        }
    }
}
