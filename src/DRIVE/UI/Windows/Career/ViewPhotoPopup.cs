/*
 * Shows one photo with its date as a popup. Flow fills in the image and the text before showing,
 * runs its own event loop until it ends, and then hides. On each opening the content gets a new
 * random tilt and slides in from startPosition, while the background fades from transparent to
 * half opacity. The back button raises a GoBackEvent.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.UI.Core;
using DRIVE.UI.Windows.Career.Elements;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace DRIVE.UI.Windows.Career
{
    public class ViewPhotoPopup : ScreenSingleton<ViewPhotoPopup, VoidC>
    {
        [SerializeField]
        private Button backButton;

        [SerializeField]
        private Image backgroundImage;

        [SerializeField]
        private Image photoImage;

        [SerializeField]
        private TMP_Text dateText;

        [SerializeField]
        private RandomRotationUI contentRotation;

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

        private void Awake()
        {
            Insta.Init(this);
            // Registered once in Awake, so repeated Flow calls do not stack listeners.
            backButton.onClick.AddListener(delegate
            {
                controller.RaiseEvent(new GoBackEvent());
            });
        }

        public async UniTask Flow(string date, Sprite sprite)
        {
            photoImage.sprite = sprite;
            dateText.text = date;
            Show(true);
            EventLoop eventLoop = new EventLoop("View Photo Popup", this);
            InitializeHandlers(eventLoop);
            AnimatePopup();
            await controller.RunLoop(eventLoop);
            Hide(true);
        }

        private void AnimatePopup()
        {
            contentRotation.Rotate();
            photoContainer.localPosition = startPosition;
            // A zero-duration fade sets the alpha to 0 at once, so the fade to 0.5 below starts
            // from transparent each time.
            backgroundImage.DOFade(0f, 0f);
            photoContainer.DOLocalMove(endPosition, moveInDuration).SetEase(easingType);
            backgroundImage.DOFade(0.5f, moveInDuration).SetEase(easingType);
        }
    }
}
