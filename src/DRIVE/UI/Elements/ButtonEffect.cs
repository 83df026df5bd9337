/*
 * Shows or hides highlight objects as the button gains or loses focus, through either navigation
 * selection or pointer hover. When alwaysActive is false, it also turns
 * GamepadButton.invokeActions on while highlighted and off otherwise. Selecting and pointer enter
 * run the same steps, as do deselecting and pointer exit. Disabling runs the deselect path so
 * highlights are switched off.
 */
using System.Collections.Generic;
using DRIVE.Managers;
using DRIVE.UI.Navigation;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DRIVE.UI.Elements
{
    public class ButtonEffect : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler
    {
        private GamepadButton gamepadButton;

        /// <summary>
        /// When this is true, which is the default, this component never changes invokeActions.
        /// </summary>
        [SerializeField] public bool alwaysActive = true;
        [SerializeField] private List<GameObject> activateOnSelection;
        /// <summary>
        /// The two lists are independent. An object only in activateOnSelection is never hidden
        /// here, and one only in this list is never shown.
        /// </summary>
        [SerializeField] private List<GameObject> deactivateOnSelection;

        private void Awake()
        {
            // GamepadButton is optional. Every use checks it with Unity's implicit bool, so a
            // missing component is skipped.
            gamepadButton = GetComponent<GamepadButton>();
        }

        public void OnSelect(BaseEventData eventData)
        {
            foreach (var elem in activateOnSelection)
            {
                if (!elem.activeSelf)
                {
                    elem.SetActive(true);
                }
            }

            if (!alwaysActive)
            {
                if (gamepadButton)
                {
                    gamepadButton.invokeActions = true;
                }
            }
        }

        public void OnDeselect(BaseEventData eventData)
        {
            foreach (var elem in deactivateOnSelection)
            {
               elem.SetActive(false);
            }

            if (!alwaysActive)
            {
                if (gamepadButton)
                {
                    gamepadButton.invokeActions = false;
                }
            }
        }

        private void OnDisable()
        {
            // Passing null works because OnDeselect never reads eventData.
            OnDeselect(null);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            foreach (var elem in activateOnSelection)
            {
                if (!elem.activeSelf)
                {
                    elem.SetActive(true);
                }
            }

            if (!alwaysActive)
            {
                if (gamepadButton)
                {
                    gamepadButton.invokeActions = true;
                }
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // If the pointer leaves while this object is still the EventSystem's selection, the
            // Button's own deselect handling runs. The EventSystem's selected object itself is
            // left unchanged.
            if (gameObject == EventSystem.current.currentSelectedGameObject)
            {
                Button button = GetComponent<Button>();
                if (button != null)
                {
                    button.OnDeselect(eventData);
                }
            }

            foreach (var elem in deactivateOnSelection)
            {
                elem.SetActive(false);
            }

            if (!alwaysActive)
            {
                if (gamepadButton)
                {
                    gamepadButton.invokeActions = false;
                }
            }
        }
    }
}
