// Stand-in for Unity's UnityEngine.Application: the player's paths and settings, OpenURL (which
// prints the address) and Quit (which ends the frame loop after the frame). isPlaying is false
// while the editor stand-in (EditorStandIn) edits a scene.
using System;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        English = 10,
        Unknown = 43,
    }

    public static partial class Application
    {
        /// <summary>Environment variable that points persistentDataPath elsewhere.</summary>
        public const string PersistentDataPathVariable = "UNITY_PERSISTENT_DATA_PATH";

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        public static bool isPlaying => !EditorStandIn.EditMode;
        public static int targetFrameRate { get; set; } = -1;
        public static string version => "1.0";
        public static string productName => "DRIVE";
        public static string companyName => "DRIVE";
        public static SystemLanguage systemLanguage => SystemLanguage.English;

        /// <summary>The variable's folder when it is set, else a folder under the user's data.</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable(PersistentDataPathVariable);
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), companyName, productName);
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "DRIVE_Data");

        public static void OpenURL(string url) => Console.Out.WriteLine($"[OpenURL] {url}");

        public static void Quit() => EngineLoop.RequestQuit();

        public static void Quit(int exitCode) => EngineLoop.RequestQuit();

        internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);

        internal static void RaiseQuitting() => quitting?.Invoke();
    }
}
