/*
 * Plays a trailer as a sequence of camera shots. PlayTrailer starts a coroutine that runs each
 * shot's MoveCamera in list order and waits for one to finish before starting the next.
 * trailerRunning is true while the sequence is in progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

    public class TrailerController : MonoBehaviour
    {
        [SerializeField] private List<SingleShot> shots;

        private bool trailerRunning;

        // Call this function to play the cinematic trailer
        public void PlayTrailer()
        {
            StartCoroutine(PlayShots());
        }
        
        private IEnumerator PlayShots()
        {
            trailerRunning = true;
            
            foreach (var shot in shots)
            {
                Debug.Log($"Starting shot {shot.index}");
                // Yielding the enumerator makes Unity run it as a nested routine to completion
                // before the loop continues.
                yield return shot.cameraShot.MoveCamera();
                Debug.Log($"Ended shot {shot.index}");
            }

            trailerRunning = false;
        }
    }

    /// <summary>
    /// index is used only in the log messages.
    /// </summary>
    [System.Serializable]
    public class SingleShot
    {
        public int index;
        public TrailerCameraShot cameraShot; 
    }
