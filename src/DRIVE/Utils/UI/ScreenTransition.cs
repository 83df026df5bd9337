/*
 * Plays a full-screen transition by tweening a Volume's weight up to a preset maximum and back to
 * zero with DOTween. Timing and easing come from the preset chosen by type.
 */
namespace DRIVE.Utils.UI {
	using DG.Tweening;
	using UnityEngine;
	using System.Collections.Generic;
	using System;
	using UnityEngine.Rendering;
	
	
	public class ScreenTransition : MonoBehaviourSingleton<ScreenTransition> {
		[Serializable]
		public struct TransitionPreset {
			public TransitionPresetType type;
			public float maxWeight;
			public float changeTime;
			public Ease easingIn;
			public Ease easingOut;
		}
		
		[SerializeField]
		Volume volume;

		public List<TransitionPreset> presets = new ();

		public void Play(TransitionPresetType presetType = TransitionPresetType.Hard) {
			// Weight is reset first, so None just leaves the volume at zero.
			volume.weight = 0F;
			
			if (presetType == TransitionPresetType.None) return;
			
			var preset = presets.Find(x => x.type == presetType);
			// A type that is not found yields a default preset whose type normally differs, so the
			// first list entry is used instead; presets must not be empty.
			if (preset.type != presetType) {
				preset = presets[0];
			}

			var sequence = DOTween.Sequence();
			// Both tweens run on unscaled time, so the transition still plays when Time.timeScale
			// is 0. Because they are appended in sequence, the whole transition lasts 2 ×
			// changeTime.
			var fadeIn = DOTween.To(() => volume.weight, x => volume.weight = x, preset.maxWeight, preset.changeTime).SetEase(preset.easingIn).SetUpdate(true);
			var fadeOut = DOTween.To(() => volume.weight, x => volume.weight = x, 0f, preset.changeTime).SetEase(preset.easingOut).SetUpdate(true);

			sequence.Append(fadeIn);
			sequence.Append(fadeOut);
			
			sequence.SetUpdate(true);
		}
	}
	
}
