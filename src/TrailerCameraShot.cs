/*
 * Plays one shot of a trailer. MoveCamera activates this object and schedules each extra canvas to
 * appear after its delay and stay for its duration. It then slides the camera along its local axis
 * every frame until the shot's time runs out, and finally deactivates the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

    public class TrailerCameraShot : MonoBehaviour
    {
        [SerializeField] private Camera cam;
        [SerializeField] private float duration = 4.0f; // Duration of the shot in seconds
        [SerializeField] private Vector3 localMovement = Vector3.forward; // The local movement to apply to the camera in one frame
        [SerializeField] private float localMovementSpeed = 0.1f; // The local movement speed to apply to the camera in one frame
        [SerializeField] private List<TrailerAdditionalCanvas> additionalCanvases;
        
        public IEnumerator MoveCamera()
        {
            gameObject.SetActive(true);
            var shotDuration = duration;
            foreach (var additionalCanvas in additionalCanvases)
            {
                // These coroutines run on this component, so deactivating the object at the end of
                // the shot stops any canvas that has not finished its show and hide steps.
                StartCoroutine(ShowCanvas(additionalCanvas));
            }

            while (shotDuration > 0)
            {
                // The step is applied per frame and not scaled by deltaTime, so the distance
                // depends on frame rate: at 60 fps, a 4 s shot of forward * 0.1 moves about 24
                // units.
                cam.transform.Translate(localMovement * localMovementSpeed, Space.Self);  
                // The loop ends once the summed frame times reach duration; a duration of zero or
                // less skips movement entirely.
                shotDuration -= Time.deltaTime;
                yield return null;
            }
            gameObject.SetActive(false);
        }

        public IEnumerator ShowCanvas(TrailerAdditionalCanvas additionalCanvas)
        {
            yield return new WaitForSeconds(additionalCanvas.delay);
            additionalCanvas.canvas.SetActive(true);
            yield return new WaitForSeconds(additionalCanvas.duration);
            additionalCanvas.canvas.SetActive(false);
        }
    }

    /// <summary>
    /// Serialized timing for one overlay: delay and duration, in seconds, counted from the start of
    /// the shot.
    /// </summary>
    [System.Serializable]
    public class TrailerAdditionalCanvas
    {
        public GameObject canvas;
        public float delay;
        public float duration;
    }
