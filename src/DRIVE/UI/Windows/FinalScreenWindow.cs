/*
 * Shows the end-of-race results window. The caller's local leaderboard entries appear first. An
 * event loop then lets the player switch to a global board fetched from PlayFab for the selected
 * car class, with the player's local score merged in. The loop runs until the continue button or a
 * quick-race duel cancels it. After that, Flow restores the camera, time scale, physics step and
 * bottom bar. The race type passed to Flow decides whether duel events are handled and where
 * continue leads.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using DRIVE.Managers;
using DRIVE.Metagame;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.Metagame.Events.Gameplay;
using DRIVE.PlayFab.Core;
using DRIVE.PlayFab.Services.Authentication;
using DRIVE.PlayFab.Services.Leaderboards;
using DRIVE.UI.Core;
using DRIVE.UI.Windows.Career.Logbook.Leaderboards;
using DRIVE.UI.Windows.FinalScreen;
using DRIVE.UI.Windows.Gameplay;
using DRIVE.Utils;
using PlayFab;
using Rewired;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.SceneManagement;

#endregion

namespace DRIVE.UI.Windows
{
	public class FinalScreenWindow : ScreenSingleton<FinalScreenWindow, VoidC>
	{
		[SerializeField] private GameObject menuMainLight;

		/// <summary>
		/// Kept inactive from Awake until Flow fills it with records.
		/// </summary>
		[SerializeField] private LeaderboardsContentController leaderboardsContentController;

		/// <summary>
		/// Entries passed to Flow; UpdateGlobalRecords looks one up with First, so one must be
		/// flagged isPlayerRecord.
		/// </summary>
		private List<LeaderboardEntry> localRecords;
		/// <summary>
		/// Cleared by each Flow call, so the fetch runs once per results screen and later switches
		/// to the global board reuse it.
		/// </summary>
		private List<PlayFabLeaderboardEntry> globalRecords;

		private bool isPlayingCareer;
		private LocalizedString localizedString;
		private UniTaskCompletionSource uploadScoreTaskCompletion = new UniTaskCompletionSource();

		#region UNITY METHODS

		private void Awake()
		{
			Insta.Init(this);

			this.leaderboardsContentController.gameObject.SetActive(false);
		}

		#endregion

		#region CUSTOM METHODS

		public async UniTask Flow(List<LeaderboardEntry> records, bool isCareer)
		{
			// Disabled until InitializeSelectButton binds it after the window is set up.
			BottomBar.southButton.Disable();
			BottomBar.SetScreenSpaceOverlay(true);

			if (!MetaFlow.ManagersInitialized)
			{
				return;
			}

			this.isPlayingCareer = isCareer;
			this.localRecords = records;
			this.globalRecords = new List<PlayFabLeaderboardEntry>();
			this.Show(false);

			var newEventLoop = new EventLoop("Final Screen Window", this);
			this.InitializeHandlers(newEventLoop);
			this.leaderboardsContentController.gameObject.SetActive(true);
			this.leaderboardsContentController.InitializeLocalElements(records);
			this.InitializeSelectButton();
			// Blocks until the continue button or the duel handler cancels the loop; only then do
			// the cleanup steps below run.
			await this.controller.RunLoop(newEventLoop);

			CarPreviewRenderManager.Get.CustomUpdateLookAt(CarPreviewCameraPositionType.Front, true);
			Time.timeScale = 1f;
			// Resets the time scale and sets a 0.01 s physics step (100 steps per second) before
			// returning to menus.
			Time.fixedDeltaTime = 0.01f;
			BottomBar.SetScreenSpaceOverlay(false);
			Hide(true);
		}

		#endregion

		#region HANDLERS

		public class ShowLocalScores : IEvent
		{
		}

		public class ShowGlobalRecords : IEvent
		{
		}

		protected override void InitializeHandlers(EventLoop eventLoop)
		{
			if (!MetaFlow.ManagersInitialized)
			{
				return;
			}

			base.InitializeHandlers(eventLoop);

			eventLoop.AddHandler<ShowLocalScores>(async _ =>
			{
				this.leaderboardsContentController.InitializeLocalElements(this.localRecords);
			});

			// The global board loads only when online, PlayFab is initialized and the player is
			// logged in; otherwise the event is ignored and the current board stays.
			eventLoop.AddHandler<ShowGlobalRecords>(async _ =>
			{
				if (!MetaFlow.IsOnline)
				{
					return;
				}

				if (!PlayFabManager.Get.IsInitialized)
				{
					return;
				}

				if (!PFService.Get<AuthService>().IsLoggedIn)
				{
					return;
				}

				this.UpdateGlobalRecords();
			});

			// In a quick race, a row's duel leaves the stage back to the quick race, which then
			// starts the duel.
			if (!this.isPlayingCareer) eventLoop.AddHandler<QuickRaceWindow.PlayDuelEvent>(async e =>
			{
				await SceneManager.UnloadSceneAsync(BiomesManager.Get.SelectedBiome.sceneName, UnloadSceneOptions.UnloadAllEmbeddedSceneObjects);
				this.controller.CancelLoopStack(QuickRaceWindow.Get);
				this.controller.EnqueueEvent(e);
			});
		}

		/// <summary>
		/// Fetches the top 12 entries once, makes sure the player's result appears with their
		/// better score, then computes each entry's gap.
		/// </summary>
		private async void UpdateGlobalRecords()
		{
			if (this.globalRecords.IsNullOrEmpty())
			{
				this.leaderboardsContentController.PrepareGlobalElements();
				var classType = CarPresetsManager.Get.SelectedPreset.classType;
				var records = await PFService.Get<LeaderboardsService>().GetTrackClassLeaderboards(classType, 0, 12, null, null);

				this.globalRecords = records.Select(entry => new PlayFabLeaderboardEntry(entry)).Take(12).ToList();
			}

			var playersRecord = this.localRecords.First(r => r.isPlayerRecord);
			var globalRecord = this.globalRecords.FirstOrDefault(r => r.isPlayerRecord || r.playerId == PlayFabSettings.staticPlayer.PlayFabId);

			// A player absent from the fetched 12 is appended and the list resorted, so the board
			// can show 13 rows.
			if (globalRecord == null)
			{
				this.globalRecords.Add(new PlayFabLeaderboardEntry(playersRecord));
				this.globalRecords = this.globalRecords.OrderBy(r => r.GetScore()).ToList();
			}
			else
			{
				// Ascending order means a lower score ranks higher, so the server entry is
				// replaced only when the local score is lower, e.g. 61.2 online against 59.8
				// locally.
				if (globalRecord.GetScore() > playersRecord.GetScore())
				{
					playersRecord.isPlayerRecord = true;
					globalRecord.Update(playersRecord);
					this.globalRecords = this.globalRecords.OrderBy(r => r.GetScore()).ToList();
				}
			}

			foreach (var record in this.globalRecords)
			{
				record.isPlayerRecord = record.playerId == PlayFabSettings.staticPlayer.PlayFabId || record.isPlayerRecord;
				// Gaps are measured from the first entry: with a leader at 60.0, an entry of 62.5
				// gets a gap of 2.5.
				record.gap = record.GetScore() - this.globalRecords[0].GetScore();
			}

			this.leaderboardsContentController.InitializeGlobalElements(this.globalRecords);
		}

		private void InitializeSelectButton()
		{
			BottomBar.southButton.Init(async () =>
			{
				ScreenSingleton<GameplayWindow, VoidC>.Get.ShowLoading();

				if (MetaFlow.ManagersInitialized)
				{
					// Unloads the additively loaded biome scene before going back to menus.
					await SceneManager.UnloadSceneAsync(BiomesManager.Get.SelectedBiome.sceneName, UnloadSceneOptions.UnloadAllEmbeddedSceneObjects);
				}

				FindObjectOfType<MenuMusic>().audioSource.Stop();

				// A quick race unwinds the UI and loop stack back to the garage; a career only
				// cancels the latest loop.
				if (!this.isPlayingCareer)
				{
					UIManager.Get.CloseUntil<GarageWindow>();
					this.controller.CancelLoopStack(GarageWindow.Get);
					return;
				}

				this.controller.CancelLatestLoop();
			}, "button.continue", true);
		}

		#endregion
	}
}
