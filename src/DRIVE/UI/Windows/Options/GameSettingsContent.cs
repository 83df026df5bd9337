/*
 * Options page for language, subtitles, steering sensitivity, ghost replay, follow camera,
 * cinematic mode, transmission, display name, progress reset and renaming. Each Update method
 * saves its setting to PlayerPrefs and, when the matching gameplay object exists in the scene,
 * applies it at once; otherwise the value is only stored. Show wires the button and slider
 * handlers, builds the language options and then calls Load, which positions every slider from
 * saved values. Locale changes arrive through a static LocalizationSettings event, which
 * InitializeLocales subscribes to, UpdateLanguage suspends and OnDestroy removes.
 */
using DRIVE.Metagame.Core;
using DRIVE.PhotoMode.Utils;
using static DRIVE.PhotoMode.Utils.TextSlider;
using DRIVE.Rally.Camera;
using DRIVE.Rally.Input;
using DRIVE.Rally.Managers;
using DRIVE.UI.Navigation.Glyphs.Core;
using DRIVE.UI.Windows.Gameplay;
using DRIVE.Utils;
using DRIVE.Utils.Extensions;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.Localization.Metadata;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

namespace DRIVE.UI.Windows.Options
{
    public class GameSettingsContent : SettingsContent
    {
        [SerializeField]
        private Navigation.GamepadButton resetProgressButton;

        [SerializeField]
        private Navigation.GamepadButton changeNameButton;

        [SerializeField]
        private OptionSlider languageSlider;
        [SerializeField]
        private OptionSlider subtitlesSlider;
        [SerializeField]
        private OptionValueSlider sensitivitySlider;
        [SerializeField]
        private OptionSlider ghostSlider;
        [SerializeField]
        private OptionSlider followCamSlider;
        [SerializeField]
        private OptionSlider cinematicModeSlider;
        [SerializeField]
        private OptionSlider transmissionSlider;

        [SerializeField]
        private TMP_Text displayNameText;
        

        public override void Show()
        {
            base.Show();
            Insta.Init(this);

            // While a GameplayManager is in the scene, the reset button is hidden and has no
            // handlers.
            if(FindFirstObjectByType<GameplayManager>())
            {
                resetProgressButton.gameObject.SetActive(false);
                resetProgressButton.Button.onClick.RemoveAllListeners();
            }
            else
            {
                resetProgressButton.gameObject.SetActive(true);
                resetProgressButton.Button.onClick.RemoveAllListeners();
                resetProgressButton.Button.onClick.AddListener(() =>
                {
                    controller.RaiseEvent(new OptionsWindow.ResetProgressEvent());
                });
            }

            // Listeners are cleared before adding, so repeated Show calls keep one handler per
            // button.
            changeNameButton.Button.onClick.RemoveAllListeners();
            changeNameButton.Button.onClick.AddListener(() =>
            {
                controller.RaiseEvent(new OptionsWindow.ShowChangeNamePopupEvent());
            });


            sensitivitySlider.RemoveAllListeners();
            sensitivitySlider.AddListener(UpdateSensitivity);

            // The language options must exist before Load sets the language slider's position.
            InitializeLocales();
            Load();
        }

        public override void Load()
        {
            var selectedLocale = LocalizationSettings.SelectedLocale;
            // Position of the active locale in the available list; it is the language default when
            // nothing is saved, and -1 if the locale isn't listed.
            var index = LocalizationSettings.AvailableLocales.Locales.IndexOf(selectedLocale);
            // Defaults when nothing is saved: subtitles and ghost are on (1); follow camera,
            // cinematic mode and transmission are off (0).
            var savedIndex = PlayerPrefs.GetInt("settings:subtitles", 1);

            subtitlesSlider.Init(savedIndex);

            savedIndex = PlayerPrefs.GetInt("settings:ghostReplay", 1);

            ghostSlider.Init(savedIndex);

            savedIndex = PlayerPrefs.GetInt("settings:followCamType", 0);

            followCamSlider.Init(savedIndex);

            savedIndex = PlayerPrefs.GetInt("settings:cinematicMode", 0);

            cinematicModeSlider.Init(savedIndex);

            savedIndex = PlayerPrefs.GetInt("settings:carTransmission", 0);

            transmissionSlider.Init(savedIndex);

            // Sensitivity is stored as a multiplier and shown ten times larger, so 1.0 appears as
            // 10; UpdateSensitivity divides it back.
            float savedSensitivity = PlayerPrefs.GetFloat("settings:steerSensitivity", 1f);
            savedSensitivity *= 10;
            sensitivitySlider.Init(savedSensitivity);

            savedIndex = PlayerPrefs.GetInt("settings:language", index);


            languageSlider.Init(savedIndex);


            UpdateDisplayName();
        }

        public override void Init()
        {

        }

        /// <summary>
        /// The locale event is static, so the handler is removed here when this object is
        /// destroyed.
        /// </summary>
        private void OnDestroy()
        {
            LocalizationSettings.SelectedLocaleChanged -= LocaleChanged;
        }

        public void UpdateDisplayName()
        {

            displayNameText.text = PlayFab.Core.PFService.Get<PlayFab.Services.Profile.ProfileService>().PlayFabDisplayName;

        }
        public override Selectable GetSelectableElement()
        {
            return languageSlider.slider;
        }





        #region

        [InstaBind]
        private Controller controller;


        #endregion

        private void DeletePlayerPrefs()
        {
            Debug.LogError("Resetting progress");
            PlayerPrefs.DeleteAll();
        }

        private void InitializeLocales()
        {
            // Any earlier subscription is removed first, so repeated showings keep a single
            // handler.
            LocalizationSettings.SelectedLocaleChanged -= LocaleChanged;
            LocalizationSettings.SelectedLocaleChanged += LocaleChanged;

            var locales = LocalizationSettings.AvailableLocales.Locales;
            var options = new List<Option>();
            var selectedLocale = LocalizationSettings.SelectedLocale;

            foreach (var locale in locales)
            {
                var comments = locale.Metadata.GetMetadatas<Comment>();
                var comment = comments?.FirstOrDefault()?.CommentText;


                // A locale's first Comment metadata text serves as its display name; without one,
                // the locale's asset name is used.
                var localeName = comment.IsNullOrEmpty() ? locale.name : comment;

                var targetLocale = locale;
                Option option = new Option()
                {
                    optionTitle = localeName,
                    optionEvent = new UnityEngine.Events.UnityEvent()
                };

                option.optionEvent.AddListener(() => UpdateLanguage(targetLocale));

                options.Add(option);
            }

            languageSlider.options = options.ToArray();
            languageSlider.slider.maxValue = options.Count - 1;
            // Points the slider at the active locale; the value is -1 if that locale isn't listed.
            languageSlider.slider.value = locales.IndexOf(selectedLocale);
        }

        public void UpdateSensitivity(float value)
        {
            // Converts back from the slider scale: 15 becomes 1.5 before it is saved and applied.
            value = value * 0.1f;

            PlayerPrefs.SetFloat("settings:steerSensitivity", value);
            var gameplayInputManager = UnityEngine.Object.FindFirstObjectByType<GameplayInputManager>();

            if (gameplayInputManager)
                gameplayInputManager.SetSensitivity(value);
        }

        public void UpdateLanguage(Locale locale)
        {
            // The handler is removed around the change, so LocaleChanged does not run for this
            // page's own selection.
            LocalizationSettings.SelectedLocaleChanged -= LocaleChanged;

            LocalizationSettings.SelectedLocale = locale;

            LocalizationSettings.SelectedLocaleChanged += LocaleChanged;

            var index = LocalizationSettings.AvailableLocales.Locales.IndexOf(locale);

            // The index is saved only when the locale is in the available list.
            if (index >= 0)
                PlayerPrefs.SetInt("settings:language", index);

            // Each slider re-runs UpdateOption with its current value, so it shows its current
            // option again after the language change.
            ghostSlider.UpdateOption(ghostSlider.slider.value);
            followCamSlider.UpdateOption(followCamSlider.slider.value);
            cinematicModeSlider.UpdateOption(cinematicModeSlider.slider.value);
            transmissionSlider.UpdateOption(transmissionSlider.slider.value);
            subtitlesSlider.UpdateOption(subtitlesSlider.slider.value);
            sensitivitySlider.UpdateOption(sensitivitySlider.slider.value);
        }

        public void UpdateSubtitles(bool active)
        {
            PlayerPrefs.SetInt("settings:subtitles", active ? 1 : 0);
            var gameplayWindow = FindFirstObjectByType<GameplayWindow>();

            if (gameplayWindow)
                gameplayWindow.ToggleSubtitles(active);
        }

        public void UpdateGhost(bool active)
        {
            PlayerPrefs.SetInt("settings:ghostReplay", active ? 1 : 0);
            var gameplayManager = FindFirstObjectByType<GameplayManager>();

            if (gameplayManager)
                gameplayManager.ToggleGhost(active);
        }

        public void UpdateFollowCam(bool active)
        {
            PlayerPrefs.SetInt("settings:followCamType", active ? 1 : 0);
            var cameraCarFollower = FindFirstObjectByType<CameraCarFollower>();


            if (cameraCarFollower)
                cameraCarFollower.ChangeCameraType(active);
        }

        public void UpdateCinematicMode(bool active)
        {
            PlayerPrefs.SetInt("settings:cinematicMode", active ? 1 : 0);
            // Cinematic mode is applied through the GameplayWindow, not through the
            // GameplayManager.
            var gameplayManager = FindFirstObjectByType<GameplayWindow>();

            if (gameplayManager)
                gameplayManager.ToggleCinematic(active);
        }


        public void UpdateTransmission(bool active)
        {
            // A stored 1 means the automatic gearbox is off, so the live car receives the inverse
            // value.
            PlayerPrefs.SetInt("settings:carTransmission", active ? 1 : 0);
            var gameplayManager = FindFirstObjectByType<GameplayManager>();

            if (gameplayManager)
                gameplayManager.CurrentCarController.SetAutoGearbox(!active);
        }

        /// <summary>
        /// Copies locale changes made elsewhere onto the language slider; a locale that isn't
        /// listed gives -1.
        /// </summary>
        private void LocaleChanged(Locale locale)
        {
            var index = LocalizationSettings.AvailableLocales.Locales.IndexOf(locale);

            languageSlider.slider.value = index;

            languageSlider.UpdateOption(index);
        }
    }
}
