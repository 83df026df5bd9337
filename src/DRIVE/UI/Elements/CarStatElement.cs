/*
 * Sets a stat row's localized name and its value text, either formatted from a number or given
 * directly.
 */
using DRIVE.Utils.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;

namespace DRIVE.UI.Elements {
    public class CarStatElement : MonoBehaviour
    {
        [SerializeField] private TMP_Text statNameText;
        [SerializeField] private TMP_Text statValueText;

        private LocalizedString localizedString;

        public void UpdateElement(string localizationKey, float statValue, string format = "") {
            statNameText.text = localizedString.GetString(localizationKey);
            // With the default empty format the value text is empty; "{0} HP" with 120 gives "120
            // HP".
            statValueText.text = string.Format(format, statValue);
        }

        public void UpdateElement(string localizationKey, string textValue) {
            statNameText.text = localizedString.GetString(localizationKey);
            statValueText.text = textValue ?? "";
        }

        public void UpdateElement(string value)
        {
            // Updates only the value and leaves the name unchanged.
            statValueText.text = value ?? "";
        }
    }
}
