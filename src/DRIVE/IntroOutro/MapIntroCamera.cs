/*
 * Moves and rotates its transform from a stored start pose to a target pose over timer seconds, in
 * local or world space as the two flags choose. Awake and GetTween both snap the transform back to
 * the start pose, so each tween begins from the same place. IntroWindow uses the tween's duration
 * to decide how long the camera stays active, and Animate does the same by itself. SaveStartValues
 * and SaveTargetValues record the current pose into these fields.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;

namespace DRIVE.IntroOutro
{
	public class MapIntroCamera : MonoBehaviour
	{
		/// <summary>
		/// This is the duration in seconds for both the move and the rotation; because they are
		/// joined, the whole sequence also lasts timer.
		/// </summary>
		[SerializeField] private float timer;
		
		[SerializeField] private Vector3 startPosition;
		[SerializeField] private Vector3 startRotation;
		[SerializeField] private Vector3 targetPosition;
		[SerializeField] private Vector3 targetRotation;
		[SerializeField] private bool    localPosition;
		[SerializeField] private bool    localRotation;
		
		[SerializeField] private Ease easing;

		private void Awake()
		{
			if (localPosition)
			{
				transform.localPosition = startPosition;
			}
			else
			{
				transform.position = startPosition;
			}

			if (localRotation)
			{
				transform.localEulerAngles = startRotation;
			}
			else
			{
				transform.eulerAngles = startRotation;
			}
		}

		public Tween GetTween()
		{
			// The pose is reset before the sequence is built so repeated calls replay the same
			// motion.
			if (localPosition)
			{
				transform.localPosition = startPosition;
			}
			else
			{
				transform.position = startPosition;
			}

			if (localRotation)
			{
				transform.localEulerAngles = startRotation;
			}
			else
			{
				transform.eulerAngles = startRotation;
			}

			Sequence seq = DOTween.Sequence();
			seq.Append(
				localPosition
					? transform.DOLocalMove(targetPosition, timer)
					: transform.DOMove(targetPosition, timer)
			);
			seq.Join(
				localRotation
					? transform.DOLocalRotate(targetRotation, timer)
					: transform.DORotate(targetRotation, timer)
			);
			// One ease is applied across the whole sequence rather than to each tween.
			seq.SetEase(easing);
			
			return seq;
		}

		public async UniTask Animate()
		{
			gameObject.SetActive(true);
			// Stays active for the sequence length in milliseconds, for example 2500 ms when timer
			// is 2.5.
			await UniTask.Delay((int)(GetTween()
				                    .Duration() * 1000));
			gameObject.SetActive(false);
		}

		private void SaveStartValues()
		{
			// Reads the pose in the same space the flags select, so the stored values match how
			// Awake and GetTween apply them.
			startPosition = localPosition
				? transform.localPosition
				: transform.position;
			
			startRotation = localRotation
				? transform.localEulerAngles
				: transform.eulerAngles;
		}
		
		private void SaveTargetValues()
		{
			targetPosition = localPosition
				? transform.localPosition
				: transform.position;
			
			targetRotation = localRotation
				? transform.localEulerAngles
				: transform.eulerAngles;
		}
	}
}
