/*
 * Shows a one-time popup asking the player to wishlist the game. A PlayerPrefs flag records that
 * it was shown, so later Flow calls return at once. The wishlist button opens a store page in the
 * browser and ends the controller's latest loop. The back button is hidden at first and is wired
 * up and shown only after five seconds of unscaled time, after which the navigation bar layout is
 * rebuilt.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using System;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.UI.Core;
using UnityEngine;
using UnityEngine.UI;
namespace DRIVE.UI.Windows.Career
{
    public class WishlistNowPopup : ScreenSingleton<WishlistNowPopup, VoidC>
    {
        [SerializeField]
        private Button backButton;

        [SerializeField]
        private Button wishlistNowButton;

        [SerializeField]
        private RectTransform navigationBarRect;

        [SerializeField]
        private HorizontalLayoutGroup navigationBarLayout;

        [SerializeField]
        private Image backgroundImage;

        [SerializeField]
        private RectTransform container;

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
            // Clears any listeners set in the inspector. The back action is attached only after
            // the delay.
            backButton.onClick.RemoveAllListeners();
            wishlistNowButton.onClick.AddListener(delegate
            {
                DateTime now = DateTime.Now;
                int day = now.Day;
                int month = now.Month;
                // The day and then the month of the local date are appended to the link as plain
                // numbers.
                Application.OpenURL("https://store.steampowered.com/app/2494780?utm_source=build&utm_campaign=ea" + day + month);
                controller.CancelLatestLoop();
            });
        }

        public async UniTask Flow()
        {
            if (PlayerPrefs.GetInt("wishlistnow.popup.showed", 0) == 1)
            {
                return;
            }

            backButton.gameObject.SetActive(false);
            Show(true);
            EventLoop eventLoop = new EventLoop("Wishlist Now Popup", this);
            // The flag is written before the loop runs, so the popup counts as shown however it is
            // closed.
            PlayerPrefs.SetInt("wishlistnow.popup.showed", 1);
            InitializeHandlers(eventLoop);
            AnimatePopup();
            // This is async void and not awaited, so the timer runs alongside the loop.
            ShowBackButtonDelayed();
            await controller.RunLoop(eventLoop);
            Hide(true);
        }

        private void AnimatePopup()
        {
            container.localPosition = startPosition;
            backgroundImage.DOFade(0f, 0f);
            container.DOLocalMove(endPosition, moveInDuration).SetEase(easingType);
            backgroundImage.DOFade(0.5f, moveInDuration).SetEase(easingType);
        }

        private async void ShowBackButtonDelayed()
        {
            backButton.gameObject.SetActive(false);
            await UniTask.Delay(
                5000,
                DelayType.UnscaledDeltaTime,
                PlayerLoopTiming.Update,
                default);
            // Removing the listeners first keeps a single GoBackEvent listener, even if this runs
            // more than once.
            backButton.onClick.RemoveAllListeners();
            backButton.onClick.AddListener(delegate
            {
                controller.RaiseEvent(new GoBackEvent());
            });
            backButton.gameObject.SetActive(true);
            RebuildLayout(
                navigationBarRect,
                navigationBarLayout);
        }

        private async void RebuildLayout(RectTransform rect, Behaviour layout)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
            // A second rebuild after the frame's last update catches sizes that settled late.
            // Turning the layout group off and on again marks it for another rebuild.
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
            LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
            layout.enabled = false;
            layout.enabled = true;
        }
    }
}
