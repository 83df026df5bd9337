/*
 * Shows the credits screen and runs an event loop while it is open. The close button raises
 * GoBackEvent into that loop, and the window hides once the loop returns.
 */
using Cysharp.Threading.Tasks;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.UI.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.UI.Windows
{
	public class CreditsWindow : ScreenSingleton<CreditsWindow, VoidC>
	{
		[SerializeField] private Button closeButton;

		private void Awake ()
		{
			Metagame.Core.Insta.Init(this);
			closeButton.onClick.AddListener(() => controller.RaiseEvent(new GoBackEvent()));
		}

		public async UniTask Flow()
		{
			Show(true);
			
			EventLoop events = new EventLoop("Credits Window", this);
			InitializeHandlers(events);
			await controller.RunLoop(events);

			Hide(true);
		}
	}
}
