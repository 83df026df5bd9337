/*
 * Loads a preset car for the garage display. After the base loader fills carParts under
 * meshContainer, every collider in every part is switched off. Each wheel part is then parked at
 * its corner pivot, and its WheelController is given the wheel's position and mesh bounds.
 * Finally, the body MeshCollider receives the body collider mesh from the preset's physics setup
 * for its class.
 */
using Cysharp.Threading.Tasks;
using DRIVE.CarSetups.Core;
using DRIVE.CarSetups.Presets;
using DRIVE.Car;
using DRIVE.UI.Windows.Garage;
using NWH.WheelController3D;
using UnityEngine;

namespace DRIVE.Rally.Car
{
    public class GarageCarVisualController : CarPresetPreviewHolder
    {
        [SerializeField] private Transform wheelFLPivot;
        [SerializeField] private Transform wheelFRPivot;
        [SerializeField] private Transform wheelRLPivot;
        [SerializeField] private Transform wheelRRPivot;

        public WheelController wheelFLController;
        public WheelController wheelFRController;
        public WheelController wheelRLController;
        public WheelController wheelRRController;

        [SerializeField] private MeshCollider carMeshCollider;
        [SerializeField, Space] private Transform meshContainer;

        public override async UniTask Load(PresetConfig presetConfig, Transform parent = null,
            bool showCover = true)
        {
            // The parent argument is ignored in favour of meshContainer, and the wheel pass runs
            // only after the base load has filled carParts.
            await base.Load(presetConfig, meshContainer, showCover);
            await UpdateWheelMeshes();
            
            carMeshCollider.sharedMesh = presetConfig.carSetupDefinition.GetPhysics(presetConfig.classType).carPhysicsSetup.bodyCollider;
        }

        private async UniTask UpdateWheelMeshes()
        {
            foreach (var carPart in carParts)
            {
                // first time loading collider is broken. It's only a garage, so let's just turn all colliders off
                var colliders = carPart.GetComponentsInChildren<Collider>();
                foreach (var collider in colliders)
                {
                    collider.enabled = false;
                }
                
                // A wheel part matching none of the corner tags falls back to the front-left pivot
                // and controller.
                if (carPart.name.Contains("Wheels"))
                {
                    var pivot = wheelFLPivot;
                    var controller = wheelFLController;

                    if (carPart.name.Contains("Wheels-FL"))
                    {
                        pivot = wheelFLPivot;
                        controller = wheelFLController;
                    }
                    else if (carPart.name.Contains("Wheels-FR"))
                    {
                        pivot = wheelFRPivot;
                        controller = wheelFRController;
                    }
                    else if (carPart.name.Contains("Wheels-RL"))
                    {
                        pivot = wheelRLPivot;
                        controller = wheelRLController;
                    }
                    else if (carPart.name.Contains("Wheels-RR"))
                    {
                        pivot = wheelRRPivot;
                        controller = wheelRRController;
                    }

                    
                    // The visual position keeps the part's x and z but takes its height from the
                    // controller. A part at (0.8, 0.3, 1.4) with the controller at y 0.5 yields
                    // (0.8, 0.5, 1.4).
                    var position = new Vector3(carPart.transform.localPosition.x,
                        controller.transform.localPosition.y, carPart.transform.localPosition.z);

                    // The part is zeroed under its pivot rather than the pivot copying the part's
                    // pose. The computed position, not the pivot, therefore carries the wheel's
                    // place into InitializeVisuals.
                    carPart.transform.SetParent(pivot);
                    carPart.transform.localPosition = Vector3.zero;
                    controller.InitializeVisuals(position, carPart.meshFilter.mesh.bounds);
                }
            }
        }
    }
}
