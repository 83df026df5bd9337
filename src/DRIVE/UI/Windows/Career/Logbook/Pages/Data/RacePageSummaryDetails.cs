/*
 * Data for a race summary page: the race's local leaderboard with the player's place in it, the
 * player's total time over all tracks, and the player's rank on each track. UpdateData refreshes
 * these after the common data, so they are filled once the base constructor has run.
 */
using System.Collections.Generic;
using System.Linq;
using DRIVE.SaveSystem.Data;
using DRIVE.UI.Windows.Career.Definitions;
using DRIVE.UI.Windows.Career.Logbook.Leaderboards;
using DRIVE.Utils.Extensions;

namespace DRIVE.UI.Windows.Career.Logbook.Pages.Data
{
    public class RacePageSummaryDetails : PageDetails
    {
	    public float timeResult;
	    public int position;
	    public string positionOrdinal;
	    public List<RaceLeaderboardEntry> raceLeaderboardEntries;
	    public List<int> trackPositions = new();

	    public RacePageSummaryDetails(RaceDefinition race, TeamDefinition team, RaceClassDefinition raceClass) : base(race, team, raceClass, race.raceTracks[0])
	    {
	    }

	    public override void UpdateData()
	    {
		    base.UpdateData();
		    UpdateLeaderboard();
		    UpdateTrackPositions();
	    }

	    protected override bool IsCompleted() => race.GetRallyRaceStatus() == RaceDefinition.RaceTrackStatus.Completed;
	    protected override string GetTitle() => titleNameString.GetString(race.RaceTitleKey);
	    
	    private void UpdateLeaderboard()
	    {
		    raceLeaderboardEntries = race.GetRaceLocalLeaderboard();
		    // A null leaderboard, or one without a player record, leaves position and
		    // positionOrdinal at their previous values.
		    var entryData = raceLeaderboardEntries?.FirstOrDefault(e => e.isPlayerRecord);
		    
		    if (entryData != null)
		    {
			    position = entryData.rank;
			    positionOrdinal = entryData.GetRankOrdinal();
		    }
	    }
	    
	    private void UpdateTrackPositions()
	    {
		    // The list is rebuilt on each update, in the order racesData.Values yields the tracks.
		    trackPositions = new List<int>();
		    
		    var localTimeResult = 0f;
		    
		    // Rank is the entry's place by time, as on the track's page. Tracks with no player
		    // record add nothing to the list or the total.
		    foreach (var raceData in race.saveData.racesData.Values)
		    { 
			    var entryData = raceData.leaderboardEntries.FirstOrDefault(e => e.isPlayerRecord);
			    if (entryData != null)
			    {
				    localTimeResult += entryData.time;
				    // Times 42, 50 and 61 with the player at 50 give rank 2.
				    var rank = raceData.leaderboardEntries.OrderBy(e => e.time).ToList().IndexOf(entryData) + 1;
				    trackPositions.Add(rank);
			    }
		    }

		    // This is the sum of the player's record times over every track that has one.
		    timeResult = localTimeResult;
	    }
    }
}
