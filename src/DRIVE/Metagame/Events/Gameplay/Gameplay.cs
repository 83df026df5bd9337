/*
 * Declares event types routed by their class. Most carry no data, while EndRaceEvent takes a
 * snapshot of the standings when it is built.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using DRIVE.Rally.Managers;
using DRIVE.UI.Windows.Career.Logbook.Leaderboards;
using DRIVE.Utils;

namespace DRIVE.Metagame.Events.Gameplay
{
    public class ChangeCarEvent : IEvent { }
    
    public class ChangeQualityEvent : IEvent { }

    public class StartRaceEvent : IEvent { }

    public class EndRaceEvent : IEvent
    {
        public readonly bool forced;
        public readonly System.Collections.Generic.List<LeaderboardEntry> records;
        public readonly LeaderboardEntry playerRecord;
        public readonly int playerPlace;
        
        public EndRaceEvent(bool forced = false)
        {
            this.forced = forced;

            records = MonoBehaviourSingleton<GameplayManager>.Get.trackTimes.entries;

            // Sorted ascending, so the lowest score ranks first. The list holds the same entry
            // objects as trackTimes, so rank and gap are written onto them.
            records = records.OrderBy(r => r.GetScore()).ToList();
            playerPlace = 0;

            for (var i = 0; i < records.Count; i++)
            {
                records[i].rank = i + 1;
                // Example: scores 60, 61.5 and 63 give ranks 1, 2 and 3 and gaps 0, 1.5 and 3.
                records[i].gap = records[i].GetScore() - records[0].GetScore();

                if (!records[i].isPlayerRecord)
                    continue;

                playerRecord = records[i];
                // Stays 0 with no player record; with several, the last one wins.
                playerPlace = i + 1;
            }
        }
    }

    public class ResetCarEvent : IEvent { }

    public class SloMoEvent : IEvent { }

    public class ChangeCameraEvent : IEvent { }

    public class ChangeDiffEvent : IEvent { }

    public class GearUpEvent : IEvent { }

    public class GearDownEvent : IEvent { }
}
