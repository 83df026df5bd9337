// Stand-in for Feel's MoreMountains.Feedbacks (MMF_Player, MMFeedbacks, MMFeedback): plain.
// Playing feedbacks does nothing visible and ends at once, so the player is never left playing.
using UnityEngine;

namespace MoreMountains.Feedbacks
{
    public partial class MMFeedbacks : MonoBehaviour
    {
        /// <summary>True while a play is running. A play ends as soon as it starts here, so
        /// this stays false.</summary>
        public bool IsPlaying { get; protected set; }

        /// <summary>Plays the feedbacks: none of them has anything to show or wait for here, so
        /// the play is over when this returns.</summary>
        public virtual void PlayFeedbacks()
        {
        }

        public virtual void StopFeedbacks()
        {
            IsPlaying = false;
        }
    }

    public partial class MMF_Player : MMFeedbacks
    {
    }

    /// <summary>One feedback of the legacy feedback list; plain.</summary>
    public partial class MMFeedback : MonoBehaviour
    {
    }
}
