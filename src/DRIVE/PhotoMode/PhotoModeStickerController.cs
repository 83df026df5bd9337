using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using DRIVE.PhotoMode.Utils;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.PhotoMode
{
    /// <summary>
    /// Sticker mode of photo mode: stamps the chosen sticker sprite onto the photo and edits the
    /// stamped stickers. The sticker stamped last is the one that moves, scales, rotates and is
    /// deleted; deleting it hands these to the one stamped before. The stickers live in a container
    /// outside this object, so they stay on the photo when the mode switches back to the camera.
    /// </summary>
    public class PhotoModeStickerController : MonoBehaviour
    {
        [Header("Stickers")]
        [SerializeField] private List<Sprite> stickerSprites = new List<Sprite>();
        [SerializeField] private Image stickerPrefab;
        [SerializeField] private RectTransform stickersContainer;
        [SerializeField] private Image stickerPreview;

        [Header("Sticker Settings")]
        [Tooltip("Pixels per second at full stick.")]
        [SerializeField] private float moveSpeed = 600f;
        [Tooltip("Scale change per second at full trigger.")]
        [SerializeField] private float scaleSpeed = 1f;
        [Tooltip("Degrees per second at full trigger.")]
        [SerializeField] private float rotateSpeed = 90f;
        [SerializeField] private MinMax stickerScale = new MinMax(0.25f, 4f);

        [Header("UI References")]
        [SerializeField] private GameObject bottomBarElementKeyboard;
        [SerializeField] private HorizontalLayoutGroup bottomBarKeyboardLayout;
        [SerializeField] private GameObject bottomBarElementJoystick;
        [SerializeField] private HorizontalLayoutGroup bottomBarJoystickLayout;
        [SerializeField] private GameObject menusElement;

        private readonly List<Image> stickers = new List<Image>();
        private int spriteIndex;

        /// <summary>
        /// Starts every photo mode session with no stickers, the first sprite chosen, the sticker
        /// menu shown and the mode off (the camera mode comes first).
        /// </summary>
        public void Initialize()
        {
            ResetStickers();
            menusElement.SetActive(true);
            Activate(false);
        }

        public void Activate(bool active)
        {
            gameObject.SetActive(active);
            UpdateBottomBar();
        }

        public bool IsActive()
        {
            return gameObject.activeInHierarchy;
        }

        /// <summary>
        /// Shows or hides the sticker menu and its bottom bar; the stamped stickers stay.
        /// </summary>
        public void ToggleUI()
        {
            menusElement.SetActive(!menusElement.activeSelf);
            UpdateBottomBar();
        }

        /// <summary>
        /// Puts a new sticker with the chosen sprite in the middle of the photo, at its natural
        /// size and upright; it becomes the sticker being edited.
        /// </summary>
        public void StampSticker()
        {
            if (stickerSprites.Count == 0)
            {
                return;
            }

            var sticker = Instantiate(stickerPrefab, stickersContainer);
            sticker.sprite = stickerSprites[spriteIndex];
            sticker.gameObject.SetActive(true);

            var rect = sticker.rectTransform;
            rect.anchoredPosition = Vector2.zero;
            rect.localRotation = Quaternion.identity;
            rect.localScale = Vector3.one;

            stickers.Add(sticker);
        }

        /// <summary>
        /// Steps the chosen sprite by the given amount, wrapping round at either end: with four
        /// sprites, -1 from the first gives the fourth.
        /// </summary>
        public void ChangeStickerSprite(int index)
        {
            if (stickerSprites.Count == 0)
            {
                return;
            }

            spriteIndex = ((spriteIndex + index) % stickerSprites.Count + stickerSprites.Count) % stickerSprites.Count;
            UpdatePreview();
        }

        public void DeleteSticker()
        {
            var sticker = CurrentSticker();
            if (sticker == null)
            {
                return;
            }

            stickers.Remove(sticker);
            Destroy(sticker.gameObject);
        }

        /// <summary>
        /// Moves the sticker being edited by the given axis, in pixels at moveSpeed per second of
        /// unscaled time (the game is paused in photo mode), keeping its centre on the photo.
        /// </summary>
        public void MoveStickers(Vector2 value)
        {
            var sticker = CurrentSticker();
            if (sticker == null)
            {
                return;
            }

            var rect = sticker.rectTransform;
            var position = rect.anchoredPosition + value * (moveSpeed * Time.unscaledDeltaTime);
            var bounds = stickersContainer.rect;
            position.x = Mathf.Clamp(position.x, bounds.xMin, bounds.xMax);
            position.y = Mathf.Clamp(position.y, bounds.yMin, bounds.yMax);
            rect.anchoredPosition = position;
        }

        /// <summary>
        /// Grows (positive) or shrinks (negative) the sticker being edited, within stickerScale.
        /// </summary>
        public void ScaleStickers(float value)
        {
            var sticker = CurrentSticker();
            if (sticker == null)
            {
                return;
            }

            var rect = sticker.rectTransform;
            var scale = Mathf.Clamp(rect.localScale.x + value * scaleSpeed * Time.unscaledDeltaTime, stickerScale.min, stickerScale.max);
            rect.localScale = new Vector3(scale, scale, 1f);
        }

        /// <summary>
        /// Turns the sticker being edited clockwise for a positive value, anticlockwise for a
        /// negative one.
        /// </summary>
        public void RotateStickers(float value)
        {
            var sticker = CurrentSticker();
            if (sticker == null)
            {
                return;
            }

            sticker.rectTransform.Rotate(0f, 0f, -value * rotateSpeed * Time.unscaledDeltaTime);
        }

        /// <summary>
        /// Removes every stamped sticker and goes back to the first sprite.
        /// </summary>
        public void ResetStickers()
        {
            foreach (var sticker in stickers)
            {
                if (sticker != null)
                {
                    Destroy(sticker.gameObject);
                }
            }

            stickers.Clear();
            spriteIndex = 0;
            UpdatePreview();
        }

        /// <summary>
        /// Shows the bar for the device last used, keyboard and mouse or gamepad, while the mode is
        /// on and its menu is shown.
        /// </summary>
        public void UpdateBottomBar()
        {
            var controller = ReInput.controllers.GetLastActiveController() ?? ReInput.controllers.GetController(ControllerType.Keyboard, 0);
            bool show = IsActive() && menusElement.activeSelf;

            if (controller.type is ControllerType.Mouse or ControllerType.Keyboard)
            {
                bottomBarElementJoystick.SetActive(false);
                bottomBarElementKeyboard.SetActive(show);
            }
            else
            {
                bottomBarElementKeyboard.SetActive(false);
                bottomBarElementJoystick.SetActive(show);
            }
        }

        public async UniTask RebuildBottomBarLayouts()
        {
            await PhotoModeController.RebuildLayout(bottomBarElementJoystick.transform as RectTransform, bottomBarJoystickLayout);
            await PhotoModeController.RebuildLayout(bottomBarElementKeyboard.transform as RectTransform, bottomBarKeyboardLayout);
        }

        private Image CurrentSticker()
        {
            stickers.RemoveAll(s => s == null);
            return stickers.Count > 0 ? stickers[stickers.Count - 1] : null;
        }

        private void UpdatePreview()
        {
            if (stickerPreview != null && stickerSprites.Count > 0)
            {
                stickerPreview.sprite = stickerSprites[spriteIndex];
            }
        }
    }
}
