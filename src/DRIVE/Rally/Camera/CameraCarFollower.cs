/*
 * Moves and rotates a camera rig to follow the current car in three modes (Behind, Side, Inside),
 * each backed by its own child object that is switched on alone. Start reads the saved mode and
 * follow style from PlayerPrefs. LateUpdate then eases position and rotation every frame with Lerp
 * factors scaled by deltaTime, adding 180 degrees of yaw when the gameplay manager's car is not
 * driving forward. ChangeCar or ResetCamera must supply the car and head transforms before
 * anything follows, and both snap the rig onto the car. A CameraSetup sets the behind camera's
 * offset and pitch.
 */
using DRIVE.Rally.Car;
using DRIVE.Rally.Managers;
using DRIVE.TrackPaths.Utils;
using DRIVE.Utils;
using UnityEngine;
using Cinemachine;

namespace DRIVE.Rally.Camera
{
    public class CameraCarFollower : MonoBehaviour
    {
        #region Fields

        [SerializeField] private Transform carToFollow;
        [SerializeField] private Transform headToFollow;
        [SerializeField] private float positionSmooth = 5f;
        [SerializeField] private float rotationSmooth = 5f;
        [SerializeField] private float rotationSlipSmooth = 20f;
        [SerializeField] private float rotationAngleSmooth = 20f;
        [SerializeField] private float rotationSmoothFactor = 5f;

        [SerializeField] private float centrifugalForceDirection;
        [SerializeField] private float headSmooth = 50f;

        [SerializeField] private GameObject cameraBehind;
        [SerializeField] private bool cameraBehindSmoothTypeNew;
        [SerializeField] private Transform cameraBehindHelper;

        [SerializeField] private GameObject cameraSide;
        [SerializeField] private GameObject cameraInside;
        [SerializeField] private Transform cameraInsideHelper;
        public CameraShaker cameraShaker;

        [SerializeField] private CameraType cameraType;
        [SerializeField] private UnityEngine.Camera canvasCamera;
        [SerializeField] private CinemachineBrain cameraBrain;
        public CinemachineBrain CameraBrain => cameraBrain;
        public UnityEngine.Camera Camera => canvasCamera;
        /// <summary>
        /// Only read by ResetPosition; LateUpdate takes the direction from the car controller
        /// instead.
        /// </summary>
        private bool driveForward = true;

        #endregion

        #region Methods

        private void Awake()
        {
            if (!canvasCamera)
            {
                // Falls back to the first child camera whose culling mask is exactly the UI layer;
                // a camera that also renders other layers does not match.
                var cameras = GetComponentsInChildren<UnityEngine.Camera>();
                foreach (var camera in cameras) 
                    if (camera.cullingMask == LayerMask.GetMask("UI"))
                    {
                        canvasCamera = camera;
                        return;
                    }
            }
        }

        private void Start()
        {
            // Seeds the eased factor so the older smoothing style starts from the base rate rather
            // than from the serialized value.
            rotationSmoothFactor = rotationSmooth;
            // A stored 1 selects Inside and anything else selects Behind; Side is never restored
            // from preferences.
            cameraType = PlayerPrefs.GetInt("settings:interiorCamera", 0) == 1 ? CameraType.Inside : CameraType.Behind;
            SetCamera(cameraType);
            cameraBehindSmoothTypeNew = PlayerPrefs.GetInt("settings:followCamType", 0) == 1;
        }

        public void ChangeCameraType(bool isNew)
        {
            cameraBehindSmoothTypeNew = isNew;
        }
        

        private void FixedUpdate()
        {
            if (carToFollow)
            {
                if (headToFollow)
                {

                }
            }
        }

        private void LateUpdate()
        {
            // Nothing follows until ChangeCar or ResetCamera has supplied both transforms.
            if (!carToFollow || !headToFollow)
                return;

            if (cameraType == CameraType.Inside) {
                // Inside mode pins the rig to the head with no smoothing; only its rotation is
                // eased.
                transform.position = headToFollow.position;
            }

            float deltaTime = Time.deltaTime;
            // Reversing turns the target yaw by 180 degrees, so the view faces the direction of
            // travel.
            float driveForwardOffset = GameplayManager.Get.CurrentCarController.DriveForward ? 0f : 180f;

            switch (cameraType)
            {
                case CameraType.Inside:
                    UpdateInsideCamera(deltaTime, driveForwardOffset);
                    break;
                case CameraType.Behind:
                    UpdateBehindCamera(deltaTime, driveForwardOffset);
                    break;
                case CameraType.Side:
                    UpdateSideCamera(deltaTime, driveForwardOffset);
                    break;
                default:
                    break;
            }
        }

        private void UpdateInsideCamera(float deltaTime, float driveForwardOffset)
        {
            Quaternion rotation = Quaternion.Euler(headToFollow.eulerAngles.x, headToFollow.eulerAngles.y + driveForwardOffset, 
                                                   headToFollow.eulerAngles.z);
            // Lerp clamps its factor to 1, so with headSmooth 50 at 50 fps (0.02 × 50 = 1) the
            // rotation snaps to the head each frame.
            transform.rotation = Quaternion.Lerp(transform.rotation, rotation, deltaTime * headSmooth);
        }

        private void UpdateBehindCamera(float deltaTime, float driveForwardOffset)
        {
            transform.position = Vector3.Lerp(transform.position, carToFollow.position, deltaTime * positionSmooth);

            CarController carController = GameplayManager.Get.CurrentCarController;
            float y = carToFollow.eulerAngles.y + driveForwardOffset;
            Vector3 direction = carController.Rigidbody.velocity.normalized;
            Vector3 car = carToFollow.right.normalized;
            // Sideways share of the motion, doubled. Velocity at 30 degrees to the car's heading
            // gives dot 0.5 and d 1, and any wider angle saturates because Lerp clamps. A stopped
            // car has zero velocity and d 0.
            float d = Mathf.Abs(Vector3.Dot(direction, car)) * 2;
            var rotation = Quaternion.Euler(0, y, 0);

            if (!cameraBehindSmoothTypeNew)
            {
                // Older style: the target rate runs from rotationSmooth (5) when straight to
                // rotationSlipSmooth (20) when sliding, and the factor itself eases toward that
                // target.
                float f = Mathf.Lerp(rotationSmooth, rotationSlipSmooth, d);
                rotationSmoothFactor = Mathf.Lerp(rotationSmoothFactor, f, deltaTime * rotationSlipSmooth);
            }
            else
            {
                // Newer style: the factor is not eased. With rotationSmooth 5 it sits between 3.75
                // when straight and 5 when sliding, so slides turn the camera faster.
                rotationSmoothFactor = Mathf.Lerp(rotationSmooth * 0.75f, rotationSmooth, d);
            }

            transform.rotation = Quaternion.Lerp(transform.rotation, rotation, deltaTime * rotationSmoothFactor);

            AdjustCameraXRotation(deltaTime);
        }

        private void UpdateSideCamera(float deltaTime, float driveForwardOffset)
        {
            transform.position = Vector3.Lerp(transform.position, carToFollow.position, deltaTime * positionSmooth);
            Quaternion rotation = Quaternion.Euler(0, carToFollow.eulerAngles.y + driveForwardOffset, 0);
            // The side view turns at 30% of the normal rotation rate.
            transform.rotation = Quaternion.Lerp(transform.rotation, rotation, deltaTime * rotationSmooth * 0.3f);
        }

        private void AdjustCameraXRotation(float deltaTime)
        {
            // Euler x comes back in the range 0 to 360. For example, 350 becomes -10, which stays
            // within the ±20 clamp and gives a local pitch of 5 degrees.
            float targetX = NormalizeAngle(carToFollow.eulerAngles.x);
            targetX = Mathf.Clamp(targetX, -20, 20) ;

            Quaternion targetRotation = Quaternion.Euler(new Vector3(15 + targetX, 0, 0));
            cameraBehind.transform.localRotation = Quaternion.Lerp(cameraBehind.transform.localRotation, targetRotation, deltaTime * rotationAngleSmooth);
        }

        /// <summary>
        /// Maps an angle into -180 to 180 with a single wrap, which is enough for inputs taken from
        /// eulerAngles.
        /// </summary>
        private float NormalizeAngle(float angle)
        {
            if (angle > 180)
                angle -= 360;
            else if (angle < -180)
                angle += 360;

            return angle;
        }

        public void DriveForward(bool forward)
        {
            driveForward = forward;
        }

        public void SetCamera(CameraType newCameraType)
        {
            cameraType = newCameraType;
            cameraBehind.SetActive(cameraType == CameraType.Behind);
            cameraSide.SetActive(cameraType == CameraType.Side);
            cameraInside.SetActive(cameraType == CameraType.Inside);
        }

        public CameraType ChangeCamera()
        {
            // Toggles between Behind and Inside only; from Side it goes to Behind.
            cameraType = cameraType == CameraType.Behind ? CameraType.Inside : CameraType.Behind;

            if ((int)cameraType >= System.Enum.GetNames(typeof(CameraType)).Length)
            {
                cameraType = CameraType.Behind;
            }

            // Saves the choice under the same key that Start reads.
            PlayerPrefs.SetInt("settings:interiorCamera", cameraType == CameraType.Inside ? 1 : 0);

            cameraBehind.SetActive(cameraType == CameraType.Behind);
            cameraSide.SetActive(cameraType == CameraType.Side);
            cameraInside.SetActive(cameraType == CameraType.Inside);

            return cameraType;
        }

        /// <summary>
        /// Returns to Behind without writing PlayerPrefs, so the stored mode is unchanged.
        /// </summary>
        public void DefaultCamera()
        {
            cameraType = CameraType.Behind;

            cameraBehind.SetActive(true);
            cameraSide.SetActive(false);
            cameraInside.SetActive(false);
        }

        /// <summary>
        /// Snaps straight onto the car without easing, using the local driveForward flag for the
        /// 180-degree turn. It needs carToFollow to be set.
        /// </summary>
        public void ResetPosition()
        {
            transform.position = carToFollow.position;
            Quaternion targetRotation = Quaternion.Euler(0f, carToFollow.eulerAngles.y + (driveForward ? 0f : 180f), 0f);
            transform.rotation = targetRotation;
        }

        public void ChangeCar(CarController carController)
        {
            carToFollow = carController.FollowerObject.transform;
            headToFollow = carController.HeadObject.transform;
            ResetPosition();
        }

        /// <summary>
        /// The defaults give a helper offset of (0, 1.25, -5) and a 20 degree pitch. In Behind
        /// mode, AdjustCameraXRotation keeps easing this same rotation toward 15 degrees plus the
        /// car's pitch, so the set angle holds only until LateUpdate runs.
        /// </summary>
        public void SetCameraPositions(CameraSetup cameraSetup)
        {
            cameraBehindHelper.localPosition = new Vector3(0, cameraSetup.distanceY, cameraSetup.distanceZ);
            cameraBehind.GetComponent<Transform>().localRotation = Quaternion.Euler(cameraSetup.angle, 0, 0);
        }

        /// <summary>
        /// Unlike ChangeCar, this accepts null to keep the current targets, and it always resets
        /// the direction to forward before snapping.
        /// </summary>
        public void ResetCamera(CarController carController = null)
        {
            if (carController != null)
            {
                carToFollow = carController.FollowerObject.transform;
                headToFollow = carController.HeadObject.transform;
            }

            DriveForward(true);
            ResetPosition();
        }

        public void MoveToSpawnPoint()
        {
            // FindObjectOfType returns null when no SpawnPoint exists, and the next line then
            // throws.
            SpawnPoint spawnPoint = FindObjectOfType<SpawnPoint>();
            transform.position = spawnPoint.transform.position;
            transform.rotation = spawnPoint.transform.rotation;
        }

        #endregion
    }
}
