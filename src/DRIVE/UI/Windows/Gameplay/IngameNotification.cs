/*
 * Base for HUD banners: Play activates the object, Stop sets the animator's close flag once, and
 * ForceStop hides it instantly; two flags keep repeated calls from restarting or re-closing a
 * banner.
 */
using UnityEngine;

namespace DRIVE.UI.Windows.Gameplay
{
    public abstract class IngameNotification : MonoBehaviour
    {
        public Animator animator;
        
        bool isPlaying;
        bool isClosing;
        
        public bool IsPlaying => isPlaying;
        
        public virtual void Play()
        {
            if (isPlaying) return;
            
            isPlaying = true;
            isClosing = false;
            gameObject.SetActive(true);
        }
        
        /// <summary>
        /// Stop leaves isPlaying set and only ForceStop clears it, so Play is ignored until
        /// ForceStop has run.
        /// </summary>
        public virtual void Stop()
        {
            if (!isPlaying || isClosing) return;
            isClosing = true;
            
            animator.SetBool("close", true);
        }

        public virtual void ForceStop()
        {
            isPlaying = false;
            isClosing = false;
            
            gameObject.SetActive(false);
        }
    }
}
