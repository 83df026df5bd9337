// Part of the Rewired stand-in: the input of each frame. At the start of each frame's Update
// (before the scripts' Update) it samples what the test entry (InputSimulator) holds: the
// simulated action values, the keyboard's keys and the mouse's buttons and axes. The action
// values are the simulated ones plus the bindings of the player's enabled maps. Then the input
// mappers that are listening take the keys that went down, and the input event delegates are
// called. A new run of the frame loop (EngineLoop.Reset) starts Rewired afresh.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;

namespace Rewired.StandIn
{
    internal static class InputState
    {
        private static readonly LoopSession session = new LoopSession();
        private static int generation;

        // What the test entry holds.
        private static readonly Dictionary<int, float> heldActions = new Dictionary<int, float>();
        private static readonly Dictionary<int, float> pulsedActions = new Dictionary<int, float>();
        private static readonly List<KeyboardKeyCode> heldKeys = new List<KeyboardKeyCode>();
        private static readonly List<KeyboardKeyCode> pulsedKeys = new List<KeyboardKeyCode>();
        private static readonly bool[] heldMouseButtons = new bool[Mouse.ButtonCount];
        private static readonly float[] heldMouseAxes = new float[Mouse.AxisCount];

        // Samples: index 0 is this frame, 1 the frame before.
        private static List<KeyboardKeyCode>[] keys = { new List<KeyboardKeyCode>(), new List<KeyboardKeyCode>() };
        private static bool[][] mouseButtons = { new bool[Mouse.ButtonCount], new bool[Mouse.ButtonCount] };
        private static float[] mouseAxes = new float[Mouse.AxisCount];
        private static Dictionary<int, float>[] actionValues = { new Dictionary<int, float>(), new Dictionary<int, float>() };

        private static Player player;

        internal static readonly Keyboard Keyboard = new Keyboard();
        internal static readonly Mouse Mouse = new Mouse();
        internal static readonly List<InputMapper> ListeningMappers = new List<InputMapper>();

        /// <summary>Player 0, with this run's maps and delegates.</summary>
        internal static Player Player
        {
            get
            {
                Sync();
                return player;
            }
        }

        /// <summary>
        /// Starts Rewired afresh when the frame loop has been reset since the last call: no input held, the default maps, no
        /// delegates, no mapper listening; and adds the per-frame ticker for this run.
        /// </summary>
        internal static void Sync()
        {
            if (!session.Changed()) return;

            ReleaseAll();
            keys = new[] { new List<KeyboardKeyCode>(), new List<KeyboardKeyCode>() };
            mouseButtons = new[] { new bool[Mouse.ButtonCount], new bool[Mouse.ButtonCount] };
            mouseAxes = new float[Mouse.AxisCount];
            actionValues = new[] { new Dictionary<int, float>(), new Dictionary<int, float>() };
            ListeningMappers.Clear();
            player = new Player(0);

            var ticker = ++generation;
            EngineLoop.AddTicker(LoopPhase.Update, () =>
            {
                if (ticker != generation) return false;
                Tick();
                return true;
            });
        }

        internal static void ReleaseAll()
        {
            heldActions.Clear();
            pulsedActions.Clear();
            heldKeys.Clear();
            pulsedKeys.Clear();
            Array.Clear(heldMouseButtons, 0, heldMouseButtons.Length);
            Array.Clear(heldMouseAxes, 0, heldMouseAxes.Length);
        }

        internal static void SetAction(int actionId, float value, bool oneFrame)
        {
            Sync();
            if (oneFrame)
            {
                pulsedActions[actionId] = value;
            }
            else if (value == 0f)
            {
                heldActions.Remove(actionId);
            }
            else
            {
                heldActions[actionId] = value;
            }
        }

        internal static void SetKey(KeyboardKeyCode key, bool down, bool oneFrame)
        {
            Sync();
            var list = oneFrame ? pulsedKeys : heldKeys;
            list.Remove(key);
            if (down) list.Add(key);
        }

        internal static void SetMouseButton(int button, bool down)
        {
            Sync();
            heldMouseButtons[button] = down;
        }

        internal static void SetMouseAxis(int axis, float value)
        {
            Sync();
            heldMouseAxes[axis] = value;
        }

        /// <summary>Whether the controller's button (a key's code for the keyboard) is down this
        /// frame (frameOffset 0) or was the frame before (1).</summary>
        internal static bool GetControllerButton(ControllerType type, int index, int frameOffset)
        {
            Sync();
            switch (type)
            {
                case ControllerType.Keyboard:
                    return keys[frameOffset].Contains((KeyboardKeyCode)index);
                case ControllerType.Mouse:
                    return index >= 0 && index < Mouse.ButtonCount && mouseButtons[frameOffset][index];
                default:
                    return false;
            }
        }

        internal static float GetControllerAxis(ControllerType type, int index)
        {
            Sync();
            return type == ControllerType.Mouse && index >= 0 && index < Mouse.AxisCount ? mouseAxes[index] : 0f;
        }

        /// <summary>The action's value this frame (frameOffset 0) or the frame before (1).</summary>
        internal static float GetActionValue(int actionId, int frameOffset)
        {
            Sync();
            return actionValues[frameOffset].TryGetValue(actionId, out var value) ? value : 0f;
        }

        private static void Tick()
        {
            Sample();

            var keysDown = keys[0].Where(k => !keys[1].Contains(k)).ToList();
            var mouseButtonsDown = Enumerable.Range(0, Mouse.ButtonCount)
                .Where(b => mouseButtons[0][b] && !mouseButtons[1][b]).ToList();
            foreach (var mapper in ListeningMappers.ToList())
            {
                mapper.Poll(keysDown, mouseButtonsDown);
            }

            player.DispatchInputEvents();
        }

        private static void Sample()
        {
            keys = new[] { heldKeys.Concat(pulsedKeys.Where(k => !heldKeys.Contains(k))).ToList(), keys[0] };
            pulsedKeys.Clear();
            mouseButtons = new[] { (bool[])heldMouseButtons.Clone(), mouseButtons[0] };
            mouseAxes = (float[])heldMouseAxes.Clone();

            var values = new Dictionary<int, float>();
            foreach (var action in InputManagerData.Actions)
            {
                var value = 0f;
                if (heldActions.TryGetValue(action.id, out var held)) value += held;
                if (pulsedActions.TryGetValue(action.id, out var pulsed)) value += pulsed;
                foreach (var map in player.Maps.Where(m => m.enabled))
                {
                    foreach (var elementMap in map.AllMaps)
                    {
                        if (elementMap.actionId == action.id) value += elementMap.Value();
                    }
                }
                values[action.id] = Mathf.Clamp(value, -1f, 1f);
            }
            pulsedActions.Clear();
            actionValues = new[] { values, actionValues[0] };
        }
    }
}
