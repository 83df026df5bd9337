/*
 * Runs the quick-race screen, where the player steps through biomes and their tracks, opens a
 * class leaderboard, and starts a race or a duel. Flow shows the window and makes sure the
 * selected track belongs to the selected biome. It then builds the biome selectors, draws the
 * track map and runs an event loop. Button listeners only raise events, and the handlers added in
 * InitializeHandlers change the selection kept by BiomesManager and redraw. When the loop ends,
 * Flow falls back to unlocked choices where needed and hides the map, sharing the hidingAnimators
 * flag with OnShow.
 */
namespace DRIVE.UI.Windows
{
	using System.Collections.Generic;
	using System.Linq;
	using Core;
	using Cysharp.Threading.Tasks;
	using DRIVE.PlayFab.Core;
	using DRIVE.PlayFab.Services.Leaderboards;
	using Elements;
	using Managers;
	using Metagame;
	using Metagame.Core;
	using Metagame.Events;
	using global::PlayFab;
	using Popups;
	using QuickRace;
	using TrackPaths;
	using TrackPaths.Configs;
	using UnityEngine;
	using UnityEngine.UI;
	using Utils;
	using Utils.UI;
	using Random = UnityEngine.Random;

	public class QuickRaceWindow : ScreenSingleton<QuickRaceWindow, VoidC>
	{
		[SerializeField] private QuickRaceTrackElement trackElement;
		[SerializeField] private TrackPathSpriteGenerator trackPathGenerator;
		[SerializeField] private Material mapMaterial;
		[SerializeField] private GameObject mapLock;
		[SerializeField] private Button nextTrackButton;
		[SerializeField] private Button prevTrackButton;
		[SerializeField] private Button nextBiomeButton;
		[SerializeField] private Button prevBiomeButton;
		[SerializeField] private RectTransform biomeSelectorsContainer;
		[SerializeField] private RectTransform scrollViewRectTransform;
		[SerializeField] private BiomeSelectorElement biomeSelectorElementPrefab;
		[SerializeField] private Window3DElementsAnimator map3DAnimator;
		[SerializeField] private Window3DElementsAnimator pins3DAnimator;
		/// <summary>
		/// One selector per biome, in the same order as BiomesManager.biomes, because
		/// UpdateBiomeSelectors pairs them by index.
		/// </summary>
		private List<BiomeSelectorElement> biomeSelectors = new();
		private BiomeSelectorElement currentBiomeSelectorElement;
		private BiomesManager.TrackConfig selectedTrackConfig;
		private TrackPathDefinition selectedTrackPathDefinition;
		/// <summary>
		/// Set to true while Flow is closing, so an OnShow that is still waiting on the map
		/// animation hides the pins instead of showing them.
		/// </summary>
		private bool hidingAnimators = false;

		private void Awake()
		{
			Metagame.Core.Insta.Init(this);

			// The window starts with the lock and both 3D animators hidden, and OnShow brings the
			// map and pins back.
			mapLock.SetActive(false);
			map3DAnimator.Hide();
			pins3DAnimator.Hide();
			InitializeButtons();
		}

		private void InitializeButtons()
		{
			nextTrackButton.onClick.AddListener(() =>
			{
				// A locked biome's tracks cannot be browsed, so the arrow does nothing.
				if (BiomesManager.Get.SelectedBiome.status == BiomesManager.StageStatus.Locked)
				{
					return;
				}
				// The listener only picks the neighbouring track. The SelectTrackEvent handler
				// applies it, and passing false resets the direction to forward.
				BiomesManager.TrackConfig newTrack = BiomesManager.Get.SelectedBiome.GetTrack(1);
				controller.RaiseEvent(new SelectTrackEvent(newTrack, false));
			});
			prevTrackButton.onClick.AddListener(() =>
			{
				if (BiomesManager.Get.SelectedBiome.status == BiomesManager.StageStatus.Locked)
				{
					return;
				}
				BiomesManager.TrackConfig newTrack = BiomesManager.Get.SelectedBiome.GetTrack(-1);
				controller.RaiseEvent(new SelectTrackEvent(newTrack, false));
			});
			// The target is worked out when the event is built, relative to the biome selected at
			// click time.
			nextBiomeButton.onClick.AddListener(() => { controller.RaiseEvent(new SelectBiomeEvent(1)); });
			prevBiomeButton.onClick.AddListener(() => { controller.RaiseEvent(new SelectBiomeEvent(-1)); });
		}

		public async UniTask Flow()
		{
			Show(true);
			hidingAnimators = false;
			CarPreviewRenderManager.Get.SetActiveCar(false);

			EventLoop el = new EventLoop("Quick Race Window", this);
			// A remembered track from another biome is swapped for this biome's GetTrack(1), or
			// for null when the biome has no tracks. A null track hides the path and gives the
			// drive button its locked label.
			if (!BiomesManager.Get.SelectedBiome.tracks.Contains(BiomesManager.Get.SelectedTrack))
			{
				BiomesManager.Get.SelectTrack(BiomesManager.Get.SelectedBiome.tracks.Count == 0 ? null : BiomesManager.Get.SelectedBiome.GetTrack(1), false);
			}

			InitializeBiomeSelectorElements();
			UpdateTrackPathElements(BiomesManager.Get.SelectedTrack);
			InitializeHandlers(el);
			// This runs after the selection is settled, because the button label depends on the
			// selected track.
			InitializeDriveButton();

			// RunLoop returns when the loop ends, and the block below leaves a usable selection
			// behind for the next visit.
			await controller.RunLoop(el);
			{
				CarPreviewRenderManager.Get.SetActiveCar(false);
				if (BiomesManager.Get.SelectedBiome.status == BiomesManager.StageStatus.Locked)
				{
					// If the selected biome is locked, the first biome whose status is not Locked
					// is selected instead.
					BiomesManager.Get.SelectBiome(BiomesManager.Get.biomes.FirstOrDefault(b => b.status != BiomesManager.StageStatus.Locked));
				}

				if (BiomesManager.Get.SelectedTrack == null)
				{
					BiomesManager.Get.SelectTrack(BiomesManager.Get.SelectedBiome.tracks.FirstOrDefault(t => t.status != TrackStatus.Locked), false);
				}

				mapLock.SetActive(false);
				// This is set before Hide so that a pending OnShow hides the pins.
				hidingAnimators = true;
				map3DAnimator.Hide();
				pins3DAnimator.Hide();
				Hide(playTransition: false);
			}
		}

		protected override void InitializeHandlers(EventLoop eventLoop)
		{
			base.InitializeHandlers(eventLoop);
			eventLoop.AddHandler<OpenLeaderboardEvent>(async (e) =>
			{
				// The leaderboard opens only when the game is online, PlayFab is initialized and
				// the player is logged in. Otherwise the event is ignored.
				if (!MetaFlow.IsOnline)
				{
					return;
				}
				if (!PlayFabManager.Get.IsInitialized)
				{
					return;
				}
				if (!PFService.Get<DRIVE.PlayFab.Services.Authentication.AuthService>().IsLoggedIn)
				{
					return;
				}
				// The board is chosen by the car class of the selected preset.
				CarSetups.Core.ClassType classType = CarPresetsManager.Get.SelectedPreset.classType;
				List<UI.Windows.Career.Logbook.Leaderboards.PlayFabLeaderboardEntry> entries = (await PFService.Get<LeaderboardsService>().GetTrackClassLeaderboards(classType, 0, 12, null, null))
					.Select(entry => new UI.Windows.Career.Logbook.Leaderboards.PlayFabLeaderboardEntry(entry)).ToList();
				foreach (UI.Windows.Career.Logbook.Leaderboards.PlayFabLeaderboardEntry entry in entries)
				{
					entry.isPlayerRecord = entry.playerId == PlayFabSettings.staticPlayer.PlayFabId;
					// Each gap is measured from the first entry. If the first score is 60.0 and
					// this one is 62.5, the gap is 2.5, and the first entry's own gap is 0. An
					// empty list skips the loop.
					entry.gap = entry.GetScore() - entries[0].GetScore();
				}

				await Career.LeaderboardPopup.Get.Flow(entries, classType);
				// Restores the bottom bars and the south button after the popup closes.
				RefreshBarsVisibility();
				InitializeDriveButton();
			});
			eventLoop.AddHandler<SelectTrackEvent>(async (e) =>
			{
				selectedTrackConfig = e.trackConfig;
				// The direction is written onto the shared track config before
				// SelectedTrackDefinition is read on the next line.
				selectedTrackConfig.selectedReversed = e.reversed;
				selectedTrackPathDefinition = selectedTrackConfig.SelectedTrackDefinition;
				trackElement.SetSelectionDoodle(selectedTrackConfig.selectedReversed);
				BiomesManager.Get.SelectTrack(selectedTrackConfig, e.reversed);
				UpdateTrackPathElements(selectedTrackConfig);
				UpdateBiomeSelectors();
				RefreshBarsVisibility();
				InitializeDriveButton();
			});
			eventLoop.AddHandler<SelectBiomeEvent>(async (e) =>
			{
				// Choosing the biome that is already selected changes nothing, for example
				// wrapping around when there is a single biome. The bars and the button are still
				// refreshed.
				if (e.targetBiomeConfig.biomeType != BiomesManager.Get.SelectedBiome.biomeType)
				{
					BiomesManager.Get.SelectBiome(e.targetBiomeConfig);
					// Picks the first track whose status is not Locked, or null if every track is
					// locked, which hides the path and shows the locked label.
					BiomesManager.TrackConfig newTrack = BiomesManager.Get.SelectedBiome.tracks.FirstOrDefault(t => t.status != TrackStatus.Locked);
					BiomesManager.Get.SelectTrack(newTrack, false);
					UpdateTrackPathElements(BiomesManager.Get.SelectedTrack);
					UpdateBiomeSelectors();
				}

				RefreshBarsVisibility();
				InitializeDriveButton();
			});
			eventLoop.AddHandler<PlayQuickRace>(async (_) =>
			{
				// A locked biome, a missing track or a locked track shows the coming-soon popup
				// instead of loading a race.
				if (BiomesManager.Get.SelectedBiome.status == BiomesManager.StageStatus.Locked
				    || BiomesManager.Get.SelectedTrack == null
				    || BiomesManager.Get.SelectedTrack.status == TrackStatus.Locked)
				{
					await SoonAvailablePopup.Get.Flow("popup.title.newBiomeSoon", "popup.description.newBiomeSoon", null, null);
				}
				else
				{
					// The window is hidden without a transition and the map and pins are cleared
					// before the loading window takes over.
					Hide(false);
					mapLock.SetActive(false);
					map3DAnimator.Hide();
					pins3DAnimator.Hide();
					await GameLoadingWindow.Get.Flow(BiomesManager.Get.SelectedTrack.SelectedTrackDefinition, null, false, false);
					// After the loading flow returns, the car preview camera is moved to the front
					// position.
					CarPreviewRenderManager.Get.CustomUpdateLookAt(CarPreviewCameraPositionType.Front, true);
				}

				RefreshBarsVisibility();
				InitializeDriveButton();
			});


			// Unlike PlayQuickRace, this handler runs no lock or null checks. It passes the chosen
			// leaderboard entry to GameLoadingWindow along with the selected track.
			eventLoop.AddHandler<PlayDuelEvent>(async (e) =>
			{
				Hide(false);
				mapLock.SetActive(false);
				map3DAnimator.Hide();
				pins3DAnimator.Hide();
				await GameLoadingWindow.Get.Flow(BiomesManager.Get.SelectedTrack.SelectedTrackDefinition, e.leaderboardEntry, false, false);
				RefreshBarsVisibility();
				InitializeDriveButton();
			});
		}

		private void InitializeDriveButton()
		{
			// Both branches raise PlayQuickRace and stay interactable. Only the label differs, so
			// pressing it on a locked track reaches the popup in that handler.
			if (BiomesManager.Get.SelectedTrack == null || BiomesManager.Get.SelectedTrack.status == TrackStatus.Locked)
			{
				BottomBar.southButton.Init(() => { controller.RaiseEvent(new PlayQuickRace()); }, "button.locked", interactable: true);
			}
			else
			{
				BottomBar.southButton.Init(() => { controller.RaiseEvent(new PlayQuickRace()); }, "button.drive", interactable: true);
			}
		}

		private void InitializeBiomeSelectorElements()
		{
			List<BiomesManager.BiomeConfig> biomes = BiomesManager.Get.biomes;
			// Selectors are instantiated only when the list is empty, one per biome known at that
			// moment, and later calls reuse them.
			if (biomeSelectors == null || biomeSelectors.Count == 0)
			{
				biomeSelectors = new List<BiomeSelectorElement>();
				for (int i = 0; i < biomes.Count; i++)
				{
					BiomeSelectorElement biomeSelectorElement = Instantiate(biomeSelectorElementPrefab, biomeSelectorsContainer);
					biomeSelectors.Add(biomeSelectorElement);
				}

				// Moves nextTrackButton after the newly added selectors in its parent's child
				// order.
				nextTrackButton.transform.SetAsLastSibling();
			}

			UpdateBiomeSelectors();
		}

		private async void UpdateBiomeSelectors()
		{
			List<BiomesManager.BiomeConfig> biomes = BiomesManager.Get.biomes;

			for (int i = 0; i < biomes.Count; i++)
			{
				BiomesManager.BiomeConfig biome = biomes[i];
				// A worked case: the selected biome becomes Selected even if it is locked. Any
				// other unlocked biome becomes NotSelected, and any other locked biome stays
				// Locked.
				BiomesManager.StageStatus stageStatus = BiomesManager.StageStatus.Locked;

				if (biome.status == BiomesManager.StageStatus.Locked)
				{
					stageStatus = BiomesManager.StageStatus.Locked;
				}

				if (biome.biomeType == BiomesManager.Get.SelectedBiome.biomeType)
				{
					stageStatus = BiomesManager.StageStatus.Selected;
				} else if (biome.status != BiomesManager.StageStatus.Locked)
				{
					stageStatus = BiomesManager.StageStatus.NotSelected;
				}

				biomeSelectors[i].UpdateElement(biome, stageStatus);
			}

			// Because this method is async void, callers continue without waiting for this yield
			// to PostLateUpdate.
			await UniTask.Yield(PlayerLoopTiming.PostLateUpdate);
		}

		/// <summary>
		/// Callers do not wait for this method. The map texture and pin positions are updated only
		/// after Render has finished, or right away when the track is null.
		/// </summary>
		private async void UpdateTrackPathElements(BiomesManager.TrackConfig trackConfig)
		{
			trackElement.UpdateState(trackConfig, BiomesManager.Get.SelectedBiome, BiomesManager.Get.SelectedBiome.tracks.Count);

			if (trackConfig != null)
			{
				trackPathGenerator.gameObject.SetActive(true);
				await trackPathGenerator.Render(trackConfig.SelectedTrackDefinition);
			}
			else
			{
				trackPathGenerator.gameObject.SetActive(false);
			}

			// The biome map texture is set even when there is no track, so the map always matches
			// the selected biome.
			mapMaterial.SetTexture("_BaseMap", BiomesManager.Get.SelectedBiome.biomeMap.texture);
			trackPathGenerator.UpdatePinPositions();
		}

		private void UpdateMap()
		{
			UpdateTrackPathElements(BiomesManager.Get.SelectedTrack);
		}

		public override async void OnShow(bool playTransition)
		{
			base.OnShow(playTransition);
			// The pins are shown or hidden only after the map animation has finished.
			await map3DAnimator.ShowAsync();
			if (!hidingAnimators)
			{
				pins3DAnimator.Show();
			}
			else
			{
				pins3DAnimator.Hide();
			}

			trackPathGenerator.UpdatePinPositions();
		}

		public class SelectTrackEvent : IEvent
		{
			public readonly BiomesManager.TrackConfig trackConfig;
			public readonly bool reversed;

			public SelectTrackEvent(BiomesManager.TrackConfig selectedTrack, bool isReversed)
			{
				trackConfig = selectedTrack;
				reversed = isReversed;
			}
		}

		public class SelectBiomeEvent : IEvent
		{
			public BiomesManager.BiomeConfig targetBiomeConfig;

			/// <summary>
			/// The index wraps around. With 4 biomes, index 3 plus 1 gives 4, which becomes 0, and
			/// index 0 minus 1 gives -1, which becomes 3. If the selected biome is not in the list,
			/// IndexOf returns -1, so +1 lands on 0.
			/// </summary>
			public SelectBiomeEvent(int targetIndex)
			{
				List<BiomesManager.BiomeConfig> biomes = BiomesManager.Get.biomes;
				int index = biomes.IndexOf(BiomesManager.Get.SelectedBiome);
				index += targetIndex;
				if (index >= biomes.Count)
				{
					index = 0;
				}
				else if (index < 0)
				{
					index = biomes.Count - 1;
				}

				targetBiomeConfig = biomes[index];
			}

			public SelectBiomeEvent(BiomesManager.BiomeConfig biomeConfig)
			{
				targetBiomeConfig = biomeConfig;
			}
		}

		public class OpenLeaderboardEvent : IEvent
		{
			public readonly BiomesManager.TrackConfig trackConfig;

			public OpenLeaderboardEvent(BiomesManager.TrackConfig config)
			{
				trackConfig = config;
			}
		}

		/// <summary>
		/// This is the status type that track configs are compared against for locking and for
		/// choosing the drive button label.
		/// </summary>
		public enum TrackStatus
		{
			NotSelected,
			Selected,
			Locked
		}

		public class PlayDuelEvent : IEvent
		{
			public UI.Windows.Career.Logbook.Leaderboards.PlayFabLeaderboardEntry leaderboardEntry;

			public PlayDuelEvent(UI.Windows.Career.Logbook.Leaderboards.PlayFabLeaderboardEntry entry)
			{
				leaderboardEntry = entry;
			}
		}

	}
}
