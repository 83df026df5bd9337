/*
 * Hides a content object on Awake and switches between two feedback players. Each call stops one
 * player while starting the other, so only the latest show or hide request runs.
 */
using MoreMountains.Feedbacks;
using UnityEngine;


namespace DRIVE.Utils
{
    public class MMFPlayerDecorator : MonoBehaviour
    {
        public GameObject content;
        public MMF_Player showFeedback;
        public MMF_Player hideFeedback;

        private void Awake()
        {
            content.SetActive(false);

        }
        public void Show()
        {
            showFeedback.PlayFeedbacks();
            hideFeedback.StopFeedbacks();
        }

        public void Hide()
        {
            showFeedback.StopFeedbacks();
            hideFeedback.PlayFeedbacks();
        }
    }
}
