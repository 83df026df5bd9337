/*
 * Runs the achievements popup. Flow shows the screen, registers handlers on a new event loop,
 * refreshes every achievement element, starts the controller loop, selects the first element, and
 * hides the screen once the loop finishes. While the popup is open, selecting an element raises
 * ShowAchievementDescriptionEvent, and the handler puts that achievement's localized description
 * into the text field. The cancel button only raises GoBackEvent on the controller.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.StoreSDKWrapper.Core;
using DRIVE.UI.Core;
using DRIVE.UI.Elements;
using DRIVE.Utils.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

namespace DRIVE.UI.Popups
{
    /// <summary>
    /// Awake passes the instance to Insta.Init and adds the button listener once, so Flow can run
    /// again and again without stacking click handlers.
    /// </summary>
    public class AchievementsPopup : ScreenSingleton<AchievementsPopup, VoidC>
    {
        [SerializeField] private Button cancelButton;
        [SerializeField] private TMP_Text achievementDescription;
        [SerializeField] private List<AchievementStatusElement> achievementElements;
        private LocalizedString descriptionString;

        private void Awake()
        {
            Insta.Init(this);
            InitializeButtons();
        }

        private void InitializeButtons()
        {
            // The click only raises an event on the controller. The popup closes only when the
            // running loop returns to Flow.
            cancelButton.onClick.AddListener(() => { controller.RaiseEvent(new GoBackEvent()); });
        }

        public async UniTask Flow()
        {
            Show(true);
            var eventLoop = new EventLoop("Buy Car Popup", this);
            InitializeHandlers(eventLoop);
            // Element states are refreshed before the loop starts, so the list shows current
            // progress each time the popup opens.
            UpdateAchievements();
            var loop = controller.RunLoop(eventLoop);
            // Throws if achievementElements is empty; the first element is selected for controller
            // navigation once the loop waits, so that the description its selection raises shows.
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(achievementElements[0].gameObject);
            // Hide runs only after the loop has completed, whatever ended it.
            await loop;
            Hide(true);
        }

        protected override void InitializeHandlers(EventLoop eventLoop)
        {
            base.InitializeHandlers(eventLoop);
            // Each event replaces the description with the localized string for the achievement's
            // key. The async lambda contains no await, so it finishes at once.
            eventLoop.AddHandler<ShowAchievementDescriptionEvent>(async e =>
            {
                achievementDescription.text = descriptionString.GetString(e.achievement.descriptionTranslationKey);
            });
        }
        
        private void UpdateAchievements()
        {
            foreach (AchievementStatusElement achievementStatus in achievementElements)
            {
                achievementStatus.UpdateState();
            }
        }
        
        /// <summary>
        /// Raised for the achievement whose description should show, by its element when selected.
        /// </summary>
        public class ShowAchievementDescriptionEvent : IEvent
        {
            public readonly AchievementDefinition achievement;

            public ShowAchievementDescriptionEvent(AchievementDefinition achievement)
            {
                this.achievement = achievement;
            }
        }
    }
}
