/*
 * Shows a first-run welcome popup with a language selector, at most once unless forced, and
 * records in PlayerPrefs that it was shown. Flow fills the language slider from the available
 * locales, focuses it, animates the popup in and runs an event loop that the continue button
 * cancels. Picking a slider option sets the selected locale and stores its index; a locale change
 * made elsewhere moves the slider to match. While the popup is open, a controller-change
 * subscription reselects the slider for non-mouse input.
 */
using DG.Tweening;
using Cysharp.Threading.Tasks;
using DRIVE.PhotoMode.Utils;
using DRIVE.UI.Buttons.Core;
using DRIVE.UI.Navigation.Glyphs.Core;
using DRIVE.UI.Navigation.Glyphs.Core.Enums;
using DRIVE.UI.Windows.Options;
using DRIVE.Utils.Extensions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.Localization.Metadata;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;
using DRIVE.Managers;
using DRIVE.Utils;
using DRIVE.UI.Core;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;


public class WelcomePopup : ScreenSingleton<WelcomePopup, VoidC>
{
    [SerializeField] 
    private Button backButton;

    [SerializeField] 
    private Image backgroundImage;

    [SerializeField] 
    private RectTransform photoContainer;

    [SerializeField] 
    private Vector3 startPosition;

    [SerializeField] 
    private Vector3 endPosition;

    [SerializeField] 
    private float moveInDuration;

    [SerializeField] 
    private Ease easingType;

    [SerializeField]
    private OptionSlider languageSlider;

    private LocalizedString outputMessageString;
    private LocalizedString titleString;
    private LocalizedString descriptionString;

    private void Awake()
    {
        Insta.Init(this);

        backButton.onClick.AddListener(() => controller.RaiseEvent(new ContinueEvent()));
    }

    public async UniTask Flow(bool forced = false)
    {
        // The shown flag is set before the popup opens, so leaving mid-popup still counts as
        // shown; forced skips the flag check.
        if (PlayerPrefs.GetInt("welcome.popup.shown", 0) == 0 || forced)
        {
            RewiredGlyphManager.ControllerChanged += SetSelectableElement;

            PlayerPrefs.SetInt("welcome.popup.shown", 1);

            Show();

            InitializeLocales();

            Locale currentLocale = LocalizationSettings.SelectedLocale;

            int currentIndex = LocalizationSettings.AvailableLocales.Locales.IndexOf(currentLocale);
            // InitializeLocales has already moved the slider to the current locale; a stored index
            // takes precedence here, e.g. current locale at 2 with stored 0 passes 0 to Init.
            int targetIndex = PlayerPrefs.GetInt("settings:language", currentIndex);

            languageSlider.Init(targetIndex);

            var eventLoop = new EventLoop("Welcome Popup", this);
            InitializeHandlers(eventLoop);

            AnimatePopup();

            // Gives the slider focus so a controller can change the language without first
            // navigating to it.
            EventSystem.current.SetSelectedGameObject(languageSlider.gameObject);

            await controller.RunLoop(eventLoop);

            Hide();

            // Unsubscribed after hiding so later controller changes no longer reselect the slider.
            RewiredGlyphManager.ControllerChanged -= SetSelectableElement;
        }
    }

    protected override void InitializeHandlers(EventLoop eventLoop)
    {
        base.InitializeHandlers(eventLoop);

        eventLoop.AddHandler<ContinueEvent>(async e =>
        {
            // Cancelling the loop lets the awaited RunLoop in Flow finish, after which Flow hides
            // the popup.
            controller.CancelLoop(eventLoop);
        });
    }

    private void SetSelectableElement()
    {
        HardwareDefinition lastController = MonoBehaviourSingleton<RewiredGlyphManager>.Get.GetLastActiveController();

        // Mouse or undefined input leaves the selection alone; any other controller gets the
        // slider selected again.
        if (lastController == HardwareDefinition.Undefined || lastController == HardwareDefinition.Mouse)
            return;
        
        EventSystem.current.SetSelectedGameObject(languageSlider.gameObject);
    }

    private void InitializeLocales()
    {
        LocalizationSettings.SelectedLocaleChanged += LocaleChanged;

        var availableLocales = LocalizationSettings.AvailableLocales.Locales;
        List<TextSlider.Option> languageOptions = new List<TextSlider.Option>();
        Locale currentLocale = LocalizationSettings.SelectedLocale;

        foreach (Locale locale in availableLocales)
        {
            // The display name comes from the locale's first Comment metadata when present and
            // non-empty, otherwise from the locale asset's name.
            string commentText = locale.Metadata.GetMetadatas<Comment>()?.FirstOrDefault()?.CommentText;
            string localeName = commentText.IsNullOrEmpty() ? locale.name : commentText;

            // Copied into a local so each option's listener captures its own locale.
            var targetLocale = locale;

            TextSlider.Option option = new TextSlider.Option
            {
                optionTitle = localeName,
                optionEvent = new UnityEvent()
            };

            option.optionEvent.AddListener(() => UpdateLanguage(targetLocale));

            languageOptions.Add(option);
        }

        languageSlider.options = languageOptions.ToArray();
        // The range runs from 0 to count minus 1, so slider values match locale indices, e.g.
        // three locales give maxValue 2.
        languageSlider.slider.maxValue = languageOptions.Count - 1;
        languageSlider.slider.value = availableLocales.IndexOf(currentLocale);
        languageSlider.UpdateOption(availableLocales.IndexOf(currentLocale));
    }

    public void UpdateLanguage(Locale locale)
    {
        // Unsubscribes around the assignment so this change does not call LocaleChanged back onto
        // the slider that triggered it.
        LocalizationSettings.SelectedLocaleChanged -= LocaleChanged;

        LocalizationSettings.SelectedLocale = locale;

        LocalizationSettings.SelectedLocaleChanged += LocaleChanged;

        var index = LocalizationSettings.AvailableLocales.Locales.IndexOf(locale);

        // A locale not in the list gives -1 and is not stored.
        if (index >= 0)
            PlayerPrefs.SetInt("settings:language", index);
    }

    private void LocaleChanged(Locale locale)
    {
        // Moves the slider and its shown option to the locale's index when the locale is changed
        // from outside this popup.
        int index = LocalizationSettings.AvailableLocales.Locales.IndexOf(locale);
        languageSlider.slider.value = index;
        languageSlider.UpdateOption(index);
    }

    private void AnimatePopup()
    {
        photoContainer.localPosition = startPosition;
        backgroundImage.DOFade(0f, 0f);

        photoContainer.DOLocalMove(endPosition, moveInDuration).SetEase(easingType);
        backgroundImage.DOFade(0.5f, moveInDuration).SetEase(easingType);
    }

    // EVENTS
    private class ContinueEvent : IEvent { };
}
