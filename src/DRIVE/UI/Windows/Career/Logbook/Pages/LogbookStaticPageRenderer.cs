/*
 * Shows the resting spread on a static mesh, with the left page's material in slot 0 and the right
 * page's in slot 2, the reverse of the animated renderer's slots. The right page is the first
 * parameter.
 */
using Cysharp.Threading.Tasks;
using DRIVE.UI.Windows.Career.Logbook.Pages.Controllers;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.UI.Windows.Career.Logbook.Pages
{
    public class LogbookStaticPageRenderer : MonoBehaviour
    {
        [SerializeField]
        private MeshRenderer pageRenderer;

        public void UpdateRenderer(PageController rightPage, PageController leftPage)
        {
            Material[] materials = pageRenderer.materials;

            if (leftPage != null)
            {
                materials[0] = leftPage.pageMaterialInstance;
            }

            if (rightPage != null)
            {
                materials[2] = rightPage.pageMaterialInstance;
            }

            pageRenderer.materials = materials;
        }
    }
}
