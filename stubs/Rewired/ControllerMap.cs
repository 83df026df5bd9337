// Stand-in for Rewired's ControllerMap and ActionElementMap: a player's bindings of one
// controller for one map category, each binding tying a key, mouse button or mouse axis to an
// action. The frame's action values are read through the enabled maps.
using System.Collections.Generic;
using System.Linq;
using Rewired.StandIn;

namespace Rewired
{
    public partial class ControllerMap
    {
        private static int nextId;

        private readonly List<ActionElementMap> elementMaps = new List<ActionElementMap>();

        internal ControllerMap(Controller controller, int categoryId, int layoutId)
        {
            id = nextId++;
            this.controller = controller;
            this.categoryId = categoryId;
            this.layoutId = layoutId;
        }

        internal int id { get; }
        internal Controller controller { get; }
        internal int categoryId { get; }
        internal int layoutId { get; }
        internal bool enabled { get; set; } = true;
        internal IReadOnlyList<ActionElementMap> AllMaps => elementMaps;

        /// <summary>The bindings of that action, in the map's order.</summary>
        public IEnumerable<ActionElementMap> ElementMapsWithAction(int actionId)
            => elementMaps.Where(m => m.actionId == actionId).ToList();

        public ActionElementMap[] GetElementMapsWithAction(int actionId)
            => elementMaps.Where(m => m.actionId == actionId).ToArray();

        /// <summary>The binding with that id, or null.</summary>
        public ActionElementMap GetElementMap(int elementMapId)
            => elementMaps.FirstOrDefault(m => m.id == elementMapId);

        internal void Add(ActionElementMap elementMap)
        {
            elementMap.controllerMap = this;
            elementMaps.Add(elementMap);
        }

        internal void Remove(ActionElementMap elementMap)
        {
            if (elementMaps.Remove(elementMap)) elementMap.controllerMap = null;
        }

        internal void Clear()
        {
            foreach (var elementMap in elementMaps) elementMap.controllerMap = null;
            elementMaps.Clear();
        }
    }

    public partial class ActionElementMap
    {
        private static int nextId;

        private ActionElementMap(int actionId, ControllerElementType elementType, int elementIdentifierId,
            Pole axisContribution, AxisRange axisRange)
        {
            id = nextId++;
            this.actionId = actionId;
            this.elementType = elementType;
            this.elementIdentifierId = elementIdentifierId;
            this.axisContribution = axisContribution;
            this.axisRange = axisRange;
        }

        public int id { get; }
        public int actionId { get; }
        public ControllerElementType elementType { get; private set; }
        public int elementIdentifierId { get; private set; }
        public Pole axisContribution { get; internal set; }
        public AxisRange axisRange { get; private set; }
        public ControllerMap controllerMap { get; internal set; }

        /// <summary>The key, for a keyboard binding; None otherwise.</summary>
        public KeyboardKeyCode keyCode
            => controllerMap?.controller.type == ControllerType.Keyboard ? (KeyboardKeyCode)elementIdentifierId : KeyboardKeyCode.None;

        /// <summary>The bound key's or mouse element's name, as a binding field shows it.</summary>
        public string elementIdentifierName
        {
            get
            {
                var controllerType = controllerMap?.controller.type ?? ControllerType.Keyboard;
                if (controllerType == ControllerType.Keyboard) return Keyboard.KeyName((KeyboardKeyCode)elementIdentifierId);
                return elementType == ControllerElementType.Axis
                    ? Mouse.AxisName(elementIdentifierId)
                    : $"Mouse Button {elementIdentifierId + 1}";
            }
        }

        /// <summary>
        /// Whether this binding belongs in a binding field of that range: a full-axis field shows
        /// a whole axis, a half field shows a button (or half axis) that pushes the action that
        /// way.
        /// </summary>
        public bool ShowInField(AxisRange fieldAxisRange)
        {
            if (fieldAxisRange == AxisRange.Full)
            {
                return elementType == ControllerElementType.Axis && axisRange == AxisRange.Full;
            }
            if (elementType == ControllerElementType.Axis && axisRange == AxisRange.Full) return false;
            var pole = fieldAxisRange == AxisRange.Negative ? Pole.Negative : Pole.Positive;
            return axisContribution == pole;
        }

        internal static ActionElementMap ForKey(int actionId, KeyboardKeyCode key, Pole pole)
            => new ActionElementMap(actionId, ControllerElementType.Button, (int)key, pole, AxisRange.Full);

        internal static ActionElementMap ForMouseAxis(int actionId, int axis)
            => new ActionElementMap(actionId, ControllerElementType.Axis, axis, Pole.Positive, AxisRange.Full);

        internal static ActionElementMap Create(int actionId, ControllerElementType elementType, int elementIdentifierId,
            Pole axisContribution, AxisRange axisRange)
            => new ActionElementMap(actionId, elementType, elementIdentifierId, axisContribution, axisRange);

        /// <summary>Binds this to another key (or button) of the same controller.</summary>
        internal void SetElement(ControllerElementType type, int identifierId)
        {
            elementType = type;
            elementIdentifierId = identifierId;
            axisRange = AxisRange.Full;
        }

        /// <summary>This binding's value this frame, signed by its pole.</summary>
        internal float Value()
        {
            var controllerType = controllerMap.controller.type;
            float raw;
            if (elementType == ControllerElementType.Button)
            {
                raw = InputState.GetControllerButton(controllerType, elementIdentifierId, 0) ? 1f : 0f;
            }
            else
            {
                raw = InputState.GetControllerAxis(controllerType, elementIdentifierId);
                if (axisRange == AxisRange.Positive) raw = raw > 0f ? raw : 0f;
                else if (axisRange == AxisRange.Negative) raw = raw < 0f ? -raw : 0f;
            }
            return axisContribution == Pole.Negative ? -raw : raw;
        }
    }
}
