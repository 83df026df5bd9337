/*
 * Turns a Steam leaderboard row into an entry holding the player's persona name, global rank and
 * one checkpoint time derived from the score.
 */
namespace DRIVE.UI.Windows.Career.Logbook.Leaderboards;

using System.Collections.Generic;
using Steamworks;

public class SteamLeaderboardEntry : LeaderboardEntry
{
  public SteamLeaderboardEntry(LeaderboardEntry_t steamEntry)
  {
    this.playerName = SteamFriends.GetFriendPersonaName(steamEntry.m_steamIDUser);
    this.rank = steamEntry.m_nGlobalRank;
    float num = steamEntry.m_nScore / 1000f;
    // Quotients under 5 revert to the raw score, so a score of 62000 gives 62, but 3000 stays
    // 3000.
    if (num < 5f)
      num *= 1000f;
    this.checkpointTimes = new List<float>() { num };
  }
}
