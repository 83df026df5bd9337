/*
 * Unity entry point for the metagame. Awake initializes the Insta container, installs this
 * component and a Controller, and destroys any leftover GameplayInputManager. Start runs
 * MetagameLoop as a coroutine, beginning with a LoadingEvent. That event's handler waits for
 * localization, shows the loading window, stores the remote-config fetch result in IsOnline and
 * starts manager initialization. It then hides the loading window and goes through the welcome
 * popup to the home window. IsOnline and ManagersInitialized are static, so they can be read
 * without a reference to this component.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using DRIVE.Managers;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.Rally.Input;
using DRIVE.UI.Core;
using DRIVE.UI.Windows;
using UnityEngine;
using UnityEngine.Localization.Settings;

namespace DRIVE.Metagame
{
    public class MetaFlow : MonoBehaviour
    {
        public static bool IsOnline { get; private set; }
        public static bool ManagersInitialized { get; private set; }

        [InstaBind]
        private Controller controller;

        public void Awake()
        {
            Debug.Log($"#DRIVE Rally Steam v{Application.version}");

            Insta.Init(this);
            Insta.Install(this);

            CreateAndInstall<Controller>();

            var gameplayInputManager = FindObjectOfType<GameplayInputManager>();

            if (gameplayInputManager)
            {
                Destroy(FindObjectOfType<GameplayInputManager>().gameObject);
            }
        }

        /// <summary>
        /// Create an instance and install
        /// </summary>
        private void CreateAndInstall<T>() where T : class, new()
        {
            // Creates a T only when Insta has none, so an existing instance is kept rather than
            // replaced.
            if (!Insta.Has<T>())
            {
                Insta.Install(Insta.New<T>());
            }
        }

        void Start()
        {
            // Sends exceptions from unawaited UniTasks to the Unity console so they are not lost.
            UniTaskScheduler.UnobservedTaskException += Debug.LogException;
            StartCoroutine(MetagameLoop().ToCoroutine());
        }

        async UniTask MetagameLoop()
        {
            // The loop starts with one handler, for LoadingEvent, and RunLoop is given that event
            // as the first one to process.
            var loop = new EventLoop("Meta Flow");
            loop.AddHandler<LoadingEvent>(async ev =>
            {
                await LocalizationSettings.InitializationOperation;
                ScreenSingleton<LoadingWindow, VoidC>.Get.Show(false);

                IsOnline = await RemoteConfigManager.Get.FetchDataAsync();

                InitializeManagers();

                await ScreenSingleton<LoadingWindow, VoidC>.Get.HideAsync();
                await ScreenSingleton<WelcomePopup, VoidC>.Get.Flow(false);

                await ScreenSingleton<HomeWindow, VoidC>.Get.Flow();
            });

            await controller.RunLoop(loop, new LoadingEvent());
        }

        async UniTask InitializeManagers()
        {
            // Cleared first so readers see false for as long as initialization is in progress.
            ManagersInitialized = false;

            // Each Init is awaited in turn, so each manager starts only after the previous one has
            // completed.
            await AddressableManager.Get.Init();

            await CarSetupsManager.Get.resources.Init();
            await CarPresetsManager.Get.Init();

            await CarSetupsManager.Get.Init();
            await BiomesManager.Get.Init();
            await CareerManager.Get.Init();
            await DiscordManager.Get.Init();
            await EconomyManager.Get.Init();

            ManagersInitialized = true;
        }
    }
}
