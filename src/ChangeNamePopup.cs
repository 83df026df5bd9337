/*
 * Shows a popup where the player types a new display name: it opens with a slide-in tween and runs
 * an event loop until a go-back event ends it. Flow first resets the input and the message area,
 * then registers handlers, animates, awaits the loop and hides the popup. On confirm, the typed
 * name is compared with the current PlayFab display name from ProfileService. The popup then
 * either closes or sends an update and shows a localized result message.
 */
using DG.Tweening;
using Cysharp.Threading.Tasks;
using DRIVE.UI.Buttons.Core;
using DRIVE.UI.Navigation.Glyphs.Core;
using DRIVE.PlayFab.Services.Profile;
using DRIVE.Utils.Extensions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DRIVE.Utils;
using DRIVE.UI.Core;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.PlayFab.Core;
using UnityEngine.Localization;
using TMPro;


public class ChangeNamePopup : ScreenSingleton<ChangeNamePopup, VoidC>
{
    [SerializeField] 
    private Button backButton;

    [SerializeField] 
    private Button confirmButton;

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
    private TMP_InputField displayNameInputField;

    [SerializeField]
    private TMP_Text placeholderText;

    [SerializeField]
    private RectTransform outputMessageContent;

    [SerializeField]
    private TMP_Text outputMessageText;

    private LocalizedString outputMessageString;

    private void Awake()
    {
        Insta.Init(this);

        backButton.onClick.AddListener(() => controller.RaiseEvent(new GoBackEvent()));
        confirmButton.onClick.AddListener(() => controller.RaiseEvent(new ConfirmEvent()));
    }

    public async UniTask Flow()
    {
        Show();

        placeholderText.text = PFService.Get<ProfileService>().PlayFabDisplayName;
        
        // Collapses the message area to zero height so an earlier result message stays hidden
        // until the confirm handler grows it again.
        outputMessageContent.sizeDelta = new Vector2(outputMessageContent.sizeDelta.x, 0f);
        displayNameInputField.text = "";

        var eventLoop = new EventLoop("Change Name Popup", this);
        InitializeHandlers(eventLoop);

        AnimatePopup();

        await controller.RunLoop(eventLoop);

        Hide();
    }

    protected override void InitializeHandlers(EventLoop eventLoop)
    {
        base.InitializeHandlers(eventLoop);

        eventLoop.AddHandler<ConfirmEvent>(async e =>
        {
            var currentPlayfabDisplayName = PFService.Get<ProfileService>().PlayFabDisplayName;
            var inputValue = displayNameInputField.text;

            // A non-empty entry is copied into the placeholder before the check below, so after a
            // failed update the placeholder shows the typed name rather than the stored one.
            if (inputValue.IsNOTNullOrEmpty())
                placeholderText.text = displayNameInputField.text;

            // Closes without a request when nothing was typed or the name matches the current one,
            // e.g. current "Ann" and input "Ann" enqueues GoBackEvent, while "ann" goes on to the
            // update because Equals is case-sensitive.
            if (inputValue.IsNullOrEmpty() || placeholderText.text.Equals(currentPlayfabDisplayName) || inputValue.Equals(currentPlayfabDisplayName))
            {
                controller.EnqueueEvent(new GoBackEvent());
                return;
            }

            (bool result, string targetMessage) = await PFService.Get<ProfileService>().UpdateDisplayName(displayNameInputField.text);

            // On success the fixed success key is looked up; on failure the message returned by
            // UpdateDisplayName is itself used as the lookup key.
            outputMessageText.text = outputMessageString.GetString(result ? "popup.description.change.name.success" : targetMessage);
            // Grows the message area from 0 to 80 height over a quarter second; the popup stays
            // open so the player can try again or go back.
            outputMessageContent.DOSizeDelta(new Vector2(outputMessageContent.sizeDelta.x, 80f), 0.25f).SetEase(Ease.InOutExpo);
        });
    }

    private void AnimatePopup()
    {
        // Snaps the container to its start position and makes the background fully transparent
        // first, so every opening replays the same slide and fade to half opacity over
        // moveInDuration.
        photoContainer.localPosition = startPosition;
        backgroundImage.DOFade(0f, 0f);

        photoContainer.DOLocalMove(endPosition, moveInDuration).SetEase(easingType);
        backgroundImage.DOFade(0.5f, moveInDuration).SetEase(easingType);
    }

    // EVENTS
    private class ConfirmEvent : IEvent { };
}
