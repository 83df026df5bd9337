/*
 * A championship tutorial popup that walks the player through a list of steps, each with content,
 * a PlayerPrefs save key and a next button. A step counts as completed once its key holds 1, so
 * finished steps stay hidden across sessions. Flow returns at once if every step is done.
 * Otherwise it shows the popup with a copilot animator chosen from the latest selected team's
 * biome and runs an event loop. Each press of the active step's button enqueues a NextStep event;
 * its handler saves and hides the step, then either arms the next unfinished step or cancels the
 * loop, after which Flow hides the popup.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using DRIVE.Managers;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.UI.Core;
using DRIVE.UI.Navigation;
using DRIVE.UI.Windows;
using DRIVE.Utils;
using DRIVE.Utils.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace DRIVE.UI.Popups
{

    public class TutorialChampionshipsPopup : ScreenSingleton<TutorialChampionshipsPopup, VoidC>
    { 
        [SerializeField] private List<ChampionshipsTutorialStep> tutorialSteps;
        
        [SerializeField] private Animator hansAnimator;
        [SerializeField] private Animator emmaAnimator;
        [SerializeField] private Animator georgeAnimator;
        
        private LocalizedString titleString;
        private LocalizedString descriptionString;
        
        /// <summary>
        /// Event carrying the step whose next button was pressed.
        /// </summary>
        private class NextStep : IEvent
        {
            public ChampionshipsTutorialStep tutorialStep;
            
            public NextStep(ChampionshipsTutorialStep tutorialStep)
            {
                this.tutorialStep = tutorialStep;
            }
        }

        // ReSharper disable once ClassNeverInstantiated.Global
        [System.Serializable]
        public class ChampionshipsTutorialStep
        {
            public GameObject content;
            public string saveKey;
            public GamepadButton nextButton;
            
            /// <summary>
            /// Reads PlayerPrefs on every access with a default of 0, so a missing key means not
            /// completed.
            /// </summary>
            public bool IsCompleted => PlayerPrefs.GetInt(saveKey, 0) == 1;

            /// <summary>
            /// Hides the content of a completed step and disables its button completely;
            /// InitializeTutorialStepEvents arms a step later.
            /// </summary>
            public void Init()
            {
                content.SetActive(!IsCompleted);
                nextButton.invokeActions = false;
                nextButton.Button.interactable = false;
                nextButton.Button.onClick.RemoveAllListeners();
            }
        }
        
        private Animator copilotAnimator;

        void Awake()
        {
            Insta.Init(this);
            // Awake only hides finished steps and arms the first unfinished step. Flow decides
            // whether the popup is shown at all.
            tutorialSteps.ForEach(s => s.Init());
            InitializeTutorialStepEvents();
        }

        public async UniTask Flow()
        {
            if (tutorialSteps.TrueForAll(t => t.IsCompleted))
                return;
            
            Show();

            // Holzberg maps to hans, DryCrumbs to george and Revontuli to emma; any other biome
            // falls back to hans.
            copilotAnimator =
                CareerManager.Get.LatestSelectedTeam.biomeType switch
                {
                    BiomesManager.BiomeEnum.Holzberg => hansAnimator,
                    BiomesManager.BiomeEnum.DryCrumbs => georgeAnimator,
                    BiomesManager.BiomeEnum.Revontuli => emmaAnimator,
                    _ => hansAnimator
                };
                
            copilotAnimator.gameObject.SetActive(true);
            
            EventLoop eventLoop = new EventLoop("Tutorial Championships Popup", this);
            InitializeHandlers(eventLoop);
            await controller.RunLoop(eventLoop);
            
            Hide();
        }

        protected override void InitializeHandlers(EventLoop eventLoop)
        {
            eventLoop.AddHandler<NextStep>(async e =>
            {
                // Saved before the completion check below, which reads PlayerPrefs and so already
                // counts this step.
                PlayerPrefs.SetInt(e.tutorialStep.saveKey, 1);
                e.tutorialStep.content.SetActive(false);
                // Clearing the listener stops a further press on this step's button from enqueuing
                // a second NextStep.
                e.tutorialStep.nextButton.Button.onClick.RemoveAllListeners();
                
                if (tutorialSteps.TrueForAll(t => t.IsCompleted))
                {
                    Debug.LogError("all steps completed");
                    // Cancels the controller's latest loop, which here is the one Flow awaits
                    // before hiding.
                    controller.CancelLatestLoop();
                }
                else
                {
                    await InitializeTutorialStepEvents();
                }
            });
        }
        
        private async UniTask InitializeTutorialStepEvents()
        {
            // Picks the first step in list order whose key is still 0, so steps are armed one at a
            // time in that order.
            ChampionshipsTutorialStep tutorialStep = tutorialSteps.FirstOrDefault(s => PlayerPrefs.GetInt(s.saveKey, 0) == 0);

            if (tutorialStep != null)
            {
                tutorialStep.nextButton.invokeActions = true;
                // invokeActions is already on, but interactability and the listener wait until the
                // frame's last post-late-update point. A click during that wait finds no listener
                // and enqueues nothing.
                await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
                tutorialStep.nextButton.Button.interactable = true;
                tutorialStep.nextButton.Button.onClick.AddListener(() =>
                {
                    // Captures this step, so the handler saves and hides exactly the step that was
                    // armed.
                    controller.EnqueueEvent(new NextStep(tutorialStep));
                }); 
            }
        }
    }
}
