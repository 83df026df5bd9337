/*
 * Turns a loaded preset into a ghost car. Wheel parts are moved under their corner pivots, every
 * collider is disabled, mesh decal objects are hidden, and every material slot on every renderer
 * below this object is replaced by the ghost material. The material starts fully transparent. It
 * is then handed, together with the player's car transform, to the GhostCarVisibility on the same
 * GameObject, which sets its alpha each frame.
 */
using Cysharp.Threading.Tasks;
using DRIVE.CarSetups.Presets;
using DRIVE.MeshDecal;
using DRIVE.Rally.Managers;
using DRIVE.UI.Windows.Garage;
using DRIVE.Utils;
using UnityEngine;

namespace DRIVE.Rally.Car
{
    public class GhostCarVisualController : CarPresetPreviewHolder
    {
        [SerializeField] private Transform wheelFLPivot;
        [SerializeField] private Transform wheelFRPivot;
        [SerializeField] private Transform wheelRLPivot;
        [SerializeField] private Transform wheelRRPivot;
        
        [SerializeField] private Material ghostMaterial;

        private Transform carTransform;
        
        /// <summary>
        /// showCover is always passed to the base as false, whatever the caller gives; parent is
        /// passed through unchanged.
        /// </summary>
        public override async UniTask Load(PresetConfig presetConfig, Transform parent = null, bool showCover = true)
        {
            await base.Load(presetConfig, parent, false);
            
            for (int i = 0; i < carParts.Count; i++)
            {
                // Only pivots are aligned here, with no wheel controllers; unmatched wheel names
                // fall back to the front-left pivot.
                if (carParts[i].name.Contains("Wheels"))
                {
                    var pivot = wheelFLPivot;
    
                    if (carParts[i].name.Contains("Wheels-FL"))
                    {
                        pivot = wheelFLPivot;
                    }
                    else if (carParts[i].name.Contains("Wheels-FR"))
                    {
                        pivot = wheelFRPivot;
                    }
                    else if (carParts[i].name.Contains("Wheels-RL"))
                    {
                        pivot = wheelRLPivot;
                    }
                    else if (carParts[i].name.Contains("Wheels-RR"))
                    {
                        pivot = wheelRRPivot;
                    }
    
                    pivot.localPosition = carParts[i].transform.localPosition;
                    pivot.localRotation = carParts[i].transform.localRotation;
                    carParts[i].transform.SetParent(pivot);
                }
            }
            
            // disable all unnecessary colliders
            Collider[] colliders = transform.GetComponentsInChildren<Collider>(true);
            
            // The search includes inactive children, so colliders on hidden objects are disabled
            // too.
            foreach (var collider in colliders)
            {
                collider.enabled = false;
            }
            
            
            // Whole decal objects are deactivated, including ones found under inactive parents.
            MeshDecal.MeshDecal[] meshDecals = transform.GetComponentsInChildren<MeshDecal.MeshDecal>(true);
            
            foreach (var meshDecal in meshDecals)
            {
                meshDecal.gameObject.SetActive(false);
            }

            // set ghost material
            Renderer[] renderers = transform.GetComponentsInChildren<Renderer>(true);
            
            foreach (var renderer in renderers)
            {
                // The slot count of each renderer is kept; each slot in the array is replaced, and
                // the array is assigned back to apply the change.
                Material[] materials = renderer.materials;
                for (int i = 0; i < materials.Length; i++)
                {
                    materials[i] = ghostMaterial;
                }

                renderer.materials = materials;
            }
            
            // Starting at zero alpha keeps the ghost invisible until GhostCarVisibility's first
            // Update.
            ghostMaterial.SetFloat("_Alpha", 0f);
            
            // controller for distance fading
            gameObject.GetComponent<GhostCarVisibility>().Init(MonoBehaviourSingleton<GameplayManager>.Get.CurrentCarController.transform, ghostMaterial);
        }
    }
}
