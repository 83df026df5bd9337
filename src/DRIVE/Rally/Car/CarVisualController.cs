/*
 * Builds the in-race car's visuals from a preset and connects them to the physics wheels. After
 * the base loader fills carParts under meshContainer, each wheel part is moved under its corner
 * pivot and handed to the matching WheelController. Any part holding a BrakeLights child is given
 * to the CarController, and the shadow decal is sized from the first part. When rim colliders are
 * enabled, a coroutine waits until the wheel controllers have spawned them and then passes all
 * four to the CollisionController on this GameObject.
 */
using System.Collections;
using Cysharp.Threading.Tasks;
using DRIVE.CarSetups.Presets;
using DRIVE.UI.Windows.Garage;
using UnityEngine;
using NWH.WheelController3D;
using UnityEngine.Rendering.Universal;

namespace DRIVE.Rally.Car
{
    public class CarVisualController : CarPresetPreviewHolder
    {
        public Transform MeshContainer => meshContainer;
        
        [SerializeField] private Transform wheelFLPivot;
        [SerializeField] private Transform wheelFRPivot;
        [SerializeField] private Transform wheelRLPivot;
        [SerializeField] private Transform wheelRRPivot;

        public WheelController wheelFLController;
        public WheelController wheelFRController;
        public WheelController wheelRLController;
        public WheelController wheelRRController;

        [SerializeField, Space] private CarController carController;
        [SerializeField, Space] private Transform meshContainer;
        [SerializeField] private bool addRimCollider = true;

        public DecalProjector carShadow;

        /// <summary>
        /// The parent argument is not used here: parts are always loaded under meshContainer, and
        /// carParts is read only after the base load has completed.
        /// </summary>
        public override async UniTask Load(PresetConfig presetConfig, Transform parent = null,
            bool showCover = true)
        {
            await base.Load(presetConfig, meshContainer, showCover);

            for (int i = 0; i < carParts.Count; i++)
            {
                // A part whose name contains "Wheels" but none of the four corner tags falls back
                // to the front-left pivot and controller.
                if (carParts[i].name.Contains("Wheels"))
                {
                    var pivot = wheelFLPivot;
                    var controller = wheelFLController;
    
                    if (carParts[i].name.Contains("Wheels-FL"))
                    {
                        pivot = wheelFLPivot;
                        controller = wheelFLController;
                    }
                    else if (carParts[i].name.Contains("Wheels-FR"))
                    {
                        pivot = wheelFRPivot;
                        controller = wheelFRController;
                    }
                    else if (carParts[i].name.Contains("Wheels-RL"))
                    {
                        pivot = wheelRLPivot;
                        controller = wheelRLController;
                    }
                    else if (carParts[i].name.Contains("Wheels-RR"))
                    {
                        pivot = wheelRRPivot;
                        controller = wheelRRController;
                    }
    
                    // The pivot takes the part's local pose before the part becomes its child, so
                    // the pivot sits where the wheel was modelled.
                    pivot.localPosition = carParts[i].transform.localPosition;
                    pivot.localRotation = carParts[i].transform.localRotation;
                    carParts[i].transform.SetParent(pivot);
                    controller.InitializeVisuals(pivot.gameObject, carParts[i].meshFilter.mesh.bounds, addRimCollider);
                }

                // Every part is searched for a child named BrakeLights, not just wheels. If
                // several parts have one, the last in carParts is the one the CarController keeps.
                var brakeLights = carParts[i].transform.Find("BrakeLights");
                
                if (brakeLights)
                {
                    carController.brakeLights = brakeLights.gameObject;
                }
            }
            
            // The decal footprint is the first part's mesh width (x) and length (z) enlarged by
            // 20%, with a fixed depth of 2. Bounds of 1.8 by 4.5 give 2.16 by 5.4.
            carShadow.size = new Vector3(carParts[0].meshFilter.mesh.bounds.size.x * 1.2f, carParts[0].meshFilter.mesh.bounds.size.z * 1.2f, 2);
            
            if (addRimCollider)
            {
                StartCoroutine(RimColliderModify());
            }
        }


        /// <summary>
        /// Polls once per frame until the front-left rim collider object exists, then reads the
        /// other three without checking them and collects the colliders in FL, FR, RL, RR order.
        /// </summary>
        private IEnumerator RimColliderModify()
        {
            Collider[] rimColliders = new Collider[4];
            // wait for rims to spawn
            while (!wheelFLController.wheel.rimColliderGO)
            {
                yield return null;
            }

            rimColliders[0] = wheelFLController.wheel.rimColliderGO.GetComponent<Collider>();
            rimColliders[1] = wheelFRController.wheel.rimColliderGO.GetComponent<Collider>();
            rimColliders[2] = wheelRLController.wheel.rimColliderGO.GetComponent<Collider>();
            rimColliders[3] = wheelRRController.wheel.rimColliderGO.GetComponent<Collider>();
            
            gameObject.GetComponent<DRIVE.Car.CollisionController>().AddRimModification(rimColliders);
        }
    }
}
