/*
 * Keeps the selected UI element in view. Each frame, if the EventSystem's selection is a direct
 * child of the ScrollRect content, the content's local position is set so that the child's offset
 * is cancelled against the viewport. The jump is immediate rather than animated.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace DRIVE.PhotoMode.Utils
{
    [RequireComponent(typeof (ScrollRect))]
    public class AutoScrollRect : MonoBehaviour
    {
        public float scrollSpeed = 10f;
        
        private RectTransform selectedRectTransform;
        private ScrollRect scrollRect;
        private RectTransform viewport;
        private RectTransform content;
        
        private void Awake()
        {
            scrollRect = GetComponent<ScrollRect>();
            viewport = scrollRect.viewport;
            content = scrollRect.content;
            
        }
        
        private void Update()
        {
            UpdateScrollToSelected();
        }

        private void UpdateScrollToSelected()
        {
            // Requires an active EventSystem.
            var obj = EventSystem.current.currentSelectedGameObject;

            if (obj == null) return;
            
            // Only direct children of the content are tracked; nested selectables are ignored.
            if (obj.transform.parent != content.transform) return;
            
            selectedRectTransform = obj.GetComponent<RectTransform>();
            
            scrollRect.content.localPosition = GetSnapToPositionToBringChildIntoView(scrollRect, selectedRectTransform);
        }
        
        private static Vector2 GetSnapToPositionToBringChildIntoView(ScrollRect instance, RectTransform child)
        {
            // Forces the canvas layout to update so the positions read below are current.
            Canvas.ForceUpdateCanvases();
            
            var viewportLocalPosition = instance.viewport.localPosition;
            
            var childLocalPosition = child.localPosition;
            
            // Example: with the viewport at (0, 0) and the child at (0, -300), the content is
            // moved to (0, 300), which brings the child to the viewport's origin.
            return new Vector2(
                0 - (viewportLocalPosition.x + childLocalPosition.x),
                0 - (viewportLocalPosition.y + childLocalPosition.y)
            );
        }
    }
}
