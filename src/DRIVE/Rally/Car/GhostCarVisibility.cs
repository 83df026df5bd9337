/*
 * Fades the ghost material by its distance from the player's car, doing nothing until Init has
 * supplied the car.
 */
using UnityEngine;

namespace DRIVE.Rally.Car
{
    public class GhostCarVisibility : MonoBehaviour
    {
        private Material ghostMaterial;
        private Transform carTransform;

        public void Init(Transform car, Material material)
        {
            carTransform = car;
            ghostMaterial = material;
        }

        private void Update()
        {
            if (!carTransform)
            {
                return;
            }
            
            // Alpha is (distance - 2) / 4 clamped to 0..1: invisible within 2 units, fully opaque
            // from 6, and 0.5 at a distance of 4.
            float distance = (Vector3.Distance(transform.position, carTransform.position) - 2f) * 0.25f;
            distance = Mathf.Clamp01(distance);
            
            ghostMaterial.SetFloat("_Alpha", distance);
        }
    }
}
