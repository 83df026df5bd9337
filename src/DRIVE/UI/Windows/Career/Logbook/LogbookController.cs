/*
 * Drives a two-page book spread. UpdatePages hides every page, then shows the back of the page
 * before the current index in the left slot and the front of the current page in the right slot.
 * Update advances a timed flip by moving a follow point along a parabola into
 * UpdateLogbookToPoint, and while idle keeps calling FlipPageTo until currentPageIndex reaches
 * targetPageIndex. The curl helpers keep a dragged point inside two circles and find where the
 * fold crosses the corner's height.
 */
using System.Linq;
using DG.Tweening;
using DRIVE.UI.Windows.Career.Logbook.Pages.Controllers;
using UnityEngine;
using UnityEngine.UI;
using DRIVE.Managers;
using DRIVE.UI.Windows.Career.Definitions;
using DRIVE.UI.Windows.Career.Elements;
using TMPro;
using DRIVE.CarSetups.Core;

namespace DRIVE.UI.Windows.Career.Logbook
{
    public enum FlipMode
    {
        RightToLeft,
        LeftToRight
    }

    public class LogbookController : MonoBehaviour
    {
        [SerializeField]
        private RectTransform content;

        [SerializeField]
        private Image clippingPlane;

        [SerializeField]
        private Page[] pages;

        [SerializeField]
        private PageController leftPage;

        [SerializeField]
        private PageController rightPage;
        [SerializeField]
        private float pageFlipTime = 1f;

        private bool pageDragging;
        private float radius1;
        private float radius2;
        private Vector3 sb;
        private Vector3 st;
        private Vector3 c;
        private Vector3 f;
        private float elapsedTime;
        private float duration;
        private float xc;
        private float pageWidth;
        private float pageHeight;
        private bool isFlipping;
        private FlipMode mode;

        /// <summary>
        /// The page being turned is the left slot when flipping back and the right slot when
        /// flipping forward; OtherPage is the opposite slot.
        /// </summary>
        private PageController CurrentPage => mode == FlipMode.LeftToRight ? leftPage : rightPage;
        private PageController OtherPage => mode == FlipMode.LeftToRight ? rightPage : leftPage;
        private int MinPageIndex => 0;
        private int MaxPageIndex => pages.Length;

        /// <summary>
        /// Initialization
        /// </summary>
        public void Init()
        {
            UpdatePages();
            CalcCurlCriticalPoints();

            // With content 800 by 500, each page is 400 wide and the plane becomes 1300 by 1500,
            // that is two page widths plus one height, by three heights.
            var pageWidth  = content.rect.width / 2f;
            var pageHeight = content.rect.height;

            clippingPlane.rectTransform.sizeDelta = new Vector2(pageWidth * 2 + pageHeight, pageHeight + pageHeight * 2);
        }

        /// <summary>
        /// Updates the assigned Pages to display the correct textures
        /// </summary>
        public void UpdatePages()
        {
            // While dragging, the left slot shows the page two before current instead of one; with
            // currentPageIndex 0 and no drag, leftIndex is -1 and the left slot stays empty.
            var leftIndex = pageDragging ? currentPageIndex - 2 : currentPageIndex - 1;

            foreach (var t in pages)
            {
                PageVisibility(t.front, false);
                t.front.transform.SetParent(this.content.transform);

                PageVisibility(t.back, false);
                t.back.transform.SetParent(this.content.transform);
            }

            if (leftIndex >= 0)
            {
                PageVisibility(pages[leftIndex].back, true);
                CopyTransform(leftPage.transform, pages[leftIndex].back.transform);
            }

            if (currentPageIndex <= pages.Length - 1)
            {
                PageVisibility(pages[currentPageIndex].front, true);
                // With 6 pages, current 2 and no drag, leftIndex is 1 and the front goes to
                // sibling 6 - 2 + 1 = 5, after the hidden pages that were moved to the front, so
                // it draws above them.
                pages[currentPageIndex].front.SetSiblingIndex(pages.Length - currentPageIndex + leftIndex);
                CopyTransform(rightPage.transform, pages[currentPageIndex].front.transform);
            }
        }
        public void DragPageToPoint(Vector3 point)
        {
        }

        private int targetPageIndex;
        private int currentPageIndex;

        private void Update()
        {
            if (isFlipping)
            {
                elapsedTime += Time.deltaTime;

                if (elapsedTime < duration)
                {
                    // With t = elapsedTime / duration, x runs from xc + pageWidth to xc -
                    // pageWidth for RightToLeft, mirrored for LeftToRight, and y is 0 at the
                    // middle and -pageHeight at both ends. With pageWidth 100, pageHeight 200, xc
                    // 0 and t 0.25, x is 50 and y is -50.
                    var xString = xc + ((.5f - elapsedTime / duration) * 2 * pageWidth) * (mode == FlipMode.RightToLeft ? 1 : -1);
                    var yString = -pageHeight / (pageWidth * pageWidth) * (xString - xc) * (xString - xc);
                    UpdateLogbookToPoint(new Vector3(xString, yString, 0));
                }
                else
                {
                    Flip();
                    isFlipping = false;
                }
            }
            else
            {
                if (targetPageIndex != currentPageIndex)
                {
                    FlipPageTo(targetPageIndex);
                }
            }
        }

        private void Flip()
        {
        }

        public void FlipPage(FlipMode flipMode)
        {
            // A request made during a running flip is dropped, not queued; only targets set
            // through FlipPageTo are retried later by Update.
            if (isFlipping) return;

            mode = flipMode;

            if (flipMode == FlipMode.LeftToRight)
            {
                if (currentPageIndex > 0) FlipPage();
            }
            else
            {
                if (currentPageIndex < pages.Length) FlipPage();
            }
        }

        /// <summary>
        /// The target is stored first so Update keeps flipping toward it after this call is ignored
        /// or after one flip completes.
        /// </summary>
        public void FlipPageTo(int targetIndex)
        {
            this.targetPageIndex = targetIndex;
            if (targetPageIndex > currentPageIndex)
            {
                FlipPage(FlipMode.RightToLeft);
            }
            else if (targetPageIndex < currentPageIndex)
            {
                FlipPage(FlipMode.LeftToRight);
            }
        }

        private void FlipPage()
        {
        }

        private static void PageVisibility(RectTransform page, bool show)
        {
            // Every page must carry a CanvasGroup; hiding sets alpha 0, stops raycasts and moves
            // the page to the first sibling, beneath the visible ones.
            var canvasGroup = page.GetComponent<CanvasGroup>();
            canvasGroup.alpha = show ? 1 : 0;
            canvasGroup.blocksRaycasts = show;

            if (!show) page.transform.SetAsFirstSibling();
        }
        private void CalcCurlCriticalPoints()
        {
        }
        public void UpdateLogbookToPoint(Vector3 followLocation)
        {
        }

        /// <summary>
        /// t1x is where the perpendicular bisector of cVector3 and corner crosses the corner's
        /// height, tMid.x - deltaY² / deltaX; it is then clamped and placed at sb.y. Returns the
        /// angle from tMid to t1 in degrees.
        /// </summary>
        private float Calc_T0_T1_Angle(Vector3 cVector3, Vector3 corner, out Vector3 t1)
        {
            var tMid   = (cVector3 + corner) / 2f;
            var deltaY = corner.y - tMid.y;
            var deltaX = corner.x - tMid.x;
            var radT0  = Mathf.Atan2(deltaY, deltaX);
            var tanT0  = Mathf.Tan(radT0);

            var t1x = tMid.x - (deltaY * tanT0);
            t1x = NormalizeT1X(t1x, corner, sb);
            t1  = new Vector3(t1x, sb.y, 0);

            var deltaYT1 = t1.y - tMid.y;
            var deltaXT1 = t1.x - tMid.x;
            var angleT1  = Mathf.Atan2(deltaYT1, deltaXT1) * Mathf.Rad2Deg;
            return angleT1;
        }

        private float NormalizeT1X(float t1, Vector3 corner, Vector3 sbVector3)
        {
            // Keeps t1 from passing sb on the side away from the corner: with corner.x 0 and sb.x
            // 100, t1 120 becomes 100, while 80 is kept.
            if (t1 > sbVector3.x && sbVector3.x > corner.x)
            {
                return sbVector3.x;
            }

            if (t1 < sbVector3.x && sbVector3.x < corner.x)
            {
                return sbVector3.x;
            }

            return t1;
        }

        /// <summary>
        /// Stores followLocation in f, then pulls it onto the radius1 circle round sb if it lies
        /// farther out, and pulls that result onto the radius2 circle round st if it lies farther
        /// than radius2. Example: sb at the origin, radius1 10 and f (20, 0) give (10, 0) before
        /// the st check.
        /// </summary>
        private Vector3 Calc_C_Position(Vector3 followLocation)
        {
            f = followLocation;
            var deltaC1 = f.y - sb.y;
            var deltaC2 = f.x - sb.x;
            var radAngle1 = Mathf.Atan2(deltaC1, deltaC2);
            var t0 = new Vector3(radius1 * Mathf.Cos(radAngle1), radius1 * Mathf.Sin(radAngle1), 0) + sb;
            var c1 = Vector2.Distance(f, sb) < radius1 ? f : t0;

            var delta1 = c1.y - st.y;
            var delta2 = c1.x - st.x;

            var rad2 = Mathf.Atan2(delta1, delta2);
            var t1 = new Vector3(radius2 * Mathf.Cos(rad2), radius2 * Mathf.Sin(rad2), 0) + st;


            if (Vector2.Distance(c1, st) > radius2)
            {
                c1 = t1;
            }

            return c1;
        }

        private static void CopyTransform(Transform from, Transform to)
        {
            to.position = from.position;
            to.rotation = from.rotation;
            to.localScale  = from.localScale;
        }
    }
    }
