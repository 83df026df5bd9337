/*
 * Declares motion blur settings that Universal Render Pipeline volumes can blend and override. Two
 * parameter wrappers let TextureQuality and TextureDownsample choices be stored and overridden
 * like the built-in parameter types, and the component groups them with clamped numeric settings.
 */
namespace DRIVE.Utils.MotionBlur {
	using System;
	using DRIVE.Utils;
	using UnityEngine;
	using UnityEngine.Rendering;
	using UnityEngine.Rendering.Universal;

	[Serializable]
	public sealed class MotionTextureQualityParameter : VolumeParameter<TextureQuality> {
		public MotionTextureQualityParameter(TextureQuality value, bool overrideState = false) : base(value, overrideState) { }
	}

	[Serializable]
	public sealed class DownsampleParameter : VolumeParameter<TextureDownsample> {
		public DownsampleParameter(TextureDownsample value, bool overrideState = false) : base(value, overrideState) { }
	}

	[Serializable, VolumeComponentMenu("#DRIVE - Motion Blur")]
	public sealed class DriveMotionBlurComponent : VolumeComponent, IPostProcessComponent {
		public ClampedFloatParameter intensity = new (1F, 0F, 5F);
		/// <summary>
		/// Shutter speed is clamped to 15 to 1000, with 250 as the default.
		/// </summary>
		public ClampedIntParameter shutterSpeed = new (250, 15, 1000);
		public ClampedFloatParameter threshold = new (0.001F, 0F, 1F);
		public MotionTextureQualityParameter motionTextureQuality = new (TextureQuality.Medium);
		public DownsampleParameter downsample = new (TextureDownsample.None);
		public BoolParameter skipSecondPass = new (false);
		
		/// <summary>
		/// The effect counts as active only while the component is active and intensity is above
		/// zero, so an intensity of 0 switches it off even inside a volume.
		/// </summary>
		public bool IsActive() => active && intensity.value > 0F;
		public bool IsTileCompatible() => false;
	}
}
