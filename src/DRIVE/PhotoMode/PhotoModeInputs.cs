/*
 * Translates Rewired input for player 0 into photo-mode state: stick and shoulder values go into
 * public fields, and button presses re-raise as PhotoModeButtonEvent invocations. Start subscribes
 * one callback per named "PM-" action, and OnDestroy removes the same callbacks. The left-stick
 * actions write lookAxis and the right-stick actions write moveAxis. When the last active
 * controller is a keyboard or mouse, Update rewrites both axes from mouse drag deltas, gated by
 * mouseButtonHandler. Mouse-wheel movement is forwarded to PhotoModeWindow as a camera distance
 * change.
 */
using Rewired;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.UI.Core;

namespace DRIVE.PhotoMode
{
    public class PhotoModeInputs : MonoBehaviour
    {
        /// <summary>
        /// Update reads isPressed on every frame in which a keyboard or mouse was last active, so
        /// this must be assigned in the inspector or Update throws.
        /// </summary>
        [SerializeField]
        private MouseButtonHandler mouseButtonHandler;



        private InputDevice currentInputDevice;

        [Space]
        [Header("Input System Actions - Photo Mode")]
        public PhotoModeButtonEvent southButtonEvent;
        [HideInInspector]
        public PhotoModeButtonEvent northButtonEvent;
        [HideInInspector]
        public PhotoModeButtonEvent westButtonEvent;
        [HideInInspector]
        public PhotoModeButtonEvent eastButtonEvent;
        [HideInInspector]
        public PhotoModeButtonEvent leftDButtonEvent;
        [HideInInspector]
        public PhotoModeButtonEvent rightDButtonEvent;
        [HideInInspector]
        public PhotoModeButtonEvent selectButtonEvent;

        [HideInInspector]
        public PhotoModeButtonEvent leftShoulder1ButtonEvent;
        [HideInInspector]
        public PhotoModeButtonEvent leftShoulder2ButtonEvent;
        [HideInInspector]
        public PhotoModeButtonEvent rightShoulder1ButtonEvent;
        [HideInInspector]
        public PhotoModeButtonEvent rightShoulder2ButtonEvent;



        /// <summary>
        /// These fields have two writers: the Rewired stick callbacks for gamepads, and Update for
        /// mouse drags. Whichever runs last in a frame decides the value.
        /// </summary>
        [Header("Input Values")]
        public Vector2 moveAxis;
        public Vector2 lookAxis;
        /// <summary>
        /// The sign records which side was pressed: left shoulder gives a negative value and right
        /// gives a positive one. For example, holding left shoulder 1 fully gives -1. Nothing in
        /// this class sets these values back to zero.
        /// </summary>
        public float shoulder1Value;
        public float shoulder2Value;







        private DRIVE.Metagame.Core.Controller controller;
        private Player player;

        private void Start()
        {
            // Only player 0 is read. Callbacks can fire only after Start has stored the player
            // here.
            player = ReInput.players.GetPlayer(0);

            // Add callbacks for look actions. For a continuous data type like Vector2 or float, the action is fired each Update the value is not zero, and once when it returns to zero.
            player.AddInputEventDelegate(LookHorizontalActionPerformed, UpdateLoopType.Update, InputActionEventType.AxisActiveOrJustInactive, "PM-Left Stick X");
            player.AddInputEventDelegate(LookVerticalActionPerformed, UpdateLoopType.Update, InputActionEventType.AxisActiveOrJustInactive, "PM-Left Stick Y");

            // Add callbacks for move actions.
            player.AddInputEventDelegate(MoveHorizontalActionPerformed, UpdateLoopType.Update, InputActionEventType.AxisActiveOrJustInactive, "PM-Right Stick X");
            player.AddInputEventDelegate(MoveVerticalActionPerformed, UpdateLoopType.Update, InputActionEventType.AxisActiveOrJustInactive, "PM-Right Stick Y");

            // Add callbacks for discrete event such as button began pressed or button ended pressed. These are simmiliar to UnityEvent.
            player.AddInputEventDelegate(WestButtonActionPerformed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "PM-Option 1");
            player.AddInputEventDelegate(EastButtonActionPerformed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "PM-Cancel");
            player.AddInputEventDelegate(NorthButtonActionPerformed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "PM-Option 2");
            player.AddInputEventDelegate(SouthButtonActionPerformed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "PM-Submit");
            player.AddInputEventDelegate(LeftDButtonActionPerformed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "PM-DPad Left");
            player.AddInputEventDelegate(RightDButtonActionPerformed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "PM-DPad Right");
            player.AddInputEventDelegate(SelectButtonActionPerformed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "PM-Take Screenshot");

            // Shoulders use ButtonPressed rather than ButtonJustPressed. Their callbacks and
            // events therefore run on every frame the button is held, while the face buttons fire
            // once per press.
            player.AddInputEventDelegate(LeftShoulder1ActionPerformed, UpdateLoopType.Update, InputActionEventType.ButtonPressed, "PM-Left Shoulder 1");
            player.AddInputEventDelegate(RightShoulder1ActionPerformed, UpdateLoopType.Update, InputActionEventType.ButtonPressed, "PM-Right Shoulder 1");
            player.AddInputEventDelegate(LeftShoulder2ActionPerformed, UpdateLoopType.Update, InputActionEventType.ButtonPressed, "PM-Left Shoulder 2");
            player.AddInputEventDelegate(RightShoulder2ActionPerformed, UpdateLoopType.Update, InputActionEventType.ButtonPressed, "PM-Right Shoulder 2");
        }

        private void OnDestroy()
        {
            // player stays null if the object is destroyed before Start runs, so there is nothing
            // to unsubscribe.
            if (player != null)
            {
                // Each removal passes the same method group that Start registered, so every
                // handler is detached and none fire on a destroyed object.
                player.RemoveInputEventDelegate(LookHorizontalActionPerformed);
                player.RemoveInputEventDelegate(LookVerticalActionPerformed);
                player.RemoveInputEventDelegate(MoveHorizontalActionPerformed);
                player.RemoveInputEventDelegate(MoveVerticalActionPerformed);
                player.RemoveInputEventDelegate(WestButtonActionPerformed);
                player.RemoveInputEventDelegate(EastButtonActionPerformed);
                player.RemoveInputEventDelegate(NorthButtonActionPerformed);
                player.RemoveInputEventDelegate(SouthButtonActionPerformed);
                player.RemoveInputEventDelegate(LeftDButtonActionPerformed);
                player.RemoveInputEventDelegate(RightDButtonActionPerformed);
                player.RemoveInputEventDelegate(SelectButtonActionPerformed);
                player.RemoveInputEventDelegate(LeftShoulder1ActionPerformed);
                player.RemoveInputEventDelegate(RightShoulder1ActionPerformed);
                player.RemoveInputEventDelegate(LeftShoulder2ActionPerformed);
                player.RemoveInputEventDelegate(RightShoulder2ActionPerformed);
            }
        }




        /// <summary>
        /// These map one-to-one from action names to events: Option 1 to west, Cancel to east,
        /// Option 2 to north, Submit to south, the D-pad sides to left and right, and Take
        /// Screenshot to select.
        /// </summary>
        private void WestButtonActionPerformed(InputActionEventData data) => westButtonEvent.Invoke();
        private void EastButtonActionPerformed(InputActionEventData data) => eastButtonEvent.Invoke();
        private void NorthButtonActionPerformed(InputActionEventData data) => northButtonEvent.Invoke();
        private void SouthButtonActionPerformed(InputActionEventData data) => southButtonEvent.Invoke();
        private void LeftDButtonActionPerformed(InputActionEventData data) => leftDButtonEvent.Invoke();
        private void RightDButtonActionPerformed(InputActionEventData data) => rightDButtonEvent.Invoke();
        private void SelectButtonActionPerformed(InputActionEventData data) => selectButtonEvent.Invoke();

        private void LookHorizontalActionPerformed(InputActionEventData data)
        {
            // If no controller has been active yet, the code falls back to keyboard 0's type.
            // Until some input arrives, this takes the keyboard/mouse path.
            ControllerType type = ReInput.controllers.GetLastActiveController() == null ? ReInput.controllers.GetController(ControllerType.Keyboard, 0).type : ReInput.controllers.GetLastActiveController().type;
            // On a gamepad, the stick action's own axis value is used directly.
            if (type != ControllerType.Keyboard && type != ControllerType.Mouse)
            {
                lookAxis.x = data.GetAxis();
                return;
            }
            Rewired.Mouse mouse = ReInput.controllers.Mouse;
            // For keyboard or mouse, GetButtonDown is true only on the frame mouse button 0 goes
            // down. On that frame x takes mouse axis 0; on every other frame it is 0.
            lookAxis.x = mouse.GetButtonDown(0) ? mouse.GetAxis(0) : 0;
        }
        private void LookVerticalActionPerformed(InputActionEventData data)
        {
            ControllerType type = ReInput.controllers.GetLastActiveController() == null ? ReInput.controllers.GetController(ControllerType.Keyboard, 0).type : ReInput.controllers.GetLastActiveController().type;
            if (type != ControllerType.Keyboard && type != ControllerType.Mouse)
            {
                lookAxis.y = data.GetAxis();
                return;
            }
            Rewired.Mouse mouse = ReInput.controllers.Mouse;
            // Same rule as the horizontal handler, but y reads mouse axis 1.
            lookAxis.y = mouse.GetButtonDown(0) ? mouse.GetAxis(1) : 0;
        }
        /// <summary>
        /// Move sticks skip the controller check and always copy the action's axis value.
        /// </summary>
        private void MoveHorizontalActionPerformed(InputActionEventData data) => moveAxis.x = data.GetAxis();
        private void MoveVerticalActionPerformed(InputActionEventData data) => moveAxis.y = data.GetAxis();

        private void LeftShoulder1ActionPerformed(InputActionEventData data)
        {
            // Negated so the left shoulder pushes shoulder1Value below zero; the left event is
            // raised afterwards.
            shoulder1Value = -data.GetAxis();
            leftShoulder1ButtonEvent.Invoke();
        }
        private void RightShoulder1ActionPerformed(InputActionEventData data)
        {
            shoulder1Value = data.GetAxis();
            rightShoulder1ButtonEvent.Invoke();
        }
        private void LeftShoulder2ActionPerformed(InputActionEventData data)
        {
            shoulder2Value = -data.GetAxis();
            leftShoulder2ButtonEvent.Invoke();
        }
        private void RightShoulder2ActionPerformed(InputActionEventData data)
        {
            shoulder2Value = data.GetAxis();
            rightShoulder2ButtonEvent.Invoke();
        }

        private void Update()
        {
            //////////////////////////////////////////////////////////////////////
            // Mouse look and move handling
            //////////////////////////////////////////////////////////////////////
            ControllerType type = ReInput.controllers.GetLastActiveController() == null ?
                ReInput.controllers.GetController(ControllerType.Keyboard, 0).type : ReInput.controllers.GetLastActiveController().type;
            // Gamepad input is left to the Rewired callbacks. Update only handles mouse and
            // keyboard.
            if (type == ControllerType.Keyboard || type == ControllerType.Mouse)
            {
                // Drag input counts only while mouseButtonHandler reports a press. Otherwise both
                // axes are cleared below.
                if (mouseButtonHandler.isPressed)
                {
                    // Mouse 0 - for look
                    if (ReInput.controllers.Mouse.GetButton(0))
                    {
                        // screenPositionDelta is the cursor movement since the last frame.
                        // Dividing by -10 scales it and flips its direction; for example, a delta
                        // of (20, -5) gives lookAxis (-2, 0.5). While button 0 is held, moveAxis
                        // is left unchanged.
                        Vector2 lok = ReInput.controllers.Mouse.screenPositionDelta;
                        lookAxis = lok / -10f;
                    }

                    // Mouse 1 - for move
                    else if (ReInput.controllers.Mouse.GetButton(1))
                    {
                        Vector2 mov = ReInput.controllers.Mouse.screenPositionDelta;
                        moveAxis = mov / -10f;
                    }

                    else
                    {
                        // With neither mouse button held, any value a stick callback wrote this
                        // frame is also cleared.
                        lookAxis = Vector2.zero;
                        moveAxis = Vector2.zero;
                    }
                }
                else
                {
                    lookAxis = Vector2.zero;
                    moveAxis = Vector2.zero;
                }


                // Mouse axis 2 is the scroll wheel, read every frame whether or not a button is
                // pressed.
                float mouseWheel = ReInput.controllers.Mouse.GetAxis(2); //get current axis value
                if (mouseWheel != 0)
                {
                    // The wheel value is negated before it is sent. For example, a wheel reading
                    // of 1 calls UpdateCameraDistance(-1).
                    ScreenSingleton<PhotoModeWindow, VoidC>.Get.UpdateCameraDistance(-mouseWheel);
                }
            }
        }
    }
}
