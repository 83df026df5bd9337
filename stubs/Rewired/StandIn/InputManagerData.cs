// Part of the Rewired stand-in: what the game's Rewired Input Manager holds, its map categories,
// its actions (ids, names, categories, as the game's RewiredConstants/RewiredData.cs lists them)
// and its default keyboard and mouse maps. It is the game's asset, so it is content
// (content/Rewired/InputManager.json), read as this run's content holds it; without it there
// are no actions.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;

namespace Rewired.StandIn
{
    internal static class InputManagerData
    {
        internal const string DefaultLayout = "Default";
        internal const int DefaultLayoutId = 0;

        private const string ContentKey = "Rewired/InputManager";

        /// <summary>The input manager's data as content holds it.</summary>
        internal sealed class Asset : ScriptableObject
        {
            public List<Category> categories = new List<Category>();
            public List<ActionData> actions = new List<ActionData>();
            public List<KeyBinding> keyboardMap = new List<KeyBinding>();
            public List<MouseBinding> mouseMap = new List<MouseBinding>();

            private List<InputAction> inputActions;

            internal IReadOnlyList<InputAction> InputActions => inputActions ??= actions
                .Select(a => new InputAction(a.id, a.name, a.category, a.type, a.positiveName, a.negativeName)).ToList();
        }

        [Serializable]
        internal sealed class Category
        {
            public int id;
            public string name;
        }

        [Serializable]
        internal sealed class ActionData
        {
            public int id;
            public string name;
            public string category;
            public InputActionType type;
            public string positiveName = "";
            public string negativeName = "";
        }

        /// <summary>A key of the default keyboard map; an axis that goes both ways has a key for each
        /// pole.</summary>
        [Serializable]
        internal sealed class KeyBinding
        {
            public string action;
            public KeyboardKeyCode key;
            public Pole pole;
        }

        /// <summary>An axis of the default mouse map (Mouse.HorizontalAxis, Mouse.VerticalAxis).</summary>
        [Serializable]
        internal sealed class MouseBinding
        {
            public string action;
            public int axis;
        }

        private static Asset empty;

        private static Asset Data => (Asset)ContentDatabase.LoadOrPlaceholder(ContentKey, typeof(Asset))
                                     ?? (empty ??= ScriptableObject.CreateInstance<Asset>());

        internal static IReadOnlyList<InputAction> Actions => Data.InputActions;

        internal static InputAction GetAction(int id) => Actions.FirstOrDefault(a => a.id == id);

        internal static InputAction GetAction(string name) => Actions.FirstOrDefault(a => a.name == name);

        internal static int CategoryId(string name) => Data.categories.FirstOrDefault(c => c.name == name)?.id ?? -1;

        internal static string CategoryName(int id) => Data.categories.FirstOrDefault(c => c.id == id)?.name;

        /// <summary>New default maps for this controller, one per category, enabled.</summary>
        internal static List<ControllerMap> CreateDefaultMaps(Controller controller)
        {
            var data = Data;
            var maps = new List<ControllerMap>();
            foreach (var category in data.categories)
            {
                var map = new ControllerMap(controller, category.id, DefaultLayoutId);
                if (controller.type == ControllerType.Keyboard)
                {
                    foreach (var binding in data.keyboardMap)
                    {
                        var action = GetAction(binding.action);
                        if (action.categoryName != category.name) continue;
                        map.Add(ActionElementMap.ForKey(action.id, binding.key, binding.pole));
                    }
                }
                else if (controller.type == ControllerType.Mouse)
                {
                    foreach (var binding in data.mouseMap)
                    {
                        var action = GetAction(binding.action);
                        if (action.categoryName != category.name) continue;
                        map.Add(ActionElementMap.ForMouseAxis(action.id, binding.axis));
                    }
                }
                maps.Add(map);
            }
            return maps;
        }
    }
}
