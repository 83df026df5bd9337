/*
 * Each time the object is enabled, plays the assigned MMF_Player's feedbacks once per element of
 * feedbacksToPlay.
 */
using UnityEngine;
using MoreMountains.Feedbacks;

public class EnableFeel : MonoBehaviour
{
    public MMF_Player MMFPlayer;
    public MMFeedback[] feedbacksToPlay;

    private void OnEnable()
    {
        foreach (var item in feedbacksToPlay)
        {
            MMFPlayer.PlayFeedbacks();
        }
    }
}
