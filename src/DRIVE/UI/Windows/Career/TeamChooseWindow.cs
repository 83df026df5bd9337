/*
 * Lets the player browse the teams from CareerManager, preview each team's three cars, copilot and
 * diorama, choose one and go on to the career races screen. Flow builds one selector element per
 * runtime team the first time it runs, starts the event loop and waits for the team tutorial
 * popup. Only after that does it add this window's handlers and set up the bottom button. The next
 * and previous buttons raise relative ChangeTeamEvents, which resolve to absolute
 * TeamChooseEvents. Choosing a team updates CareerManager, the preview models, the selectors and
 * the bottom button, whose label and action follow the current selector's status.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using DRIVE.CarSetups.Core;
using DRIVE.Managers;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.UI.Core;
using DRIVE.UI.Popups;
using DRIVE.UI.Windows.Career.Definitions;
using DRIVE.UI.Windows.Career.Elements;
using DRIVE.UI.Windows.Garage;
using DRIVE.UI.Windows.Team;
using DRIVE.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace DRIVE.UI.Windows.Career
{
    public class TeamChooseWindow : ScreenSingleton<TeamChooseWindow, VoidC>
    {
        [SerializeField]
        private Button nextTeamButton;

        [SerializeField]
        private Button prevTeamButton;

        [SerializeField]
        private TeamStatsPanel teamStatsPanel;

        [SerializeField]
        private Image teamImage;

        [SerializeField]
        private RectTransform carSelectorsContainer;

        [SerializeField]
        private TeamSelectorElement teamSelectorElementPrefab;

        /// <summary>
        /// The team shown and used by the handlers. It is set from CareerManager's latest selected
        /// team on every Flow.
        /// </summary>
        public TeamDefinition currentTeamDefinition;

        /// <summary>
        /// Kept in the same order as CareerManager.RuntimeTeams, because UpdateSelectors pairs the
        /// two lists by position.
        /// </summary>
        private List<TeamSelectorElement> teamSelectors = new List<TeamSelectorElement>();

        /// <summary>
        /// Must be set before UpdateButtons runs, since UpdateButtons switches on this element's
        /// Status.
        /// </summary>
        private TeamSelectorElement currentTeamSelectorElement;

        private void Awake()
        {
            Insta.Init(this);
            InitializeButtons();
        }

        private void InitializeButtons()
        {
            nextTeamButton.onClick.AddListener(delegate
            {
                controller.RaiseEvent(new TeamChooseWindow.ChangeTeamEvent(1));
            });
            prevTeamButton.onClick.AddListener(delegate
            {
                controller.RaiseEvent(new TeamChooseWindow.ChangeTeamEvent(-1));
            });
        }

        public async UniTask Flow()
        {
            // Clears the UI selection so that no earlier element stays selected when the window
            // opens.
            EventSystem.current.SetSelectedGameObject(null);
            CarPreviewRenderManager.Get.CustomUpdateLookAt(
                CarPreviewCameraPositionType.CareerSelection,
                true);
            Show(true);
            currentTeamDefinition = CareerManager.Get.LatestSelectedTeam;
            InitializeTeamSelectorElements();
            // Not awaited, so the car models keep loading while Flow carries on.
            LoadCopilotModels();
            EventLoop eventLoop = new EventLoop("Team Choose Window", this);
            // The loop starts before the tutorial popup. This window's handlers and bottom button
            // are set up only after the tutorial's Flow returns.
            UniTask loopTask = controller.RunLoop(eventLoop);
            await ScreenSingleton<TutorialChooseTeamPopup, VoidC>.Get.Flow();
            InitializeHandlers(eventLoop);
            UpdateButtons();
            await loopTask;
            Hide(true);
            // Hides the three preview cars once the loop ends. The copilot and diorama are not
            // touched here.
            CarPreviewRenderManager.Get.SetActiveCar(false);
            CarPreviewRenderManager.Get.SetActiveCar2(false);
            CarPreviewRenderManager.Get.SetActiveCar3(false);
        }

        protected override void InitializeHandlers(EventLoop eventLoop)
        {
            base.InitializeHandlers(eventLoop);
            eventLoop.AddHandler(async delegate(TeamChooseWindow.TeamChooseEvent e)
            {
                // Choosing the selector that is already current does nothing.
                if (currentTeamSelectorElement == e.selector)
                {
                    return;
                }

                currentTeamDefinition = e.selector.TeamDefinition;
                // The choice is stored in CareerManager right away, before the preview models
                // finish loading.
                CareerManager.Get.SelectTeam(currentTeamDefinition);
                currentTeamSelectorElement = e.selector;
                RefreshBarsVisibility();
                LoadCopilotModels();
                // UpdateSelectors gives each selector its new status before UpdateButtons reads
                // the current selector's Status.
                UpdateSelectors();
                UpdateButtons();
            });
            eventLoop.AddHandler(async delegate(TeamChooseWindow.ChangeTeamEvent e)
            {
                // Adding Count keeps the sum non-negative before the modulo, so stepping wraps in
                // both directions. With 4 teams, position 0 and a step of -1 gives (0 - 1 + 4) % 4
                // = 3, and position 3 and a step of +1 gives (3 + 1 + 4) % 4 = 0. An empty list
                // throws DivideByZeroException.
                int num = (teamSelectors.IndexOf(currentTeamSelectorElement) + e.index + teamSelectors.Count)
                    % teamSelectors.Count;
                // Goes through TeamChooseEvent, so stepping and picking a team directly share one
                // code path.
                controller.EnqueueEvent(new TeamChooseWindow.TeamChooseEvent(teamSelectors[num]));
            });
            eventLoop.AddHandler(async delegate(TeamChooseWindow.ShowCareerWindowEvent e)
            {
                // A locked team is not selected in CareerManager, but the races window still
                // opens.
                if (currentTeamDefinition.status != TeamDefinition.TeamStatus.Locked)
                {
                    CareerManager.Get.SelectTeam(currentTeamDefinition);
                }

                // The preview objects are turned off while the races window is open. Once its Flow
                // returns, they are turned back on and the camera is reset.
                CarPreviewRenderManager.Get.SetActiveCar(false);
                CarPreviewRenderManager.Get.SetActiveCar2(false);
                CarPreviewRenderManager.Get.SetActiveCar3(false);
                CarPreviewRenderManager.Get.SetActiveCopilot(false);
                CarPreviewRenderManager.Get.SetActiveDiorama(false);
                Hide(false);
                await ScreenSingleton<CareerRacesWindow, VoidC>.Get.Flow();
                CarPreviewRenderManager.Get.SetActiveCar(true);
                CarPreviewRenderManager.Get.SetActiveCar2(true);
                CarPreviewRenderManager.Get.SetActiveCar3(true);
                CarPreviewRenderManager.Get.SetActiveCopilot(true);
                CarPreviewRenderManager.Get.SetActiveDiorama(true);
                CarPreviewRenderManager.Get.CustomUpdateLookAt(
                    CarPreviewCameraPositionType.CareerSelection,
                    true);
                // After returning, the bars and the bottom button are refreshed to match the team
                // that is current now.
                Show(false);
                RefreshBarsVisibility();
                UpdateButtons();
            });
            eventLoop.AddHandler(async delegate(OpenGenericPopupEvent e)
            {
                await ScreenSingleton<GenericPopup, VoidC>.Get.Flow(
                    e.title,
                    e.description,
                    null,
                    true);
            });
        }

        private void InitializeTeamSelectorElements()
        {
            currentTeamDefinition = CareerManager.Get.LatestSelectedTeam;
            List<TeamDefinition> runtimeTeams = CareerManager.Get.RuntimeTeams;
            // Selectors are built only once and later Flows reuse them. RuntimeTeams must
            // therefore not grow beyond teamSelectors.Count, or UpdateSelectors indexes out of
            // range.
            if (teamSelectors == null || teamSelectors.Count == 0)
            {
                teamSelectors = new List<TeamSelectorElement>();
                for (int i = 0; i < runtimeTeams.Count; i++)
                {
                    TeamSelectorElement selector = Instantiate(
                        teamSelectorElementPrefab,
                        carSelectorsContainer);
                    teamSelectors.Add(selector);
                    // Teams are matched by their index field, not by list position or reference.
                    if (currentTeamDefinition.index == runtimeTeams[i].index)
                    {
                        currentTeamSelectorElement = selector;
                    }
                }
            }

            // Moves the next button to the end of its parent's child order, placing it after its
            // siblings.
            nextTeamButton.transform.SetAsLastSibling();
            teamImage.sprite = currentTeamDefinition.teamLogoColor;
            UpdateSelectors();
        }

        private async void UpdateSelectors()
        {
            List<TeamDefinition> runtimeTeams = CareerManager.Get.RuntimeTeams;
            for (int i = 0; i < runtimeTeams.Count; i++)
            {
                GarageWindow.CarSelectorStatus newStatus = GarageWindow.CarSelectorStatus.NotSelected;
                if (currentTeamDefinition.index == runtimeTeams[i].index)
                {
                    newStatus = GarageWindow.CarSelectorStatus.Selected;
                    // Keeps the current element in step with currentTeamDefinition on every
                    // update.
                    currentTeamSelectorElement = teamSelectors[i];
                }

                teamSelectors[i].UpdateElement(runtimeTeams[i], newStatus);
            }

            teamStatsPanel.UpdatePanel(currentTeamDefinition);
            teamImage.sprite = currentTeamDefinition.teamLogoColor;
            // Nothing follows this yield, and callers do not await this async void method, so they
            // continue at once.
            await UniTask.Yield(PlayerLoopTiming.PostLateUpdate);
        }

        private void UpdateButtons()
        {
            // Any status other than these three leaves the south button as it was.
            switch (currentTeamSelectorElement.Status)
            {
                case GarageWindow.CarSelectorStatus.Selected:
                    BottomBar.southButton.Init(
                        delegate
                        {
                            controller.RaiseEvent(new TeamChooseWindow.ShowCareerWindowEvent());
                        },
                        "button.drive",
                        true);
                    break;
                case GarageWindow.CarSelectorStatus.NotSelected:
                    BottomBar.southButton.Init(
                        delegate
                        {
                            controller.RaiseEvent(
                                new TeamChooseWindow.TeamChooseEvent(currentTeamSelectorElement));
                        },
                        "button.equip",
                        true);
                    break;
                case GarageWindow.CarSelectorStatus.Locked:
                    BottomBar.southButton.Init(
                        delegate
                        {
                            controller.RaiseEvent(
                                new OpenGenericPopupEvent(
                                    "popup.title.newTeamSoon",
                                    "popup.description.newTeamSoon"));
                        },
                        "button.locked",
                        true);
                    break;
            }
        }

        private async UniTask LoadCopilotModels()
        {
            // The copilot and diorama come first. The three cars are then set up one after
            // another, each awaited before the next begins.
            CarPreviewRenderManager.Get.InstantiateCopilotMesh(currentTeamDefinition.copilotPrefab);
            CarPreviewRenderManager.Get.InstantiateDiorama(currentTeamDefinition.dioramaPrefab);
            CarPresetPreviewHolder car1 = CarPreviewRenderManager.Get.CarVisualController;
            await car1.InitFromCarSetup(
                currentTeamDefinition.teamCar,
                currentTeamDefinition.teamCarClass,
                false);
            CarPresetPreviewHolder car2 = CarPreviewRenderManager.Get.CarVisualController2;
            await car2.InitFromCarSetup(
                currentTeamDefinition.teamCar2,
                currentTeamDefinition.teamCar2Class,
                false);
            CarPresetPreviewHolder car3 = CarPreviewRenderManager.Get.CarVisualController3;
            await car3.InitFromCarSetup(
                currentTeamDefinition.teamCar3,
                currentTeamDefinition.teamCar3Class,
                false);
            // The cars are activated only after all three have been set up.
            CarPreviewRenderManager.Get.SetActiveCar(true);
            CarPreviewRenderManager.Get.SetActiveCar2(true);
            CarPreviewRenderManager.Get.SetActiveCar3(true);
            // Only the first car is reset to its parent's origin with no rotation.
            car1.transform.localPosition = Vector3.zero;
            car1.transform.localRotation = Quaternion.identity;
        }

        public class TeamChooseEvent : IEvent
        {
            public readonly TeamSelectorElement selector;

            public TeamChooseEvent(TeamSelectorElement teamSelector)
            {
                selector = teamSelector;
            }
        }

        /// <summary>
        /// index is a relative step: +1 for next and -1 for previous.
        /// </summary>
        private class ChangeTeamEvent : IEvent
        {
            public readonly int index;

            public ChangeTeamEvent(int i)
            {
                index = i;
            }
        }

        private class ShowCareerWindowEvent : IEvent
        {
        }
    }
}
