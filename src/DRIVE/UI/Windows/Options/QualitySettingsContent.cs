/*
 * Graphics settings page whose choices are stored in PlayerPrefs under "settings:" keys and
 * applied to Unity's QualitySettings and to scene controllers. Show builds the quality options
 * from the project's quality level names and then runs Load. Load pushes the stored values into
 * the sliders, and the quality slider's option events call UpdateQuality. Init applies the stored
 * values to the engine directly. Each Update method saves its value first and then applies it.
 * Index arrays translate slider positions into engine enums and distances.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using DRIVE.StoreSDKWrapper.Steam;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using DRIVE.PhotoMode.Utils;

namespace DRIVE.UI.Windows.Options
{
	public class QualitySettingsContent : SettingsContent
	{
		[SerializeField] private OptionSlider qualitySlider;
		[SerializeField] private OptionSlider vsyncSlider;
		[SerializeField] private OptionSlider volumetricSlider;
		[SerializeField] private OptionSlider motionBlurSlider;
		[SerializeField] private OptionSlider textureQualitySlider;
		[SerializeField] private OptionSlider textureResolutionSlider;
		[SerializeField] private OptionSlider shadowsSlider;

		/// <summary>
		/// InitializeQualityLevels must run before Load, so the quality slider has its options and
		/// range before Init sets its value.
		/// </summary>
		public override void Show()
		{
			base.Show();
			
			InitializeQualityLevels();
			
			Load();
		}

		public override void Load()
		{
			// When nothing is stored yet, the engine's current quality level is the default.
			int quality = PlayerPrefs.GetInt("settings:quality", UnityEngine.QualitySettings.GetQualityLevel());
            // Init invokes the selected option's event, which runs UpdateQuality, so loading also
            // reapplies and saves the quality level.
            qualitySlider.Init(quality);

			int vsync = PlayerPrefs.GetInt("settings:vsync", UnityEngine.QualitySettings.vSyncCount);
			vsyncSlider.Init(vsync);
			
			bool steamDeck = SteamManager.IsSteamdeck;
			int volumetric = PlayerPrefs.GetInt("settings:volumetricLight", steamDeck ? 0 : 1);
			volumetricSlider.Init(volumetric);
			// Volumetric light can be changed only at quality level 2, and motion blur only above
			// level 0. The engine's current level decides this, not the stored value.
			volumetricSlider.slider.interactable = UnityEngine.QualitySettings.GetQualityLevel() == 2;

			int motionBlur = PlayerPrefs.GetInt("settings:motionBlur", 1);
			motionBlurSlider.Init(motionBlur);
			motionBlurSlider.slider.interactable = UnityEngine.QualitySettings.GetQualityLevel() > 0;

			textureQualitySlider.Init(PlayerPrefs.GetInt("settings:textureQuality", 2));
			textureResolutionSlider.Init(PlayerPrefs.GetInt("settings:textureResolution", 2));
			shadowsSlider.Init(PlayerPrefs.GetInt("settings:shadows", 4));
		}

		/// <summary>
		/// Applies the stored values to the engine. UpdateQuality also sets interactable on the
		/// volumetric and motion blur sliders, so those fields must be assigned even here.
		/// </summary>
		public override void Init()
		{
            int quality = PlayerPrefs.GetInt("settings:quality", UnityEngine.QualitySettings.GetQualityLevel());
            UpdateQuality(quality);

			int vsync = PlayerPrefs.GetInt("settings:vsync", UnityEngine.QualitySettings.vSyncCount);
			UpdateVSync(vsync);

			bool steamDeck = SteamManager.IsSteamdeck;
			int volumetric = PlayerPrefs.GetInt("settings:volumetricLight", steamDeck ? 0 : 1);
			// Booleans are stored as 0/1. On a Steam Deck, volumetric light defaults to off.
			UpdateVolumetric(volumetric == 1);

			int motionBlur = PlayerPrefs.GetInt("settings:motionBlur", 1);
			UpdateMotionBlur(motionBlur == 1);

			UpdateTextureQuality(PlayerPrefs.GetInt("settings:textureQuality", 2));
			// Both texture methods write globalTextureMipmapLimit, so the resolution setting,
			// applied last here, decides the final mipmap limit.
			UpdateTextureResolution(PlayerPrefs.GetInt("settings:textureResolution", 2));
			UpdateShadows(PlayerPrefs.GetInt("settings:shadows", 4));
		}

		public override Selectable GetSelectableElement()
		{
			return qualitySlider.slider;
		}

		public void UpdateQuality(int index)
		{
			PlayerPrefs.SetInt("settings:quality", index);

			// Switching the quality level also applies that level's own vSyncCount, so the next
			// line restores the stored VSync choice over it.
			QualitySettings.SetQualityLevel(index, true);

			QualitySettings.vSyncCount = PlayerPrefs.GetInt("settings:vsync", QualitySettings.vSyncCount) == 0 ? 0 : 1;

			volumetricSlider.slider.interactable = QualitySettings.GetQualityLevel() == 2;
			
			motionBlurSlider.slider.interactable = QualitySettings.GetQualityLevel() > 0;
		}

		public void UpdateVSync(int index)
		{
			// Any nonzero index means syncing on every vertical blank (1). The normalized value is
			// what gets saved.
			QualitySettings.vSyncCount = index == 0 ? 0 : 1;
			PlayerPrefs.SetInt("settings:vsync", QualitySettings.vSyncCount);
		}

		public void UpdateVolumetric(bool active)
		{
			PlayerPrefs.SetInt("settings:volumetricLight", active ? 1 : 0);

			var volumetricController = UnityEngine.Object.FindFirstObjectByType<VolumetricController>();
			if (volumetricController)
			{
				volumetricController.ToggleVolumetric(active);
			}
		}

		public void UpdateMotionBlur(bool active)
		{
			PlayerPrefs.SetInt("settings:motionBlur", active ? 1 : 0);

			var motionBlurController = UnityEngine.Object.FindFirstObjectByType<MotionBlurController>();
			if (motionBlurController)
			{
				motionBlurController.ToggleMotionBlur(active);
			}
		}

		/// <summary>
		/// Ordered from lowest to highest, so slider index 0 is the lowest setting. The enum values
		/// are mipmap limits: index 2 picks Full, which gives limit 0, and index 0 picks Quarter,
		/// which gives limit 2.
		/// </summary>
		private readonly TextureResolution[] textureResolutionOptions = new TextureResolution[]
		{
			TextureResolution.Quarter,
			TextureResolution.Half,
			TextureResolution.Full
		};

		private readonly AnisotropicFiltering[] anisotropicFilteringOptions = new AnisotropicFiltering[]
		{
			AnisotropicFiltering.Disable,
			AnisotropicFiltering.Enable,
			AnisotropicFiltering.ForceEnable
		};

		private readonly ShadowResolution[] shadowResolutionOptions = new ShadowResolution[]
		{
			ShadowResolution.Low,
			ShadowResolution.Medium,
			ShadowResolution.High,
			ShadowResolution.VeryHigh
		};

		private readonly float[] shadowDistanceOptions = new float[]
		{
			50f, 70f, 90f, 120f
		};

		/// <summary>
		/// Parallel to the other shadow arrays, indexed by shadow setting minus one. The enum
		/// values are cascade counts, so None is 1.
		/// </summary>
		private readonly ShadowCascades[] shadowCascadeOptions = new ShadowCascades[]
		{
			ShadowCascades.None,
			ShadowCascades.Two,
			ShadowCascades.Four,
			ShadowCascades.Four
		};

		private enum TextureResolution
		{
			Full = 0,
			Half = 1,
			Quarter = 2,
			Eighth = 3
		}

		private enum ShadowCascades
		{
			None = 1,
			Two = 2,
			Four = 4
		}

		/// <summary>
		/// Indexes above 2 clamp to 2. The same index chooses both the mipmap limit and the
		/// anisotropic filtering mode.
		/// </summary>
		public void UpdateTextureQuality(int index)
		{
			PlayerPrefs.SetInt("settings:textureQuality", index);
			
			var textureQualityIndex = Mathf.Min(index, textureResolutionOptions.Length - 1);
			QualitySettings.globalTextureMipmapLimit = (int)textureResolutionOptions[textureQualityIndex];
			QualitySettings.anisotropicFiltering = anisotropicFilteringOptions[textureQualityIndex];
		}

		public void UpdateTextureResolution(int index)
		{
			PlayerPrefs.SetInt("settings:textureResolution", index);
			
			var textureResolutionIndex = Mathf.Min(index, textureResolutionOptions.Length - 1);
			QualitySettings.globalTextureMipmapLimit = (int) textureResolutionOptions[textureResolutionIndex];
		}

		/// <summary>
		/// Index 0 turns shadows off. Indexes 1 to 4 map to array entries 0 to 3, and anything
		/// higher clamps to 3. Example: the default 4 gives VeryHigh resolution, a distance of 120
		/// and four cascades.
		/// </summary>
		public void UpdateShadows(int index)
		{
			PlayerPrefs.SetInt("settings:shadows", index);

			if (index == 0)
			{
				QualitySettings.shadows = ShadowQuality.Disable;
			}
			else
			{
				var shadowQualityIndex = Mathf.Min(index, shadowResolutionOptions.Length) - 1;
				
				QualitySettings.shadows = ShadowQuality.All;
				QualitySettings.shadowResolution = shadowResolutionOptions[shadowQualityIndex];
				QualitySettings.shadowDistance = shadowDistanceOptions[shadowQualityIndex];
				QualitySettings.shadowCascades = (int) shadowCascadeOptions[shadowQualityIndex];
			}
		}
		
		/// <summary>
		/// Builds one option per quality level, with a localization key made from the lowercased
		/// level name. Each option's event calls UpdateQuality with that level. The loop index is
		/// copied into index so that each closure keeps its own level.
		/// </summary>
		private void InitializeQualityLevels()
		{
			var levelNames = UnityEngine.QualitySettings.names;
			var qualityLevels = new List<DRIVE.PhotoMode.Utils.TextSlider.Option>();
			for (int i = 0; i < levelNames.Length; i++)
			{
				var index = i;
				var item = new DRIVE.PhotoMode.Utils.TextSlider.Option()
				{
					optionTitle = "settings.option.quality." + levelNames[i].ToLower(),
					optionEvent = new UnityEvent(),
				};

				item.optionEvent.AddListener(()=>
				{
					UpdateQuality(index);
				});
				qualityLevels.Add(item);
			}
			qualitySlider.options = qualityLevels.ToArray();
			// Awake computed maxValue from the options that existed then, so the range is reset
			// here to match the new list.
			qualitySlider.slider.maxValue = qualityLevels.Count - 1;
		}
	}
}
