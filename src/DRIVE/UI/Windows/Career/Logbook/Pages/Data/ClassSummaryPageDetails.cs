/*
 * Details for a class summary page, built on the race's first track. The title is the localised
 * class name, and the page counts as completed when the whole rally race is completed.
 */
using DRIVE.UI.Windows.Career.Definitions;
using DRIVE.Utils.Extensions;

namespace DRIVE.UI.Windows.Career.Logbook.Pages.Data
{
    public class ClassSummaryPageDetails : PageDetails
    {
	    /// <summary>
	    /// The race needs at least one track, because its first track is used.
	    /// </summary>
	    public ClassSummaryPageDetails(RaceDefinition race, TeamDefinition team, RaceClassDefinition raceClass) : base(race, team, raceClass, race.raceTracks[0])
	    {
	    }

	    protected override string GetTitle() => titleNameString.GetString(raceClass.RaceClassNameKey);

	    protected override bool IsCompleted() => race.GetRallyRaceStatus() == RaceDefinition.RaceTrackStatus.Completed;
    }
}
