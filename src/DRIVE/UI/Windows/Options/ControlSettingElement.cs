/*
 * A button row in the controls list that shows one input action and the controller element bound
 * to it. Setup resolves the action and its axis range, looks for the bound element in player 0's
 * "Default" map for the given controller, and sets the localized label. Init then refreshes the
 * glyph and installs a single click handler, and Clear blanks the label.
 */
using DRIVE.Metagame.Core;
using DRIVE.UI.Navigation;
using DRIVE.UI.Windows.Options.Remapping;
using DRIVE.Utils.Extensions;
using Rewired;
using Controller = Rewired.Controller;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;

namespace DRIVE.UI.Windows.Options
{
    public class ControlSettingElement : GamepadButton
    {
        [SerializeField] TMP_Text actionName;

        /// <summary>
        /// The binding chosen by Setup. Its id is also kept in actionElementMapId, which stays -1
        /// when no binding passes the field filter.
        /// </summary>
        public ActionElementMap actionElementMap;
        public InputAction action;
        public int actionElementMapId;

        private LocalizedString actionNameString;


        public void Setup(MapDefinition mapDefinition, Controller controller)
        {
            // Store the action
            this.inputActionName = mapDefinition.action;
            action = ReInput.mapping.GetAction(mapDefinition.action);
            this.axisRange = mapDefinition.actionRange;


            // Only player 0 and the "Default" category and layout are searched, so bindings held
            // in other maps are not shown.
            ControllerMap map = ReInput.players.GetPlayer(0).controllers.maps.GetMap(controller.type, controller.id, "Default", "Default");

            // Get an ActionElementMap for the action

            actionElementMapId = -1;

            map.GetElementMapsWithAction(action.id);


            // Get the ActionElementMaps that map this action

            foreach (ActionElementMap elementMap in map.ElementMapsWithAction(action.id))
            {
                // Use the first one that is for the specified axis range
                // and is an Element type that can be mapped in a Map Input field
                if (elementMap.ShowInField(axisRange))
                {
                    // The GameObject takes the bound element's identifier name.
                    base.name = elementMap.elementIdentifierName;
                    actionElementMapId = elementMap.id;
                    actionElementMap = elementMap;

                    break;
                }
            }


            string actionDescriptiveName = string.Empty;

            // Picks the label for the half of the axis this row stands for. When the side-specific
            // name is empty, the action's general name is used instead.
            switch (axisRange)
            {
                case AxisRange.Positive:
                    actionDescriptiveName = !string.IsNullOrEmpty(action.positiveDescriptiveName) ? action.positiveDescriptiveName : action.descriptiveName;
                    break;

                case AxisRange.Negative:
                    actionDescriptiveName = !string.IsNullOrEmpty(action.negativeDescriptiveName) ? action.negativeDescriptiveName : action.descriptiveName;
                    break;

                default:
                    actionDescriptiveName = action.descriptiveName;
                    break;
            }

            var hint = actionDescriptiveName;
            // Removes the first "+" together with the character before it. Example: "Brake +
            // Reverse" has "+" at index 6, so two characters from index 5 go, giving "Brake
            // Reverse". Any later "+" signs stay.
            if (hint.Contains("+"))
            {
                int plusIndex = hint.IndexOf("+", System.StringComparison.Ordinal) - 1;

                hint = hint.Remove(plusIndex, 2);
            }

            // Set Action Name
            actionName.text = actionNameString.GetString("settings.option." + hint.ToLower().RemoveSpaces());

            actionId = action.id;
        }

        /// <summary>
        /// This override is empty, so the base class's per-frame Update does not run for this
        /// element.
        /// </summary>
        protected override void Update()
        {

        }

        /// <summary>
        /// Replaces every click listener, so calling Init again never stacks handlers.
        /// </summary>
        public void Init(UnityAction onClickAction, Controller controller)
        {
            UpdateGlyph(controller);

            Button.onClick.RemoveAllListeners();
            Button.onClick.AddListener(onClickAction);
        }

        public void RemoveAllListeners()
        {
            Button.onClick.RemoveAllListeners();
        }

        public void Clear()
        {
            actionName.text= string.Empty;
        }
    }
}
