/*
 * Details for the career end page, tied to the race's first track. The title comes from a fixed
 * localisation key, and the page is completed when the whole rally race is.
 */
using DRIVE.UI.Windows.Career.Definitions;
using DRIVE.Utils.Extensions;

namespace DRIVE.UI.Windows.Career.Logbook.Pages.Data
{
    public class EndPageDetails : PageDetails
    {
	    /// <summary>
	    /// Uses raceTracks[0], so the race must have a track.
	    /// </summary>
	    public EndPageDetails(RaceDefinition race, TeamDefinition team, RaceClassDefinition raceClass) : base(race, team, raceClass, race.raceTracks[0])
	    {
	    }

	    protected override string GetTitle() => titleNameString.GetString("logbook.career.end.title");

	    protected override bool IsCompleted() => race.GetRallyRaceStatus() == RaceDefinition.RaceTrackStatus.Completed;
    }
}
