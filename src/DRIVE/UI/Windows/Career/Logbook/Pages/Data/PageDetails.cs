/*
 * Common data for a logbook page: the race, team, class and track it shows, plus a title, copilot
 * note and completed flag that subclasses recompute through UpdateData. Key() joins the four
 * definition names and identifies the page in the page pools.
 */
using DRIVE.Copilot;
using DRIVE.Managers;
using DRIVE.UI.Windows.Career.Definitions;
using DRIVE.Utils;
using DRIVE.Utils.Extensions;
using UnityEngine.Localization;

namespace DRIVE.UI.Windows.Career.Logbook.Pages.Data
{
	public abstract class PageDetails
	{
		public string titleName;
		public string copilotNote;
		public readonly RaceDefinition race;
		public readonly TeamDefinition team;
		public readonly RaceClassDefinition raceClass;
		public readonly RaceTrackDefinition raceTrack;
		public readonly CopilotMoodEnum copilotMood = CopilotMoodEnum.Angry;
		public bool completed;
		public bool available;
		public int pageIndex;
		
		protected LocalizedString titleNameString;
		protected LocalizedString copilotNoteString;

		public PageDetails(RaceDefinition targetRace, TeamDefinition targetTeam, RaceClassDefinition targetRaceClass,
		                      RaceTrackDefinition targetRaceTrack)
		{
			race = targetRace;
			team = targetTeam;
			raceClass = targetRaceClass;
			raceTrack = targetRaceTrack;
			// This runs the subclass overrides during construction, before any subclass
			// constructor body.
			UpdateData();
		}

		public virtual void UpdateData()
		{
			titleName = GetTitle();
			// The copilot note comes from the career manager, which draws one that no page shows
			// yet while any remain.
			copilotNote = copilotNoteString.GetString(CareerManager.Get.GetCopilotNote());
			completed = IsCompleted();
		}

		protected abstract string GetTitle();
		protected abstract bool IsCompleted();

		/// <summary>
		/// Joins the names with dashes in race, team, class, track path order, giving for example
		/// "A-B-C-D". Pages that share all four names share a key.
		/// </summary>
		public string Key() => $"{race.name}-{team.name}-{raceClass.name}-{raceTrack.trackPathDefinition.name}";
	}
}
