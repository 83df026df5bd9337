// Stand-in for Unity's UnityEngine.QualitySettings: three quality levels ("Low", "Medium",
// "High"), the highest current at start. As in Unity, the values set apply to the current level,
// and switching level brings back that level's values. A new start of the player
// (EngineLoop.Reset) starts again on the highest level with every level's own values.
using System.Linq;

namespace UnityEngine
{
    public enum ShadowQuality
    {
        Disable = 0,
        HardOnly = 1,
        All = 2,
    }

    public enum ShadowResolution
    {
        Low = 0,
        Medium = 1,
        High = 2,
        VeryHigh = 3,
    }

    public enum AnisotropicFiltering
    {
        Disable = 0,
        Enable = 1,
        ForceEnable = 2,
    }

    public sealed partial class QualitySettings : Object
    {
        /// <summary>The values one quality level holds.</summary>
        private sealed class Level
        {
            public string name;
            public int vSyncCount = 1;
            public int globalTextureMipmapLimit;
            public AnisotropicFiltering anisotropicFiltering = AnisotropicFiltering.Enable;
            public ShadowQuality shadows = ShadowQuality.All;
            public ShadowResolution shadowResolution = ShadowResolution.Medium;
            public float shadowDistance = 150f;
            public int shadowCascades = 4;
        }

        private static Level[] levels = NewLevels();

        private static int currentLevel = levels.Length - 1;

        private static Level[] NewLevels() => new[]
        {
            new Level { name = "Low" },
            new Level { name = "Medium" },
            new Level { name = "High" },
        };

        internal static void Reset()
        {
            levels = NewLevels();
            currentLevel = levels.Length - 1;
        }

        private QualitySettings()
        {
        }

        private static Level Current => levels[currentLevel];

        public static string[] names => levels.Select(l => l.name).ToArray();

        public static int count => levels.Length;

        public static int GetQualityLevel() => currentLevel;

        /// <summary>An index outside the levels is clamped to them.</summary>
        public static void SetQualityLevel(int index) => SetQualityLevel(index, true);

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            currentLevel = Mathf.Clamp(index, 0, levels.Length - 1);
        }

        public static int vSyncCount
        {
            get => Current.vSyncCount;
            set => Current.vSyncCount = Mathf.Clamp(value, 0, 4);
        }

        public static int globalTextureMipmapLimit
        {
            get => Current.globalTextureMipmapLimit;
            set => Current.globalTextureMipmapLimit = value;
        }

        public static AnisotropicFiltering anisotropicFiltering
        {
            get => Current.anisotropicFiltering;
            set => Current.anisotropicFiltering = value;
        }

        public static ShadowQuality shadows
        {
            get => Current.shadows;
            set => Current.shadows = value;
        }

        public static ShadowResolution shadowResolution
        {
            get => Current.shadowResolution;
            set => Current.shadowResolution = value;
        }

        public static float shadowDistance
        {
            get => Current.shadowDistance;
            set => Current.shadowDistance = value;
        }

        public static int shadowCascades
        {
            get => Current.shadowCascades;
            set => Current.shadowCascades = value;
        }
    }
}
