/*
 * Base for logbook pages. Each page is drawn by its own camera into its own render texture and
 * shown through a private copy of the page material. Subclasses store their details, call
 * UpdatePage, set pageIndex and then call UpdateNavigation. That call places the page on the left
 * or right, names it, and wires its flip buttons to raise flip events on the injected controller.
 * UpdateDecorations shows a random share of the background decorations in proportion to a progress
 * value, and ShouldForceRefreshPage tells whether a page must be rebuilt for other race details.
 */
using System;
using System.Linq;
using DRIVE.CarSetups.Core;
using DRIVE.Metagame.Core;
using DRIVE.UI.Windows.Career.Elements.Decorations;
using DRIVE.UI.Windows.Career.Logbook.Controllers;
using DRIVE.UI.Windows.Career.Logbook.Pages.Data;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = System.Random;

namespace DRIVE.UI.Windows.Career.Logbook.Pages.Controllers
{
    [Serializable]
    public abstract class PageController : MonoBehaviour
    {
        [SerializeField] private RectTransform backgroundDecorations;
        [SerializeField] private Material pageMaterial;
        [SerializeField] private Camera pageCamera;
        [SerializeField] private Button prevButton;
        [SerializeField] private Button nextButton;
        [SerializeField] protected Image backgroundTeamLogoImage;
        
        public RectTransform anchorRect;
        
        public int pageIndex;
        
        [InstaBind(true, null)] protected Controller controller;
        
        /// <summary>
        /// The shader property id is looked up once and shared by all pages.
        /// </summary>
        private static readonly int MainTex = Shader.PropertyToID("_MainTex");
        [SerializeField] private RenderTexture pageRenderTexture;
        public Material pageMaterialInstance;
    
        public abstract ClassType GetRaceClassType();
        public abstract Selectable GetSelectableElement();

        protected virtual void Awake()
        {
	        Insta.Init(this);
	        // Each page gets its own 1000 by 1000 target and material copy, so pages drawn at the
	        // same time do not overwrite each other's image.
	        pageRenderTexture = new RenderTexture(1000, 1000, 94);
	        pageCamera.targetTexture = pageRenderTexture;
	        pageMaterialInstance = new Material(pageMaterial);
	        pageMaterialInstance.SetTexture(MainTex, pageRenderTexture);
        }

        public virtual void UpdatePage()
        {
        }
        
        public void UpdateDecorations(float progress)
        {
	        UpdateDecorations(backgroundDecorations, progress);
        }
        
        protected void UpdateNavigation(int maxPageCount)
        {
	        // Both buttons stay hidden on the first page (index 0) and on the last (maxPageCount -
	        // 1).
	        var isLast = pageIndex == maxPageCount - 1 || pageIndex == 0;
	        // Even indices are left pages. With maxPageCount 10, index 4 shows prev and flips to
	        // 2, while index 5 shows next and flips to 6.
	        var isLeftPage = this.pageIndex % 2 == 0;

	        nextButton.gameObject.SetActive(!isLast && !isLeftPage);
	        prevButton.gameObject.SetActive(!isLast && isLeftPage);
	        name = isLeftPage ? $"LeftPage-{pageIndex}" : $"RightPage-{pageIndex}";
	        pageMaterialInstance.name = $"Page-{pageIndex}";
	        // Left and right page cameras sit at opposite x offsets.
	        pageCamera.transform.position = new Vector3(isLeftPage ? -1500 : 1500, 0f, 0f);

	        // Pooled pages get Init again, so old listeners are cleared before one is added.
	        // Otherwise a click would raise one flip for every earlier Init.
	        prevButton.onClick.RemoveAllListeners();
	        nextButton.onClick.RemoveAllListeners();
	        
	        // The lambdas read this.pageIndex when clicked, not when added.
	        if (isLeftPage)
				prevButton.onClick.AddListener(() => controller.RaiseEvent(new CareerRacesWindow.FlipToPageEvent(this.pageIndex - 2)));
	        else
		        nextButton.onClick.AddListener(() => controller.RaiseEvent(new CareerRacesWindow.FlipToPageEvent(this.pageIndex + 1)));
        }
	    
	    private void UpdateDecorations(RectTransform rectTransform, float raceProgress)
	    {
		    // Inactive children are included, because every decoration is hidden before a subset
		    // is shown again.
		    var decorations = rectTransform.GetComponentsInChildren<CareerDecorationElement>(true);
		    // A new Random per call gives a different subset on each update.
		    var rnd = new Random();
		    
		    foreach (var decoration in decorations)
			    decoration.gameObject.SetActive(false);
				
		    // This is the truncated share to show: progress 0.5 with 7 decorations shows 3,
		    // progress 0 shows none, and progress 1 shows all.
		    var count = (int) (raceProgress * decorations.Length);
		    
		    // Ordering by a random key shuffles the decorations before the first count are taken.
		    foreach (var decoration in decorations.OrderBy(x => rnd.Next()).Take(count))
		    {
			    decoration.gameObject.SetActive(true);
			    // Init runs only outside play mode.
			    if (!Application.isPlaying)
				    decoration.Init();
		    }
	    }
	    
	    /// <summary>
	    /// Returns true when there is no current details object, or when the team name, class type,
	    /// race name or track path name differs. targetRacePageDetails must not be null.
	    /// </summary>
	    public virtual bool ShouldForceRefreshPage(RacePageDetails racePageDetails, RacePageDetails targetRacePageDetails)
	    {
		    return racePageDetails == null ||
		           racePageDetails.team.name != targetRacePageDetails.team.name ||
		           racePageDetails.raceClass.classType != targetRacePageDetails.raceClass.classType ||
		           racePageDetails.race.name != targetRacePageDetails.race.name ||
		           racePageDetails.raceTrack.trackPathDefinition.name != targetRacePageDetails.raceTrack.trackPathDefinition.name;
	    }
    }
}
