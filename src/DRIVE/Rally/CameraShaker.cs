/*
 * Sways the camera's local position along two sine waves, scaled by the current car's carShake
 * value. A coroutine started in OnEnable picks a new target strength every half second within 25%
 * either side of the inspector strength. Update eases both the live strength and the position
 * toward their targets, so changes stay smooth.
 */
using System.Collections;
using DRIVE.Rally.Car;
using DRIVE.Rally.Managers;
using DRIVE.Utils;
using UnityEngine;

namespace DRIVE.Rally
{
    public class CameraShaker : MonoBehaviour
    {
        [SerializeField]
        private float shakeStrength = .2f;
        private float nextShakeStrength = .2f;
        private Vector2 shakeStrengthRange = new Vector2(0.15f, 0.25f);
        [SerializeField]
        private float shakeSpeed = 5f;
 
        private void Awake()
        {
            // The range is fixed once, from the inspector value; later easing of shakeStrength
            // never moves it. A strength of 0.2 gives 0.15 to 0.25.
            shakeStrengthRange.x = shakeStrength * .75f;
            shakeStrengthRange.y = shakeStrength * 1.25f;
        }
    
        private void OnEnable()
        {
            StartCoroutine(ChangeStrength());
        }
    
        private void Update()
        {
            // With no current car the camera keeps its last local position.
            if (CarController == null)
            {
                return;
            }

            float carShake = CarController.carShake;
            
            Vector3 nextPosition = Vector3.zero;
            // Sideways sway has half the amplitude of the vertical sway, and vertical sway runs
            // 1.75 times faster. At strength 0.2 they peak at 0.1 and 0.2 before carShake is
            // applied.
            nextPosition.x = .5f * shakeStrength * Mathf.Sin(Time.time * shakeSpeed);
            nextPosition.y = shakeStrength * Mathf.Sin(Time.time * shakeSpeed * 1.75f);
            
            // A carShake of 0 sets the target to the origin, so the camera settles back to rest.
            nextPosition *= carShake;

            // The blend factor is deltaTime times speed, so at 60 fps and speed 5 each frame
            // covers about 8% of the remaining gap.
            transform.localPosition = Vector3.Lerp(transform.localPosition, nextPosition, Time.deltaTime * shakeSpeed);
            shakeStrength = Mathf.Lerp(shakeStrength, nextShakeStrength, Time.deltaTime * shakeSpeed);
        }
        
        private CarController CarController => GameplayManager.Get.CurrentCarController;
    
        private IEnumerator ChangeStrength()
        {
            while (true)
            {
                nextShakeStrength = Random.Range(shakeStrengthRange.x, shakeStrengthRange.y);
                
                yield return new WaitForSeconds(.5f);
            }
        }
    }
}
