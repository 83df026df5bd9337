/*
 * Shows the latest selected team's logo and tints a bookmark material in the team's accent color.
 * It creates its own material copy once and reuses it on later calls.
 */
using DRIVE.Managers;
using DRIVE.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.UI.Windows.Career.Logbook.Controllers
{
  public class TeamBandController : MonoBehaviour
  {
    /// <summary>
    /// Caches the shader property ID so SetColor does not look up the name on every call.
    /// </summary>
    private static readonly int Color1 = Shader.PropertyToID("_Color");

    [SerializeField] private Image teamLogo;
    [SerializeField] private MeshRenderer teamLogoBackgroundRenderer;
    [SerializeField] private Material bookmarkMaterialReference;

    private Material bookmarkMaterialInstance;

    public void UpdateBand()
    {
      var selectedTeam = MonoBehaviourSingleton<CareerManager>.Get.LatestSelectedTeam;

      teamLogo.sprite = selectedTeam.teamLogoColor;

      // The copy is made only once, so the shared reference material is never tinted.
      if (bookmarkMaterialInstance == null)
      {
        bookmarkMaterialInstance = new Material(bookmarkMaterialReference);

        // The materials array is a copy, so the changed array has to be assigned back. Slot 1 must
        // exist on the renderer.
        var materials = teamLogoBackgroundRenderer.materials;
        materials[1] = bookmarkMaterialInstance;
        teamLogoBackgroundRenderer.materials = materials;
      }

      bookmarkMaterialInstance.SetColor(Color1, selectedTeam.accentColor);
    }
  }
}
