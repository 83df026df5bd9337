/*
 * Loads a track's biome scene behind a loading screen and waits for the player to confirm. It then
 * hands off to the gameplay window and restores menu state once the race ends. Flow shows the
 * control map for the last used device and starts a ghost replay load for logged-in players. It
 * loads the scene additively and returns the gameplay result unchanged. CareerFlowSingle wraps
 * Flow for one career track: it swaps in the race's car preset, records the track's status and
 * championship stats, and restores the player's preset afterwards.
 */
#region

using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using DRIVE.CarSetups.Core;
using DRIVE.CarSetups.Presets;
using DRIVE.Managers;
using DRIVE.Metagame;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.Metagame.Events.Gameplay;
using DRIVE.PlayFab.Core;
using DRIVE.PlayFab.Services.Authentication;
using DRIVE.PlayFab.Services.Replays;
using DRIVE.Rally.Camera;
using DRIVE.StoreSDKWrapper;
using DRIVE.StoreSDKWrapper.Core;
using DRIVE.TrackPaths.Configs;
using DRIVE.UI.Core;
using DRIVE.UI.Elements;
using DRIVE.UI.Navigation.Glyphs.Core;
using DRIVE.UI.Windows.Career.Definitions;
using DRIVE.UI.Windows.Career.Logbook.Leaderboards;
using DRIVE.UI.Windows.Career.Logbook.Pages.Data;
using DRIVE.UI.Windows.Gameplay;
using DRIVE.UI.Windows.QuickRace;
using DRIVE.Utils.Extensions;
using Rewired;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

#endregion

namespace DRIVE.UI.Windows
{
	public class GameLoadingWindow : ScreenSingleton<GameLoadingWindow, VoidC>
	{
		[SerializeField] private GameObject[] menuOnlyObjects;
		[SerializeField] private GameObject controllerMap;
		[SerializeField] private GameObject keyboardMap;

		[SerializeField] private CanvasGroup pressToContinueContent;
		[SerializeField] private Button continueButton;
		[SerializeField] private GameObject loadingTextObject;

		/// <summary>
		/// Set only by the continue button's listener and reset by each Flow call, so
		/// PressToContinue waits for a fresh click.
		/// </summary>
		private bool continuePressed;

		private void Awake()
		{
			Insta.Init(this);

			this.continueButton.onClick.AddListener(() => { this.continuePressed = true; });
		}

		public async UniTask<bool> Flow(TrackPathDefinition trackPathDefinition, PlayFabLeaderboardEntry leaderboardEntry = null, bool isCareer = false,
			bool isLastTrack = false)
		{
			this.Show(true);

			pressToContinueContent.gameObject.SetActive(false);
			this.continuePressed = false;
			loadingTextObject.SetActive(true);

			if (PFService.Get<AuthService>().IsLoggedIn)
			{
				// Not awaited, so the scene load below proceeds alongside it.
				PFService.Get<ReplaysService>().TryToLoadGhostReplayInBackground(leaderboardEntry);
			}

			await UniTask.WaitUntil(() => Window.Visible);

			// Falls back to the first keyboard when no controller has been used yet; keyboard and
			// mouse both select the keyboard map.
			var pad = ReInput.controllers.GetLastActiveController() ?? ReInput.controllers.GetController(ControllerType.Keyboard, 0);
			this.keyboardMap.SetActive(pad.type is ControllerType.Keyboard or ControllerType.Mouse);
			this.controllerMap.SetActive(!(pad.type is ControllerType.Keyboard or ControllerType.Mouse) && true);

			// Additive loading keeps the menu scene loaded; making the biome scene active makes it
			// the default scene for newly created objects.
			await SceneManager.LoadSceneAsync(BiomesManager.Get.SelectedBiome.sceneName, LoadSceneMode.Additive);
			SceneManager.SetActiveScene(SceneManager.GetSceneByName(BiomesManager.Get.SelectedBiome.sceneName));

			RewiredGlyphManager.Get.ChangeGameMode(RewiredGlyphManager.Mode.Gameplay);

			await this.PressToContinue();

			// Menu objects are hidden only after confirmation and shown again once the race
			// returns.
			foreach (var o in this.menuOnlyObjects)
			{
				o.SetActive(false);
			}

			var result = await GameplayWindow.Get.Flow(trackPathDefinition, CarPresetsManager.Get.SelectedPreset, isCareer, isLastTrack);
			RewiredGlyphManager.Get.ChangeGameMode(RewiredGlyphManager.Mode.Menu);

			CarPreviewRenderManager.Get.gameObject.SetActive(true);
			foreach (var o in this.menuOnlyObjects)
			{
				o.SetActive(true);
			}

			// Restores normal speed in case gameplay left time scaled.
			Time.timeScale = 1;

			return result;
		}

		/// <summary>
		/// Hides the car preview, this window without its transition, and all UI windows.
		/// </summary>
		public void HideMeta()
		{
			CarPreviewRenderManager.Get.gameObject.SetActive(false);
			this.Hide(playTransition: false);
			UIManager.Get.HideAll();
		}

		/// <summary>
		/// Debug helpers: end the race with EndRaceEvent(true), cancel the latest loop, or log the
		/// loop stack.
		/// </summary>
		private void TestEndRace()
		{
			this.controller.EnqueueEvent(new EndRaceEvent(true));
		}

		private void TestBack()
		{
			this.controller.CancelLatestLoop();
		}

		private void TestEventLoop()
		{
			Debug.LogError(this.controller.eventLoopStack.ToStringPretty());
		}

		/// <summary>
		/// Races the track only while its status is NotCompleted; for any other status it returns
		/// false without loading anything.
		/// </summary>
		public async UniTask<bool> CareerFlowSingle(RacePageDetails racePageDetails)
		{
			var track = racePageDetails.race.GetRallyTrackStatus(racePageDetails.raceTrack.trackPathDefinition) == RaceDefinition.RaceTrackStatus.NotCompleted
				? racePageDetails.raceTrack
				: null;

			if (track != null)
			{
				var metaCar = CarPresetsManager.Get.SelectedPreset;
				// The race's car setup and class replace the player's preset for this race; the
				// preset is restored afterwards.
				CarPresetsManager.Get.SelectedPreset = CarPresetsManager.Get.GetPreset(racePageDetails.race.raceCarSetup, racePageDetails.raceClass.classType);

				BiomesManager.Get.SelectBiome(BiomesManager.Get.GetBiomeByTrack(track.trackPathDefinition));
				BiomesManager.Get.SelectTrack(track.trackPathDefinition);

				var result = await this.Flow(track.trackPathDefinition, isCareer: true, isLastTrack: true);
				if (result)
				{
					// race failed
					racePageDetails.race.UpdateTrackStatus(track.trackPathDefinition, RaceDefinition.RaceTrackStatus.NotCompleted);
				}
				else
				{
					racePageDetails.race.UpdateTrackStatus(track.trackPathDefinition, RaceDefinition.RaceTrackStatus.Completed);
					CareerManager.Get.Save();
					// A completed S-class championship, judged by the class's last race,
					// increments a store stat chosen by the team's biome; a biome not listed
					// increments nothing.
					if (racePageDetails.raceClass.classType == ClassType.S && racePageDetails.raceClass.races.Last().GetRallyRaceStatus() ==
					    RaceDefinition.RaceTrackStatus.Completed)
					{
						switch (racePageDetails.team.biomeType)
						{
							case BiomesManager.BiomeEnum.Holzberg:
								StoreManager.Get.IncrementStatValue(StatsConfigs.ChampionshipCompletedBenzin, 1);
								break;
							case BiomesManager.BiomeEnum.Revontuli:
								StoreManager.Get.IncrementStatValue(StatsConfigs.ChampionshipCompletedNorthern, 1);
								break;
							case BiomesManager.BiomeEnum.DryCrumbs:
								StoreManager.Get.IncrementStatValue(StatsConfigs.ChampionshipCompletedGassol, 1);
								break;
							case BiomesManager.BiomeEnum.VinhVang:
								StoreManager.Get.IncrementStatValue(StatsConfigs.ChampionshipCompletedSteel, 1);
								break;
						}
					}
				}

				CarPresetsManager.Get.SelectedPreset = metaCar;

				return result;
			}

			return false;
		}

		/// <summary>
		/// Pulses the prompt until continue is clicked, by default with a 1 s InOutSine yoyo
		/// between scale 1 and 1.1.
		/// </summary>
		private async UniTask PressToContinue(Ease ease = Ease.InOutSine, float duration = 1f, float targetScale = 1.1f)
		{
			// Kills any tween left on the prompt so scaling starts again from 1.
			DOTween.Kill(this.pressToContinueContent.transform);

			var canvas = Window.canvasObject;
			// Overlay mode draws the prompt over the loaded scene's cameras; ScreenSpaceCamera is
			// restored after the click.
			canvas.renderMode = RenderMode.ScreenSpaceOverlay;

			var cameraCarFollower = Object.FindObjectOfType<CameraCarFollower>();
			var audioListener = cameraCarFollower.CameraBrain.GetComponent<AudioListener>();
			// The race camera's listener is muted while waiting, which needs a CameraCarFollower
			// in the loaded scene.
			audioListener.enabled = false;

			this.loadingTextObject.SetActive(false);
			this.pressToContinueContent.gameObject.SetActive(true);
			this.pressToContinueContent.alpha = 1f;
			this.pressToContinueContent.transform.localScale = Vector3.one;

			// SetLoops(-1) repeats forever, so the tween ends only through the Kill after the
			// click.
			this.pressToContinueContent.transform.DOScale(targetScale, duration).SetEase(ease).SetLoops(-1, LoopType.Yoyo);
			await UniTask.WaitUntil(() => this.continuePressed);

			DOTween.Kill(this.pressToContinueContent.transform);

			canvas.renderMode = RenderMode.ScreenSpaceCamera;
			audioListener.enabled = true;
		}
	}
}
