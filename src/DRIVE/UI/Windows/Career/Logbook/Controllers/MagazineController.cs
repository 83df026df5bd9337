/*
 * Fills a logbook magazine-style class summary from ClassSummaryPageDetails. An incomplete page
 * just hides the content root. A completed one gets the team's art and accent colours plus
 * randomly picked, localized headline text. Every pick is random on each call, so calling
 * UpdateElement again with the same details can show a different cover, copilot face and headline.
 */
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
            // Returning early leaves every image and text untouched, so a hidden page still holds
            // whatever the last completed page set.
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

            // Unity's int Random.Range excludes its max, so with three titles the index is 0, 1 or
            // 2. One shared index keeps a title paired with the subtitle at the same position.
            var index = Random.Range(0, pageDetails.raceClass.raceSummaryTitles.Count);
            var title = "";
            var subtitle = "";

            // If the index is out of range in either list, a random title and subtitle are picked
            // instead.
            try
            {
                title = pageDetails.raceClass.raceSummaryTitles[index];
                subtitle = pageDetails.raceClass.raceSummarySubtitles[index];
            }
            catch
            {
                // Here the two picks are independent, so title and subtitle may no longer match.
                // For example, three titles and two subtitles with index 2 fail on the subtitle
                // read and land here.
                title = pageDetails.raceClass.raceSummaryTitles.PickRandom();
                subtitle = pageDetails.raceClass.raceSummarySubtitles.PickRandom();
            }
            
            classSummaryTitle.text = localizedString.GetString(title);
            classSummarySubtitle.text = localizedString.GetString(subtitle);
        }
    }
}
