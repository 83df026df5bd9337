// Part of the Rewired stand-in: what the game's Rewired Input Manager asset would hold. The map
// categories and the actions (ids, names, categories) are those of the game's
// RewiredConstants/RewiredData.cs; the default keyboard keys and mouse bindings are the
// stand-in's choice.
using System.Collections.Generic;
using System.Linq;

namespace Rewired.StandIn
{
    internal static class InputManagerData
    {
        internal const string DefaultLayout = "Default";
        internal const int DefaultLayoutId = 0;

        /// <summary>Map categories by id.</summary>
        internal static readonly IReadOnlyList<(int id, string name)> Categories = new[]
        {
            (0, "Default"),
            (1, "UI"),
            (2, "PhotoMode"),
        };

        internal static readonly IReadOnlyList<InputAction> Actions = new[]
        {
            Axis(1, "Steering", "Default", "Steer + Right", "Steer + Left"),
            Axis(0, "Acceleration", "Default"),
            Axis(21, "Brakes", "Default"),
            Axis(10, "Handbrake", "Default"),
            Button(40, "GearUp", "Default"),
            Button(39, "GearDown", "Default"),
            Button(2, "Car Reset", "Default"),
            Button(3, "Photo Mode", "Default"),
            Button(8, "Slow Motion", "Default"),
            Button(9, "Change Camera", "Default"),
            Button(11, "Pause", "Default"),

            Axis(4, "Navigate Horizontal", "UI"),
            Axis(5, "Navigate Vertical", "UI"),
            Button(16, "Navigate Up", "UI"),
            Button(15, "Navigate Down", "UI"),
            Button(13, "Navigate Left", "UI"),
            Button(19, "Navigate Left Alternate", "UI"),
            Button(14, "Navigate Right", "UI"),
            Button(20, "Navigate Right Alternate", "UI"),
            Button(6, "Submit", "UI"),
            Button(7, "Cancel", "UI"),
            Button(17, "Option 1", "UI"),
            Button(18, "Option 2", "UI"),
            Axis(22, "Rotate Delta Horizontal", "UI"),
            Axis(23, "Rotate Delta Vertical", "UI"),

            Axis(24, "PM-Right Stick X", "PhotoMode"),
            Axis(27, "PM-Right Stick Y", "PhotoMode"),
            Axis(26, "PM-Left Stick X", "PhotoMode"),
            Axis(25, "PM-Left Stick Y", "PhotoMode"),
            Button(28, "PM-Option 1", "PhotoMode"),
            Button(34, "PM-Option 2", "PhotoMode"),
            Button(33, "PM-Submit", "PhotoMode"),
            Button(32, "PM-Cancel", "PhotoMode"),
            Button(31, "PM-DPad Left", "PhotoMode"),
            Button(30, "PM-DPad Right", "PhotoMode"),
            Button(29, "PM-Take Screenshot", "PhotoMode"),
            Button(38, "PM-Left Shoulder 1", "PhotoMode"),
            Button(37, "PM-Left Shoulder 2", "PhotoMode"),
            Button(36, "PM-Right Shoulder 1", "PhotoMode"),
            Button(35, "PM-Right Shoulder 2", "PhotoMode"),
        };

        /// <summary>
        /// The default keyboard map: for each action its key, or its negative and positive keys
        /// for an axis that goes both ways.
        /// </summary>
        private static readonly IReadOnlyList<(string action, KeyboardKeyCode key, Pole pole)> DefaultKeys = new[]
        {
            ("Acceleration", KeyboardKeyCode.W, Pole.Positive),
            ("Steering", KeyboardKeyCode.A, Pole.Negative),
            ("Steering", KeyboardKeyCode.D, Pole.Positive),
            ("Brakes", KeyboardKeyCode.S, Pole.Positive),
            ("Handbrake", KeyboardKeyCode.Space, Pole.Positive),
            ("GearUp", KeyboardKeyCode.E, Pole.Positive),
            ("GearDown", KeyboardKeyCode.Q, Pole.Positive),
            ("Car Reset", KeyboardKeyCode.R, Pole.Positive),
            ("Photo Mode", KeyboardKeyCode.P, Pole.Positive),
            ("Slow Motion", KeyboardKeyCode.T, Pole.Positive),
            ("Change Camera", KeyboardKeyCode.C, Pole.Positive),
            ("Pause", KeyboardKeyCode.Escape, Pole.Positive),

            ("Navigate Horizontal", KeyboardKeyCode.LeftArrow, Pole.Negative),
            ("Navigate Horizontal", KeyboardKeyCode.RightArrow, Pole.Positive),
            ("Navigate Vertical", KeyboardKeyCode.DownArrow, Pole.Negative),
            ("Navigate Vertical", KeyboardKeyCode.UpArrow, Pole.Positive),
            ("Navigate Up", KeyboardKeyCode.W, Pole.Positive),
            ("Navigate Down", KeyboardKeyCode.S, Pole.Positive),
            ("Navigate Left", KeyboardKeyCode.A, Pole.Positive),
            ("Navigate Left Alternate", KeyboardKeyCode.Q, Pole.Positive),
            ("Navigate Right", KeyboardKeyCode.D, Pole.Positive),
            ("Navigate Right Alternate", KeyboardKeyCode.E, Pole.Positive),
            ("Submit", KeyboardKeyCode.Return, Pole.Positive),
            ("Cancel", KeyboardKeyCode.Escape, Pole.Positive),
            ("Option 1", KeyboardKeyCode.F, Pole.Positive),
            ("Option 2", KeyboardKeyCode.G, Pole.Positive),
            ("Rotate Delta Horizontal", KeyboardKeyCode.J, Pole.Negative),
            ("Rotate Delta Horizontal", KeyboardKeyCode.L, Pole.Positive),
            ("Rotate Delta Vertical", KeyboardKeyCode.K, Pole.Negative),
            ("Rotate Delta Vertical", KeyboardKeyCode.I, Pole.Positive),

            ("PM-Right Stick X", KeyboardKeyCode.LeftArrow, Pole.Negative),
            ("PM-Right Stick X", KeyboardKeyCode.RightArrow, Pole.Positive),
            ("PM-Right Stick Y", KeyboardKeyCode.DownArrow, Pole.Negative),
            ("PM-Right Stick Y", KeyboardKeyCode.UpArrow, Pole.Positive),
            ("PM-Left Stick X", KeyboardKeyCode.A, Pole.Negative),
            ("PM-Left Stick X", KeyboardKeyCode.D, Pole.Positive),
            ("PM-Left Stick Y", KeyboardKeyCode.S, Pole.Negative),
            ("PM-Left Stick Y", KeyboardKeyCode.W, Pole.Positive),
            ("PM-Option 1", KeyboardKeyCode.F, Pole.Positive),
            ("PM-Option 2", KeyboardKeyCode.G, Pole.Positive),
            ("PM-Submit", KeyboardKeyCode.Return, Pole.Positive),
            ("PM-Cancel", KeyboardKeyCode.Escape, Pole.Positive),
            ("PM-DPad Left", KeyboardKeyCode.Alpha1, Pole.Positive),
            ("PM-DPad Right", KeyboardKeyCode.Alpha2, Pole.Positive),
            ("PM-Take Screenshot", KeyboardKeyCode.Space, Pole.Positive),
            ("PM-Left Shoulder 1", KeyboardKeyCode.Q, Pole.Positive),
            ("PM-Left Shoulder 2", KeyboardKeyCode.Z, Pole.Positive),
            ("PM-Right Shoulder 1", KeyboardKeyCode.E, Pole.Positive),
            ("PM-Right Shoulder 2", KeyboardKeyCode.C, Pole.Positive),
        };

        /// <summary>The default mouse map: the mouse's horizontal and vertical movement turn the
        /// view in the menus.</summary>
        private static readonly IReadOnlyList<(string action, int axis)> DefaultMouseAxes = new[]
        {
            ("Rotate Delta Horizontal", Mouse.HorizontalAxis),
            ("Rotate Delta Vertical", Mouse.VerticalAxis),
        };

        internal static InputAction GetAction(int id) => Actions.FirstOrDefault(a => a.id == id);

        internal static InputAction GetAction(string name) => Actions.FirstOrDefault(a => a.name == name);

        internal static int CategoryId(string name)
        {
            foreach (var (id, categoryName) in Categories)
            {
                if (categoryName == name) return id;
            }
            return -1;
        }

        internal static string CategoryName(int id) => Categories.FirstOrDefault(c => c.id == id).name;

        /// <summary>New default maps for this controller, one per category, enabled.</summary>
        internal static List<ControllerMap> CreateDefaultMaps(Controller controller)
        {
            var maps = new List<ControllerMap>();
            foreach (var (categoryId, categoryName) in Categories)
            {
                var map = new ControllerMap(controller, categoryId, DefaultLayoutId);
                if (controller.type == ControllerType.Keyboard)
                {
                    foreach (var (actionName, key, pole) in DefaultKeys)
                    {
                        var action = GetAction(actionName);
                        if (action.categoryName != categoryName) continue;
                        map.Add(ActionElementMap.ForKey(action.id, key, pole));
                    }
                }
                else if (controller.type == ControllerType.Mouse)
                {
                    foreach (var (actionName, axis) in DefaultMouseAxes)
                    {
                        var action = GetAction(actionName);
                        if (action.categoryName != categoryName) continue;
                        map.Add(ActionElementMap.ForMouseAxis(action.id, axis));
                    }
                }
                maps.Add(map);
            }
            return maps;
        }

        private static InputAction Axis(int id, string name, string category, string positive = "", string negative = "")
            => new InputAction(id, name, category, InputActionType.Axis, positive, negative);

        private static InputAction Button(int id, string name, string category)
            => new InputAction(id, name, category, InputActionType.Button);
    }
}
