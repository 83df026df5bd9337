using DRIVE.Metagame.Events;
using DRIVE.UI.Buttons.Core;
using UnityEngine;

namespace DRIVE.UI.Core {
    /// <summary>
    /// The bar below every full screen with the screen's main action on the gamepad's south
    /// button. Initialize clears the action of the screen before; the screen then sets its own.
    /// </summary>
    public class BottomBar : ScreenSingleton<BottomBar, VoidC> {
        public BarButton southButton;

        private RenderMode? defaultRenderMode;

        public bool IsVisible {
            get => Visible;
            set => Window.SetActive(value);
        }

        public void Initialize() {
            southButton.Disable();
        }

        /// <summary>
        /// Puts the bar just above the screen's canvas.
        /// </summary>
        public void UpdateSortingOrder(int sortingOrder) {
            Window.canvasObject.sortingOrder = sortingOrder + 1;
        }

        /// <summary>
        /// During a race the screens render through the race camera; the bar is drawn over
        /// everything instead, and returns to its own render mode afterwards.
        /// </summary>
        public void SetScreenSpaceOverlay(bool overlay) {
            var canvas = Window.canvasObject;
            defaultRenderMode ??= canvas.renderMode;
            canvas.renderMode = overlay ? RenderMode.ScreenSpaceOverlay : defaultRenderMode.Value;
        }
    }
}
