/*
 * Shows a message popup whose title and description are either looked up as localized keys or used
 * verbatim, with an optional submit button. Flow sets the text, rewires the submit button, runs an
 * event loop until it ends, then hides. The close button raises a GoBackEvent.
 */
using System;
using Cysharp.Threading.Tasks;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.UI.Core;
using DRIVE.Utils.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.UI;

namespace DRIVE.UI.Popups {
    public class GenericPopup : ScreenSingleton<GenericPopup, VoidC> {
        [SerializeField] private Button closeButton;
        [SerializeField] private Button submitButton;
        [SerializeField] private TMP_Text titleText;
        [SerializeField] private TMP_Text descriptionText;

        private LocalizedString titleString;
        private LocalizedString descriptionString;


        private void Awake() {
            Insta.Init(this);
            InitializeButtons();
        }
        

        #region BUTTONS


        private void InitializeButtons() {
            closeButton.onClick.AddListener(() => controller.RaiseEvent(new GoBackEvent()));
        }


        #endregion


        /// <summary>
        /// With localize false, titleKey and descriptionKey are shown as literal text.
        /// </summary>
        public async UniTask Flow(string titleKey, string descriptionKey, Action onSubmit, bool localize = true) {
            Show();

            if (localize) {
                titleText.text = titleString.GetString(titleKey);
                descriptionText.text = descriptionString.GetString(descriptionKey);
            } else {
                titleText.text = titleKey;
                descriptionText.text = descriptionKey;
            }
            
            // Clears callbacks from earlier Flow calls so an old onSubmit cannot fire again.
            submitButton.onClick.RemoveAllListeners();

            if (onSubmit != null) {
                submitButton.gameObject.SetActive(true);
                // The callback runs directly on click, outside the event loop.
                submitButton.onClick.AddListener(onSubmit.Invoke);
            } else {
                // A null onSubmit hides the button entirely.
                submitButton.gameObject.SetActive(false);
            }
            
            
            // START EVENT LOOP
            var eventLoop = new EventLoop("Generic Popup", this);
            InitializeHandlers(eventLoop);
            await controller.RunLoop(eventLoop);

            Hide();
        }
    }
}
