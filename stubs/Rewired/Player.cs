// Stand-in for Rewired's Player: the one player, whose actions read the frame's sampled input
// (see Rewired.StandIn.InputState), with its controller maps and its input event delegates,
// which are called at the start of each frame's Update for the events they were added for.
using System;
using System.Collections.Generic;
using System.Linq;
using Rewired.StandIn;
using UnityEngine;

namespace Rewired
{
    public partial class Player
    {
        private sealed class Registration
        {
            public Action<InputActionEventData> callback;
            public InputActionEventType eventType;
            public int actionId;
            public bool removed;
        }

        private readonly List<Registration> registrations = new List<Registration>();
        private readonly List<ControllerMap> maps = new List<ControllerMap>();
        private readonly Dictionary<int, float> vibration = new Dictionary<int, float>();

        internal Player(int id)
        {
            this.id = id;
            controllers = new ControllerHelper(this);
            maps.AddRange(InputManagerData.CreateDefaultMaps(InputState.Keyboard));
            maps.AddRange(InputManagerData.CreateDefaultMaps(InputState.Mouse));
        }

        internal int id { get; }

        internal List<ControllerMap> Maps => maps;

        public ControllerHelper controllers { get; }

        public bool GetButton(string actionName) => GetButton(ActionId(actionName));

        public bool GetButton(int actionId) => Value(actionId, 0) != 0f;

        /// <summary>True only in the frame the action's button went down.</summary>
        public bool GetButtonDown(string actionName) => GetButtonDown(ActionId(actionName));

        public bool GetButtonDown(int actionId) => Value(actionId, 0) != 0f && Value(actionId, 1) == 0f;

        /// <summary>True only in the frame the action's button came up.</summary>
        public bool GetButtonUp(string actionName) => GetButtonUp(ActionId(actionName));

        public bool GetButtonUp(int actionId) => Value(actionId, 0) == 0f && Value(actionId, 1) != 0f;

        public float GetAxis(string actionName) => GetAxis(ActionId(actionName));

        public float GetAxis(int actionId) => Value(actionId, 0);

        public float GetAxisRaw(string actionName) => GetAxisRaw(ActionId(actionName));

        public float GetAxisRaw(int actionId) => Value(actionId, 0);

        /// <summary>Sets a rumble motor of the player's joysticks (0..1). There are no joysticks
        /// here, so the level is only held.</summary>
        public void SetVibration(int motorIndex, float motorLevel)
        {
            vibration[motorIndex] = Mathf.Clamp01(motorLevel);
        }

        /// <summary>Calls the callback at the start of each frame's Update in which the event
        /// happens to the action.</summary>
        public void AddInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop,
            InputActionEventType eventType, string actionName)
        {
            var action = InputManagerData.GetAction(actionName);
            if (action == null)
            {
                Debug.LogWarning($"Rewired: no action is named \"{actionName}\"; the input event delegate is not added.");
                return;
            }
            AddInputEventDelegate(callback, updateLoop, eventType, action.id);
        }

        public void AddInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop,
            InputActionEventType eventType, int actionId)
        {
            if (callback == null) return;
            InputState.Sync();
            registrations.Add(new Registration { callback = callback, eventType = eventType, actionId = actionId });
        }

        /// <summary>Removes every event this callback was added for.</summary>
        public void RemoveInputEventDelegate(Action<InputActionEventData> callback)
        {
            foreach (var registration in registrations.Where(r => r.callback == callback).ToList())
            {
                registration.removed = true;
                registrations.Remove(registration);
            }
        }

        internal void DispatchInputEvents()
        {
            foreach (var registration in registrations.ToList())
            {
                if (registration.removed || !Happens(registration.eventType, registration.actionId)) continue;
                try
                {
                    registration.callback(new InputActionEventData(this, registration.actionId, registration.eventType));
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private bool Happens(InputActionEventType eventType, int actionId)
        {
            var now = Value(actionId, 0);
            var before = Value(actionId, 1);
            switch (eventType)
            {
                case InputActionEventType.Update: return true;
                case InputActionEventType.ButtonPressed: return now != 0f;
                case InputActionEventType.ButtonJustPressed: return now != 0f && before == 0f;
                case InputActionEventType.ButtonUnpressed: return now == 0f;
                case InputActionEventType.ButtonJustReleased: return now == 0f && before != 0f;
                case InputActionEventType.AxisActive: return now != 0f;
                case InputActionEventType.AxisInactive: return now == 0f;
                case InputActionEventType.AxisActiveOrJustInactive: return now != 0f || before != 0f;
                default: return false;
            }
        }

        private static int ActionId(string actionName) => InputManagerData.GetAction(actionName)?.id ?? -1;

        private static float Value(int actionId, int frameOffset) => InputState.GetActionValue(actionId, frameOffset);

        /// <summary>The player's controllers and their maps.</summary>
        public sealed partial class ControllerHelper
        {
            internal ControllerHelper(Player player)
            {
                maps = new MapHelper(player);
            }

            public MapHelper maps { get; }

            public sealed partial class MapHelper
            {
                private readonly Player player;

                internal MapHelper(Player player)
                {
                    this.player = player;
                }

                /// <summary>The player's map of that controller, category and layout, or null.</summary>
                public ControllerMap GetMap(ControllerType controllerType, int controllerId, string categoryName, string layoutName)
                {
                    var categoryId = InputManagerData.CategoryId(categoryName);
                    if (layoutName != InputManagerData.DefaultLayout) return null;
                    return player.maps.FirstOrDefault(m => m.controller.type == controllerType && m.controller.id == controllerId
                                                           && m.categoryId == categoryId && m.layoutId == InputManagerData.DefaultLayoutId);
                }

                /// <summary>Puts the default bindings back in the maps of that controller type;
                /// each map stays enabled or disabled as it was.</summary>
                public void LoadDefaultMaps(ControllerType controllerType)
                {
                    var controller = ReInput.controllers.GetController(controllerType, 0);
                    if (controller == null) return;
                    foreach (var defaults in InputManagerData.CreateDefaultMaps(controller))
                    {
                        var map = player.maps.FirstOrDefault(m => m.controller == controller && m.categoryId == defaults.categoryId
                                                                  && m.layoutId == defaults.layoutId);
                        if (map == null) continue;
                        map.Clear();
                        foreach (var elementMap in defaults.AllMaps.ToList())
                        {
                            defaults.Remove(elementMap);
                            map.Add(elementMap);
                        }
                    }
                }

                /// <summary>The player's bindings of that action on that controller, map by map in
                /// the player's order; those of disabled maps too unless skipDisabledMaps.</summary>
                public IEnumerable<ActionElementMap> ElementMapsWithAction(Controller controller, int actionId, bool skipDisabledMaps)
                {
                    return player.maps.Where(m => m.controller == controller && (m.enabled || !skipDisabledMaps))
                        .SelectMany(m => m.ElementMapsWithAction(actionId)).ToList();
                }

                /// <summary>Turns on or off every map of that category, of every controller.</summary>
                public void SetMapsEnabled(bool state, string categoryName)
                {
                    var categoryId = InputManagerData.CategoryId(categoryName);
                    foreach (var map in player.maps.Where(m => m.categoryId == categoryId)) map.enabled = state;
                }
            }
        }
    }
}
