/*
 * Shows a loading screen that switches to full-screen resolution on wake and hides once the
 * managers are initialized and at least one later frame has passed.
 */
using Cysharp.Threading.Tasks;
using DRIVE.Metagame;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.UI.Core;
using DRIVE.Utils.Extensions;
using UnityEngine;

namespace DRIVE.UI.Windows {
    public class LoadingWindow : ScreenSingleton<LoadingWindow, VoidC> {
        private float currentTime;
        
        private void Awake() {
            var resolutions = Screen.resolutions;
            // Takes the last entry of Screen.resolutions, full screen at 60 Hz.
            Screen.SetResolution(resolutions[^1].width, resolutions[^1].height, true, 60);
        }

        public override void OnShow(bool playTransition) {
            base.OnShow(playTransition);
            currentTime = Time.time;
        }

        public async UniTask HideAsync()
        {
            // Time.time is fixed within a frame, so the difference exceeds zero only on a later
            // frame.
            await UniTask.WaitUntil(() => (Time.time - currentTime) > 0f && MetaFlow.ManagersInitialized);
            Hide();
        }
    }
}
