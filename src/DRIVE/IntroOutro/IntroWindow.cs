/*
 * Runs the pre-race intro on the gameplay camera's canvas. Flow, used for the first start, locks
 * input and freezes the car horizontally, shows the track title card and fades out the overlay. It
 * then plays three random map cameras, starts the ghost, pulls the camera back, shows the HUD and
 * runs the countdown. FlowRestart ends the current race, starts a new one, resets the HUD and
 * skips the map cameras. In both flows, the camera sequence releases the car and input once its
 * first tween finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using DRIVE.Copilot;
using DRIVE.Managers;
using DRIVE.Metagame;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.PlayFab.Core;
using DRIVE.PlayFab.Services.Authentication;
using DRIVE.PlayFab.Services.Replays;
using DRIVE.Rally.Input;
using DRIVE.Rally.Managers;
using DRIVE.TrackPaths.Configs;
using DRIVE.UI.Core;
using DRIVE.UI.Navigation.Glyphs.Core;
using DRIVE.UI.Windows;
using DRIVE.UI.Windows.Gameplay;
using DRIVE.Utils;
using DRIVE.Utils.Extensions;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

namespace DRIVE.IntroOutro
{
	public class IntroWindow : ScreenSingleton<IntroWindow, VoidC>
	{
		[SerializeField] private GameObject bars;
		[SerializeField] private Image      biomeLogoImage;
		[SerializeField] private TMPro.TMP_Text trackName;
		[SerializeField] private TMPro.TMP_Text trackDistance;
		[SerializeField] private Image          overlayImage;

		private TrackPathDefinition trackPathDefinition;
		private LocalizedString     trackNameString;

		[SerializeField] private UIAnimationCountdown timerAnimation;

		/// <summary>
		/// This field is static, so it stays set for every instance once Flow has run.
		/// </summary>
		private static bool introPlayed = false;

		private void Awake()
		{
			Insta.Init(this);

			Window.canvasObject.gameObject.SetActive(true);
		}

		public async UniTask Flow(TrackPathDefinition definition)
		{

			// This step must come first, because everything below uses CurrentCameraFollower, and
			// the waited-for step is what guarantees it exists.
			await FixCanvasRenderMode();
			{
				introPlayed = true;
				FindObjectOfType<CopilotController>().ToggleUI(false);
				// Zero-duration fades hide the texts at once so PlayMapIntroAnimation can fade
				// them in.
				biomeLogoImage.DOFade(0f, 0f);
				trackName.DOFade(0f, 0f);
				trackDistance.DOFade(0f, 0f);
				MonoBehaviourSingleton<GameplayManager>.Get.CurrentCameraFollower.cameraShaker
					.enabled = false;
				MonoBehaviourSingleton<GameplayInputManager>.Get.inputEnabled = false;
				// Only horizontal movement is frozen here, so the car can still settle vertically;
				// PlayCameraAnimation clears these constraints.
				MonoBehaviourSingleton<GameplayManager>.Get.CurrentCarController.Rigidbody.constraints =
					RigidbodyConstraints.FreezePositionX
					| RigidbodyConstraints.FreezePositionZ;
				
				// Without initialized managers, the debug track path is used and the window is
				// activated directly instead of through Show.
				if (MetaFlow.ManagersInitialized)
				{
					Show(true);
					trackPathDefinition = definition;
					biomeLogoImage.sprite = BiomesManager.Get.SelectedBiome.biomeLogo;
				}
				else
				{
					Window.SetActive(true);
					trackPathDefinition =
						MonoBehaviourSingleton<GameplayManager>.Get.trackPathController.debugTrackPath;
				}

				// The distance in metres is shown in km with two decimals, so 12345 shows as
				// "Distance: 12.35km".
				trackName.text    = trackNameString.GetString(trackPathDefinition.TrackNameKey);
				trackDistance.text = $"Distance: {trackPathDefinition.distance / 1000f:F2}km";
				
				ScreenSingleton<GameLoadingWindow, VoidC>.Get.HideMeta();

				// Waits 250 ms, then fades the overlay out over 0.25 s to reveal the scene.
				await UniTask.Delay(250);
				overlayImage.DOFade(0f, 0.25f)
				            .Play();
			}

			await PlayMapIntroAnimation();

			// SetupGhost is not awaited, so the intro continues while the replay download is still
			// pending.
			SetupGhost();

			// PlayCameraAnimation only starts its sequence and contains no await, so the bars hide
			// and the countdown begins while the camera is still moving.
			await PlayCameraAnimation();

			bars.SetActive(false);
			ScreenSingleton<GameplayWindow, VoidC>.Get.Show(false);

			await timerAnimation.Animate();

			FindObjectOfType<CopilotController>().PlayReaction(VoiceOverTypeEnum.RaceStart, 100, CopilotMoodEnum.Excited);
			Hide(true);
			
		}

		public async UniTask FlowRestart()
		{
			MonoBehaviourSingleton<RewiredGlyphManager>.Get.ChangeGameMode(RewiredGlyphManager.Mode.Gameplay);
			MonoBehaviourSingleton<GameplayManager>.Get.PauseGame(false);

			// The current race is ended before OnStartRaceEvent starts the new one, and the HUD
			// timer and progress are then reset to zero.
			await MonoBehaviourSingleton<GameplayManager>.Get.OnEndRaceEvent(true);

			Show(true);
			bars.SetActive(false);
			ScreenSingleton<GameplayWindow, VoidC>.Get.Show(false);

			MonoBehaviourSingleton<GameplayManager>.Get.OnStartRaceEvent();

			ScreenSingleton<GameplayWindow, VoidC>.Get.timerText.text = "00:00.000";
			ScreenSingleton<GameplayWindow, VoidC>.Get.UpdateProgress(0f);
			
			MonoBehaviourSingleton<GameplayInputManager>.Get.inputEnabled     = false;
			// Unlike Flow, rotation is frozen as well; the constraints are cleared after the
			// countdown below and also by the camera tween's callback.
			MonoBehaviourSingleton<GameplayManager>.Get.CurrentCarController.Rigidbody.constraints =
				RigidbodyConstraints.FreezePositionX
				| RigidbodyConstraints.FreezeRotation
				| RigidbodyConstraints.FreezePositionZ;
			MonoBehaviourSingleton<GameplayManager>.Get.CurrentCameraFollower.cameraShaker
				.enabled = false;

			SetupGhost();

			await PlayCameraAnimation();

			await timerAnimation.Animate();

			MonoBehaviourSingleton<GameplayInputManager>.Get.introInputEnabled = true;
			MonoBehaviourSingleton<GameplayManager>.Get.CurrentCameraFollower.cameraShaker
				.enabled = true;
			MonoBehaviourSingleton<GameplayManager>.Get.CurrentCarController.Rigidbody.constraints = RigidbodyConstraints.None;

			FindObjectOfType<CopilotController>().PlayReaction(VoiceOverTypeEnum.RaceStart, 100, CopilotMoodEnum.Excited);

			Hide(true);

		}
		
		private async UniTask FixCanvasRenderMode()
		{
			// Waits until the follower exists, relying on Unity's implicit object-to-bool check.
			await UniTask.WaitUntil(() => MonoBehaviourSingleton<GameplayManager>.Get.CurrentCameraFollower, PlayerLoopTiming.Update);
			
			var canvas = Window.canvasObject;
			canvas.worldCamera = MonoBehaviourSingleton<GameplayManager>.Get.CurrentCameraFollower.Camera;
			canvas.renderMode  = RenderMode.ScreenSpaceCamera;
			// Screen-space-camera mode with a plane distance of 2 places the UI 2 units in front
			// of the gameplay camera.
			canvas.planeDistance = 2f;
		}

		private async UniTask PlayCameraAnimation()
		{
			var target = MonoBehaviourSingleton<GameplayManager>.Get.CurrentCameraFollower.cameraShaker.transform;

			MonoBehaviourSingleton<GameplayInputManager>.Get.introInputEnabled = true;

			Sequence seq = DOTween.Sequence();

			// The shaker is moved back to local z -3 over 4 s, the car and input are then
			// released, and it returns to 0 over 0.5 s before the shaker is re-enabled.
			seq.Append(
					target.DOLocalMoveZ(-3f, 4f)
					      .OnComplete(() =>
					       {
						       MonoBehaviourSingleton<GameplayManager>.Get.CurrentCarController
						                                          .Rigidbody.constraints =
							       RigidbodyConstraints.None;
						       MonoBehaviourSingleton<GameplayInputManager>.Get.inputEnabled
							       = true;
					       })
			     )
			    .Append(target.DOLocalMoveZ(0f, 0.5f)
			    );

			seq.OnComplete(() => { MonoBehaviourSingleton<GameplayManager>.Get.CurrentCameraFollower.cameraShaker.enabled = true; });

			seq.Play();
		}

		private async UniTask PlayMapIntroAnimation()
		{
			// Picks up to three random cameras; if fewer exist in the scene, fewer are played.
			List<MapIntroCamera> cameras = GetCameras(3);

			Sequence uiSeq = DOTween.Sequence();
			var target = MonoBehaviourSingleton<GameplayManager>.Get.CurrentCameraFollower.cameraShaker.transform;
			uiSeq.Append(target.DOLocalMoveZ(-5f, 3f));

			// All fades are inserted at time 0 with delays of 1, 1.5 and 2 s, so logo, name and
			// distance appear in turn, each over 0.5 s. The last one is fully visible at 2.5 s,
			// the 3 s sequence then ends, and all three fade out over 0.25 s.
			uiSeq.Insert(0f,
				biomeLogoImage.DOFade(1f, 0.5f)
				              .SetDelay(1f)
			);

			uiSeq.Insert(0f,
				trackName.DOFade(1f, 0.5f)
				         .SetDelay(1.5f)
			);

			uiSeq.Insert(0f,
				trackDistance.DOFade(1f, 0.5f)
				             .SetDelay(2f)
			);
			uiSeq.OnComplete(() =>
			{
				biomeLogoImage.DOFade(0f, 0.25f);
				trackName.DOFade(0f, 0.25f);
				trackDistance.DOFade(0f, 0.25f);
			});

			uiSeq.Play();

			overlayImage.DOFade(0f, 0.25f)
			            .Play();

			foreach (MapIntroCamera cam in cameras)
			{
				cam.gameObject.SetActive(true);
				// Each camera stays active for its tween's length, split into two waits; for
				// example, a 2 s tween gives 1750 ms and then 250 ms.
				await UniTask.Delay((int) (cam.GetTween()
				                              .Duration()
				                    * 1000) - 250);
				await UniTask.Delay(250);
				cam.gameObject.SetActive(false);
			}
		}

		private async UniTask SetupGhost()
		{
			// Recording and ghost playback happen only for a logged-in player; playback waits for
			// the replay download and starts only if a ghost car exists.
			if (!PFService.Get<AuthService>().IsLoggedIn)
			{
				return;
			}
			MonoBehaviourSingleton<GameplayManager>.Get.CurrentCarController.CarRecorder.StartRecording();
			
			await PFService.Get<ReplaysService>().replayDownloadTask.Task;

			{
				if (MonoBehaviourSingleton<GameplayManager>.Get.GhostCarPlayback != null)
				{
					MonoBehaviourSingleton<GameplayManager>.Get.GhostCarPlayback.StartPlayback();
				}
			}
		}

		private List<MapIntroCamera> GetCameras(int count)
		{
			// Inactive cameras are included, then shuffled by random sort keys before taking the
			// first count entries.
			List<MapIntroCamera> cameras = FindObjectsOfType<MapIntroCamera>(true).ToList();
			var                  rnd     = new System.Random();
			return cameras.OrderBy(x => rnd.Next())
			              .Take(count)
			              .ToList();
		}
	}
}
