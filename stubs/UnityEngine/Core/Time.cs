// Stand-in for Unity's UnityEngine.Time: the frame loop's clock. Each frame advances by a fixed
// 1/60 s of real time, times timeScale for game time, so runs repeat exactly.
namespace UnityEngine
{
    public static partial class Time
    {
        internal static float scaledDeltaTime;
        internal static bool inFixedStep;

        /// <summary>The fixed step inside FixedUpdate, else the frame's scaled step.</summary>
        public static float deltaTime => inFixedStep ? fixedDeltaTime : scaledDeltaTime;
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float realtimeSinceStartup => unscaledTime;
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static float maximumDeltaTime => 0.3333333f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            scaledDeltaTime = 0f;
            unscaledDeltaTime = 0f;
            time = 0f;
            unscaledTime = 0f;
            fixedTime = 0f;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
            frameCount = 0;
            inFixedStep = false;
        }
    }
}
