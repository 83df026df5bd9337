/*
 * Slides its transform between two local positions with DOTween: from to "to" on enable or Show,
 * and back on disable or Hide. Each call first snaps to its starting point, so the tween always
 * covers the full distance over duration.
 */
namespace DRIVE.Utils.UI {
	using UnityEngine;
	using DG.Tweening;
	
	public class UIElementAnimation : MonoBehaviour {
		[SerializeField]
		bool playOnEnable = true;
		[SerializeField]
		Vector3 from;
		[SerializeField]
		Vector3 to;
		[SerializeField]
		float duration;
		[SerializeField]
		Ease easeType;
		
		void OnEnable() {
			Show();
		}

		void OnDisable() {
			Hide();
		}

		public void Show() {
			transform.localPosition = from;
			transform.DOLocalMove(to, duration).SetEase(easeType);
		}

		public void Hide() {
			transform.localPosition = to;
			transform.DOLocalMove(from, duration).SetEase(easeType);
		}
	}
}
