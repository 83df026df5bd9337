/*
 * Asset that holds behind-camera placement values (pitch angle, height and distance offsets) plus
 * a head position. Init overwrites all four fields from another setup. The values are copied, so
 * later edits to either asset do not affect the other.
 */
using UnityEngine;

namespace DRIVE.Rally.Camera
{
    [CreateAssetMenu(fileName = "Camera Setup", menuName = "GameData/Camera", order = 4)]
    public class CameraSetup : ScriptableObject
    {
        #region Fields

        public float angle = 20;
        public float distanceY = 1.25f;
        public float distanceZ = -5.0f;
        public Vector3 headPosition = new Vector3(-0.29f, 1.45f, 0.08f);

        #endregion

        #region Methods

        public void Init(CameraSetup setup)
        {
            angle = setup.angle;
            distanceY = setup.distanceY;
            distanceZ = setup.distanceZ;
            headPosition = setup.headPosition;
        }

        #endregion
    }
}
