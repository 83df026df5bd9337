/*
 * Shows the middle crown content only when the given leaderboard entry has rank 1, and hides it
 * for every other rank.
 */
using DRIVE.UI.Windows.Career.Logbook.Leaderboards;
using UnityEngine;

namespace DRIVE.UI.Windows.FinalScreen
{
    [System.Serializable]
    public class CrownController : MonoBehaviour
    {
        public GameObject middleCrownContent;

        public void Init(LeaderboardEntry playerRecord)
        {
            var isFirstPlace = playerRecord.rank == 1;
            middleCrownContent.SetActive(isFirstPlace);
        }
    }
}
