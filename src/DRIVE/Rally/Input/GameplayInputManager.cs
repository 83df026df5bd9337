using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.Metagame.Events.Gameplay;
using DRIVE.Rally.Managers;
using DRIVE.Utils;
using Rewired;
using UnityEngine;

namespace DRIVE.Rally.Input
{
    /// <summary>
    /// Turns player 0's Rewired driving actions into the current car's input every frame, and its
    /// command buttons (gear up and down, car reset, slow motion, camera change) into the gameplay
    /// events the race loop handles. inputEnabled lets the player drive and use the commands;
    /// introInputEnabled alone passes only the throttle, so the engine can be revved while the car
    /// is held at the start. Gamepad rumble goes to the player's joysticks.
    /// </summary>
    public class GameplayInputManager : MonoBehaviourSingleton<GameplayInputManager>
    {
        /// <summary>
        /// PlayerPrefs key of the steering sensitivity, a multiplier saved by the game settings
        /// (default 1).
        /// </summary>
        private const string SteerSensitivityKey = "settings:steerSensitivity";

        public bool inputEnabled;
        public bool introInputEnabled;

        [Tooltip("Steering input below this magnitude counts as centred.")]
        [Range(0f, 0.9f)]
        [SerializeField] private float steeringDeadzone = 0.1f;

        [Tooltip("How fast the wheel follows the input, per second, at sensitivity 1.")]
        [SerializeField] private float steeringSpeed = 20f;

        [Tooltip("Handbrake input above this value pulls the handbrake.")]
        [SerializeField] private float handbrakeThreshold = 0.5f;

        [InstaBind] private DRIVE.Metagame.Core.Controller controller;

        private Player player;
        private float sensitivity = 1f;
        private float steering;

        public override void Awake()
        {
            base.Awake();
            Insta.Init(this);

            sensitivity = PlayerPrefs.GetFloat(SteerSensitivityKey, 1f);

            player = ReInput.players.GetPlayer(0);
            player.AddInputEventDelegate(OnGearUp, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, RewiredConstants.Action.GEARUP);
            player.AddInputEventDelegate(OnGearDown, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, RewiredConstants.Action.GEARDOWN);
            player.AddInputEventDelegate(OnCarReset, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, RewiredConstants.Action.CAR_RESET);
            player.AddInputEventDelegate(OnSlowMotion, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, RewiredConstants.Action.SLOW_MOTION);
            player.AddInputEventDelegate(OnChangeCamera, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, RewiredConstants.Action.CHANGE_CAMERA);
        }

        protected override void OnDestroy()
        {
            if (player != null)
            {
                player.RemoveInputEventDelegate(OnGearUp);
                player.RemoveInputEventDelegate(OnGearDown);
                player.RemoveInputEventDelegate(OnCarReset);
                player.RemoveInputEventDelegate(OnSlowMotion);
                player.RemoveInputEventDelegate(OnChangeCamera);
                SetGamepadVibration(0f, 0f);
            }

            base.OnDestroy();
        }

        /// <summary>
        /// The pedals share one value: throttle minus brake, so braking (or, in the automatic
        /// gearbox, reversing) is negative. Steering follows the stick through the dead zone and
        /// the sensitivity-scaled smoothing. With driving input off, only the intro throttle passes,
        /// and the wheel returns to centre.
        /// </summary>
        private void Update()
        {
            if (!MonoBehaviourSingleton<GameplayManager>.HasInstance)
            {
                return;
            }

            var car = MonoBehaviourSingleton<GameplayManager>.Get.CurrentCarController;

            if (car == null)
            {
                return;
            }

            float acceleration = 0f;
            float targetSteering = 0f;
            bool handbrake = false;

            if (inputEnabled)
            {
                acceleration = player.GetAxis(RewiredConstants.Action.ACCELERATION) - player.GetAxis(RewiredConstants.Action.BRAKES);
                targetSteering = ApplyDeadzone(player.GetAxis(RewiredConstants.Action.STEERING));
                handbrake = player.GetAxis(RewiredConstants.Action.HANDBRAKE) > handbrakeThreshold;
            }
            else if (introInputEnabled)
            {
                acceleration = Mathf.Max(0f, player.GetAxis(RewiredConstants.Action.ACCELERATION));
            }

            // Lerp clamps its factor, so at 60 fps, speed 20 and sensitivity 1 the wheel covers a
            // third of the remaining way each frame; a lower sensitivity turns it more slowly.
            steering = Mathf.Lerp(steering, targetSteering, Time.deltaTime * steeringSpeed * sensitivity);

            car.SetInput(Mathf.Clamp(acceleration, -1f, 1f), Mathf.Clamp(steering, -1f, 1f), handbrake);
        }

        /// <summary>
        /// Rescales what lies past the dead zone back to 0..1, keeping the sign: with a dead zone of
        /// 0.1, 0.55 gives 0.5 and -0.05 gives 0.
        /// </summary>
        private float ApplyDeadzone(float value)
        {
            if (Mathf.Abs(value) < steeringDeadzone)
            {
                return 0f;
            }

            return (Mathf.Abs(value) - steeringDeadzone) / (1f - steeringDeadzone) * Mathf.Sign(value);
        }

        /// <summary>
        /// Sets the steering sensitivity multiplier (the game settings save it as slider × 0.1).
        /// </summary>
        public void SetSensitivity(float value)
        {
            sensitivity = value;
        }

        /// <summary>
        /// Rumble on the player's gamepads: left is the low-frequency motor (0), right the
        /// high-frequency one (1), each 0..1.
        /// </summary>
        public void SetGamepadVibration(float left, float right)
        {
            if (player == null)
            {
                return;
            }

            player.SetVibration(0, Mathf.Clamp01(left));
            player.SetVibration(1, Mathf.Clamp01(right));
        }

        private void OnGearUp(InputActionEventData data) => RaiseCommand(new GearUpEvent());

        private void OnGearDown(InputActionEventData data) => RaiseCommand(new GearDownEvent());

        private void OnCarReset(InputActionEventData data) => RaiseCommand(new ResetCarEvent());

        private void OnSlowMotion(InputActionEventData data) => RaiseCommand(new SloMoEvent());

        private void OnChangeCamera(InputActionEventData data) => RaiseCommand(new ChangeCameraEvent());

        /// <summary>
        /// Commands count only while the player may drive, so none reach the race loop during the
        /// intro or after the finish.
        /// </summary>
        private void RaiseCommand(IEvent command)
        {
            if (!inputEnabled || controller == null)
            {
                return;
            }

            controller.RaiseEvent(command);
        }
    }
}
