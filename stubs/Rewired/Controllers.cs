// Stand-in for Rewired's controllers: the one keyboard and the one mouse of the machine. Their
// buttons and axes are those the test entry (Rewired.StandIn.InputSimulator) sets, as sampled at
// the start of the frame; no device gives input here.
using Rewired.StandIn;
using UnityEngine;

namespace Rewired
{
    public abstract partial class Controller
    {
        internal Controller(int id, ControllerType type, string name)
        {
            this.id = id;
            this.type = type;
            this.name = name;
        }

        public int id { get; }
        public ControllerType type { get; }
        public string name { get; }
        public string hardwareName => name;

        /// <summary>Whether this controller's button with that index is held this frame.</summary>
        public bool GetButton(int index) => InputState.GetControllerButton(type, index, 0);

        /// <summary>Whether this controller's button with that index went down this frame.</summary>
        public bool GetButtonDown(int index) => InputState.GetControllerButton(type, index, 0)
                                                && !InputState.GetControllerButton(type, index, 1);

        public override string ToString() => name;
    }

    public abstract partial class ControllerWithMap : Controller
    {
        internal ControllerWithMap(int id, ControllerType type, string name) : base(id, type, name) { }
    }

    public abstract partial class ControllerWithAxes : ControllerWithMap
    {
        internal ControllerWithAxes(int id, ControllerType type, string name) : base(id, type, name) { }

        /// <summary>This controller's axis with that index, this frame.</summary>
        public float GetAxis(int index) => InputState.GetControllerAxis(type, index);
    }

    public sealed partial class Keyboard : ControllerWithMap
    {
        internal Keyboard() : base(0, ControllerType.Keyboard, "Keyboard") { }

        /// <summary>The name of a key as a binding shows it ("A", "Left Arrow", "1").</summary>
        internal static string KeyName(KeyboardKeyCode key)
        {
            var text = key.ToString();
            if (text.StartsWith("Alpha")) return text.Substring(5);
            var name = new System.Text.StringBuilder();
            for (var i = 0; i < text.Length; i++)
            {
                if (i > 0 && char.IsUpper(text[i]) && !char.IsUpper(text[i - 1])) name.Append(' ');
                name.Append(text[i]);
            }
            return name.ToString();
        }
    }

    public sealed partial class Mouse : ControllerWithAxes
    {
        internal const int HorizontalAxis = 0;
        internal const int VerticalAxis = 1;
        internal const int WheelAxis = 2;
        internal const int AxisCount = 3;
        internal const int ButtonCount = 3;

        internal Mouse() : base(0, ControllerType.Mouse, "Mouse") { }

        /// <summary>How far the pointer moved this frame, in pixels.</summary>
        public Vector2 screenPositionDelta
            => new Vector2(InputState.GetControllerAxis(ControllerType.Mouse, HorizontalAxis),
                InputState.GetControllerAxis(ControllerType.Mouse, VerticalAxis));

        internal static string AxisName(int axis) => axis switch
        {
            HorizontalAxis => "Mouse Horizontal",
            VerticalAxis => "Mouse Vertical",
            _ => "Mouse Wheel",
        };
    }

    /// <summary>What ReInput.ControllerConnectedEvent / ControllerDisconnectedEvent pass; neither
    /// is raised here, as no controller comes or goes.</summary>
    public partial class ControllerStatusChangedEventArgs
    {
    }
}
