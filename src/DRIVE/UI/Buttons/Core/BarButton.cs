using DRIVE.Utils.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.UI;

namespace DRIVE.UI.Buttons.Core
{
    /// <summary>
    /// A button of the top or bottom bar (the gamepad's south or east button). Each screen points
    /// it at its own action and label; Disable hides it until the next Init.
    /// </summary>
    public class BarButton : MonoBehaviour
    {
        public Button button;

        [SerializeField]
        private TMP_Text label;

        private LocalizedString labelLocalizedString;

        /// <summary>
        /// Replaces the button's action (null leaves it with none) and shows it. The label is a
        /// localisation key, or raw text such as a price ("$1200"), which has no entry and so is
        /// shown as it is.
        /// </summary>
        public void Init(UnityAction action, string text, bool interactable = true)
        {
            gameObject.SetActive(true);

            button.onClick.RemoveAllListeners();
            if (action != null)
            {
                button.onClick.AddListener(action);
            }

            button.interactable = interactable;

            if (label != null)
            {
                label.text = labelLocalizedString.GetString(text);
            }
        }

        /// <summary>
        /// Drops the action and hides the button.
        /// </summary>
        public void Disable()
        {
            button.onClick.RemoveAllListeners();
            gameObject.SetActive(false);
        }
    }
}
