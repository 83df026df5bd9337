// Part of the Rewired stand-in: the tests' entry for input, as no device gives any here. What is
// set takes effect at the start of the next frame's Update (the frame's input is sampled then),
// as a device's input would: in that frame GetButtonDown is true and the ButtonJustPressed
// delegates are called. Action values are set directly (whatever maps are enabled); keys and
// mouse buttons reach the actions through the player's enabled maps, and the input mapper.
using System;
using UnityEngine;

namespace Rewired.StandIn
{
    public static class InputSimulator
    {
        /// <summary>Holds the action's button down (true) until it is set up again (false).</summary>
        public static void SetButton(string actionName, bool down) => InputState.SetAction(ActionId(actionName), down ? 1f : 0f, false);

        /// <summary>Presses the action's button for one frame: down in the next frame, up in the
        /// one after.</summary>
        public static void PressButton(string actionName) => InputState.SetAction(ActionId(actionName), 1f, true);

        /// <summary>Holds the action's axis at this value (-1 to 1) until it is set again.</summary>
        public static void SetAxis(string actionName, float value) => InputState.SetAction(ActionId(actionName), Mathf.Clamp(value, -1f, 1f), false);

        /// <summary>Holds the keyboard's key down (true) until it is set up again (false).</summary>
        public static void SetKey(KeyboardKeyCode key, bool down) => InputState.SetKey(key, down, false);

        /// <summary>Presses the keyboard's key for one frame: down in the next frame, up in the
        /// one after. A listening InputMapper takes it.</summary>
        public static void PressKey(KeyboardKeyCode key) => InputState.SetKey(key, true, true);

        /// <summary>Holds the mouse's button (0 left, 1 right, 2 middle) down or up.</summary>
        public static void SetMouseButton(int button, bool down)
        {
            if (button < 0 || button >= Mouse.ButtonCount) throw new ArgumentOutOfRangeException(nameof(button));
            InputState.SetMouseButton(button, down);
        }

        /// <summary>The mouse's movement each frame, in pixels (its axes 0 and 1), until set
        /// again.</summary>
        public static void SetMouseDelta(Vector2 delta)
        {
            InputState.SetMouseAxis(Mouse.HorizontalAxis, delta.x);
            InputState.SetMouseAxis(Mouse.VerticalAxis, delta.y);
        }

        /// <summary>The mouse wheel's value each frame (its axis 2), until set again.</summary>
        public static void SetMouseWheel(float value) => InputState.SetMouseAxis(Mouse.WheelAxis, value);

        /// <summary>Lets go of every action, key and mouse button, and stops the mouse.</summary>
        public static void ReleaseAll()
        {
            InputState.Sync();
            InputState.ReleaseAll();
        }

        private static int ActionId(string actionName)
        {
            var action = InputManagerData.GetAction(actionName);
            if (action == null) throw new ArgumentException($"No Rewired action is named \"{actionName}\".", nameof(actionName));
            return action.id;
        }
    }
}
