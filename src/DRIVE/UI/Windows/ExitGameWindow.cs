/*
 * Shows an exit confirmation and waits in Flow until the back button raises an event whose handler
 * cancels the loop, after which the window hides. The exit button raises ExitGameEvent, which
 * quits the application.
 */
using Cysharp.Threading.Tasks;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.UI.Core;
using DRIVE.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.UI.Windows
{
    public class ExitGameWindow : ScreenSingleton<ExitGameWindow, VoidC>
    {
        [SerializeField] private Button backButton = default;
        [SerializeField] private Button exitButton = default;

        private void Awake()
        {
            Insta.Init(this);
            backButton.onClick.AddListener(() => controller.RaiseEvent(new GoBackEvent()));
            exitButton.onClick.AddListener(() => controller.RaiseEvent(new ExitGameEvent()));
        }

        public async UniTask Flow()
        {
            Show();
            EventLoop eventLoop = new EventLoop("Exit Game Window", this);
            InitializeHandlers(eventLoop);
            await controller.RunLoop(eventLoop);
            Hide();
        }

        protected override void InitializeHandlers(EventLoop eventLoop)
        {
            base.InitializeHandlers(eventLoop);
            eventLoop.AddHandler<GoBackEvent>(async e =>
            {
                controller.CancelLoop(eventLoop);
            });

            // Application.Quit is ignored in the Unity editor, so there the loop keeps running.
            eventLoop.AddHandler<ExitGameEvent>(async e =>
            {
                Application.Quit();
            });
        }

        private class ExitGameEvent : IEvent
        {
            
        }
    }
}
