// Stand-in for Unity's UnityEngine.Screen: one display with a few display modes, as a monitor
// lists them. Values set on it are kept until the player starts again (EngineLoop.Reset), which
// starts on the display's native mode, its last.
using System;

namespace UnityEngine
{
    public enum FullScreenMode
    {
        ExclusiveFullScreen = 0,
        FullScreenWindow = 1,
        MaximizedWindow = 2,
        Windowed = 3,
    }

    [Serializable]
    public partial struct RefreshRate
    {
        public uint numerator;
        public uint denominator;
        public double value => denominator == 0 ? 0 : (double)numerator / denominator;
    }

    public partial struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public RefreshRate refreshRateRatio { get; set; }
        public int refreshRate => (int)Math.Round(refreshRateRatio.value);
        public override string ToString() => $"{width} x {height} @ {refreshRateRatio.value}Hz";
    }

    public static partial class Screen
    {
        /// <summary>The display's modes, smallest first as Unity lists them; the last is its
        /// native one.</summary>
        private static readonly Resolution[] displayModes =
        {
            Mode(1280, 720, 60), Mode(1600, 900, 60), Mode(1920, 1080, 50), Mode(1920, 1080, 60),
        };

        private static Resolution displayMode => displayModes[displayModes.Length - 1];

        private static Resolution Mode(int width, int height, uint hertz)
            => new Resolution { width = width, height = height, refreshRateRatio = new RefreshRate { numerator = hertz, denominator = 1 } };

        public static int width { get; private set; } = displayMode.width;
        public static int height { get; private set; } = displayMode.height;
        public static Resolution[] resolutions => (Resolution[])displayModes.Clone();
        public static Resolution currentResolution { get; private set; } = displayMode;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;

        public static bool fullScreen
        {
            get => fullScreenMode != FullScreenMode.Windowed;
            set => fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
        }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
            => SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed, preferredRefreshRate);

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, RefreshRate preferredRefreshRate)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = fullscreenMode;
            currentResolution = new Resolution { width = width, height = height, refreshRateRatio = preferredRefreshRate };
        }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate)
            => SetResolution(width, height, fullscreenMode, new RefreshRate { numerator = (uint)preferredRefreshRate, denominator = 1 });

        /// <summary>A new start of the player: the display's mode, in a full-screen window.</summary>
        internal static void Reset()
        {
            SetResolution(displayMode.width, displayMode.height, FullScreenMode.FullScreenWindow, displayMode.refreshRateRatio);
        }
    }

    public static partial class SystemInfo
    {
        /// <summary>Stable for this machine and user, as Unity's is.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                using var sha = System.Security.Cryptography.SHA1.Create();
                var bytes = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}
