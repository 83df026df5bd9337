/*
 * Holds the player's career selection (team, race class, race), restores it from PlayerPrefs and
 * records checkpoint times. Init must finish loading team assets before the rest runs, because
 * both the localization setup and the selection restore read RuntimeTeams. The restored selection
 * falls back to the first entry at each level whenever a saved value no longer matches. Save
 * loading is started at the end of Init but not awaited, and it finishes only after login. The
 * class also hands out copilot note keys and records checkpoint and finish times for playtests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using DRIVE.Checkpoints;
using DRIVE.PlayFab.Core;
using DRIVE.PlayFab.Services.Authentication;
using DRIVE.PlayFab.Services.Profile;
using DRIVE.Rally.Managers;
using DRIVE.StoreSDKWrapper.Epic;
using DRIVE.StoreSDKWrapper.GOG;
using DRIVE.StoreSDKWrapper.Steam;
using DRIVE.TrackPaths.Configs;
using DRIVE.UI.Windows.Career.Definitions;
using DRIVE.Utils;
using DRIVE.Utils.Extensions;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace DRIVE.Managers
{
	public class CareerManager : MonoBehaviourSingleton<CareerManager>
	{
		private const string SelectedTeamSaveKey = "selectedTeam";

		private const string SelectedRaceClassSaveKey = "selectedRaceClass";

		private const string SelectedRaceSaveKey = "selectedRace";

		/// <summary>
		/// Localization keys for copilot.note.1 to copilot.note.20 that exist in the table;
		/// currentCopilotNotes holds the keys already handed out.
		/// </summary>
		private List<string> copilotNotes = new List<string>();

		private readonly List<string> currentCopilotNotes = new List<string>();

		public List<TeamDefinition> RuntimeTeams { get; private set; }

		public TeamDefinition LatestSelectedTeam { get; private set; }

		public RaceClassDefinition LatestSelectedRaceClass { get; private set; }

		public RaceDefinition LatestSelectedRace { get; private set; }

		/// <summary>
		/// LoadSave is async void, so Init returns after the local saves load, while the remote
		/// saves still wait on login.
		/// </summary>
		public async UniTask Init()
		{
			await LoadRuntimeTeams();
			await InitCareerLocalizations();
			LoadLatestSelections();
			LoadSave();
		}

		private async UniTask LoadRuntimeTeams()
		{
			RuntimeTeams = new List<TeamDefinition>();
			await Addressables.LoadAssetsAsync<TeamDefinition>("teams", delegate(TeamDefinition definition)
			{
				RuntimeTeams.Add(definition);
			});
			// Sorting by index makes RuntimeTeams[0] the lowest-index team, which
			// LoadLatestSelections uses as its fallback.
			RuntimeTeams.Sort((TeamDefinition x, TeamDefinition y) => x.index.CompareTo(y.index));
		}

		public void SelectTeam(TeamDefinition team)
		{
			// A locked team is ignored, leaving both the current selection and the stored
			// preference unchanged.
			if (team.status == TeamDefinition.TeamStatus.Locked)
			{
				return;
			}
			LatestSelectedTeam = team;
			PlayerPrefs.SetInt(SelectedTeamSaveKey, team.index);
			MonoBehaviourSingleton<BiomesManager>.Get.SelectBiome(team.biomeType);
			// Re-resolves the race class and race against the new team, so a stored class id that
			// the new team lacks falls back to its first class.
			LoadLatestSelections();
		}

		public void SelectRaceClass(RaceClassDefinition raceClass)
		{
			LatestSelectedRaceClass = raceClass;
			PlayerPrefs.SetString(SelectedRaceClassSaveKey, raceClass.id);
		}

		public void SelectRace(RaceDefinition raceDefinition)
		{
			LatestSelectedRace = raceDefinition;
			PlayerPrefs.SetString(SelectedRaceSaveKey, raceDefinition.id);
		}

		private void LoadLatestSelections()
		{
			int selectedTeamRaw = PlayerPrefs.GetInt(SelectedTeamSaveKey, 0);
			LatestSelectedTeam = RuntimeTeams.FirstOrDefault((TeamDefinition t) => t.index == selectedTeamRaw);
			if (LatestSelectedTeam == null)
			{
				LatestSelectedTeam = RuntimeTeams[0];
			}
			// The stored id is used only if it is one of the current team's classes; otherwise the
			// first class is used.
			string selectedRaceClassRaw = PlayerPrefs.GetString(SelectedRaceClassSaveKey, LatestSelectedTeam.raceClasses[0].id);
			LatestSelectedRaceClass = LatestSelectedTeam.raceClasses.FirstOrDefault((RaceClassDefinition t) => t.id == selectedRaceClassRaw);
			if (LatestSelectedRaceClass == null)
			{
				LatestSelectedRaceClass = LatestSelectedTeam.raceClasses[0];
			}
			// The default is the first race of the team's first class, but the search runs in the
			// selected class. If another class is selected, the default misses and that class's
			// races[0] is used.
			string selectedRace = PlayerPrefs.GetString(SelectedRaceSaveKey, LatestSelectedTeam.raceClasses[0].races[0].id);
			LatestSelectedRace = LatestSelectedRaceClass.races.Find((RaceDefinition t) => t.id == selectedRace);
			if (LatestSelectedRace == null)
			{
				LatestSelectedRace = LatestSelectedRaceClass.races[0];
			}
		}

		/// <summary>
		/// Local saves load at once; remote saves load only after WaitUntil sees a login, which may
		/// never happen.
		/// </summary>
		private async void LoadSave()
		{
			RuntimeTeams.ForEach(delegate(TeamDefinition team)
			{
				team.LoadLocalSave();
			});
			await UniTask.WaitUntil(() => PFService.Get<AuthService>().IsLoggedIn);
			RuntimeTeams.ForEach(delegate(TeamDefinition team)
			{
				team.LoadRemoteSave();
			});
		}

		public void Save()
		{
			// Guards calls made before Init has filled the team list.
			if (RuntimeTeams == null)
			{
				return;
			}
			RuntimeTeams.ForEach(delegate(TeamDefinition team)
			{
				team.TrySave(true);
			});
			if (PFService.Get<AuthService>().IsLoggedIn)
			{
				PFService.Get<ProfileService>().TryUpdateUserData();
			}
		}

		private void OnApplicationQuit()
		{
		}

		public bool IsCareerCompleted()
		{
			return LatestSelectedRace.GetRallyRaceStatus() == RaceDefinition.RaceTrackStatus.Completed;
		}

		/// <summary>
		/// Order of precedence: the Steam persona name overrides the PlayFab display name, which
		/// overrides the localized default. An empty result falls back to the default.
		/// </summary>
		public static string GetPlayerName()
		{
			string name = UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString("UITexts", "sunday.driver");
			if (PFService.Get<AuthService>().IsLoggedIn)
			{
				name = PFService.Get<ProfileService>().DisplayName;
			}
			if (SteamManager.Initialized)
			{
				name = Steamworks.SteamFriends.GetPersonaName();
			}
			if (!string.IsNullOrEmpty(name))
			{
				return name;
			}
			return UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString("UITexts", "sunday.driver");
		}

		private async UniTask InitCareerLocalizations()
		{
			StringTable table = await UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetTableAsync("UITexts");
			// Missing keys are dropped, so if the table holds only notes 1 to 12, the list has 12
			// keys.
			copilotNotes = (from i in Enumerable.Range(1, 20)
				select $"copilot.note.{i}" into key
				select table.GetEntry(key)?.Key into key
				where key != null
				select key).ToList();
			// Each race class gets its own freshly built lists, but all of them hold the same
			// keys.
			RuntimeTeams.SelectMany((TeamDefinition team) => team.raceClasses).ToList().ForEach(delegate(RaceClassDefinition raceClass)
			{
				raceClass.raceSummaryTitles = GetLocalizationEntries(table, "race.summary.title.");
				raceClass.raceSummarySubtitles = GetLocalizationEntries(table, "race.summary.subtitle.");
				raceClass.raceMagazineTitles = GetLocalizationEntries(table, "race.magazine.title.");
			});
		}

		private List<string> GetLocalizationEntries(StringTable table, string prefix)
		{
			// Tries prefix1 through prefix20 and keeps only the keys the table contains.
			return (from key in Enumerable.Range(1, 20).Select((int i) => prefix + i.ToString()).Select(delegate(string key)
				{
					TableEntry entry = table.GetEntry(key);
					return entry?.Key;
				})
				where key != null
				select key).ToList();
		}

		public string GetCopilotNote()
		{
			List<string> unused = copilotNotes.Except(currentCopilotNotes).ToList();
			// Once every note has been handed out, a random note is returned without being
			// recorded, so repeats follow.
			if (unused.Count == 0)
			{
				return copilotNotes.PickRandom();
			}
			string note = unused.PickRandom();
			currentCopilotNotes.Add(note);
			return note;
		}

		public void AddTrackCheckpointTime(TrackPathCheckpoint checkpoint, float time)
		{
			// Records the split both in the player's leaderboard entry and in the playtest store,
			// keyed by track name, checkpoint id and car class.
			MonoBehaviourSingleton<GameplayManager>.Get.playerLeaderboardEntry.checkpointTimes.Add(time);
			MonoBehaviourSingleton<CheckpointsManager>.Get.SaveTimePlaytests(MonoBehaviourSingleton<BiomesManager>.Get.SelectedTrack.SelectedTrackDefinition.name, checkpoint.id, time, MonoBehaviourSingleton<CarPresetsManager>.Get.SelectedPreset.classType.ToString());
		}

		public void AddTrackFinalLineTime(float time)
		{
			MonoBehaviourSingleton<GameplayManager>.Get.playerLeaderboardEntry.checkpointTimes.Add(time);
			// The finish line is stored as the checkpoint after the last one. For a track with 4
			// checkpoints it gets id 5.
			int c = MonoBehaviourSingleton<BiomesManager>.Get.SelectedTrack.SelectedTrackDefinition.checkpoints.Count + 1;
			MonoBehaviourSingleton<CheckpointsManager>.Get.SaveTimePlaytests(MonoBehaviourSingleton<BiomesManager>.Get.SelectedTrack.SelectedTrackDefinition.name, c, time, MonoBehaviourSingleton<CarPresetsManager>.Get.SelectedPreset.classType.ToString());
			// Id -1 stores the entry's overall score rather than a split time.
			MonoBehaviourSingleton<CheckpointsManager>.Get.SaveTimePlaytests(MonoBehaviourSingleton<BiomesManager>.Get.SelectedTrack.SelectedTrackDefinition.name, -1, MonoBehaviourSingleton<GameplayManager>.Get.playerLeaderboardEntry.GetScore(), MonoBehaviourSingleton<CarPresetsManager>.Get.SelectedPreset.classType.ToString());
		}
	}
}
