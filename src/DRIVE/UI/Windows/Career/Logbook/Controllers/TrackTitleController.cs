/*
 * Shows a logbook page's title area. Unlocked pages get an accent stripe with a class doodle, and
 * other pages get locked content. The title combines the biome name, the class name and the track
 * number within the race. Stripe colors and the doodle come from the car class definition matching
 * the page's race class, and they are rebuilt only when that class changes.
 */
using System.Linq;
using DRIVE.CarSetups.Core;
using DRIVE.CarSetups.Definitions;
using DRIVE.Managers;
using DRIVE.UI.Windows.Career.Logbook.Elements;
using DRIVE.UI.Windows.Career.Logbook.Pages.Data;
using DRIVE.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

namespace DRIVE.UI.Windows.Career.Logbook.Controllers
{
    public class TrackTitleController : TrackElementController<PageDetails>
    {
        [SerializeField] private GameObject stripeContent = null;
        [SerializeField] private GameObject lockedContent = null;

        [SerializeField] private RectTransform doodleContainer = null;
        [SerializeField] private Image        stripe1Image     = null;
        [SerializeField] private Image        stripe2Image     = null;
        
        [SerializeField] private TMP_Text raceNameText = null;

        private LocalizedString raceNameString;
        
        /// <summary>
        /// Null until the first update, so the first call always applies the class styling.
        /// </summary>
        private ClassType? currentClassType = null;
        
        public override void UpdateElement(PageDetails pageDetails)
        {
            if (pageDetails.available || pageDetails.completed)
            {
                stripeContent.SetActive(true);
                lockedContent.SetActive(false);
            }
            else
            {
                stripeContent.SetActive(false);
                lockedContent.SetActive(true);
            }

            // The class is recorded even when no definition matches, so styling is not retried
            // until the page's class changes.
            if (currentClassType == null || currentClassType != pageDetails.raceClass.classType)
            {
                currentClassType = pageDetails.raceClass.classType;
                
                var cd = MonoBehaviourSingleton<CarSetupsManager>.Get.resources.classDefinitions.FirstOrDefault(
                    c => c.classType == pageDetails.raceClass.classType);

                if (cd != null)
                {
                    stripe1Image.color = cd.accentColor;
                    stripe2Image.color = cd.accentColor;
                    SetDoodlePrefab(cd);
                }
            }
            
            
            var biomeName        = MonoBehaviourSingleton<BiomesManager>.Get.GetBiomeByTrack(pageDetails.raceTrack.trackPathDefinition).biomeName;
            // One-based position within the race: the second of five tracks yields a title ending
            // "Rally 2/5".
            int currentTrackIndex       = pageDetails.race.raceTracks.IndexOf(pageDetails.raceTrack) + 1;
            int totalTracksCount        = pageDetails.race.raceTracks.Count;
            var className = MonoBehaviourSingleton<CarSetupsManager>.Get.ClassTypeToString(pageDetails.raceClass.classType);
            
            raceNameText.text = $"{biomeName} {className} Rally {currentTrackIndex}/{totalTracksCount}";
        }

        private void SetDoodlePrefab(CarClassDefinition classDefinition)
        {
            // Existing doodles are removed from the last child to the first, with DestroyImmediate
            // outside play mode. Then the class's doodle is added, tinted with its accent color; a
            // class with no doodle prefab leaves the container empty.
            for (int i = doodleContainer.childCount - 1; i >= 0; i--)
            {
                var child = doodleContainer.GetChild(i);
                if (Application.isPlaying)
                {
                    Destroy(child.gameObject);
                }
                else
                {
                    DestroyImmediate(child.gameObject);
                }
            }
            
            if (classDefinition.doodlePrefab != null)
            {
                var doodle = Instantiate(classDefinition.doodlePrefab, doodleContainer);
                doodle.SetColor(classDefinition.accentColor);
            }
        }
    }
}
