using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.Managers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DRIVE.UI.Elements
{
    public class AchievementStatusElement : MonoBehaviour, ISelectHandler
    {
        [SerializeField] private string achievementType;
        [SerializeField] private Button button;
        [SerializeField] private GameObject achievementCompletedContent;

        [InstaBind] private Controller controller;

        /// <summary>
        /// Exposes the button as a Selectable so that callers can use it without knowing this
        /// component's type.
        /// </summary>
        public Selectable Selectable => button;

        private void Awake()
        {
            Insta.Init(this);
        }

        public void UpdateState() {}

        public void OnSelect(BaseEventData eventData) {}

        public bool IsUnlocked()
        {
            return false;
        }
    }
}
