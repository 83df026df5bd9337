/*
 * Plays the animated page turn. Each flip method puts the two pages' materials on the skinned page
 * mesh, fires its direction trigger and waits for UpdatePageContent, so the returned task ends
 * only after that call and never if it does not come.
 */
using Cysharp.Threading.Tasks;
using DRIVE.UI.Windows.Career.Logbook.Pages.Controllers;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.UI.Windows.Career.Logbook.Pages
{
    public class LogbookDynamicPageRenderer : MonoBehaviour
    {
        [SerializeField]
        private SkinnedMeshRenderer pageRenderer;
        
        [SerializeField]
        private Animator pageAnimator;

        private static readonly int LeftToRight = Animator.StringToHash("left_to_right");
        private static readonly int RightToLeft = Animator.StringToHash("right_to_left");
        private bool pageFlipped;

        public async UniTask FlipPageLeftToRight(PageController leftPage, PageController rightPage)
        {
            // The flag is reset before the trigger so that a call left over from an earlier flip
            // cannot end this wait early.
            pageFlipped = false;
            UpdateRenderer(leftPage, rightPage);
            pageAnimator.SetTrigger(LeftToRight);
            await UniTask.WaitUntil(() => pageFlipped);
        }

        public async UniTask FlipPageRightToLeft(PageController leftPage, PageController rightPage)
        {
            pageFlipped = false;
            UpdateRenderer(leftPage, rightPage);
            pageAnimator.SetTrigger(RightToLeft);
            await UniTask.WaitUntil(() => pageFlipped);
        }

        public void UpdatePageContent()
        {
            pageFlipped = true;
        }
        
        private void UpdateRenderer(PageController leftPage, PageController rightPage)
        {
            // The materials array is a copy, so it is edited and assigned back. Slot 2 takes the
            // left page and slot 0 the right, and a null page leaves its slot unchanged.
            Material[] materials = pageRenderer.materials;

            if (leftPage != null)
            {
                materials[2] = leftPage.pageMaterialInstance;
            }

            if (rightPage != null)
            {
                materials[0] = rightPage.pageMaterialInstance;
            }

            pageRenderer.materials = materials;
        }
    }
}
