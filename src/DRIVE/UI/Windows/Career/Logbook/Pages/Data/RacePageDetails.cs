/*
 * Data for a single track's page. UpdateData adds the biome name, a distance in km and a
 * leaderboard to the common data. The leaderboard is the saved entries for this track sorted by
 * time and copied with rank and gap, and the player's flagged entry gives the shown position.
 */
using System.Collections.Generic;
using System.Linq;
using DRIVE.Managers;
using DRIVE.SaveSystem.Data;
using DRIVE.UI.Windows.Career.Definitions;
using DRIVE.UI.Windows.Career.Logbook.Leaderboards;
using DRIVE.Utils;
using DRIVE.Utils.Extensions;
using UnityEngine;

namespace DRIVE.UI.Windows.Career.Logbook.Pages.Data
{
    public class RacePageDetails : PageDetails
    {
	    public string biomeName;
	    public string distance;
	    public int position;
	    public string positionOrdinal;
	    public List<LeaderboardEntry> leaderboardEntries;
	    
	    public RacePageDetails(RaceDefinition targetRace, TeamDefinition targetTeam, RaceClassDefinition targetRaceClass,
		    RaceTrackDefinition targetRaceTrack) : base(targetRace, targetTeam, targetRaceClass, targetRaceTrack)
	    {
	    }

	    public override void UpdateData()
	    {
		    base.UpdateData();
		    biomeName = BiomesManager.Get.GetBiomeByTrack(raceTrack.trackPathDefinition).biomeName;
		    // Divided by 1000 and shown with two decimals, so 8500 becomes "8.50 km".
		    distance = $"{raceTrack.trackPathDefinition.distance / 1000f:F2} km";
		    UpdateLeaderboard();
	    }

	    protected override string GetTitle() => titleNameString.GetString(raceTrack.trackPathDefinition.TrackNameKey);
		    
	    protected override bool IsCompleted()
	    {
		    var status = race.GetRallyTrackStatus(raceTrack.trackPathDefinition);
		    return status == RaceDefinition.RaceTrackStatus.Completed;
	    }
	    
	    private void UpdateLeaderboard()
	    {
		    leaderboardEntries = GetTrackLeaderboards();
		    if (leaderboardEntries != null)
		    {
				// If no entry is flagged as the player's record, the position is shown as
				// unknown (-1 and "?").
				var playerEntry = leaderboardEntries.FirstOrDefault(e => e.isPlayerRecord);
				position = playerEntry != null ? playerEntry.rank : -1;
				positionOrdinal = playerEntry != null ? playerEntry.GetRankOrdinal() : "?";
		    }
		    else
		    {
			    position = -1;
			    positionOrdinal = "?";
		    }
	    }
	    
	    private List<LeaderboardEntry> GetTrackLeaderboards()
	    {
		    // Entries are looked up by the track path name, and ascending time puts the fastest
		    // entry first.
		    var leaderboardEntries = race.saveData.racesData[raceTrack.trackPathDefinition.name].leaderboardEntries
				    .OrderBy(e => e.time).ToList();

		    // No saved entries gives null, which UpdateLeaderboard shows as position -1 and "?".
		    if (leaderboardEntries.Count == 0)
			    return null;

		    var entries = new List<LeaderboardEntry>();
		    
		    for (var i = 0; i < leaderboardEntries.Count; i++)
		    {
			    // Rank and gap are written to these new entries, not to the saved ones.
			    entries.Add(new LeaderboardEntry(leaderboardEntries[i]));
			    // Ranks start at 1 and follow time order.
			    entries[i].rank = i + 1;
			    // The gap is measured from the first, fastest entry, so the first gap is always 0.
			    // Scores of 10 and 13 give gaps 0 and 3.
			    entries[i].gap = entries[i].GetScore() - entries[0].GetScore();
		    }

		    return entries;
	    }
    }
}
