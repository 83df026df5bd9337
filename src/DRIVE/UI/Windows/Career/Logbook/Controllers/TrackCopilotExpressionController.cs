/*
 * Shows the copilot's name, note and a random mood picture for a completed track, and hides itself
 * otherwise.
 */
using DRIVE.Utils.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.UI.Windows.Career.Logbook.Controllers
{
  public class TrackCopilotExpressionController : TrackElementController<Pages.Data.PageDetails>
  {
    [SerializeField] private Image copilotImage;
    [SerializeField] private TMP_Text copilotText;
    [SerializeField] private TMP_Text copilotNameText;
    
    public override void UpdateElement(Pages.Data.PageDetails pageDetails)
    {
      if (pageDetails.completed)
      {
        gameObject.SetActive(true);
        
        copilotText.text = pageDetails.copilotNote;
        copilotNameText.text = pageDetails.team.copilotConfig.copilotName;
        
        // The mood value indexes the team's expression table, and one sprite is picked at random
        // from that entry.
        copilotImage.sprite =
          pageDetails.team.copilotConfig.copilotMoodExpressions[pageDetails.copilotMood].PickRandom();
      }
      else
      {
        gameObject.SetActive(false);
      }
    }
  }
}
