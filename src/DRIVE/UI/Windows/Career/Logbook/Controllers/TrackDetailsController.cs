/*
 * Fills the details panel of one logbook track page. The completed and available flags pick one of
 * three states: passed, upcoming or on hold. Each state has its own accent and outline colors and
 * localized status key. The track's biome picks a random photo, and in the locked state a stroke
 * overlay and a placeholder replace the biome logo and the real distance. The panel offers no
 * selectable element.
 */
using System.Collections.Generic;
using DRIVE.Managers;
using DRIVE.Metagame.Core;
using DRIVE.UI.Windows.Career.Logbook.Pages.Data;
using DRIVE.Utils;
using DRIVE.Utils.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

namespace DRIVE.UI.Windows.Career.Logbook.Controllers
{
    public class TrackDetailsController : TrackElementController<RacePageDetails>
    {
        /// <summary>
        /// Accent and outline pairs for the upcoming, completed and locked states; the accent tints
        /// the status and track-number bars, and the outline tints the finish line image.
        /// </summary>
        [SerializeField] private Color32 upcomingAccentColor = new Color32(170, 255, 00, 255);
        [SerializeField] private Color32 upcomingOutlineColor = new Color32(25, 25, 25, 255);
        
        [SerializeField] private Color32 completedAccentColor = new Color32(84, 00, 255, 255);
        [SerializeField] private Color32 completedOutlineColor = new Color32(255, 255, 255, 255);
        
        [SerializeField] private Color32 lockedAccentColor = new Color32(112, 112, 112, 255);
        [SerializeField] private Color32 lockedOutlineColor = new Color32(255, 255, 255, 255);

        [SerializeField] private TMP_Text    statusText             = null;
        [SerializeField] private TMP_Text    trackNumberText        = null;
        [SerializeField] private TMP_Text    trackDistanceText      = null;
        [SerializeField] private Image       biomeLogoImage         = null;
        [SerializeField] private Image       trackPhotoImage        = null;
        [SerializeField] private GameObject  lockedStrokeImage      = null;
        [SerializeField] private Image       statusBarImage         = null;
        [SerializeField] private Image       trackNumberBarImage    = null;
        [SerializeField] private Image       finishLineImage        = null;

        [SerializeField] private List<Sprite> holzbergPhotos   = new List<Sprite>();
        [SerializeField] private List<Sprite> dryCrumbsPhotos  = new List<Sprite>();
        [SerializeField] private List<Sprite> revontuliPhotos  = new List<Sprite>();
        [SerializeField] private List<Sprite> vinhvangPhotos   = new List<Sprite>();
        
        private LocalizedString stageStatusString;

        [InstaBind] private Metagame.Core.Controller controller;

        public override Selectable GetSelectableElement()
        {
            return null;
        }

        public override void UpdateElement(RacePageDetails pageDetails)
        {
            Color32 accentColor;
            Color32 outlineColor;
            string statusKey = "";

            // Completed is tested first, so a track that is both completed and available shows as
            // passed.
            if (pageDetails.completed)
            {
                accentColor = completedAccentColor;
                outlineColor = completedOutlineColor;
                statusKey = "logbook.track.status.passed";
            }
            else if (pageDetails.available)
            {
                accentColor = upcomingAccentColor;
                outlineColor = upcomingOutlineColor;
                statusKey = "logbook.track.status.upcoming";
            }
            else
            {
                accentColor = lockedAccentColor;
                outlineColor = lockedOutlineColor;
                statusKey = "logbook.track.status.onhold";
            }

            // The biome is looked up from the track's path definition; a biome outside the four
            // handled ones leaves the photo sprite null.
            var biomeType = MonoBehaviourSingleton<BiomesManager>.Get.GetBiomeByTrack(pageDetails.raceTrack.trackPathDefinition).biomeType;
            // A new random photo is drawn on every update, so refreshing the same page can change
            // its picture.
            Sprite trackSprite = biomeType switch
            {
                BiomesManager.BiomeEnum.Holzberg  => holzbergPhotos.PickRandom(),
                BiomesManager.BiomeEnum.DryCrumbs => dryCrumbsPhotos.PickRandom(),
                BiomesManager.BiomeEnum.Revontuli => revontuliPhotos.PickRandom(),
                BiomesManager.BiomeEnum.VinhVang  => vinhvangPhotos.PickRandom(),
                _ => null
            };
            
            trackPhotoImage.sprite = trackSprite;

            statusText.text = stageStatusString.GetString(statusKey);
            trackNumberBarImage.color = accentColor;
            statusBarImage.color = accentColor;
            finishLineImage.color = outlineColor;

            // IndexOf is zero-based, hence the + 1: the second of five tracks shows "2-5", and a
            // track missing from the race's list would show "0-5".
            int trackIndex = pageDetails.race.raceTracks.IndexOf(pageDetails.raceTrack) + 1;
            int totalTracksCount = pageDetails.race.raceTracks.Count;

            trackNumberText.text = $"{trackIndex}-{totalTracksCount}";

            // Only unlocked tracks reveal the biome sticker and the distance text; locked ones
            // show the stroke overlay instead.
            if (pageDetails.completed || pageDetails.available)
            {
                lockedStrokeImage.SetActive(false);
                biomeLogoImage.gameObject.SetActive(true);
                biomeLogoImage.sprite = MonoBehaviourSingleton<BiomesManager>.Get.GetBiomeByTrack(pageDetails.raceTrack.trackPathDefinition).biomeLogoStickerColor;
                trackDistanceText.text = pageDetails.distance;
            }
            else
            {
                biomeLogoImage.gameObject.SetActive(false);
                lockedStrokeImage.SetActive(true);
                trackDistanceText.text = "??? km";
            }
        }
    }
}
