/*
 * Forwards Show and Hide to every MMFPlayerDecorator under this object. The players are collected
 * in Awake and collected again whenever the list is empty, such as when a call comes before Awake.
 * ShowAsync waits until none of them reports its showFeedback as playing.
 */
namespace DRIVE.Utils.UI {
	using System.Collections.Generic;
	using MoreMountains.Feedbacks;
	using UnityEngine;
	using System.Linq;
	using Cysharp.Threading.Tasks;

	public class Window3DElementsAnimator : MonoBehaviour {
		List<MMFPlayerDecorator> players = new();

		void Awake() {
			players = GetComponentsInChildren<MMFPlayerDecorator>().ToList();
		}

		public void Show() {
			if (players.Count == 0) {
				players = GetComponentsInChildren<MMFPlayerDecorator>().ToList();
			}
			
			foreach (var p in players) {
				p.Show();
			}
		}

		public async UniTask ShowAsync() {
			Show();
			// With no players, All is true and the await finishes immediately.
			await UniTask.WaitUntil(() => players.All(p => p.showFeedback.IsPlaying == false));
		}

		public void Hide() {
			if (players.Count == 0) {
				players = GetComponentsInChildren<MMFPlayerDecorator>().ToList();
			}
			
			foreach (var p in players) {
				p.Hide();
			}
		}
	}
}
