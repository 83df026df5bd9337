/*
 * Shows a whole car unlocked for a class. It loads that class's preset into the preview and
 * renders it to a shared texture. Up to three randomly picked unlock cameras then play one after
 * another, and the window waits on an event loop until the player goes back. Flow creates the
 * render texture before GetCameras assigns it to the cameras, and it awaits the preview load
 * before the showcase. Afterwards the overlay is hidden, the bottom bar's continue button is set
 * up, and the window hides when the loop returns.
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
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.UI.Windows
{
	public class CarUnlockWindow : ScreenSingleton<CarUnlockWindow, VoidC>
	{
		[SerializeField] private RawImage overlayImage;
		[SerializeField] private Image carLogo;
		[SerializeField] private RectTransform classDoodleContainer;
		[SerializeField] private RawImage carRenderer;
		[SerializeField] private Camera carRendererStaticCamera;

		[SerializeField] private CarPresetPreviewHolder carPreviewHolder;

		/// <summary>
		/// Milliseconds subtracted from each camera tween's duration before switching to the next
		/// camera.
		/// </summary>
		[SerializeField] private int animationDelay;

		[SerializeField] private Button continueButton;

		/// <summary>
		/// Made on the first Flow at the game view size and reused on later calls.
		/// </summary>
		private RenderTexture renderTexture;

		private void Awake ()
		{
			Metagame.Core.Insta.Init(this);
			
			continueButton.onClick.RemoveAllListeners();
			continueButton.onClick.AddListener(() => { controller.RaiseEvent(new GoBackEvent()); });
		}

		public async UniTask Flow(CarSetupDefinition carSetupDefinition, ClassType classType)
		{
			Show(true);
			BottomBar.IsVisible = false;

			//Set-up render target
			Vector2 canvasSize = RTSize.GetMainGameViewSize();
			if (renderTexture == null)
			{
				renderTexture = new RenderTexture((int) canvasSize.x, (int) canvasSize.y, 24);
			}

			overlayImage.gameObject.SetActive(true);
			overlayImage.texture = renderTexture;
			carRenderer.texture = renderTexture;

			float renderTextureAspectRatio = canvasSize.x / canvasSize.y;
			Vector2 carRendererSize = carRenderer.GetComponent<RectTransform>().sizeDelta;
			// Width is height times the texture aspect, keeping the rendered car unstretched.
			carRenderer.GetComponent<RectTransform>().sizeDelta = new Vector2(carRendererSize.y * renderTextureAspectRatio, carRendererSize.y);
			carRendererStaticCamera.targetTexture = renderTexture;

			//Set car logo
			carLogo.sprite = carSetupDefinition.iconColor;

			//Update class doodle
			UpdateClassDoodle(classType);

			EventLoop events = new EventLoop("Car Unlock Window", this);
			InitializeHandlers(events);

			//Initialize and animate car
			await InitializeCar(carSetupDefinition, classType);

			overlayImage.DOFade(1f, 0f);
			await PlayCarShowcaseAnimation();
			BottomBar.IsVisible = true;
			InitializeSelectButton();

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

		private async UniTask InitializeCar (CarSetupDefinition carSetupDefinition, ClassType classType)
		{
			// Loaded as returned, with no parts swapped or greyed out.
			PresetConfig preset = MonoBehaviourSingleton<CarPresetsManager>.Get.GetPreset(carSetupDefinition, classType);
			await carPreviewHolder.Load(preset);
		}

		private async UniTask PlayCarShowcaseAnimation ()
		{
			//Enable and animate cameras
			var cams = GetCameras(3);
			// Cameras play strictly in sequence; three 2 s tweens with a delay of 500 take about 3
			// × (1500 + 250) = 5250 ms.
			foreach (var cam in cams)
			{
				cam.gameObject.SetActive(true);

				await UniTask.Delay(((int) (cam.GetTween().Duration() * 1000)) - animationDelay);
				await UniTask.Delay(250);

				cam.gameObject.SetActive(false);
				// Detaches the finished camera from the shared texture so it stops drawing into
				// it.
				cam.GetComponent<Camera>().targetTexture = null;
			}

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
			if (def != null && def.doodlePrefab != null)
			{
				ClassDoodleElement classDoodleElement = Instantiate(def.doodlePrefab, classDoodleContainer);
				classDoodleElement.SetColor(def.accentColor);
			}
		}

		private List<CarUnlockCamera> GetCameras (int count)
		{
			// Includes inactive children, and every found camera gets the shared texture, not only
			// the ones picked.
			var cams = GetComponentsInChildren<CarUnlockCamera>(true).ToList();

			System.Random rnd = new System.Random();

			foreach (var cam in cams)
			{
				cam.GetComponent<Camera>().targetTexture = renderTexture;
			}

			// Sorting by random keys shuffles the list; Take returns fewer than count cameras when
			// fewer exist.
			return cams.OrderBy(x => rnd.Next()).Take(count).ToList();
		}
	}
}
