/*
 * Places an object on the ground and can tilt it to match the terrain slope. Perform casts a ray
 * down onto the Ground layer to set the height, using terrain height sampling when the hit belongs
 * to a Terrain, and builds a rotation whose up axis follows the terrain normal. It runs on Start
 * when performOnEnable is set and can also be called directly.
 */
using GeNa.Core;
using UnityEngine;

namespace DRIVE.Checkpoints {
    public class SnapToGround : MonoBehaviour {
        [SerializeField] bool performOnEnable;
        [SerializeField] bool snapToGround;
        [SerializeField] bool conformToSlope;
        [SerializeField] float yOffset;

        private void Start() {
            if (performOnEnable) {
                Perform();
            }
        }

        public void Perform() {
            if (snapToGround) {
                float groundPosition = GetGroundPosition(transform.position, yOffset);
                transform.position = new Vector3(transform.position.x, groundPosition, transform.position.z);
            }

            if (conformToSlope) {
                // LookRotation points local forward along the ground normal, and the 90-degree
                // turn about local X then moves that direction onto local up, so the object's up
                // axis matches the slope.
                var mat = Quaternion.LookRotation(GetGroundNormal(transform.position), Vector3.right) *
                          Quaternion.AngleAxis(90f, Vector3.right);
                var euler = mat.eulerAngles;
                transform.localEulerAngles = new Vector3(euler.x, euler.y, euler.z);
            }
        }

        /// <summary>
        /// The ray starts yOffsetCheck above the position and reaches 5000 units down. For example,
        /// from y 20 with offset 100 it starts at 120, so ground higher than that start is missed.
        /// Perform passes yOffset rather than the default.
        /// </summary>
        float GetGroundPosition(Vector3 worldPosition, float yOffsetCheck = 1000f) {
            var cast = worldPosition;
            cast.y += yOffsetCheck;

            Ray detectionRay = new Ray(cast, Vector3.down);
            if (Physics.Raycast(detectionRay, out var hitInfo, 5000f, 1 << LayerMask.NameToLayer("Ground"))) {
                var terrain = hitInfo.transform.GetComponent<Terrain>();

                if (terrain == null) {
                    return hitInfo.point.y;
                } else {
                    // SampleHeight gives height relative to the terrain, so the terrain's own
                    // world y is added back.
                    return terrain.SampleHeight(hitInfo.point) + terrain.transform.position.y;
                }
            }

            // When nothing on the Ground layer is hit, the height becomes world y 0.
            return 0;
        }

        Vector3 GetGroundNormal(Vector3 position) {
            return GeNaMath.WorldToTerrainNormal(position);
        }
    }
}
