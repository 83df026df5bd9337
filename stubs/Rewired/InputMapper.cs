// Stand-in for Rewired's InputMapper: binds an action to the next input of a controller. Start
// listens until a key of the keyboard (a button, for the mouse) goes down, through the test entry
// here, or until the timeout; then the binding to replace is set to that key (or a new binding
// is made), a conflicting binding of the same map is swapped or replaced as the options say,
// InputMappedEvent is raised and the mapper stops, raising StoppedEvent.
using System;
using System.Collections.Generic;
using System.Linq;
using Rewired.StandIn;
using UnityEngine;

namespace Rewired
{
    public partial class InputMapper
    {
        private Context context;
        private float startTime;

        public Options options { get; } = new Options();

        public event Action<InputMappedEventData> InputMappedEvent;
        public event Action<StoppedEventData> StoppedEvent;

        /// <summary>Starts listening for the input to bind to the context's action; false when
        /// the context has no map or no such action.</summary>
        public bool Start(Context mappingContext)
        {
            if (mappingContext?.controllerMap == null || InputManagerData.GetAction(mappingContext.actionId) == null) return false;
            InputState.Sync();
            context = mappingContext;
            startTime = Time.unscaledTime;
            if (!InputState.ListeningMappers.Contains(this)) InputState.ListeningMappers.Add(this);
            return true;
        }

        /// <summary>Stops listening, raising StoppedEvent; does nothing when not listening.</summary>
        public void Stop()
        {
            if (context == null) return;
            context = null;
            InputState.ListeningMappers.Remove(this);
            StoppedEvent?.Invoke(new StoppedEventData());
        }

        public void RemoveAllEventListeners()
        {
            InputMappedEvent = null;
            StoppedEvent = null;
        }

        /// <summary>Called each frame while listening with the keys and mouse buttons that went
        /// down this frame, in the order they were pressed.</summary>
        internal void Poll(IReadOnlyList<KeyboardKeyCode> keysDown, IReadOnlyList<int> mouseButtonsDown)
        {
            if (context == null) return;
            var map = context.controllerMap;
            switch (map.controller.type)
            {
                case ControllerType.Keyboard when keysDown.Count > 0:
                    Map(ControllerElementType.Button, (int)keysDown[0]);
                    return;
                case ControllerType.Mouse when mouseButtonsDown.Count > 0:
                    Map(ControllerElementType.Button, mouseButtonsDown[0]);
                    return;
            }
            if (options.timeout > 0f && Time.unscaledTime - startTime >= options.timeout) Stop();
        }

        private void Map(ControllerElementType elementType, int elementIdentifierId)
        {
            var map = context.controllerMap;
            var target = context.actionElementMapToReplace;
            if (target != null && target.controllerMap != map) target = null;
            var pole = context.actionRange == AxisRange.Negative ? Pole.Negative : Pole.Positive;

            var conflicts = map.AllMaps
                .Where(e => e != target && e.elementType == elementType && e.elementIdentifierId == elementIdentifierId)
                .ToList();
            var swapped = options.defaultActionWhenConflictFound == ConflictResponse.ReplaceAndSwap && target != null
                ? conflicts.FirstOrDefault()
                : null;
            foreach (var conflict in conflicts.Where(c => c != swapped)) map.Remove(conflict);
            swapped?.SetElement(target.elementType, target.elementIdentifierId);

            ActionElementMap result;
            if (target != null)
            {
                target.SetElement(elementType, elementIdentifierId);
                target.axisContribution = pole;
                result = target;
            }
            else
            {
                result = ActionElementMap.Create(context.actionId, elementType, elementIdentifierId, pole, AxisRange.Full);
                map.Add(result);
            }

            InputMappedEvent?.Invoke(new InputMappedEventData(result));
            Stop();
        }

        public sealed partial class Options
        {
            /// <summary>Seconds to listen before giving up; 0 listens until stopped.</summary>
            public float timeout { get; set; } = 5f;
            public bool ignoreMouseXAxis { get; set; } = true;
            public bool ignoreMouseYAxis { get; set; } = true;
            public ConflictResponse defaultActionWhenConflictFound { get; set; } = ConflictResponse.Replace;
        }

        /// <summary>What to do with another binding of the same input.</summary>
        public enum ConflictResponse
        {
            /// <summary>The other binding is removed.</summary>
            Replace = 1,
            /// <summary>The other binding takes the input the replaced binding had (removed when
            /// no binding is replaced).</summary>
            ReplaceAndSwap = 4,
        }

        public sealed partial class Context
        {
            public int actionId { get; set; }
            public ControllerMap controllerMap { get; set; }
            public AxisRange actionRange { get; set; }
            public ActionElementMap actionElementMapToReplace { get; set; }
        }

        public sealed partial class InputMappedEventData
        {
            internal InputMappedEventData(ActionElementMap actionElementMap)
            {
                this.actionElementMap = actionElementMap;
            }

            /// <summary>The binding made.</summary>
            public ActionElementMap actionElementMap { get; }
        }

        public sealed partial class StoppedEventData
        {
        }
    }
}
