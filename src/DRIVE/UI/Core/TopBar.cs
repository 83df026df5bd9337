using DRIVE.Managers;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.UI.Buttons.Core;
using TMPro;
using UnityEngine;

namespace DRIVE.UI.Core {
    /// <summary>
    /// The bar above every full screen: the back button (the gamepad's east button), which raises
    /// GoBackEvent, and the player's money. Each screen sets it up when it shows, through
    /// ScreenSingleton.RefreshBarsVisibility.
    /// </summary>
    public class TopBar : ScreenSingleton<TopBar, VoidC> {
        public BarButton eastButton;

        [SerializeField] private GameObject moneyPanel;

        [SerializeField] private TMP_Text moneyText;

        private bool isMoneyVisible;
        private int shownMoney = -1;

        public bool IsVisible {
            get => Visible;
            set => Window.SetActive(value);
        }

        private void Awake() {
            Insta.Init(this);
        }

        public void Initialize(bool isBackActive, bool isMoneyVisible) {
            if (isBackActive) {
                eastButton.Init(() => controller.RaiseEvent(new GoBackEvent()), "button.back");
            } else {
                eastButton.Disable();
            }

            this.isMoneyVisible = isMoneyVisible;
            moneyPanel.SetActive(isMoneyVisible);
            shownMoney = -1;
            UpdateMoney();
        }

        /// <summary>
        /// Puts the bar just above the screen's canvas.
        /// </summary>
        public void UpdateSortingOrder(int sortingOrder) {
            Window.canvasObject.sortingOrder = sortingOrder + 1;
        }

        /// <summary>
        /// Money changes while screens are open (buying, race rewards), so the shown amount follows
        /// it each frame.
        /// </summary>
        private void Update() {
            UpdateMoney();
        }

        private void UpdateMoney() {
            if (!isMoneyVisible || !EconomyManager.HasInstance) return;

            var money = EconomyManager.Get.Money;
            if (money == shownMoney) return;

            shownMoney = money;
            moneyText.text = $"${money}";
        }
    }
}
