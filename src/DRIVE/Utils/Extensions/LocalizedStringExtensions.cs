using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

namespace DRIVE.Utils.Extensions
{
    public static class LocalizedStringExtensions
    {
        private const string UITextsTable = "UITexts";

        /// <summary>
        /// The text of a key of the UITexts table in the selected language. The callers'
        /// LocalizedString fields are never assigned, so the receiver may be null: the key is
        /// looked up here, not through it.
        /// </summary>
        public static string GetString(this LocalizedString localizedString, string key)
        {
            return LocalizationSettings.StringDatabase.GetLocalizedString(UITextsTable, key);
        }
    }
}
