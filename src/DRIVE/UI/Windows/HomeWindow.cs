/*
 * Runs the main menu screen: its buttons raise events into an EventLoop that Flow builds and runs
 * through the shared controller until the loop ends, and the handlers registered in
 * InitializeHandlers open the child windows. Most handlers hide this screen without a transition,
 * remember which button launched them, await the child window's Flow, reset the car preview and
 * lighting, then show the screen again. OnShow rebuilds the button listeners, refreshes the
 * Discord panel and restores the remembered selection, and it pairs with OnFinish to subscribe and
 * unsubscribe a controller-change callback that restores gamepad focus.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using DRIVE.CarSetups.Presets;
using DRIVE.Managers;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.PlayFab.Core;
using DRIVE.PlayFab.Services.Authentication;
using DRIVE.UI.Core;
using DRIVE.UI.Navigation.Glyphs.Core;
using DRIVE.UI.Windows.Career;
using DRIVE.Utils;
using DRIVE.Utils.Extensions;
using PlayFab;
using PlayFab.ClientModels;
using Rewired;
using TMPro;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    namespace DRIVE.UI.Windows {
    public class HomeWindow : ScreenSingleton<HomeWindow, VoidC> {
        /// <summary>
        /// Serializable so a list of these can be filled in the inspector; each entry pairs an
        /// avatar image with two status objects.
        /// </summary>
        [Serializable]
        public struct DiscordUserElement
        {
            public RawImage    avatarImage;
            public GameObject idleStatus;
            public GameObject activeStatus;
        }
        [SerializeField] private Button      garageButton;
        [SerializeField] private Button      careerButton;
        [SerializeField] private Button      settingsButton;
        [SerializeField] private Button      discordButton;
        [SerializeField] private Button      creditsButton;
        [SerializeField] private Button      exitButton;
        [SerializeField] private Button      wishlistButton;
        [SerializeField] private Button      achievementsButton;
        [SerializeField] private Button      facebookButton;
        [SerializeField] private Button      instagramButton;
        [SerializeField] private Button      tiktokButton;
        [SerializeField] private Button      twitterButton;
        [SerializeField] private Button      youtubeButton;
        [SerializeField] private Button      vkButton;
        [SerializeField] private Button      logoButton;
        [SerializeField] private TMP_Text    reviewMoneyText;
        [SerializeField] private TMP_Text    discordActiveUsersText;
        [SerializeField] private TMP_Text    discordTotalUsersText;
        [SerializeField] private GameObject    discordUsersContent;
        [SerializeField] private List<DiscordUserElement> discordUsers;
        [SerializeField] private ArtController defaultArtControllerPrefab;
        /// <summary>
        /// Handed to every ArtController this screen instantiates: in Flow, in UpdateArtController
        /// and after the garage and career windows return.
        /// </summary>
        public Light mainLight;
        [SerializeField]  private TMP_Text playFabPlayerId;
        [SerializeField]  private TMP_Text gameVersion;

        /// <summary>
        /// Button to reselect when the screen reappears or focus is lost; each child-window handler
        /// sets it before awaiting, and it falls back to the garage button while null.
        /// </summary>
        private GameObject latestSelectedNavObject;

        private int   clickCounter = 0;
        private float clickTimer;

        /// <summary>
        /// Social links are wired here once per instance, while InitializeButtons runs here and
        /// again on every OnShow.
        /// </summary>
        private void Awake() {
            
            Insta.Init(this);
            facebookButton.onClick.AddListener(() => {
                Application.OpenURL("https://www.facebook.com/examplestudio");
            });
            instagramButton.onClick.AddListener(() => {
                Application.OpenURL("https://www.instagram.com/examplestudio/");
            });
            tiktokButton.onClick.AddListener(() => {
                Application.OpenURL("https://www.tiktok.com/@examplestudio");
            });
            twitterButton.onClick.AddListener(() => {
                Application.OpenURL("https://twitter.com/examplestudio");
            });
            youtubeButton.onClick.AddListener(() => {
                Application.OpenURL("https://www.youtube.com/c/examplestudio");
            });
            vkButton.onClick.AddListener(() => {
                Application.OpenURL("https://vk.com/examplestudio");
            });
            InitializeButtons();
        }

        /// <summary>
        /// Each button is cleared with RemoveAllListeners before its listener is added, so the
        /// repeated calls from OnShow leave one runtime handler per button instead of stacking
        /// duplicates.
        /// </summary>
        private void InitializeButtons() {
            garageButton.onClick.RemoveAllListeners();
            garageButton.onClick.AddListener(() => {
                // Opens the garage with the first preset rather than the selected one, so the
                // presets list needs at least one entry.
                var m = MonoBehaviourSingleton<CarPresetsManager>.Get.presets[0];
                controller.RaiseEvent(new OpenGarageWindowEvent(m));
            });

            careerButton.onClick.RemoveAllListeners();
            careerButton.onClick.AddListener(() => {
                controller.RaiseEvent(new OpenTeamChooseWindowEvent());
            });
            
            settingsButton.onClick.RemoveAllListeners();
            settingsButton.onClick.AddListener(() => {
                controller.RaiseEvent(new OpenSettingsWindowEvent());
            });

            discordButton.onClick.RemoveAllListeners();
            discordButton.onClick.AddListener(() => {
                controller.RaiseEvent(new OpenDiscordEvent());
            });

            wishlistButton.onClick.RemoveAllListeners();
            wishlistButton.onClick.AddListener(() => {
                // The campaign tag is day then month from local time, unpadded and unseparated: 5
                // March gives ea53, 12 November gives ea1211.
                var dtime = DateTime.Now;
                int month = dtime.Month;
                int day   = dtime.Day;
                Application.OpenURL($"https://store.steampowered.com/app/STEAM_APP_ID?utm_source=build&utm_campaign=ea{day}{month}");
            });

            creditsButton.onClick.RemoveAllListeners();
            creditsButton.onClick.AddListener(() => {
                controller.RaiseEvent(new OpenCreditsWindowEvent());
            });


            exitButton.onClick.RemoveAllListeners();
            // Application.Quit has no effect while running inside the Unity editor.
            exitButton.onClick.AddListener(Application.Quit);

            achievementsButton.onClick.RemoveAllListeners();
            achievementsButton.onClick.AddListener(() => {
                controller.RaiseEvent(new OpenAchievementsEvent());
            });
        }

        private async void ShowWelcomePopup()
        {
            await WelcomePopup.Get.Flow();
        }

        public async UniTask Flow() {
            var gPFAuthService = PFService.Get<AuthService>();
            // Refreshes the shown player id whenever the auth service reports a login; OnShow also
            // sets it for a login that happened earlier.
            gPFAuthService.OnLoginEvent += OnLogin;

            void OnLogin(LoginResult _)
            {
                playFabPlayerId.text = PlayFabSettings.staticPlayer.PlayFabId;
            }
            
            gameVersion.text = $"v{Application.version}";

            // Plays the transition here, unlike the child-window handlers, which pass false.
            Show(true);
            ReInput.userDataStore.Load();

            var eventLoop = new EventLoop("Home Window", this);
            // Handlers go onto the new loop before RunLoop starts it, so button events raised from
            // then on find a handler.
            InitializeHandlers(eventLoop);
            
            var artControllerObj = Instantiate(defaultArtControllerPrefab);
            artControllerObj.MainLight = mainLight;

            // The selected preset is loaded into the preview first and then hidden, so it is ready
            // when a child window turns it on.
            await MonoBehaviourSingleton<CarPreviewRenderManager>.Get.CarVisualController.Load(MonoBehaviourSingleton<CarPresetsManager>.Get.SelectedPreset);
            MonoBehaviourSingleton<CarPreviewRenderManager>.Get.SetActiveCar(false);
            
            // Returns only when the controller's loop ends; the screen is then hidden with a
            // transition.
            await controller.RunLoop(eventLoop);
            Hide(true);
        }

        /// <summary>
        /// Spawns another art controller bound to mainLight and restarts menu music;
        /// FindObjectOfType returns null if no MenuMusic is loaded, and the call then throws.
        /// </summary>
        public void UpdateArtController() {
            var artControllerObj = Instantiate(defaultArtControllerPrefab);
            artControllerObj.MainLight = mainLight;            
            FindObjectOfType<MenuMusic>().PlayMusic();
        }

        protected override void InitializeHandlers(EventLoop eventLoop) {
            base.InitializeHandlers(eventLoop);
            // Hide(false) and Show(false) bracket the child flow without transitions; afterwards
            // the camera returns to the front view, the car is hidden and a new art controller is
            // bound to mainLight.
            eventLoop.AddHandler<OpenGarageWindowEvent>(async (OpenGarageWindowEvent _) => {
                Hide(false);
                
                latestSelectedNavObject = garageButton.gameObject;
                await GarageWindow.Get.Flow();
                
                MonoBehaviourSingleton<CarPreviewRenderManager>.Get.CustomUpdateLookAt(CarPreviewCameraPositionType.Front);
                MonoBehaviourSingleton<CarPreviewRenderManager>.Get.SetActiveCar(false);
                
                var ac = Instantiate(defaultArtControllerPrefab);
                ac.MainLight = mainLight;
                
                Show(false);
            });

            // Popups overlay the screen: no Hide or Show, and the remembered selection is left
            // unchanged.
            eventLoop.AddHandler<OpenWishlistNowPopupEvent>(async (OpenWishlistNowPopupEvent _) => {
                await WishlistNowPopup.Get.Flow();
            });

            eventLoop.AddHandler<OpenAchievementsEvent>(async (_) => {
                await Popups.AchievementsPopup.Get.Flow();
            });


            // The career path resets more preview state than the garage path, also disabling the
            // copilot and the diorama.
            eventLoop.AddHandler<OpenTeamChooseWindowEvent>((async (_) => 
            {
                Hide(false);
                
                latestSelectedNavObject = careerButton.gameObject;
                await TeamChooseWindow.Get.Flow();

                MonoBehaviourSingleton<CarPreviewRenderManager>.Get.CustomUpdateLookAt(CarPreviewCameraPositionType.Front);
                MonoBehaviourSingleton<CarPreviewRenderManager>.Get.SetActiveCar(false);
                MonoBehaviourSingleton<CarPreviewRenderManager>.Get.SetActiveCopilot(false);
                MonoBehaviourSingleton<CarPreviewRenderManager>.Get.SetActiveDiorama(false);
                
                var ac = Instantiate(defaultArtControllerPrefab);
                ac.MainLight = mainLight;
                
                Show(false);
            }));
            
            // Settings restores neither the preview nor the art controller, only the screen
            // itself.
            eventLoop.AddHandler<OpenSettingsWindowEvent>(async (_) => {
                Hide(false);
                
                latestSelectedNavObject = settingsButton.gameObject;
                await OptionsWindow.Get.Flow();
                
                Show(false);
            });
            
            
            // Only records the selection and opens the invite link; the home screen stays visible.
            eventLoop.AddHandler<OpenDiscordEvent>(async (_) => {
                latestSelectedNavObject = discordButton.gameObject;
                Application.OpenURL("https://discord.gg/examplestudio");
            });
            eventLoop.AddHandler<OpenCreditsWindowEvent>(async (_) => {
                Hide(false);
                
                latestSelectedNavObject = creditsButton.gameObject;
                await CreditsWindow.Get.Flow();
                
                Show(false);
            });
        }


        /// <summary>
        /// Shows the member total only once the manager is initialized, otherwise hides the whole
        /// user panel; with no await inside, it runs to completion synchronously.
        /// </summary>
        private async void InitializeDiscord()
        {
            if (DiscordManager.Get.IsInitialized)
            {
                discordUsersContent.SetActive(true);
                discordTotalUsersText.text = $"{DiscordManager.Get.totalMembersCount}";
            }
            else
            {
                discordUsersContent.SetActive(false);
            }
        }
        public override async void OnShow(bool playTransition) {
            base.OnShow(playTransition);
            // First show, or a show with no prior child window, selects the garage button.
            if (latestSelectedNavObject == null) {
                latestSelectedNavObject = garageButton.gameObject;
            }

            InitializeButtons();
            InitializeDiscord();

            // The selection is set before navigation events are switched on below.
            EventSystem.current.SetSelectedGameObject(latestSelectedNavObject);

            // Unsubscribed in OnFinish, so the callback only runs while this screen is shown.
            RewiredGlyphManager.ControllerChanged += UpdateNavigationElement;
            
            // Waits for this frame's PostLateUpdate before turning navigation events on, one yield
            // after the selection was set.
            await UniTask.Yield(PlayerLoopTiming.PostLateUpdate);
            EventSystem.current.sendNavigationEvents = true;
            playFabPlayerId.text = PlayFabSettings.staticPlayer.PlayFabId;
        }

        public override void OnFinish(bool playTransition) {
            base.OnFinish(playTransition);
            RewiredGlyphManager.ControllerChanged -= UpdateNavigationElement;
        }

        /// <summary>
        /// Acts only when nothing is selected, putting focus back on the remembered button, or the
        /// garage button, whenever the active controller changes.
        /// </summary>
        private void UpdateNavigationElement() {
            if (EventSystem.current.currentSelectedGameObject == null) {
                if (latestSelectedNavObject == null) {
                    latestSelectedNavObject = garageButton.gameObject;
                }
                EventSystem.current.SetSelectedGameObject(latestSelectedNavObject);
            }
        }

        public override void InitializeBottomBar() {
            // The south button gets the select label key and a null callback.
            BottomBar.southButton.Init(null, "button.select");
        }
    }
}
