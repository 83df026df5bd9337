/*
 * Shows one newly unlocked car part. It loads the part's car preset with that part fitted, greys
 * out the other meshes, and runs the camera tween chosen by part type. It then turns the car
 * holder to a per-type angle and waits on an event loop until the player goes back. Flow fixes the
 * order: the render texture must exist before GetCamera targets it, and the preview must finish
 * loading before the showcase plays. The overlay covers the screen during the tween and is hidden
 * afterwards, and the window hides itself once the loop returns.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using DRIVE.CarSetups.Core;
using DRIVE.CarSetups.Definitions;
using DRIVE.CarSetups.Presets;
using DRIVE.Managers;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.UI.Core;
using DRIVE.UI.Elements;
using DRIVE.UI.Windows.Career.Logbook.Elements;
using DRIVE.UI.Windows.Garage;
using DRIVE.Utils;
using DRIVE.Utils.UI;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.UI.Windows
{
	public class CarPartUnlockWindow : ScreenSingleton<CarPartUnlockWindow, VoidC>
	{
		[SerializeField] private RawImage overlayImage;
		[SerializeField] private Image carPartLogo;
		[SerializeField] private RectTransform classDoodleContainer;
		[SerializeField] private RawImage carRenderer;
		[SerializeField] private Camera carRendererStaticCamera;

		[SerializeField] private CarPresetPreviewHolder carPreviewHolder;

		/// <summary>
		/// Milliseconds taken off each camera tween's duration before moving on; a 2 s tween with a
		/// delay of 500 waits 1500 ms plus a fixed 250 ms.
		/// </summary>
		[SerializeField] private int animationDelay;

		[SerializeField] private Button continueButton;

		/// <summary>
		/// Each part type has a camera and holder rotation pair; GetCamera and SetCarHolderRotation
		/// pick the pair by CarPartType and fall back to the bonnet pair for any other type.
		/// </summary>
		[SerializeField] private CarUnlockCamera bonnetCamera;
		[SerializeField] private Vector3 bonnetRotation;

		[SerializeField] private CarUnlockCamera bumperFrontCamera;
		[SerializeField] private Vector3 bumperFrontRotation;

		[SerializeField] private CarUnlockCamera bumperRearCamera;
		[SerializeField] private Vector3 bumperRearRotation;

		[SerializeField] private CarUnlockCamera exhaustCamera;
		[SerializeField] private Vector3 exhaustRotation;

		[SerializeField] private CarUnlockCamera fendersCamera;
		[SerializeField] private Vector3 fendersRotation;

		[SerializeField] private CarUnlockCamera spoilerCamera;
		[SerializeField] private Vector3 spoilerRotation;

		[SerializeField] private CarUnlockCamera wheelsCamera;
		[SerializeField] private Vector3 wheelsRotation;

		[SerializeField] private Material grayedOutMaterial;

		/// <summary>
		/// Created on the first Flow at the game view size and reused afterwards, so it keeps the
		/// size of that first call.
		/// </summary>
		private RenderTexture renderTexture;
		private CarSetupDefinition currentCarSetupDefinition;
		private CarPartDefinition currentCarPartDefinition;

		private ClassType currentClassType;

		private void Awake ()
		{
			Metagame.Core.Insta.Init(this);
			
			// Clearing first leaves GoBackEvent as the only action the button raises from this
			// setup.
			continueButton.onClick.RemoveAllListeners();
			continueButton.onClick.AddListener(() => { controller.RaiseEvent(new GoBackEvent()); });
		}

		public async UniTask Flow(CarPartDefinition carPartDefinition)
		{
			Show(true);
			currentCarPartDefinition = carPartDefinition;
			BottomBar.IsVisible = false;

			//Set-up render target
			Vector2 canvasSize = RTSize.GetMainGameViewSize();
			if (renderTexture == null)
			{
				// Width and height are truncated to int, with a 24-bit depth buffer so the 3D car
				// sorts correctly.
				renderTexture = new RenderTexture((int) canvasSize.x, (int) canvasSize.y, 24);
			}

			overlayImage.gameObject.SetActive(true);
			overlayImage.texture = renderTexture;
			carRenderer.texture = renderTexture;

			float renderTextureAspectRatio = canvasSize.x / canvasSize.y;
			Vector2 carRendererSize = carRenderer.GetComponent<RectTransform>().sizeDelta;
			// Width becomes height times the texture aspect; a 1920×1080 view and a renderer 400
			// high give a width of about 711, so the image is not stretched.
			carRenderer.GetComponent<RectTransform>().sizeDelta = new Vector2(carRendererSize.y * renderTextureAspectRatio, carRendererSize.y);
			carRendererStaticCamera.targetTexture = renderTexture;

			//Set car part logo
			CarPartTypeDefinition carPartTypeDef = MonoBehaviourSingleton<CarSetupsManager>.Get.carPartTypes.FirstOrDefault(t => t.carPartType == this.currentCarPartDefinition.carPartType);
			// If no type definition matches, the logo keeps whatever sprite it showed before.
			if (carPartTypeDef != null)
			{
				carPartLogo.sprite = carPartTypeDef.icon;
			}

			//Update class doodle
			UpdateClassDoodle(currentCarPartDefinition.classType);

			EventLoop events = new EventLoop("Car Part Unlock Window", this);
			InitializeHandlers(events);

			//Initialize and animate car
			await InitializeCar();

			// Zero-duration fade, so the overlay becomes opaque without a visible transition while
			// the showcase camera draws into it.
			overlayImage.DOFade(1f, 0f);
			await PlayCarShowcaseAnimation();
			// Applied after the tween camera is switched off; this is the angle the car holds
			// while the static camera shows it during the event loop.
			SetCarHolderRotation(currentCarPartDefinition);
			BottomBar.IsVisible = true;
			InitializeSelectButton();

			// Waits here while the event loop runs; the continue button and the bottom bar's south
			// button both raise GoBackEvent into it.
			await controller.RunLoop(events);

			overlayImage.DOFade(0f, 0f);

			Hide(true);
		}

		private void InitializeSelectButton ()
		{
			BottomBar.southButton.Init(() =>
			{
				controller.RaiseEvent(new GoBackEvent());
			}, "button.continue", true);

			overlayImage.gameObject.SetActive(false);
		}

		private async UniTask InitializeCar ()
		{
			// Fits the part on a copy of the looked-up preset for the preview only: Equip would save
			// the copy under the preset's key and make it the preview preset.
			var preset = new PresetConfig(MonoBehaviourSingleton<CarPresetsManager>.Get.GetPreset(currentCarPartDefinition.CarSetup, currentCarPartDefinition.classType));
			// Dropping every equipped part of the same type first means the new part replaces the
			// preset's current one instead of sitting beside it.
			preset.equippedParts.RemoveAll(p => p.carPartType == currentCarPartDefinition.carPartType);
			preset.equippedParts.Add(currentCarPartDefinition);
			await carPreviewHolder.Load(preset);

			var meshRenderers = carPreviewHolder.GetComponentsInChildren<MeshRenderer>();

			foreach (var meshRenderer in meshRenderers)
			{
				// A mesh keeps its materials if its parent's name contains the part's name, or if
				// both names contain "Wheel"; for a part named "SportWheel", every mesh under any
				// parent named with "Wheel" stays coloured and the rest turn grey.
				if (!meshRenderer.transform.parent.name.Contains(currentCarPartDefinition.name))
				{
					if (!currentCarPartDefinition.name.Contains("Wheel") || !meshRenderer.transform.parent.name.Contains("Wheel"))
					{
						// Every slot is replaced, keeping the slot count, so multi-material meshes
						// are fully covered by the grey material.
						var mats = meshRenderer.sharedMaterials.ToList();
						for (int i = 0; i < mats.Count; i++)
						{
							mats[i] = grayedOutMaterial;
						}
						meshRenderer.SetMaterials(mats);
						meshRenderer.SetSharedMaterials(mats);
					}
				}
			}
		}

		private async UniTask PlayCarShowcaseAnimation ()
		{
			//Enable and animate car part camera
			var carPartCamera = GetCamera(currentCarPartDefinition);
			carPartCamera.gameObject.SetActive(true);

			// Waits the tween duration in ms minus animationDelay, then 250 ms more; a 3 s tween
			// with a delay of 500 gives 2500 + 250 ms.
			await UniTask.Delay(((int) (carPartCamera.GetTween().Duration() * 1000)) - animationDelay);
			await UniTask.Delay(250);

			carPartCamera.gameObject.SetActive(false);
			// Detaches the tween camera from the shared texture so it no longer draws into it.
			carPartCamera.GetComponent<Camera>().targetTexture = null;

			overlayImage.gameObject.SetActive(false);
		}

		private void UpdateClassDoodle (ClassType classType)
		{
			//Destroy old doodles
			for (int i = classDoodleContainer.childCount - 1; i >= 0; i--)
			{
				var child = classDoodleContainer.GetChild(i);
				if (Application.isPlaying)
				{
					Destroy(child.gameObject);
				}
				else
				{
					DestroyImmediate(child.gameObject);
				}
			}

			//Instantiate new doodle
			var def = MonoBehaviourSingleton<CarSetupsManager>.Get.resources.classDefinitions.FirstOrDefault(c => c.classType == classType);
			// With no matching class or no prefab, the container is left empty.
			if (def != null && def.doodlePrefab != null)
			{
				ClassDoodleElement classDoodleElement = Instantiate(def.doodlePrefab, classDoodleContainer);
				classDoodleElement.SetColor(def.accentColor);
			}
		}

		private CarUnlockCamera GetCamera (CarPartDefinition carPartDefinition)
		{
			// All seven cameras are switched off first, so at most the returned one is active once
			// the caller enables it.
			bonnetCamera.gameObject.SetActive(false);
			fendersCamera.gameObject.SetActive(false);
			bumperFrontCamera.gameObject.SetActive(false);
			bumperRearCamera.gameObject.SetActive(false);
			exhaustCamera.gameObject.SetActive(false);
			spoilerCamera.gameObject.SetActive(false);
			wheelsCamera.gameObject.SetActive(false);

			CarUnlockCamera camera = carPartDefinition.carPartType switch
			{
				CarPartType.Bonnet => bonnetCamera,
				CarPartType.Fenders => fendersCamera,
				CarPartType.BumperFront => bumperFrontCamera,
				CarPartType.BumperRear => bumperRearCamera,
				CarPartType.Exhaust => exhaustCamera,
				CarPartType.Spoiler => spoilerCamera,
				CarPartType.Wheels => wheelsCamera,
				_ => bonnetCamera

			};

			// The chosen camera draws into the shared render texture that the overlay and car
			// renderer display.
			camera.GetComponent<Camera>().targetTexture = renderTexture;
			return camera;
		}

		private void SetCarHolderRotation (CarPartDefinition carPartDefinition)
		{
			Vector3 carHolderRotation = carPartDefinition.carPartType switch
			{
				CarPartType.Bonnet => bonnetRotation,
				CarPartType.Fenders => fendersRotation,
				CarPartType.BumperFront => bumperFrontRotation,
				CarPartType.BumperRear => bumperRearRotation,
				CarPartType.Exhaust => exhaustRotation,
				CarPartType.Spoiler => spoilerRotation,
				CarPartType.Wheels => wheelsRotation,
				_ => bonnetRotation
			};

			carPreviewHolder.transform.localEulerAngles = carHolderRotation;
		}
	}
}
