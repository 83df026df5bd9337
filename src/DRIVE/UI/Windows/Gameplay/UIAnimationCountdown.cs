/*
 * Plays the race start countdown on a single UI image. Animate steps through animationSets in
 * order. Each set slides and fades in from the left while its frames play, holds for
 * pauseDuration, then slides right and fades out before the next set begins. Set index 3 starts
 * the checkpoint timer and switches from countdown sounds to go sounds. Awake stores the image's
 * resting position and hides the image off to the left, where the first appear begins.
 */
using Cysharp.Threading.Tasks;
using DRIVE.Checkpoints;
using DRIVE.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.UI.Windows.Gameplay
{
    public class UIAnimationCountdown : MonoBehaviour
    {
        public Image uiImage;
        public float appearDuration = 1f;
        public float frameLifetime = 1f;
        public float dissolveDuration = 1f;
        public float pauseDuration = 1f;
        public AnimationSet[] animationSets;
        /// <summary>
        /// Index of the set being played; Animate writes it on each step.
        /// </summary>
        private int currentSetIndex = 0;
        public float positionChangeAmount = 200f;
        public AnimationCurve appearPositionChangeCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        public AnimationCurve dissolvePositionChangeCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        private Vector3 initialPosition;
        [SerializeField]
        private AudioClip[] countdownClips;
        [SerializeField]
        private AudioClip[] goClips;
        [SerializeField]
        private AudioSource audioSource;

        private void Awake()
        {
            initialPosition = uiImage.rectTransform.anchoredPosition;

            Color initialColor = uiImage.color;
            uiImage.color = new Color(initialColor.r, initialColor.g, initialColor.b, 0);

            uiImage.rectTransform.anchoredPosition = new Vector3(initialPosition.x - positionChangeAmount, initialPosition.y, initialPosition.z);
        }

        public async UniTask Animate()
        {
            for (int i = 0; i < animationSets.Length; i++)
            {
                // The timer starts just before set 3 appears, the first set that plays a go clip.
                if(i == 3)
                {
                    MonoBehaviourSingleton<CheckpointsManager>.Get.StartTimer();
                }

                currentSetIndex = i;
                AnimationSet currentAnimationSet = animationSets[currentSetIndex];

                uiImage.sprite = currentAnimationSet.frames[0];
                uiImage.rectTransform.anchoredPosition = initialPosition;

                if (i < 3)
                {
                    audioSource.PlayOneShot(countdownClips[Random.Range(0, countdownClips.Length)]);
                }
                else
                {
                    audioSource.PlayOneShot(goClips[Random.Range(0, goClips.Length)]);
                }

                // Not awaited: the fade-in and slide run alongside ShowFrames, and both write the
                // image position each frame.
                _ = ChangeAlphaAndMovePosition(1f, appearDuration, initialPosition.x - positionChangeAmount, initialPosition.x, appearPositionChangeCurve);
                await ShowFrames(currentAnimationSet);

                // pauseDuration is in seconds and is converted to whole milliseconds, so 1.25
                // waits 1250 ms.
                await UniTask.Delay(Mathf.FloorToInt(pauseDuration * 1000));

                await ChangeAlphaAndMovePosition(0, dissolveDuration, initialPosition.x, initialPosition.x + positionChangeAmount, dissolvePositionChangeCurve);
            }
        }


        /// <summary>
        /// The frame index follows elapsed time: with 4 frames and a frameLifetime of 1 s, 0.6 s in
        /// gives floor(0.6 × 4) = 2. The loop stops before elapsed time reaches frameLifetime, so
        /// the index stays below the frame count. Each frame change applies one random jitter, and
        /// the transform is reset at the end.
        /// </summary>
        private async UniTask ShowFrames(AnimationSet animationSet)
        {
            int numFrames = animationSet.frames.Length;
            int currentFrameIndex = 0;
            float elapsedTime = 0f;

            uiImage.sprite = animationSet.frames[currentFrameIndex];
            ApplyRandomOptions();

            while (elapsedTime < frameLifetime)
            {
                int newFrameIndex = Mathf.FloorToInt((elapsedTime / frameLifetime) * numFrames);

                if (newFrameIndex != currentFrameIndex)
                {
                    currentFrameIndex = newFrameIndex;
                    uiImage.sprite = animationSet.frames[currentFrameIndex];
                    ApplyRandomOptions();
                }

                elapsedTime += Time.deltaTime;
                await UniTask.Yield();
            }

            ResetImageProperties();
        }

        private void ApplyRandomOptions()
        {
            // Random.Range with ints excludes the upper bound, so the pick is 0, 1 or 2: an offset
            // position, a stretched scale, or a tilt of up to 7 degrees.
            int randomIndex = Random.Range(0, 3);

            switch (randomIndex)
            {
                case 0:
                    uiImage.rectTransform.anchoredPosition = new Vector2(Random.Range(-20f, 20f), Random.Range(-20f, 20f));
                    break;
                case 1:
                    uiImage.rectTransform.localScale = new Vector3(Random.Range(0.98f, 1.2f), Random.Range(0.95f, 1.05f), 1f);
                    break;
                case 2:
                    uiImage.rectTransform.localRotation = Quaternion.Euler(0f, 0f, Random.Range(-7f, 7f));
                    break;
            }
        }

        private void ResetImageProperties()
        {
            uiImage.rectTransform.anchoredPosition = initialPosition;
            uiImage.rectTransform.localScale = Vector3.one;
            uiImage.rectTransform.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// Alpha changes linearly with time, while the x position follows the given curve between
        /// startPosX and endPosX at the resting y. The loop exits before t reaches 1, so the end
        /// color and position are set afterwards. A duration of zero or less skips the loop and
        /// jumps straight there.
        /// </summary>
        private async UniTask ChangeAlphaAndMovePosition(float endAlpha, float duration, float startPosX, float endPosX, AnimationCurve positionChangeCurve)
        {
            float elapsedTime = 0f;

            Color startColor = uiImage.color;
            Color endColor = new Color(startColor.r, startColor.g, startColor.b, endAlpha);

            Vector3 startPosition = new Vector3(startPosX, initialPosition.y, initialPosition.z);
            Vector3 endPosition = new Vector3(endPosX, initialPosition.y, initialPosition.z);

            while (elapsedTime < duration)
            {
                float t = elapsedTime / duration;
                float positionT = positionChangeCurve.Evaluate(t);

                uiImage.color = Color.Lerp(startColor, endColor, t);
                uiImage.rectTransform.anchoredPosition = Vector3.Lerp(startPosition, endPosition, positionT);

                elapsedTime += Time.deltaTime;
                await UniTask.Yield();
            }

            uiImage.color = endColor;
            uiImage.rectTransform.anchoredPosition = endPosition;
        }
    }
}
