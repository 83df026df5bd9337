/*
 * Plain data holder for one final-screen row: position, name, car type, total time, gap text and
 * whether it is the player.
 */
using DRIVE.UI.Windows.Career.Logbook.Leaderboards;
using DRIVE.Utils;
using Sirenix.Serialization;

namespace DRIVE.UI.Windows.FinalScreen
{
    public class FinalScreenRecord
    {
        public int position;
        public string name;
        public string carType;
        public float totalTime;
        public string gap;
        public bool isPlayer;
    }
}
