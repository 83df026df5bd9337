/*
 * Runs the career logbook screen, where the player browses two-page spreads of race pages for the
 * latest selected team, picks a race class and starts the playable race. Flow shows the window,
 * waits for the championship tutorial popup, builds an event loop, registers handlers, sets up
 * class selectors and the starting spread, then runs the loop and tears the screen down once it
 * returns. The nested event classes carry input to handlers that flip pages, switch class, start a
 * race, or open photo, leaderboard, reward and wishlist popups. leftPage, rightPage,
 * currentPageClass and playableRacePageDetails are shared state that most handlers read and
 * rewrite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using DRIVE.CarSetups.Core;
using DRIVE.CarSetups.Definitions;
using DRIVE.Managers;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.StoreSDKWrapper;
using DRIVE.StoreSDKWrapper.Core;
using DRIVE.UI.Core;
using DRIVE.UI.Navigation.Glyphs.Core;
using DRIVE.UI.Navigation.Glyphs.Core.Enums;
using DRIVE.UI.Popups;
using DRIVE.UI.Windows.Career.Definitions;
using DRIVE.UI.Windows.Career.Logbook;
using DRIVE.UI.Windows.Career.Logbook.Controllers;
using DRIVE.UI.Windows.Career.Logbook.Elements;
using DRIVE.UI.Windows.Career.Logbook.Leaderboards;
using DRIVE.UI.Windows.Career.Logbook.Pages;
using DRIVE.UI.Windows.Career.Logbook.Pages.Controllers;
using DRIVE.UI.Windows.Career.Logbook.Pages.Data;
using DRIVE.Utils;
using DRIVE.Utils.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DRIVE.UI.Windows.Career {
    public class CareerRacesWindow : ScreenSingleton<CareerRacesWindow, VoidC> {
        [SerializeField]
        Window3DElementsAnimator logbook3dContent;
        [SerializeField]
        List<PageClassSelector> classSelectors = new List<PageClassSelector>();
        [SerializeField]
        LogbookPagesController pagesController;
        [SerializeField]
        LogbookStaticPageRenderer leftPageStaticRenderer;
        [SerializeField]
        LogbookStaticPageRenderer rightPageStaticRenderer;
        [SerializeField]
        LogbookDynamicPageRenderer dynamicPageRenderer;
        [SerializeField]
        TrackClassBandController classBandController;
        [SerializeField]
        TeamBandController teamBandController;
        [SerializeField]
        CarKeysElement carKeysElement;
        [SerializeField]
        CarKeysElement carKeysBackgroundElement;
        [SerializeField]
        CarHolderElement carHolderElement;
       
        /// <summary>
        /// Set in Flow from CareerManager's latest selected team; its raceClasses feed the class
        /// selectors, and its biomeType picks the achievement stat.
        /// </summary>
        TeamDefinition                    selectedTeamDefinition;
        /// <summary>
        /// Cached result of pagesController.GetPlayableRaceDetails(), refreshed by
        /// InitLogbookContent and SelectRaceAndClass. The teardown in Flow reads its race car
        /// setup, so it must be set before the event loop ends.
        /// </summary>
        RacePageDetails                   playableRacePageDetails;
        /// <summary>
        /// Highlighted class selector. It may be null when no selector matches, and
        /// SetSelectableElement keeps it in step with the class of the right page.
        /// </summary>
        PageClassSelector                 currentPageClass;
        /// <summary>
        /// The visible spread. Every flip index raised in this class is rounded down to an even
        /// number, so the left page holds that index and the right page holds the next one.
        /// </summary>
        PageController                    leftPage;
        PageController                    rightPage;
        /// <summary>
        /// Fetched in Awake from the same GameObject. It is enabled for mouse or undefined input,
        /// and disabled while a popup is open or a gamepad drives focus.
        /// </summary>
        PageRaycastMapper                pageRaycastMapper;
        /// <summary>
        /// Raised when a class tab is picked. The handler ignores it when that selector is already
        /// the current one.
        /// </summary>
        public class ChooseRaceClassEvent : IEvent {
            public readonly PageClassSelector selector;

            public ChooseRaceClassEvent(PageClassSelector pageClassSelector) {
                selector = pageClassSelector;
            }
        }

        void Awake() {
            Insta.Init(this);
            // PageRaycastMapper has to sit on this GameObject. Otherwise this stays null and every
            // later isEnabled write fails.
            pageRaycastMapper = GetComponent<PageRaycastMapper>();
        }

        /// <summary>
        /// The handler passes these details to the reward check after the race. The race itself is
        /// chosen again from pagesController's playable details.
        /// </summary>
        public class ChooseRaceEvent : IEvent {
            public readonly RacePageDetails racePageDetails;

            public ChooseRaceEvent(RacePageDetails targetRacePageDetails) {
                racePageDetails = targetRacePageDetails;
            }
        }

        /// <summary>
        /// selectable becomes the EventSystem selection again after the photo popup closes, so
        /// focus returns to the element that opened it.
        /// </summary>
        public class ViewPhotoEvent : IEvent {
            public readonly string dateText;
            public readonly Sprite photoSprite;
            public readonly Selectable selectable;

            public ViewPhotoEvent(string date, Sprite photo, Selectable targetSelectable) {
                dateText = date;
                photoSprite = photo;
                selectable = targetSelectable;
            }
        }

        /// <summary>
        /// Shows the leaderboard entries already stored on the page details, not the race's local
        /// leaderboard.
        /// </summary>
        public class ViewTrackLeaderboardEvent : IEvent {
            public RacePageDetails racePageDetails;
            public Selectable      selectable;

            public ViewTrackLeaderboardEvent(RacePageDetails pageDetails, Selectable targetSelectable) {
                racePageDetails = pageDetails;
                selectable      = targetSelectable;
            }
        }

        /// <summary>
        /// Shows the race definition's local leaderboard, cast to LeaderboardEntry, for the given
        /// class.
        /// </summary>
        public class ViewRaceLeaderboardEvent : IEvent {
            public RaceDefinition race;
            public ClassType      classType;
            public Selectable     selectable;

            public ViewRaceLeaderboardEvent(RaceDefinition raceDefinition, ClassType raceClassType, Selectable targetSelectable) {
                race       = raceDefinition;
                classType  = raceClassType;
                selectable = targetSelectable;
            }
        }

        /// <summary>
        /// Carries the left index of the target spread. The handler drops values outside the page
        /// list.
        /// </summary>
        public class FlipToPageEvent : IEvent {
            public readonly int nextLeftPage;

            public FlipToPageEvent(int leftPageIndex) {
                nextLeftPage = leftPageIndex;
            }
        }

        /// <summary>
        /// Replays the track's reward unlock on demand and then restores focus to selectable.
        /// </summary>
        public class ShowCarRewardEvent : IEvent {
            public RacePageDetails racePageDetails;
            public Selectable      selectable;

            public ShowCarRewardEvent(RacePageDetails pageDetails, Selectable targetSelectable) {
                racePageDetails = pageDetails;
                selectable      = targetSelectable;
            }
        }

        /// <summary>
        /// The ControllerChanged subscription is undone only on the last line, after the event loop
        /// and teardown finish normally.
        /// </summary>
        public async UniTask Flow() {
            RewiredGlyphManager.ControllerChanged += SetSelectableElement;
            
            BottomBar.southButton.Disable();
            CarPreviewRenderManager.Get.CustomUpdateLookAt(CarPreviewCameraPositionType.Career, true);
            Show(true);
            
            // The tutorial popup finishes before any handler is registered, so logbook input is
            // not processed while it is up.
            await TutorialChampionshipsPopup.Get.Flow();

            EventLoop eventLoop = new EventLoop("Career Races Window", this);
            // The team must be set before InitClassSelectors and CheckCompletionAchievements read
            // its classes.
            selectedTeamDefinition = CareerManager.Get.LatestSelectedTeam;
            InitializeHandlers(eventLoop);
            InitClassSelectors();
            
            // leftPage and rightPage are null until RefreshUI has built the starting spread, so
            // the decoration calls must come after it.
            await RefreshUI();
            
            leftPage.UpdateDecorations(UnityEngine.Random.value);
            rightPage.UpdateDecorations(UnityEngine.Random.value);
            
            try {
                // Checks the last race of the team's last class. Last throws on an empty list, and
                // this try turns that or any other failure into a log entry instead of stopping
                // the screen.
                CheckCompletionAchievements(selectedTeamDefinition.raceClasses.Last()?.races.Last());
            } catch {
                Debug.LogError("Couldn't check completion achievements");
            }

            // Handlers run inside this loop, and everything after the await is teardown.
            UniTask eventLoopTask = controller.RunLoop(eventLoop);
            await eventLoopTask;
            
            // Re-applies the playable race's car setup and class to the key and holder elements,
            // then refreshes the home art before the screen hides.
            carKeysElement.Reset(true);
            carHolderElement.InitFromCarSetup(playableRacePageDetails.race.raceCarSetup, playableRacePageDetails.raceClass.classType);
            carKeysBackgroundElement.SetVisuals(playableRacePageDetails.race.raceCarSetup.iconColor, playableRacePageDetails.raceClass.classType);
            HomeWindow.Get.UpdateArtController();
            
            pagesController.ReleasePages();
            Hide(true);
            RewiredGlyphManager.ControllerChanged -= SetSelectableElement;
        }

        protected override void InitializeHandlers(EventLoop eventLoop) {
            // The base handlers are registered first; the ones below add to them.
            base.InitializeHandlers(eventLoop);

            eventLoop.AddHandler<FlipToPageEvent>(async e => {
                // Example: with 6 page details, indexes -2 and 6 are rejected, while 0, 2 and 4
                // are accepted.
                if (e.nextLeftPage < 0 || e.nextLeftPage >= pagesController.pageDetails.Count) return;

                carKeysElement.Reset(true);
                // The old pair is kept because the fields are overwritten next, but the flip
                // animation and the release still need the old pages.
                var oldPages = (leftPage, rightPage);
                Debug.LogError(e.nextLeftPage);
                PageController newLeftPage = pagesController.GetPage(e.nextLeftPage);
                PageController newRightPage = pagesController.GetPage(e.nextLeftPage + 1);
                leftPage                                  = newLeftPage;
                rightPage                                 = newRightPage;
                // Old pages are hidden before the new ones are shown. A page object that is in
                // both spreads ends up active, so ReleaseInactivePage keeps it.
                oldPages.Item1.gameObject.SetActive(false);
                oldPages.Item2.gameObject.SetActive(false);
                leftPage.gameObject.SetActive(true);
                rightPage.gameObject.SetActive(true);

                // A larger old left index means moving back. Example: going from 4/5 to 0/1 turns
                // old page 4 from left to right, while going from 0/1 to 4/5 turns old page 1 from
                // right to left. An equal index takes the right-to-left path.
                if (oldPages.Item1.pageIndex > e.nextLeftPage) {
                    await FlipPagesLeftToRight(oldPages.Item1);
                }
                else {
                    await FlipPagesRightToLeft(oldPages.Item2);
                }

                ReleaseInactivePage(oldPages.Item1);
                ReleaseInactivePage(oldPages.Item2);
                SetSelectableElement();
            });

            eventLoop.AddHandler<ChooseRaceEvent>(async e => {
                // Order matters: CareerManager learns the race and class, the race runs, the
                // track's reward unlocks if it is now completed, and the pages rebuild with the
                // new statuses.
                SelectRaceAndClass();
                await StartRace();
                await CheckRaceStatusAndUnlockRewards(e.racePageDetails);
                await RefreshUI();
            });

            eventLoop.AddHandler<ChooseRaceClassEvent>(async e => {
                // Picking the class that is already selected does nothing.
                if (currentPageClass != e.selector) {
                    if (currentPageClass != null) {
                        currentPageClass.PlaySelectedAnimation(false);
                    }
                    BottomBar.southButton.Disable();
                    CareerManager.Get.SelectRaceClass(e.selector.raceClassDefinition);
                    currentPageClass = e.selector;
                    // Flips to the playable page when it is in this class, otherwise to the
                    // class's first page. The flip is queued through EnqueueEvent, while
                    // SkipToPage uses RaiseEvent.
                    SkipToClass(currentPageClass.raceClassDefinition.classType);
                    RefreshBarsVisibility();
                    InitializeSelectButton();
                    SetSelectableElement();
                }
            });

            eventLoop.AddHandler<ViewPhotoEvent>(async e => {
                BottomBar.southButton.Disable();
                // Page raycasting is off while the popup is open and back on after it. The bottom
                // button and selection are rebuilt because the popup flow may have changed them.
                pageRaycastMapper.isEnabled = false;
                await ViewPhotoPopup.Get.Flow(e.dateText, e.photoSprite);
                EventSystem.current.SetSelectedGameObject(e.selectable.gameObject);
                pageRaycastMapper.isEnabled = true;
                RefreshBarsVisibility();
                InitializeSelectButton();
            });

            eventLoop.AddHandler<ShowCarRewardEvent>(async e => {
                BottomBar.southButton.Disable();
                await e.racePageDetails.raceTrack.reward.UnlockReward(true, true);
                EventSystem.current.SetSelectedGameObject(e.selectable.gameObject);
                RefreshBarsVisibility();
                InitializeSelectButton();
                SetSelectableElement();
            });

            eventLoop.AddHandler<ViewTrackLeaderboardEvent>(async e => {
                BottomBar.southButton.Disable();
                pageRaycastMapper.isEnabled = false;

                List<LeaderboardEntry> entries = e.racePageDetails.leaderboardEntries;
                // Null or empty entries skip the popup, but focus, raycasts and buttons are still
                // restored below.
                if (entries != null && entries.Count > 0) {
                    // Sorts a copy by ascending rank, so the list stored on the page details keeps
                    // its order.
                    List<LeaderboardEntry> leaderboardEntries = e.racePageDetails.leaderboardEntries.ToList();
                    leaderboardEntries = leaderboardEntries.OrderBy(leaderboardEntry => leaderboardEntry.rank).ToList();
                    await LeaderboardPopup.Get.Flow(leaderboardEntries, e.racePageDetails.raceClass.classType);
                }

                EventSystem.current.SetSelectedGameObject(e.selectable.gameObject);
                pageRaycastMapper.isEnabled = true;
                RefreshBarsVisibility();
                InitializeSelectButton();
            });

            eventLoop.AddHandler<ViewRaceLeaderboardEvent>(async e => {
                BottomBar.southButton.Disable();
                pageRaycastMapper.isEnabled = false;
                // The local leaderboard is converted with Cast, which throws if an element is not
                // a LeaderboardEntry.
                await LeaderboardPopup.Get.Flow(e.race.GetRaceLocalLeaderboard().Cast<LeaderboardEntry>().ToList(), e.classType);
                EventSystem.current.SetSelectedGameObject(e.selectable.gameObject);
                pageRaycastMapper.isEnabled = true;
                RefreshBarsVisibility();
                InitializeSelectButton();
            });

            eventLoop.AddHandler<OpenWishlistNowPopupEvent>(async _ => {
                BottomBar.southButton.Disable();
                pageRaycastMapper.isEnabled = false;
                await WishlistNowPopup.Get.Flow();
                pageRaycastMapper.isEnabled = true;
                RefreshBarsVisibility();
                InitializeSelectButton();
            });
        }

        /// <summary>
        /// The static right renderer shows the new right page under the turning sheet, the dynamic
        /// renderer animates the old right page into the new left one, and the static left renderer
        /// then takes the new left page.
        /// </summary>
        async UniTask FlipPagesRightToLeft(PageController oldRightPage) {
            rightPageStaticRenderer.UpdateRenderer(rightPage, null);
            await dynamicPageRenderer.FlipPageRightToLeft(oldRightPage, leftPage);
            leftPageStaticRenderer.UpdateRenderer(null, leftPage);
        }

        /// <summary>
        /// This mirrors the right-to-left flip: the new left page goes under first, the old left
        /// sheet turns onto the new right page, and the right renderer is updated last.
        /// </summary>
        async UniTask FlipPagesLeftToRight(PageController oldLeftPage) {
            leftPageStaticRenderer.UpdateRenderer(null, leftPage);
            await dynamicPageRenderer.FlipPageLeftToRight(rightPage, oldLeftPage);
            rightPageStaticRenderer.UpdateRenderer(rightPage, null);
        }

        /// <summary>
        /// Only pages the flip left inactive go back to pagesController. A page still shown in the
        /// new spread is kept.
        /// </summary>
        void ReleaseInactivePage(PageController page) {
            if (!page.gameObject.activeSelf) {
                pagesController.ReleasePage(page);
            }
        }

        /// <summary>
        /// Binds the bottom south button to the action under the "button.select" label key.
        /// </summary>
        public void SetSelectEvent(UnityAction action) {
            BottomBar.southButton.Init(action.Invoke, "button.select");
        }

        /// <summary>
        /// Refreshes the cached playable details and hands their race and class to CareerManager
        /// before the race loads.
        /// </summary>
        void SelectRaceAndClass() {
            playableRacePageDetails = pagesController.GetPlayableRaceDetails();
            CareerManager.Get.SelectRace(playableRacePageDetails.race);
            CareerManager.Get.SelectRaceClass(playableRacePageDetails.raceClass);
        }

        /// <summary>
        /// The logbook is hidden and its pages released before loading. Afterwards the camera is
        /// restored, fog is turned off and the window is shown without a transition, and the
        /// ChooseRaceEvent handler rebuilds the pages.
        /// </summary>
        async UniTask StartRace() {
            DisableButtons();
            logbook3dContent.Hide();
            pagesController.ReleasePages();
            await GameLoadingWindow.Get.CareerFlowSingle(playableRacePageDetails);
            HomeWindow.Get.UpdateArtController();
            CarPreviewRenderManager.Get.CustomUpdateLookAt(CarPreviewCameraPositionType.Career, true);
            RenderSettings.fog = false;
            Show(false);
        }

        void DisableButtons() {
            BottomBar.southButton.Disable();
            TopBar.eastButton.Disable();
            carKeysElement.Reset(true);
            // Sets the input module's submit button to "Submit" again; OnShow clears it while the
            // screen is up.
            RewiredGlyphManager.Get.InputModule.submitButton = "Submit";
        }

        async UniTask CheckRaceStatusAndUnlockRewards(RacePageDetails racePageDetails) {
            // The status comes from the playable race, checked for the chosen page's track path.
            // Only a Completed track unlocks its reward.
            if (playableRacePageDetails.race.GetRallyTrackStatus(racePageDetails.raceTrack.trackPathDefinition) ==
                RaceDefinition.RaceTrackStatus.Completed) {
                await racePageDetails.raceTrack.reward.UnlockReward(true, true);
            }
        }

        async UniTask RefreshUI() {
            // Waits until the end of the current frame before the pages are rebuilt.
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
            await InitLogbookContent();
            CarPreviewRenderManager.Get.CustomUpdateLookAt(CarPreviewCameraPositionType.Career, true);
            SetSelectableElement();
            RefreshBarsVisibility();
            InitializeSelectButton();
        }

        void InitializeSelectButton() {
            // The button closure captures these details now, which is why every handler calls this
            // again after the spread or the statuses change.
            RacePageDetails detailsPage =
                pagesController
                    .GetPlayableRaceDetails();
            Selectable selectedElement = leftPage.GetSelectableElement() == null
                ? rightPage.GetSelectableElement()
                : leftPage.GetSelectableElement();
            if (selectedElement != null) {
                EventSystem.current.SetSelectedGameObject(selectedElement.gameObject);
            }
            
            BottomBar.southButton.Init(() => {
                // When the playable page is in the visible spread, Drive starts it only if it is
                // available and not completed. Otherwise Drive flips to the spread that holds the
                // playable page.
                if (leftPage.pageIndex == detailsPage.pageIndex || rightPage.pageIndex == detailsPage.pageIndex) {
                    if (!detailsPage.completed && detailsPage.available) {
                        controller.RaiseEvent(new ChooseRaceEvent(playableRacePageDetails));
                    }
                }
                else {
                    SkipToPage();
                }
            }, "button.drive");
        }

        public override void OnShow(bool playTransition) {
            base.OnShow(playTransition);
            // The first showing only activates the 3D content. Later showings play its Show
            // animation.
            if (logbook3dContent.gameObject.activeSelf) {
                logbook3dContent.Show();
            }
            else {
                logbook3dContent.gameObject.SetActive(true);
            }
            pageRaycastMapper.isEnabled = true;
            // The submit button name stays empty while the screen is shown, and OnFinish and
            // DisableButtons set it back to "Submit".
            RewiredGlyphManager.Get.InputModule.submitButton = "";
        }
        
        void CheckCompletionAchievements(RaceDefinition raceDefinition) {
            if (raceDefinition != null && raceDefinition.GetRallyRaceStatus() == RaceDefinition.RaceTrackStatus.Completed) {
                // Maps the team's biome to its championship-completed stat. Any other biome yields
                // null.
                StatDefinition statToIncrement = selectedTeamDefinition.biomeType switch {
                    BiomesManager.BiomeEnum.Holzberg    => StatsConfigs.ChampionshipCompletedBenzin,
                    BiomesManager.BiomeEnum.Revontuli   => StatsConfigs.ChampionshipCompletedNorthern,
                    BiomesManager.BiomeEnum.DryCrumbs   => StatsConfigs.ChampionshipCompletedGassol,
                    BiomesManager.BiomeEnum.VinhVang    => StatsConfigs.ChampionshipCompletedSteel,
                    _                                   => null
                };

                int currentValue = StoreManager.Get.GetStatValue(statToIncrement);
                // A value of exactly 1 returns early, so a stat that already counts one completion
                // is not incremented again here.
                if (currentValue == 1) {
                    return;
                }
                StoreManager.Get.IncrementStatValue(statToIncrement, 1);
            }
        }

        public override void OnFinish(bool playTransition) {
            base.OnFinish(playTransition);
            logbook3dContent.Hide();
            pageRaycastMapper.isEnabled = false;
            RewiredGlyphManager.Get.InputModule.submitButton = "Submit";
        }

        void InitClassSelectors() {
            // classSelectors needs at least as many entries as the team has classes. Extra
            // selectors are left as they are.
            List<RaceClassDefinition> raceClassesDefinitions = selectedTeamDefinition.raceClasses;
            for (int i = 0; i < raceClassesDefinitions.Count; i++) {
                classSelectors[i].Init(raceClassesDefinitions[i], selectedTeamDefinition, false);
            }

            // Highlights the selector whose class id matches CareerManager's latest selected
            // class. If none matches, nothing is highlighted.
            currentPageClass = classSelectors.FirstOrDefault(c => c.raceClassDefinition.id == CareerManager.Get.LatestSelectedRaceClass.id);

            if (currentPageClass != null) {
                currentPageClass.PlaySelectedAnimation(true);
            }
            teamBandController.UpdateBand();
        }

        async UniTask InitLogbookContent() {
            // Page details are built first, because the starting spread, the static renderers and
            // the playable cache all read them.
            await pagesController.InitPagesDetails();
            InitializeStartingPages();
            leftPageStaticRenderer.UpdateRenderer(null, leftPage);
            rightPageStaticRenderer.UpdateRenderer(rightPage, null);
            playableRacePageDetails = pagesController.GetPlayableRaceDetails();
            classBandController.UpdateBand(playableRacePageDetails.raceClass.classType);
        }

        void InitializeStartingPages() {
            // Opens at the first page that is not completed, or at the last page when every page
            // is done.
            PageDetails firstNotCompletedPage = pagesController.pageDetails.FirstOrDefault(d => d.completed == false) ?? pagesController.pageDetails.Last();
            int leftPageIndex;
            // Rounds down to an even left index. Example: page 7 gives spread 6/7, and page 4
            // gives spread 4/5.
            if (firstNotCompletedPage.pageIndex % 2 == 0) {
                leftPageIndex = firstNotCompletedPage.pageIndex;
            }
            else {
                leftPageIndex = firstNotCompletedPage.pageIndex - 1;
            }

            leftPage = pagesController.GetPage(leftPageIndex);
            rightPage = pagesController.GetPage(leftPageIndex + 1);
        }

        /// <summary>
        /// Moves focus, shows the car keys on the playable page's side when that page is visible,
        /// and makes the class band and selector follow the right page's class.
        /// </summary>
        void SetSelectableElement() {
            InternalSetSelectableElement();
            RacePageDetails playablePageDetails = pagesController.GetPlayableRaceDetails();
            ClassType pageClassType = rightPage.GetRaceClassType();
            
            if (leftPage.pageIndex == playablePageDetails.pageIndex || rightPage.pageIndex == playablePageDetails.pageIndex) {
                CarSetupDefinition carSetup = playableRacePageDetails.race.raceCarSetup;
                ClassType classType = playableRacePageDetails.raceClass.classType;
                // An even playable index means the page is on the left, so the keys play on that
                // side.
                carKeysElement.Play(playablePageDetails.pageIndex % 2 == 0, carSetup.iconColor, classType);
                carHolderElement.InitFromCarSetup(carSetup, classType, false);
                carKeysBackgroundElement.SetVisuals(carSetup.iconColor, classType);
            }
            else {
                carKeysElement.Reset(true);
            }

            if (currentPageClass == null || currentPageClass.raceClassDefinition.classType != pageClassType) {
                classBandController.UpdateBand(pageClassType);
                if (currentPageClass != null) {
                    currentPageClass.PlaySelectedAnimation(false);
                }
                // Picks the selector whose class type equals the right page's class; it stays null
                // if none matches.
                currentPageClass = classSelectors.FirstOrDefault(c => c.raceClassDefinition.classType == rightPage.GetRaceClassType());
                if (currentPageClass != null) {
                    currentPageClass.PlaySelectedAnimation(true);
                }
            }
        }

        void InternalSetSelectableElement() {
            HardwareDefinition activeController = RewiredGlyphManager.Get.GetLastActiveController();
            // With mouse or undefined input, raycasts stay on and focus is left alone.
            if (activeController == HardwareDefinition.Mouse || activeController == HardwareDefinition.Undefined) {
                pageRaycastMapper.isEnabled = true;
                return;
            }

            pageRaycastMapper.isEnabled = false;

            RacePageDetails detailsPage = pagesController.GetPlayableRaceDetails();

            Selectable selectedElement;
            // For gamepad input, focus goes to the left page's selectable element, or to the right
            // page's when the left one has none.
            if (detailsPage != null && (detailsPage.pageIndex == leftPage.pageIndex || detailsPage.pageIndex == rightPage.pageIndex)) {
                selectedElement = leftPage.GetSelectableElement() == null ? rightPage.GetSelectableElement() : leftPage.GetSelectableElement();
            }
            else {
                selectedElement = leftPage.GetSelectableElement();
                if (selectedElement == null) {
                    selectedElement = rightPage.GetSelectableElement();
                }
            }
            
            if (selectedElement != null) {
                EventSystem.current.SetSelectedGameObject(selectedElement.gameObject);
            }
        }
        /// <summary>
        /// Read access to the visible spread for other components.
        /// </summary>
        public PageController GetLeftPage() {
            return leftPage;
        }
        public PageController GetRightPage() {
            return rightPage;
        }

        /// <summary>
        /// Flips to the spread that holds the playable page. Example: playable page 9 raises a flip
        /// to left index 8.
        /// </summary>
        async void SkipToPage() {
            RacePageDetails playablePageDetails = pagesController.GetPlayableRaceDetails();
            int leftPageIndex;
            if (playablePageDetails.pageIndex % 2 == 0) {
                leftPageIndex = playablePageDetails.pageIndex;
            }
            else {
                leftPageIndex = playablePageDetails.pageIndex - 1;
            }
            
            controller.RaiseEvent(new FlipToPageEvent(leftPageIndex));
        }

        void SkipToClass(ClassType classType) {
            PageDetails playablePageDetails = pagesController.GetPlayableRaceDetails();
            // Compares against the cached playableRacePageDetails. When its class differs, the
            // target is the first page of the requested class.
            if (playableRacePageDetails.raceClass.classType != classType) {
                playablePageDetails = pagesController.GetFirstClassTypePage(classType);
            }

            // The same even rounding as the starting spread: index 3 gives a left page of 2.
            int leftPageIndex;
            if (playablePageDetails.pageIndex % 2 == 0) {
                leftPageIndex = playablePageDetails.pageIndex;
            }
            else {
                leftPageIndex = playablePageDetails.pageIndex - 1;
            }
            controller.EnqueueEvent(new FlipToPageEvent(leftPageIndex));
        }
    }
}
