/*
 * Keeps a CanvasScaler's width-or-height match in step with the screen aspect ratio. The match is
 * recomputed on Awake, from the context menu, and in any Update where the screen size differs from
 * the previous frame's.
 */
namespace DRIVE.Utils.UI {
	using UnityEngine;
	using UnityEngine.UI;
	using Sirenix.OdinInspector;
	
	[RequireComponent(typeof(CanvasScaler))]
	[ExecuteInEditMode]
	public class CanvasScalerSetup : MonoBehaviour {
		public float maxMatch = 1f;
		public float minMatch = 0f;

		private int prevWidth = 0;
		private int prevHeight = 0;
		
		private void Awake() {
			ChangeScale();
		}

		private void Update() {
			var mainGameViewSize = RTSize.GetMainGameViewSize();
			// The previous size starts at 0 by 0, so the first Update after Awake always
			// recomputes once more.
			if (prevWidth != (int) mainGameViewSize.x || prevHeight != (int)mainGameViewSize.y) {
				ChangeScale();
			}

			prevWidth = (int)mainGameViewSize.x;
			prevHeight = (int)mainGameViewSize.y;
		}

		[ContextMenu("Update Canvas Scaling")]
		void ChangeScale() {
			var canvasScaler = this.GetComponent<CanvasScaler>();
			var mainGameViewSize = RTSize.GetMainGameViewSize();
			var aspectRatio = mainGameViewSize.x / mainGameViewSize.y;

			// Mathf.Lerp clamps its factor, so aspect 1.28 or narrower gives minMatch and 1.56 or
			// wider gives maxMatch; with the defaults, 4:3 (1.333) gives (1.333 - 1.28) / 0.28 ≈
			// 0.19.
			canvasScaler.matchWidthOrHeight = (aspectRatio < 1.56F) ? Mathf.Lerp(minMatch, maxMatch, (aspectRatio - 1.28F) / (1.56F - 1.28F)) : maxMatch;
		}
	}
}
