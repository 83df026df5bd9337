/*
 * Shows one store achievement as a selectable button. UpdateState shows the completed content from
 * the store's unlock state, and selecting the button raises an
 * AchievementsPopup.ShowAchievementDescriptionEvent carrying the achievement's definition through
 * the controller.
 */
using System.Linq;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.Managers;
using DRIVE.StoreSDKWrapper;
using DRIVE.StoreSDKWrapper.Core;
using DRIVE.UI.Popups;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DRIVE.UI.Elements
{
    public class AchievementStatusElement : MonoBehaviour, ISelectHandler
    {
        /// <summary>
        /// This value is matched against AchievementDefinition.id across every stats entry. The
        /// lookup is repeated on each access, not cached. If no achievement has this id, First
        /// throws InvalidOperationException, so UpdateState, OnSelect and IsUnlocked all fail.
        /// </summary>
        [SerializeField] private string achievementType;
        [SerializeField] private Button button;
        [SerializeField] private GameObject achievementCompletedContent;

        /// <summary>
        /// Marked for Insta.Init, which Awake calls before any selection can raise an event through
        /// it.
        /// </summary>
        [InstaBind] private Controller controller;

        public Selectable Selectable => button;

        private void Awake()
        {
            Insta.Init(this);
        }

        /// <summary>
        /// The achievement of StatsConfigs whose id is achievementType.
        /// </summary>
        private AchievementDefinition Achievement => StoreManager.Get.Stats.Values.SelectMany(s => s.achievements).First(a => a.id == achievementType);

        public void UpdateState()
        {
            // Shows the completed content only while the store reports the achievement unlocked.
            // Call this again after unlocks, because nothing here refreshes on its own.
            achievementCompletedContent.SetActive(IsUnlocked());
        }

        public void OnSelect(BaseEventData eventData)
        {
            controller.RaiseEvent(new AchievementsPopup.ShowAchievementDescriptionEvent(Achievement));
        }

        public bool IsUnlocked()
        {
            return StoreManager.Get.IsAchievementUnlocked(Achievement);
        }
    }
}
