/*
 * Runs every frame, in the editor as well as in play, to measure how sharply the path turns at
 * this transform. It takes the flat heading in the XZ plane from this point back toward prevPoint,
 * then the heading from target back toward this point, and stores their difference in diffAngle,
 * folded into -180 to 180.
 */
using UnityEngine;

namespace DRIVE.Rally
{
    [ExecuteInEditMode]
    public class CalculateAngle : MonoBehaviour
    {
        public Transform prevPoint;
        public Transform target;
        public float prevAngle;
        public float currAngle;
        public float diffAngle;

        private void Update()
        {
            // Atan2 takes the z offset as its first argument, so each heading is measured from +X
            // toward +Z and falls in -180 to 180 degrees once converted.
            var angle = Mathf.Atan2(prevPoint.position.z - transform.position.z,
                prevPoint.position.x - transform.position.x);
            
            prevAngle = Mathf.Rad2Deg * angle;

            // Both vectors point back along the path, so when prevPoint, this point and target lie
            // on one straight line the two headings match and diffAngle is 0.
            angle = Mathf.Atan2(transform.position.z - target.position.z, transform.position.x - target.position.x);
            
            currAngle = Mathf.Rad2Deg * angle;

            // Each heading lies in -180 to 180, so the raw difference lies in -360 to 360 before
            // folding.
            diffAngle = prevAngle - currAngle;

            switch (diffAngle)
            {
                // A difference beyond 180° is folded back by 360: prev 170 and curr -100 give
                // 270 first and then -90.
                case > 180f:
                    {
                        if (diffAngle > 180f)
                        {
                            diffAngle = -(360f - diffAngle);
                        }

                        break;
                    }
                case < -180f:
                    // The reverse direction adds 360: prev -100 and curr 170 give -270 first and then
                    // 90.
                    diffAngle = 360f + diffAngle;
                    break;
            }
        }
    }
}
