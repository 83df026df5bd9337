/*
 * Tracks whether a pointer is held down on this UI element, using the event system's down and up
 * callbacks, and exposes it as isPressed.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace DRIVE.PhotoMode
{
	public class MouseButtonHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		public bool isPressed = false;

		public void OnPointerDown(PointerEventData eventData)
		{
			isPressed = true;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			isPressed = false;
		}
	}
}
