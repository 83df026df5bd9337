/*
 * Scrolls a ScrollRect's content upward without stopping. OnEnable resets the content's y to 0,
 * and each Update adds speed × deltaTime, which is 100 units per second at the default speed, with
 * no upper bound.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.PhotoMode.Utils
{
    public class ContentAutoScroller : MonoBehaviour
    {
        public float speed = 100f;

        private ScrollRect scrollRect;

        private void Awake()
        {
            scrollRect = GetComponent<ScrollRect>();
        }

        private void OnEnable()
        {
            var rect = scrollRect.content.localPosition;
            rect.y = 0;
            scrollRect.content.localPosition = rect;
        }

        private void Update()
        {
            var rect = scrollRect.content.localPosition;
            rect.y += Time.deltaTime * speed;
            scrollRect.content.localPosition = rect;
        }
    }
}
