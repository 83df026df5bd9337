/*
 * Moves and rotates a camera object from a start pose to a target pose. Awake snaps to the start,
 * GetTween resets the pose and builds the move, and Animate activates the object for the tween's
 * length and then deactivates it. The private helpers preview an interpolated pose and capture the
 * current transform as the start or target.
 */
using Cinemachine;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;

namespace DRIVE.UI.Elements {
    public class CarUnlockCamera : MonoBehaviour {
        [SerializeField] private float timer;
        [SerializeField] private Vector3 startPosition;
        [SerializeField] private Vector3 startRotation;
        [SerializeField] private Vector3 targetPosition;
        [SerializeField] private Vector3 targetRotation;
        /// <summary>
        /// Position and rotation each choose local or world space separately, and every method
        /// honours both flags.
        /// </summary>
        [SerializeField] private bool localPosition;
        [SerializeField] private bool localRotation;
        [SerializeField] private Ease easing;
        [Range(0, 1)]
        [SerializeField] private float progress;
        private void Awake() {
            if (localPosition)
                transform.localPosition = startPosition;
            else
                transform.position = startPosition;

            if (localRotation)
                transform.localEulerAngles = startRotation;
            else
                transform.eulerAngles = startRotation;
        }

        public Tween GetTween() {
            if (localPosition)
                transform.localPosition = startPosition;
            else
                transform.position = startPosition;

            if (localRotation)
                transform.localEulerAngles = startRotation;
            else
                transform.eulerAngles = startRotation;

            // Position and rotation run together over timer seconds, with one easing over the
            // whole sequence.
            var tweenSequence = DOTween.Sequence()
                .Append(localPosition ? transform.DOLocalMove(targetPosition, timer) : transform.DOMove(targetPosition, timer))
                .Join(localRotation ? transform.DOLocalRotate(targetRotation, timer) : transform.DORotate(targetRotation, timer))
                .SetEase(easing);

            return tweenSequence;
        }

        public async UniTask Animate() {
            gameObject.SetActive(true);
            // The tween itself is not awaited. The delay matches its duration in milliseconds, so
            // timer 1.5 gives 1500.
            await UniTask.Delay((int) (GetTween().Duration() * 1000));
            gameObject.SetActive(false);
        }

        private void PreviewCamera() {
            // Blends linearly by progress, so 0.5 puts the pose halfway. Euler angles blend per
            // component, so going from 350 to 10 degrees passes through 180.
            if (localPosition)
                transform.localPosition = Vector3.Lerp(startPosition, targetPosition, progress);
            else
                transform.position = Vector3.Lerp(startPosition, targetPosition, progress);
            if (localRotation)
                transform.localEulerAngles = Vector3.Lerp(startRotation, targetRotation, progress);
            else
                transform.eulerAngles = Vector3.Lerp(startRotation, targetRotation, progress);
        }

        private void SaveStartValues() {
            // Captures the current pose in whichever space the flags select.
            startPosition = localPosition ? transform.localPosition : transform.position;
            startRotation = localRotation ? transform.localEulerAngles : transform.eulerAngles;
        }

        private void SaveTargetValues() {
            targetPosition = localPosition ? transform.localPosition : transform.position;
            targetRotation = localRotation ? transform.localEulerAngles : transform.eulerAngles;
        }
    }
}
