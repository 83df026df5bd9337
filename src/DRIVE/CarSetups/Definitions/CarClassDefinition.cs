/*
 * Per-class settings that tie a ClassType to its name, accent colour, doodle prefab and
 * leaderboard stickers: a separate prefab for each of places one to three, and one element for
 * every lower place.
 */
using DRIVE.CarSetups.Core;
using DRIVE.UI.Windows.Career.Logbook.Elements;
using UnityEngine;

namespace DRIVE.CarSetups.Definitions
{
    [System.Serializable]
    public class CarClassDefinition
    {
        public ClassType classType;
        public string className;
        public ClassDoodleElement doodlePrefab;
        public Color32 accentColor;
        public GameObject top1LeaderboardStickerPrefab;
        public GameObject top2LeaderboardStickerPrefab;
        public GameObject top3LeaderboardStickerPrefab;
        public LeaderboardStickerElement otherLeaderboardStickerPrefab;
    }
}
