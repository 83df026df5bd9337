using DRIVE.UI.Windows.Career.Logbook.Pages.Data;
using DRIVE.Utils.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

namespace DRIVE.UI.Windows.Career.Logbook.Controllers
{
    public class MagazineController : MonoBehaviour
    {
        [SerializeField] private Image copilotExpressionImage;
        [SerializeField] private Image teamLogoImage;
        [SerializeField] private TMP_Text classSummaryTitle;
        [SerializeField] private TMP_Text classSummarySubtitle;
        [SerializeField] private TMP_Text magazineTitle;
        [SerializeField] private Image magazineCoverImage;
        [SerializeField] private Image stroke1Image;
        [SerializeField] private Image stroke2Image;
        [SerializeField] private GameObject content;

        private LocalizedString localizedString;
        
        public void UpdateElement(ClassSummaryPageDetails pageDetails)
        {
            // An unfinished class hides the cover completely and leaves its earlier content as it
            // was.
            if (!pageDetails.completed)
            {
                content.SetActive(false);
                return;
            }
            content.SetActive(true);
            
            copilotExpressionImage.sprite = pageDetails.team.magazineCopilotExpressions.PickRandom();
            teamLogoImage.sprite = pageDetails.team.teamLogo;
            stroke1Image.color = pageDetails.team.accentColor;
            stroke2Image.color = pageDetails.team.accentColor;
            magazineCoverImage.sprite = pageDetails.team.magazineBackgroundPhotos.PickRandom();
            magazineTitle.text = localizedString.GetString(pageDetails.raceClass.raceMagazineTitles.PickRandom());

            // Range(1, 21) with ints gives 1 to 20, never 0, so index 0 is never picked here.
            var index = Random.Range(1, 21);
            var title = "";
            var subtitle = "";

            // If an index is out of range in either list, random titles are picked instead.
            try
            {
                title = pageDetails.raceClass.raceSummaryTitles[index];
                subtitle = pageDetails.raceClass.raceSummarySubtitles[index];
            }
            catch
            {
                title = pageDetails.raceClass.raceSummaryTitles.PickRandom();
                // The fallback subtitle is taken from the title list, so it can be any title.
                subtitle = pageDetails.raceClass.raceSummaryTitles.PickRandom();
            }
            
            classSummaryTitle.text = localizedString.GetString(title);
            classSummarySubtitle.text = localizedString.GetString(subtitle);
        }
    }
}
