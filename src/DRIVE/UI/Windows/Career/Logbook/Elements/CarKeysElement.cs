/*
 * Drives a physics keychain prop placed on the left or right logbook page. Awake records the local
 * pose of the three rigidbodies and hides the object. Reset freezes the bodies and restores that
 * pose at a page-specific spot. Play resets, applies the car logo and class material, then
 * releases physics after an end-of-frame wait. The bodies stay kinematic while their transforms
 * are rewritten and turn dynamic only as Play's last step.
 */
using Cysharp.Threading.Tasks;
using DRIVE.CarSetups.Core;
using UnityEngine;

namespace DRIVE.UI.Windows.Career.Logbook.Elements
{
    public class CarKeysElement : MonoBehaviour
    {
        [SerializeField] private Vector3 leftPageInitialPosition;
        [SerializeField] private Vector3 rightPageInitialPosition;
        [SerializeField] private Rigidbody keychainRb;
        [SerializeField] private Rigidbody circleRb;
        [SerializeField] private Rigidbody keyRb;
        [SerializeField] private Material clMaterial;
        [SerializeField] private Material rsMaterial;
        [SerializeField] private Material xrMaterial;
        [SerializeField] private MeshRenderer keyMaterial;
        [SerializeField] private SpriteRenderer carLogoRenderer;

        private Vector3 keychainInitialPosition;
        private Vector3 circleInitialPosition;
        private Vector3 keyInitialPosition;
        
        private Vector3 keychainInitialRotation;
        private Vector3 circleInitialRotation;
        private Vector3 keyInitialRotation;

        /// <summary>
        /// Captures the authored pose once, before any simulation, so Reset restores the starting
        /// layout rather than wherever the keys last came to rest.
        /// </summary>
        private void Awake()
        {
            if (keychainRb == null || circleRb == null || keyRb == null)
                return;
            
            keychainInitialPosition = keychainRb.transform.localPosition;
            keychainInitialRotation = keychainRb.transform.localEulerAngles;
            
            circleInitialPosition = circleRb.transform.localPosition;
            circleInitialRotation = circleRb.transform.localEulerAngles;
            
            keyInitialPosition = keyRb.transform.localPosition;
            keyInitialRotation = keyRb.transform.localEulerAngles;

            SetKinematic(true);
            gameObject.SetActive(false);
        }

        public async UniTask Reset(bool isLeftPage)
        {
            if (keychainRb == null || circleRb == null || keyRb == null)
                return;
            
            SetKinematic(true);
            
            // Waits until the last post-late-update point of the player loop, with the bodies
            // already kinematic, before any transform is rewritten.
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
            
            transform.localPosition = isLeftPage ? leftPageInitialPosition : rightPageInitialPosition;
            // The int overload gives an X tilt from 10 to 269 degrees, so each drop starts at a
            // different angle while Y and Z are kept.
            transform.localEulerAngles = new Vector3(UnityEngine.Random.Range(10, 270), transform.localEulerAngles.y, transform.localEulerAngles.z);
            
            keychainRb.transform.localPosition = keychainInitialPosition;
            circleRb.transform.localPosition = circleInitialPosition;
            keyRb.transform.localPosition = keyInitialPosition;
            
            keychainRb.transform.localEulerAngles = keychainInitialRotation;
            circleRb.transform.localEulerAngles = circleInitialRotation;
            keyRb.transform.localEulerAngles = keyInitialRotation;
            
            // Reset ends hidden; only SetVisuals makes the object active again.
            gameObject.SetActive(false);
        }

        public async UniTask Play(bool isLeftPage, Sprite carLogoSprite, ClassType carClass)
        {
            await Reset(isLeftPage);
            SetVisuals(carLogoSprite, carClass);
            // Physics is re-enabled only after another end-of-frame yield, so the object is
            // already active at its reset pose when the bodies turn dynamic.
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
            SetKinematic(false);
        }
        
        private void SetKinematic(bool isKinematic)
        {
            keychainRb.isKinematic = isKinematic;
            circleRb.isKinematic = isKinematic;
            keyRb.isKinematic = isKinematic;
        }

        /// <summary>
        /// Called on its own, it shows the keys but leaves the bodies kinematic, since only Play
        /// switches physics on.
        /// </summary>
        public void SetVisuals(Sprite carLogoSprite, ClassType carClass)
        {
            carLogoRenderer.sprite = carLogoSprite;
            // Class D and every unlisted class get clMaterial; A gets rsMaterial and S gets
            // xrMaterial.
            keyMaterial.sharedMaterial = carClass switch
            {
                ClassType.D => clMaterial,
                ClassType.A => rsMaterial,
                ClassType.S => xrMaterial,
                _ => clMaterial
            };
            gameObject.SetActive(true);
        }
    }
}
