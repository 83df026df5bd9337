/*
 * Simulates a player car each physics step, reading stored input, deriving engine RPM from
 * driven-wheel RPM or road speed through the gear ratios, shifting gears automatically or on
 * request, and passing torque, brake, downforce, side friction and steering to every wheel axle.
 * Init loads per-car copies of the preset's setups. The first ResetCar links the rigidbody, and
 * until then Update and FixedUpdate return at once. Update runs each frame and feeds engine
 * sounds, gamepad vibration, force feedback, the steering wheel display and a spring-like sway of
 * the visual body. FixedUpdate computes the sway target and vibration that Update uses.
 */
using System.Collections;
using System.Collections.Generic;
using DRIVE.Car;
using DRIVE.CarSetups.Definitions;
using DRIVE.CarSetups.Definitions.Physics;
using DRIVE.CarSetups.Presets;
using DRIVE.Checkpoints;
using DRIVE.Copilot;
using DRIVE.Metagame;
using DRIVE.Metagame.Events;
using DRIVE.Rally.Camera;
using DRIVE.Rally.Input;
using DRIVE.TrackPaths;
using DRIVE.UI.Core;
using DRIVE.UI.Windows.Gameplay;
using DRIVE.Utils;
using Sirenix.Utilities;
using SoldaTec;
using UltimateReplay.Storage;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.Rendering.Universal;

namespace DRIVE.Rally.Car
{
    public class CarController : MonoBehaviour
    {
        
        /// <summary>
        /// Stays null until SetupRigidbody runs from the first ResetCar call; Update and
        /// FixedUpdate skip all work while it is null.
        /// </summary>
        private Rigidbody rb = null;
        /// <summary>
        /// Passed by ref to each axle's HandleGroundForces together with rb.
        /// </summary>
        private NWH.NPhysics.NRigidbody nrb = null;
        
        [Header("Rigidbody Setup")]
        [SerializeField] Transform centerOfMass = null;
        
        float flipOverThreshold = 2;
        
        [Header("Car Physics Setup")]
        [SerializeField] CarPhysicsSetup carPhysicsSetup = null;
        
        float flipOverLastTime;
        float maxAngularVelocity = 0;
        
        [Header("Gearbox Setup")]
        [SerializeField] GearboxSetup gearboxSetup = null;
        /// <summary>
        /// PlayerPrefs key read in Init: a stored 0, or no stored value, selects the automatic
        /// gearbox, and any other value selects manual.
        /// </summary>
        const string CarTransmissionSaveKey = "settings:carTransmission";
        [SerializeField] bool automaticGearbox = true;
        
        [Header("Wheels Setup")]
        [SerializeField] WheelAxle[] wheelAxles = null;
        /// <summary>
        /// Set in Init to 1 divided by the number of torque axles. One driven axle gives 1 and two
        /// give 0.5; it scales both the averaged wheel RPM and the torque per axle. With no torque
        /// axle the float division gives infinity.
        /// </summary>
        float axlesDifferential = 1;
        
        [Header("Visual Setup")]
        public GameObject brakeLights;
        Color dirtColor;
        /// <summary>
        /// False means reverse. SimpleReverse flips it in automatic mode and GearUp/GearDown flip
        /// it in manual mode.
        /// </summary>
        bool driveForward = true;
        
        [Header("Sounds Setup")]
        RealisticEngineSound currentCarSounds = null;
        [SerializeField] RealisticEngineSound carSounds = null;
        [SerializeField] RealisticEngineSound carInteriorSounds = null;
        
        [Header("Physics ID Setup")]
        [SerializeField] int carPhysicsId = 0;
        public int CarPhysicsId => carPhysicsId;
        [SerializeField] bool accuratePhysics = false;
        [Header("Cameras Setup")]
        [SerializeField] CameraSetup cameraSetup = null;
        public CameraSetup CameraSetup => cameraSetup;

        [SerializeField] FollowerObject followerObject = null;
        public FollowerObject FollowerObject => followerObject;
        
        [SerializeField] FollowerObject headObject = null;
        public FollowerObject HeadObject => headObject;

        public bool DriveForward => driveForward;
        public float CurrentSpeed => currentSpeed;
        public CarSetupDefinition CarSetup => currentPresetConfig?.carSetupDefinition;
        public GearboxSetup GearboxSetup => gearboxSetup;
        public Rigidbody Rigidbody => rb;
        public PlayerCarRecorder CarRecorder => carRecorder;

        float inputAcceleration;
        float inputSteering;
        bool inputHandbrake;
        /// <summary>
        /// Seconds required between upshifts and between direction changes. FixedUpdate also reuses
        /// it as an angular speed limit for airborne drag.
        /// </summary>
        const float GearChangingThreshold = 0.25f;
        /// <summary>
        /// Grows in SimpleReverse and resets to 0 on each direction change, so a change needs this
        /// much time since the previous one.
        /// </summary>
        private float gearChangingTime;
        [SerializeField] bool maxSpeedLimit = false;
        [SerializeField] float maxSpeedValue = 100f;
        [SerializeField] float currentSpeed;
        [SerializeField] float engineRPM;
        [SerializeField] float momentTorque;
        [SerializeField] float momentBrake;
        [SerializeField] float wheelsAngle;
        private SteeringWheel steeringWheel;
        /// <summary>
        /// Zero-based index into gearboxSetup.driveRatios; the speedometer shows it plus one.
        /// </summary>
        [SerializeField] int currentGear = 0;
        
        [SerializeField] float currentDifferential;
        [Header("Debug")]
        [SerializeField] bool vibrationOn = true;
        [SerializeField] float accelerationMagnitude = 0f;
        [SerializeField] Vector3 acceleration = Vector3.zero;
        Vector3 lastVelocity = Vector3.zero;
        [SerializeField] CarVisualController visualController;
        public float carShake;
        
        /// <summary>
        /// Target body tilt in degrees (x pitch, y roll), written in FixedUpdate and chased by
        /// VisualBodyMovement each frame.
        /// </summary>
        Vector2 visualBodyMovement = Vector2.zero;
        Vector2 vibration = Vector2.zero;

        PresetConfig currentPresetConfig = null;

        /// <summary>
        /// Seconds since the last gear change, grown every FixedUpdate. Throttle is cut while it is
        /// below gearboxSetup.shiftingTime.
        /// </summary>
        float shiftingThreshold = 0.0f;
        bool lastGearUp = false;
        public List<FinishLineCamera> finishLineCameras = new List<FinishLineCamera>();
        [SerializeField] private float maxPower = 0f;

        /// <summary>
        /// 0..1 ramp that revs the engine from throttle while the rigidbody is constrained; see the
        /// end of FixedUpdate.
        /// </summary>
        float inputIntroAcceleration = 0;
        private PlayerCarRecorder carRecorder;
        /// <summary>
        /// Spin of the visual mesh container in degrees per second, integrated in
        /// VisualBodyMovement.
        /// </summary>
        Vector3 currentAngularVelocity = Vector3.zero;
        static readonly int EmissionStr = Shader.PropertyToID("_EmissionSTR");

        [SerializeField] private UnityEngine.Audio.AudioMixerGroup audioMixer;
        
        void Awake() 
        {
            followerObject = GetComponentInChildren<FollowerObject>();
            inputIntroAcceleration = 0;
            carRecorder = GetComponent<PlayerCarRecorder>();
            
        }

        void Start()
        {
            if(ArtController.Instance) dirtColor = ArtController.Instance.carDirtColor;
        }

        /// <summary>
        /// A preset swaps in Instantiate copies of its physics, gearbox, axle and camera setups, so
        /// per-car writes such as differentialValue in FixedUpdate land on the copies. With null,
        /// only the axle clearing and differential step below run, using the setups already
        /// assigned.
        /// </summary>
        public void Init(PresetConfig presetConfig)
        {
            if (presetConfig != null)
            {
                currentPresetConfig = presetConfig;
                var physics = presetConfig.GetPhysics();
                carPhysicsSetup = Instantiate(physics.carPhysicsSetup);
                gearboxSetup = Instantiate(physics.gearboxSetup);
            
                // Index 0 is treated as the front axle and 1 as the rear, so at least two axles
                // must be assigned.
                wheelAxles[0].AxleSetup = Instantiate(physics.frontWheelAxleSetup);
                wheelAxles[1].AxleSetup = Instantiate(physics.rearWheelAxleSetup);
            
                cameraSetup = Instantiate(physics.cameraSetup);
                visualController.Load(presetConfig, null, true);
            
                followerObject.AssignWheels(visualController);
            
                headObject.transform.localPosition = cameraSetup.headPosition;
            
                // Exterior and interior engine sounds are spawned as children, routed to the same
                // mixer group, and the interior one starts inactive; ChangeSounds swaps which one
                // is current.
                carSounds = Instantiate(carPhysicsSetup.exteriorSounds, transform.position, transform.rotation, transform);
                carInteriorSounds = Instantiate(carPhysicsSetup.interiorSounds, transform.position, transform.rotation, transform);
                carSounds.audioMixer = audioMixer;
                carSounds.windMixer = audioMixer;
                carInteriorSounds.audioMixer = audioMixer;
                carInteriorSounds.windMixer = audioMixer;
                carInteriorSounds.gameObject.SetActive(false);
            
                currentCarSounds = carSounds;

                steeringWheel = FindObjectOfType<SteeringWheel>();

                automaticGearbox = PlayerPrefs.GetInt(CarTransmissionSaveKey, 0) == 0;
            }

            // Counts torque axles for the split below and clears each axle's state.
            float axlesCount = 0;
            foreach (var wheelAxle in wheelAxles)
            {
                axlesCount += wheelAxle.AxleSetup.torqueAxle ? 1 : 0;
                wheelAxle.Clear();
            }

            axlesDifferential = 1 / axlesCount;

            inputIntroAcceleration = 0;
        }

        public void SetAutoGearbox(bool active)
        {
            automaticGearbox = active;
        }

        /// <summary>
        /// Before the managers are up, the car prepares its axles from its own serialized setups.
        /// Once they are, it waits for an explicit Init with a preset.
        /// </summary>
        void OnEnable() 
        {
            if (MetaFlow.ManagersInitialized)
            {
                return;
            }

            Init(null);
        }

        void OnDestroy()
        {

        }
        
        /// <summary>
        /// accel is signed: positive is throttle, and negative is brake or reverse depending on
        /// gearbox mode and direction. FixedUpdate may set the stored value to 0 for shifting or
        /// limits, and it stays 0 until the next call here.
        /// </summary>
        public void SetInput(float accel, float steering, bool handbrake) 
        {
            inputAcceleration = accel;
            inputSteering = steering;
            inputHandbrake = handbrake;
        }

        private void SetupRigidbody()
        {
            rb = GetComponent<Rigidbody>();
            
            // Raises solver iterations beyond the Unity defaults for steadier contacts.
            if (accuratePhysics)
            {
                rb.solverIterations = 20;
                rb.solverVelocityIterations = 2;
            }
            
            rb.mass = carPhysicsSetup.mass;

            MeshCollider bodyCollider = GetComponent<MeshCollider>();

            if (bodyCollider)
            {
                bodyCollider.sharedMesh = carPhysicsSetup.bodyCollider;
            }

            nrb = GetComponent<NWH.NPhysics.NRigidbody>();
            rb.constraints = RigidbodyConstraints.None;
            
            // The offset is stored on the marker transform because FixedUpdate re-applies
            // rb.centerOfMass from it every step.
            centerOfMass.localPosition = carPhysicsSetup.centerOfMass;
            rb.centerOfMass = centerOfMass.localPosition;
            maxAngularVelocity = rb.maxAngularVelocity;
            
            inputIntroAcceleration = 0;
        }
        
        void Update() 
        {
            if(ArtController.Instance) dirtColor = ArtController.Instance.carDirtColor;
            
            // Keeps the physics step at 0.01 s (100 Hz). The Lerp factors and timers in
            // FixedUpdate are tuned against fixedDeltaTime.
            if (Time.fixedDeltaTime != .01f)
            {
                Time.fixedDeltaTime = .01f;
            }

            if (rb == null) return;

            // Run per frame so the direction-change timer counts frame time.
            SimpleReverse();

            // While paused, vibration stops and the engine sound object is disabled, along with
            // wheel sounds. Unpausing re-enables only the current engine sound here.
            if (Time.timeScale == 0)
            {
                GameplayInputManager.Get.SetGamepadVibration(0f, 0f);
                currentCarSounds.gameObject.SetActive(false);
                
                foreach (var wheelAxle in wheelAxles)
                {
                    wheelAxle.DisableSounds();
                }
            }
            else
            {
                if (vibrationOn)
                {
                    GameplayInputManager.Get.SetGamepadVibration(vibration.x, vibration.y);
                }
                else
                {
                    GameplayInputManager.Get.SetGamepadVibration(0f, 0f);
                }

                currentCarSounds.gameObject.SetActive(true);
            }
            
            if (steeringWheel)
            {
                // Speed is normalised by 220 km/h and RPM by the gearbox maximum for the wheel
                // display.
                steeringWheel.UpdateWheel(wheelsAngle, currentSpeed / 220f, engineRPM / gearboxSetup.maxEngineRPM);    
            }

            currentCarSounds.engineCurrentRPM = engineRPM;
            
            if(automaticGearbox)
            {
                // In automatic reverse the gas pedal is negative input, so the sound tracks
                // pressing in the drive direction.
                currentCarSounds.gasPedalPressing = driveForward ? inputAcceleration > .1f : inputAcceleration < -.1f;
            }
            else
            {
                currentCarSounds.gasPedalPressing = inputAcceleration > .1f;
            }
            
            currentCarSounds.carCurrentSpeed = currentSpeed;
            currentCarSounds.maxRPMLimit = gearboxSetup.maxEngineRPM;
            currentCarSounds.isReversing = !driveForward;

            // Non-zero only while braking. For example, full brake at 7.5 m/s gives 1 × 7.5 / 15 =
            // 0.5, and at 15 m/s or more it clamps to 1.
            float rpmToVibrationRatio = Mathf.Clamp01((momentBrake > 0 ? Mathf.Abs(inputAcceleration) : 0) * rb.velocity.magnitude / 15);
            // Speed ratio reaches 1 at 30 m/s.
            ForceFeedbackManager.Get.ForceFeedbackUpdate(Mathf.Clamp01(rb.velocity.magnitude / 30),
                Mathf.Clamp01(vibration.x),
                rpmToVibrationRatio,
                engineRPM,
                gearboxSetup.gearDownRPM,
                gearboxSetup.gearUpRPM);
            
            
            
            VisualBodyMovement();
        }

        private void VisualBodyMovement()
        {
            float angle = Vector3.Dot(transform.up, visualController.MeshContainer.up);

            // Rotation still needed to bring the mesh container from its current local rotation to
            // the target pitch and roll; ToAngleAxis turns it into an angle in degrees and an
            // axis.
            var toRotate = Quaternion.Euler(visualBodyMovement.x, 0, visualBodyMovement.y) * Quaternion.Inverse(visualController.MeshContainer.localRotation);
            Quaternion normalRot = toRotate.normalized;
            normalRot.ToAngleAxis(out angle, out Vector3 axis);
            
            // Above 90 degrees means the current spin points away from the needed axis.
            float currentAngle = Vector3.Angle(currentAngularVelocity, axis);

            // With a large error and spin going the wrong way, the spin is replaced outright by 20
            // along the axis instead of being eased.
            if (Mathf.Abs(angle) > 5 && currentAngle > 90)
            {
                currentAngularVelocity = 20 * Mathf.Sign(angle) * axis;
            }
            else if(currentAngle > 90)
            {
                // Damped spring: pulls toward the axis with gain 100 and removes 2 × deltaTime of
                // the current spin.
                currentAngularVelocity += 100 * angle * axis * Time.deltaTime - currentAngularVelocity * Time.deltaTime * 2;
            }
            else if (currentAngularVelocity.magnitude < 10)
            {
                // Already turning the right way: keeps accelerating only while spin speed stays
                // under 10.
                currentAngularVelocity += 40 * angle * axis * Time.deltaTime;
            }

            // Close to the target (under 2 degrees) and moving toward it, spin decays so the mesh
            // settles.
            if (Mathf.Abs(angle) < 2 && currentAngle < 90)
            {
                currentAngularVelocity -= currentAngularVelocity * Time.deltaTime * 2;
            }

            // Applies this frame's share of the spin as a rotation ahead of the current local
            // rotation.
            visualController.MeshContainer.localRotation = Quaternion.Euler(currentAngularVelocity * Time.deltaTime) * visualController.MeshContainer.localRotation;
        }

        public void HandleWheelSounds(bool mute)
        {
            foreach (var wheelAxle in wheelAxles)
            {
                wheelAxle.HandleWheelSounds(mute);
            }
        }

        /// <summary>
        /// Manual only. In forward, shifts up if not in top gear and more than 0.25 s have passed
        /// since the last shift. In reverse, it returns to forward once gearChangingTime passes
        /// 0.25 s.
        /// </summary>
        public void GearUp()
        {
            if(automaticGearbox) return;
            
            if (driveForward)
            {
                if (currentGear < gearboxSetup.driveRatios.Length - 1 && shiftingThreshold > GearChangingThreshold)
                {
                    currentGear++;
                    currentCarSounds.isShifting = true;
                    shiftingThreshold = 0;
                    lastGearUp = true;
                }
            }
            else
            {
                if (gearChangingTime > GearChangingThreshold)
                {
                    driveForward = true;   
                    gearChangingTime = 0f;
                }
            }
        }
        
        /// <summary>
        /// Manual only, and does nothing in reverse. A downshift needs 0.1 s since the last shift.
        /// From first gear it switches to reverse after 0.25 s and lowers copilot mood by 0.05.
        /// </summary>
        public void GearDown()
        {
            if(automaticGearbox) return;
            
            if (driveForward)
            {
                if(currentGear > 0 && shiftingThreshold > .1f)
                {
                    currentGear--;
                    currentCarSounds.isShifting = true;
                    shiftingThreshold = 0;
                    lastGearUp = false;
                }else if(currentGear == 0)
                {
                    if (gearChangingTime > GearChangingThreshold)
                    {
                        driveForward = false;
                        gearChangingTime = 0f;
                        FindObjectOfType<CopilotController>().UpdateMood(-0.05f);
                    }
                }

                
            }   
        }

        private void SimpleReverse()
        {
            // Manual mode only advances the timer that GearUp and GearDown check.
            if (!automaticGearbox)
            {
                gearChangingTime += Time.deltaTime;
                return;
            }
            
            // Automatic direction changes happen only when nearly stopped: sqrMagnitude 0.5 is
            // about 0.71 m/s. Input opposite to the current direction must build up more than 0.25
            // s of timer before the switch.
            if(rb.velocity.sqrMagnitude < .5f)
            {
                if (inputAcceleration > 0f)
                {
                    if (!driveForward)
                    {
                        gearChangingTime += Time.deltaTime;
                        if (gearChangingTime > GearChangingThreshold)
                        {
                            driveForward = true;
                            gearChangingTime = 0f;   
                        }
                    }
                }
                else if (inputAcceleration < 0f)
                {
                    if(driveForward)
                    {
                        gearChangingTime += Time.deltaTime;
                        if (gearChangingTime > GearChangingThreshold)
                        {
                            driveForward = false;   
                            gearChangingTime = 0f;
                            FindObjectOfType<CopilotController>().UpdateMood(-0.05f);
                        }
                    }   
                }
            }
        }

        void FixedUpdate() 
        {
            if(rb == null) return;
            // Re-applied every step from the marker transform set in SetupRigidbody.
            rb.centerOfMass = centerOfMass.localPosition;
            
            float velocity = rb.velocity.magnitude;
            float averageWheelRPM = 0;
            float axlesMinCircumference = float.PositiveInfinity;

            // Keeps the raw input for RPM, braking and slip, because inputAcceleration can be
            // zeroed further down.
            float newInputAcceleration = inputAcceleration;

            // Lerp clamps t, so the value is 0 up to 5 m/s and 1 from 25 m/s; at 15 m/s it is 0.5.
            // It is written into every driven axle setup.
            currentDifferential = Mathf.Lerp(0, 1, (velocity - 5) / 20);
            
            vibration = Vector2.zero;
            
            foreach (var wheelAxle in wheelAxles)
            {
                if (wheelAxle.AxleSetup.torqueAxle)
                {
                    float wheelAxleCircumference = wheelAxle.GetWheelAxleCircumference();
                
                    var leftWheelRPM = wheelAxle.GetLeftWheelRPM();
                    var rightWheelRPM = wheelAxle.GetRightWheelRPM();
                
                    // The sum of wheel RPMs is collected here and scaled into an average below.
                    averageWheelRPM += leftWheelRPM;
                    averageWheelRPM += rightWheelRPM;
                
                    if (wheelAxleCircumference < axlesMinCircumference)
                    {
                        axlesMinCircumference = wheelAxleCircumference;
                    }
                
                    wheelAxle.AxleSetup.differentialValue = currentDifferential;
                }
            }
            
            // Two wheels per driven axle times axlesDifferential / 2 gives the mean. With two
            // driven axles, the sum of four wheel RPMs is multiplied by 0.25.
            averageWheelRPM *= axlesDifferential / 2;
            
            // Road speed as engine RPM: wheel revolutions per minute (velocity / circumference ×
            // 60) times gear and final ratios, using the smallest driven wheel. For example, 20
            // m/s, 2 m circumference, ratio 3 and final 4 gives 7200.
            var velocityToRpmBasedOnCurrentGear = velocity / axlesMinCircumference * 60 * gearboxSetup.driveRatios[currentGear] * gearboxSetup.finalDriveRatio;
            
            // 0 in top gear, so the next-gear upshift condition cannot hold there.
            var velocityToRpmBasedOnNextGear = (currentGear + 1) >= gearboxSetup.driveRatios.Length ? 0 : velocity / axlesMinCircumference * 60 * gearboxSetup.driveRatios[currentGear + 1] * gearboxSetup.finalDriveRatio;
            
            // Engine RPM implied by how fast the driven wheels actually spin, so wheelspin raises
            // it above the road-speed figure.
            var torqueToRpm = averageWheelRPM * gearboxSetup.driveRatios[currentGear] * gearboxSetup.finalDriveRatio;

            // When input opposes the drive direction, RPM follows the road-speed value; otherwise
            // it follows wheel spin. At 0.01 s steps the factor is 0.1, closing 10% of the gap per
            // step.
            if (automaticGearbox)
            {
                if ((driveForward && newInputAcceleration < -.1f) ||
                    (!driveForward && newInputAcceleration > .1f))
                {
                    engineRPM = Mathf.Lerp(engineRPM, velocityToRpmBasedOnCurrentGear, Time.fixedDeltaTime * 10);
                }
                else
                {
                    engineRPM = Mathf.Lerp(engineRPM, torqueToRpm, Time.fixedDeltaTime * 10);
                }
            }
            else
            {
                if (newInputAcceleration < -.1f)
                {
                    engineRPM = Mathf.Lerp(engineRPM, velocityToRpmBasedOnCurrentGear, Time.fixedDeltaTime * 10);
                }
                else
                {
                    engineRPM = Mathf.Lerp(engineRPM, torqueToRpm, Time.fixedDeltaTime * 10);
                }
            }


            // Read before clamping so the rev limiter below still sees an over-limit value.
            var isEngineMaxedOut = engineRPM > gearboxSetup.maxEngineRPM;

            engineRPM = Mathf.Clamp(engineRPM, gearboxSetup.minEngineRPM, gearboxSetup.maxEngineRPM);
            
            currentCarSounds.isShifting = false;

            // Automatic upshift when road-speed RPM passes gearUpRPM, or when engine RPM is past
            // gearUpRPM and the next gear would still sit above 1.05 × gearDownRPM. It needs 0.25
            // s since the last shift, while a downshift needs 0.1 s. After either shift, RPM jumps
            // to the wheel-based value for the new gear.
            if (automaticGearbox && driveForward)
            {
                if ((velocityToRpmBasedOnCurrentGear > gearboxSetup.gearUpRPM ||
                    (velocityToRpmBasedOnNextGear > gearboxSetup.gearDownRPM * 1.05f && engineRPM > gearboxSetup.gearUpRPM)) &&
                    currentGear < gearboxSetup.driveRatios.Length - 1 && shiftingThreshold > GearChangingThreshold)
                {
                    currentGear++;
                    engineRPM = averageWheelRPM * gearboxSetup.driveRatios[currentGear] * gearboxSetup.finalDriveRatio;
                    currentCarSounds.isShifting = true;
                    shiftingThreshold = 0;
                    lastGearUp = true;
                }
                else if (velocityToRpmBasedOnCurrentGear < gearboxSetup.gearDownRPM && currentGear > 0 && shiftingThreshold > .1f)
                {
                    currentGear--;
                    engineRPM = averageWheelRPM * gearboxSetup.driveRatios[currentGear] * gearboxSetup.finalDriveRatio;
                    currentCarSounds.isShifting = true;
                    shiftingThreshold = 0;
                    lastGearUp = false;
                }
            }

            shiftingThreshold += Time.fixedDeltaTime;

            if (automaticGearbox)
            {
                // Sign flipped in automatic reverse so reverse throttle counts as positive load;
                // eased at 5 per second.
                currentCarSounds.engineLoad = Mathf.Lerp(currentCarSounds.engineLoad, inputAcceleration * (driveForward ? 1 : -1), Time.fixedDeltaTime * 5);
            }
            else
            {
                currentCarSounds.engineLoad = Mathf.Lerp(currentCarSounds.engineLoad, inputAcceleration, Time.fixedDeltaTime * 5);
            }

            // Throttle cut for shiftingTime after every shift, manual shifts included.
            if (shiftingThreshold < gearboxSetup.shiftingTime)
            {
                inputAcceleration = 0;
            }
            
            // Rev limiter: drops only throttle in the drive direction and keeps brake input.
            if (isEngineMaxedOut || velocityToRpmBasedOnCurrentGear > gearboxSetup.maxEngineRPM)
            {
                if (automaticGearbox)
                {
                    if ((driveForward && inputAcceleration > .1f) || (!driveForward && inputAcceleration < -.1f))
                    {
                        inputAcceleration = 0;
                    }
                }
                else
                {
                    if (inputAcceleration > .1f)
                    {
                        inputAcceleration = 0;
                    }
                }
            }

            // m/s to km/h. The optional speed cap below also drops only throttle in the drive
            // direction.
            currentSpeed = velocity * 3.6f;
            if (maxSpeedLimit && currentSpeed > maxSpeedValue)
            {
                if (automaticGearbox)
                {
                    if ((driveForward && inputAcceleration > .1f) || (!driveForward && inputAcceleration < -.1f))
                    {
                        inputAcceleration = 0;
                    }
                }
                else
                {
                    if (inputAcceleration > .1f)
                    {
                        inputAcceleration = 0;
                    }
                }
            }

            // Side friction grows with mass and speed. angleDot is the share of motion along the
            // car's right axis: the side the car slides toward gets |angleDot| × base, and the
            // other side gets −2 × base.
            float baseFriction = rb.mass * velocity * .01f;
            var angleDot = Vector3.Dot(rb.velocity.normalized, transform.right);

            float rightSideFriction = angleDot < 0 ? Mathf.Abs(angleDot) * baseFriction : -baseFriction * 2;
            float leftSideFriction = angleDot > 0 ? Mathf.Abs(angleDot) * baseFriction : -baseFriction * 2;
            
            // The factor simplifies to f². At half maxDownforceSpeed, downforce is 0.25 ×
            // downForce; f is not clamped, so higher speeds exceed downForce.
            float f = (velocity / carPhysicsSetup.maxDownforceSpeed);
            float downforceFactor = 1f - (1f - Mathf.Pow(f, 2));
            float currentDownforce = carPhysicsSetup.downForce * downforceFactor;
            
            // Torque curve is sampled at the RPM fraction of the maximum, then scaled by gear and
            // final ratios.
            float calculatedTorque = gearboxSetup.driveRatios[currentGear] * gearboxSetup.finalDriveRatio * carPhysicsSetup.torque * carPhysicsSetup.torqueCurve.Evaluate(engineRPM / gearboxSetup.maxEngineRPM);
            
            if (automaticGearbox)
            {
                // In automatic reverse the torque is scaled by negative input and comes out
                // negative. In manual mode only positive input drives, and the sign comes from the
                // direction.
                momentTorque = driveForward ? (inputAcceleration > .1f ? calculatedTorque * inputAcceleration : 0) : (inputAcceleration < -.1f ? calculatedTorque * inputAcceleration : 0);
            }
            else
            {
                momentTorque = (driveForward ? 1 : -1) * (inputAcceleration > .1f ? calculatedTorque * inputAcceleration : 0);
            }
            
            
            
            momentTorque *= axlesDifferential;

            if (automaticGearbox)
            {
                // Braking uses raw input: in automatic reverse, positive input brakes.
                momentBrake = (driveForward ? (newInputAcceleration < -.1f ? carPhysicsSetup.brakeTorque * newInputAcceleration * -1 : 0) : (newInputAcceleration > .1f ? carPhysicsSetup.brakeTorque * newInputAcceleration : 0));
            }
            else
            {
                momentBrake = (newInputAcceleration < -.1f ? carPhysicsSetup.brakeTorque * newInputAcceleration * -1 : 0);
            }
            
            // Brake multiplier runs from 15 at standstill to 1 at maxDownforceSpeed; at f = 0.5 it
            // is 8. It is then divided by axle count plus one, so two axles divide by 3.
            momentBrake *= Mathf.Lerp(15, 1, f);
            momentBrake /= wheelAxles.Length + 1;
            
            
            // Steering lock is shaped by turnCurve sampled at velocity / 50.
            wheelsAngle = carPhysicsSetup.turnAngle * inputSteering * carPhysicsSetup.turnCurve.Evaluate(velocity / 50);
            // Slip is 1 while braking; otherwise it rises from 0.9 to 1 by half throttle, so 0.25
            // input gives 0.95.
            float slip = momentBrake > 0 ? 1 : Mathf.Lerp(.9f, 1f, Mathf.Abs(inputAcceleration) * 2f);
            int grounded = 0;
            
            float totalAntiRoll = 0;
            // Per axle, torque is set before ground forces, slip, effects, ABS, handbrake and
            // steering; grounded wheels and squat are totalled across all axles.
            foreach (var wheelAxle in wheelAxles)
            {
                wheelAxle.CalculateTorque(momentTorque, momentBrake);
                
                if (wheelAxle.IsLeftWheelGrounded())
                {
                    grounded++;
                }
                
                if (wheelAxle.IsRightWheelGrounded())
                {
                    grounded++;
                }
                
                wheelAxle.HandleGroundForces(ref nrb, ref rb, ref carPhysicsSetup, currentDownforce, leftSideFriction, rightSideFriction, axlesDifferential);
                wheelAxle.HandleSlip(velocity, slip, momentBrake > 0 ? Mathf.Abs(newInputAcceleration) : 0, ref carPhysicsSetup);
                vibration += wheelAxle.GetVibration(velocity);
                wheelAxle.HandleVFX(velocity, dirtColor);
                wheelAxle.HandleABS();
                wheelAxle.HandleHandbrake(inputHandbrake, momentBrake);
                wheelAxle.HandleSteering(wheelsAngle);
                
                totalAntiRoll += wheelAxle.GetSquatValue();
            }
            
            // Pitch comes from total squat and fades out as speed nears maxDownforceSpeed, clamped
            // to −3..2 degrees.
            visualBodyMovement.x = -totalAntiRoll * .00075f * Mathf.Clamp01(1- f);
            visualBodyMovement.x = Mathf.Clamp(visualBodyMovement.x, -3f, 2);

            // Roll comes from sideways sliding beyond a 0.05 dead zone, scaled by f and clamped to
            // ±5 degrees.
            visualBodyMovement.y = -Mathf.Clamp01(Mathf.Abs(angleDot) - .05f) * Mathf.Sign(angleDot) * 15f * Mathf.Clamp01(f);
            visualBodyMovement.y = Mathf.Clamp(visualBodyMovement.y, -5, 5);

            // Summed axle vibration is shaped by the spring curve and randomly jittered; the input
            // clamp keeps at least half strength when coasting or braking.
            vibration.x = Mathf.Clamp01(EvaluateOnSpring(vibration.x)) * UnityEngine.Random.Range(.05f, .08f) * Mathf.Clamp(inputAcceleration, .5f, 1);
            vibration.y = Mathf.Clamp01(EvaluateOnSpring(vibration.y)) * UnityEngine.Random.Range(.05f, .08f) * Mathf.Clamp(inputAcceleration, .5f, 1);

            carShake = (vibration.x + vibration.y) / 2;
            carShake *= EvaluateOnSpring(engineRPM / gearboxSetup.maxEngineRPM);
            
            vibration.x *= EvaluateOnSpring(engineRPM / gearboxSetup.maxEngineRPM);
            vibration.y *= EvaluateOnSpring(engineRPM / gearboxSetup.maxEngineRPM);
            
            // Airborne self-righting applies only when tilted (up·world-up between 0 and 0.9). It
            // adds torque toward a level pose with the same heading, and only if the current spin
            // is more than 45 degrees off that axis or slower than 2.
            if (grounded == 0)
            {
                float angleOfVehicle = Vector3.Dot(transform.up, Vector3.up);
                float angularVelocity = rb.angularVelocity.magnitude;
                if (angleOfVehicle < .9f && angleOfVehicle > 0)
                {
                    var toRotate = (Quaternion.LookRotation(Vector3.ProjectOnPlane(transform.forward, Vector3.up), Vector3.up) *
                                    Quaternion.Inverse(transform.rotation)).normalized;
                    toRotate.ToAngleAxis(out float angle, out Vector3 axis);

                    if (Vector3.Angle(rb.angularVelocity, axis) > 45 || angularVelocity < 2)
                    {
                        rb.AddTorque(1000 * Mathf.Sign(angle) * rb.mass * (1 - angleOfVehicle) * axis * Time.fixedDeltaTime);
                    }
                }

                // Angular drag is raised while airborne, nearly upright and spinning faster than
                // 0.25.
                if (angularVelocity > GearChangingThreshold && angleOfVehicle > .8f)
                {
                    rb.angularDrag = 2.5f;
                }
                else
                {
                    rb.angularDrag = .5f;
                }
            }
            else
            {
                rb.angularDrag = .5f;
            }
            
            if(brakeLights) brakeLights.SetActive(momentBrake > 0);
            
            // While the rigidbody has any constraint, throttle revs the engine in place: the ramp
            // fills over one second of held input and sets RPM to that fraction of the maximum,
            // with direction forced forward.
            if (Rigidbody.constraints != RigidbodyConstraints.None)
            {
                if (inputAcceleration > 0)
                {
                    inputIntroAcceleration += Time.deltaTime;
                }
                else
                {
                    inputIntroAcceleration -= Time.deltaTime;
                }
                
                inputIntroAcceleration = Mathf.Clamp01(inputIntroAcceleration);
                engineRPM = (inputIntroAcceleration) * gearboxSetup.maxEngineRPM;
                driveForward = true;
            }
            
            
            // Gear label is "R" in reverse, otherwise the one-based gear number.
            ScreenSingleton<GameplayWindow, VoidC>.Get.UpdateSpeedometr(engineRPM, velocity * 3.6f, inputHandbrake, $"{(driveForward ? (currentGear + 1).ToString() : "R")}");
            
            // Finite-difference acceleration over one physics step.
            acceleration = (rb.velocity - lastVelocity) / (Time.fixedDeltaTime);
            accelerationMagnitude = acceleration.magnitude;
            lastVelocity = rb.velocity;
        }
        
        /// <summary>
        /// The first call links the rigidbody. The body is kinematic while teleported half a unit
        /// below the waypoint, then gear, RPM, direction, visual sway and axles are reset, and
        /// copilot mood drops by 0.1.
        /// </summary>
        public void ResetCar(WayPoint wayPoint, bool forceLock = false) 
        {
            if (rb == null)
            {
                SetupRigidbody();
            }
            
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;

            foreach (var wheelAxle in wheelAxles)
            {
                wheelAxle.Reset();
            }
            
            rb.isKinematic = true;
            rb.position = new Vector3(wayPoint.position.x, wayPoint.position.y - .5f, wayPoint.position.z);
            rb.rotation = wayPoint.rotation;
            transform.position = new Vector3(wayPoint.position.x, wayPoint.position.y - .5f, wayPoint.position.z);
            transform.rotation = wayPoint.rotation;
            
            visualController.MeshContainer.localRotation = Quaternion.identity;
            currentAngularVelocity = Vector3.zero;
            
            engineRPM = 0;
            currentGear = 0;

            inputIntroAcceleration = 0;
            driveForward = true;
            
            FindObjectOfType<CopilotController>().UpdateMood(-.1f);
            
            // The coroutine runs to its first yield at once, so the body is frozen when this
            // returns and is released a frame later.
            if(forceLock) 
                StartCoroutine(LockCarRigidbody());
            
            rb.isKinematic = false;
        }
        
        public void ResetCar(Transform spawnPoint, bool forceLock = false) 
        {
            ResetCar(new WayPoint(spawnPoint.position, spawnPoint.rotation), forceLock);
        }

        IEnumerator LockCarRigidbody()
        {
            rb.constraints = RigidbodyConstraints.FreezeAll;
            yield return null;
            rb.constraints = RigidbodyConstraints.None;
        }

        public void ChangeDiff()
        {
        }

        /// <summary>
        /// Exactly one of the two engine sound objects stays active, and Update drives whichever
        /// becomes current.
        /// </summary>
        public void ChangeSounds(bool interiorSounds)
        {
            currentCarSounds = interiorSounds ? carInteriorSounds : carSounds;
            carSounds.gameObject.SetActive(!interiorSounds);
            carInteriorSounds.gameObject.SetActive(interiorSounds);
        }
        
        /// <summary>
        /// Borrows the front-left wheel's springCurve as a shaping curve for vibration and shake.
        /// </summary>
        float EvaluateOnSpring(float val)
        {
            return wheelAxles[0].LeftWheel.springCurve.Evaluate(val);
        }

        public CarPhysicsSetup GetCurrentCarPhysics()
        {
            return carPhysicsSetup;
        }

        public float GetMass()
        {
            return rb.mass;
        }

        /// <summary>
        /// Overrides the mass that SetupRigidbody copied from the preset.
        /// </summary>
        public void SetMass(float newMass)
        {
            rb.mass = newMass;
        }
    }
}
