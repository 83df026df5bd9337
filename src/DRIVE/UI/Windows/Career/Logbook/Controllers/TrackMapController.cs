/*
 * Shows the 3D map for an unlocked track. A camera renders into a render texture that a raw image
 * displays; then the track path is rendered and the map background is set from the selected biome.
 * Locked tracks hide both the image and the 3D content.
 */
using DRIVE.Managers;
using DRIVE.TrackPaths;
using DRIVE.TrackPaths.Configs;
using DRIVE.UI.Windows.Career.Logbook.Pages.Data;
using DRIVE.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.UI.Windows.Career.Logbook.Controllers
{
    public class TrackMapController : TrackElementController<RacePageDetails>
    {
        [SerializeField] private RawImage              biomeMapRawImage = null;
        [SerializeField] private TrackPathSpriteGenerator  trackPathGenerator = null;
        [SerializeField] private Material              mapBackgroundMaterial = null;
        [SerializeField] private Camera                map3DCamera           = null;

        
        [SerializeField] private GameObject map3DContent      = null;


        private Material       mapOutputMaterial;
        private RenderTexture  pageRenderTexture;

        public override void UpdateElement(RacePageDetails pageDetails)
        {
            if (pageDetails.completed || pageDetails.available)
            {
                biomeMapRawImage.gameObject.SetActive(true);

                // The texture is created on the first unlocked update and reused afterwards, so
                // the camera and the image keep the same target.
                if (pageRenderTexture == null)
                {
                    pageRenderTexture = new RenderTexture(500, 500, 94);
                }
                map3DCamera.targetTexture = pageRenderTexture;
                biomeMapRawImage.texture = pageRenderTexture;
                
                UpdateTrackPathElements(pageDetails.raceTrack.trackPathDefinition);
                map3DContent.SetActive(true);
                trackPathGenerator.UpdatePinPositions();
            }
            else
            {
                biomeMapRawImage.gameObject.SetActive(false);
                map3DContent.SetActive(false);
            }
        }
        
        /// <summary>
        /// This runs as async void, so UpdateElement does not wait for it. The pin update there
        /// runs before the path finishes rendering, and this method updates the pins again once
        /// rendering is done.
        /// </summary>
        private async void UpdateTrackPathElements(TrackPathDefinition definition)
        {
            if (definition != null)
            {
                trackPathGenerator.gameObject.SetActive(true);
                await trackPathGenerator.Render(definition);
            }
            else
            {
                trackPathGenerator.gameObject.SetActive(false);
            }
            
            // The background texture comes from the currently selected biome rather than from the
            // page's track.
            mapBackgroundMaterial.SetTexture("_BaseMap", MonoBehaviourSingleton<BiomesManager>.Get.SelectedBiome.biomeMap.texture);
            
            trackPathGenerator.UpdatePinPositions();
        }
    }
}
