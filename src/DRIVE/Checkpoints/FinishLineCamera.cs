/*
 * Cinematic finish camera that slows the game to a freeze while moving from a start pose to an end
 * pose. Play first eases Time.timeScale down to 0.2 over one real second, then tweens progress
 * from 0 to 1, and each step lowers timeScale further and calls PreviewCamera to interpolate the
 * camera and canvas transforms. The private Set methods capture the current transforms as those
 * poses. OnDestroy kills the tween and restores normal time.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using DRIVE.UI.Windows.Career.Logbook.Leaderboards;
using DRIVE.UI.Windows.FinalScreen;
using UnityEngine;

namespace DRIVE.Checkpoints {
    public class FinishLineCamera : MonoBehaviour {
        public Camera cam;

        [SerializeField] Vector3 startPosition;
        [SerializeField] Vector3 endPosition;
        [SerializeField] Vector3 startEuler;
        [SerializeField] Vector3 endEuler;
        [SerializeField] RectTransform canvasTransform;
        [SerializeField] Vector3 canvasStartPosition;
        [SerializeField] Vector3 canvasEndPosition;
        [SerializeField] Vector3 canvasStartEuler;
        [SerializeField] Vector3 canvasEndEuler;
        [SerializeField] Vector3 canvasStartScale;
        [SerializeField] Vector3 canvasEndScale;
        [SerializeField] float duration = 0.5f;
        [SerializeField] CrownController crownController;
        /// <summary>
        /// Interpolation factor shared by the tween and PreviewCamera, where 0 is the start pose
        /// and 1 is the end pose.
        /// </summary>
        [SerializeField, Range(0, 1)] float progress;
        Tween tween;

        public async UniTask Play() {
            transform.localPosition = startPosition;
            transform.localEulerAngles = startEuler;
            canvasTransform.localPosition = canvasStartPosition;
            canvasTransform.localEulerAngles = canvasStartEuler;
            canvasTransform.localScale = canvasStartScale;
            progress = 0;
            gameObject.SetActive(true);

            // Tweens 1 - timeScale toward 1 on unscaled time, and the setter clamps, so timeScale
            // falls from 1 to 0.2 over one second. For example, a value of 0.9 would give
            // timeScale 0.1, clamped to 0.2.
            await DOTween.To(() => 1 - Time.timeScale, x => { Time.timeScale = Mathf.Clamp(1 - x, 0.2f, 1); }, 1f, 1f)
                .SetEase(Ease.OutCubic).SetUpdate(true).AsyncWaitForCompletion();

            // This tween is started but not awaited, so Play returns while the camera is still
            // moving. It also runs on unscaled time, because timeScale reaches 0.
            tween = DOTween.To(() => progress, x => {
                    progress = x;
                    // Continues the slow-down from 0.2: at progress 0.5 timeScale is 0.1, and at
                    // progress 1 it is 0.
                    Time.timeScale = (1 - progress) * 0.2f;
                    PreviewCamera();
                }, 1f, duration)
                .SetEase(Ease.OutCubic).OnComplete(() => {
                    // On completion the camera snaps to its end pose and the game stays frozen at
                    // timeScale 0. The canvas keeps its last interpolated values.
                    transform.localPosition = endPosition;
                    transform.localEulerAngles = endEuler;
                    progress = 0;
                    Time.timeScale = 0f;
                }).SetUpdate(true);
        }

        public void InitPositionContent(LeaderboardEntry playerRecord) {
            crownController.Init(playerRecord);
        }

        public void PreviewCamera() {
            // Euler angles are lerped per component. For example, going from 350 to 10 degrees
            // passes through 180 at progress 0.5 instead of turning the short way.
            transform.localPosition = Vector3.Lerp(startPosition, endPosition, progress);
            transform.localEulerAngles = Vector3.Lerp(startEuler, endEuler, progress);
            canvasTransform.localPosition = Vector3.Lerp(canvasStartPosition, canvasEndPosition, progress);
            canvasTransform.localEulerAngles = Vector3.Lerp(canvasStartEuler, canvasEndEuler, progress);
            canvasTransform.localScale = Vector3.Lerp(canvasStartScale, canvasEndScale, progress);
        }

        void SetStartCameraTransform() {
            startPosition = transform.localPosition;
            startEuler = transform.localEulerAngles;
        }

        void SetEndCameraTransform() {
            endPosition = transform.localPosition;
            endEuler = transform.localEulerAngles;
        }

        void SetStartCanvasTransform() {
            canvasStartPosition = canvasTransform.localPosition;
            canvasStartEuler = canvasTransform.localEulerAngles;
            canvasStartScale = canvasTransform.localScale;
        }

        void SetEndCanvasTransform() {
            canvasEndPosition = canvasTransform.localPosition;
            canvasEndEuler = canvasTransform.localEulerAngles;
            canvasEndScale = canvasTransform.localScale;
        }

        private void OnDestroy() {
            tween.Kill();
            // Restores timeScale so that destroying the camera mid-sequence or after it finishes
            // does not leave the game frozen.
            Time.timeScale = 1;
        }
    }
}
