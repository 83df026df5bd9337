// Stand-in for Unity's UnityEngine.Debug: each log call prints one line to standard output,
// with its level, and reaches Application.logMessageReceived.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public static partial class Debug
    {
        public static bool isDebugBuild => true;

        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogErrorFormat(Object context, string format, params object[] args) => Write(LogType.Error, string.Format(format, args));

        /// <summary>The exception's type and message, and where it was thrown; the whole trace when
        /// the environment variable UNITY_LOG_STACKTRACES is 1.</summary>
        public static void LogException(Exception exception)
        {
            if (Environment.GetEnvironmentVariable("UNITY_LOG_STACKTRACES") == "1")
            {
                Write(LogType.Exception, exception.ToString(), exception.ToString());
                return;
            }
            var where = exception.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
            Write(LogType.Exception, $"{exception.GetType().Name}: {exception.Message}" + (where != null ? $" ({where})" : ""),
                exception.ToString());
        }

        public static void LogException(Exception exception, Object context) => LogException(exception);

        public static void Assert(bool condition)
        {
            if (!condition) Write(LogType.Assert, "Assertion failed");
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition) Write(LogType.Assert, message);
        }

        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }

        private static void Write(LogType type, object message, string stackTrace = "")
        {
            var text = message?.ToString() ?? "Null";
            Console.Out.WriteLine($"[{type}] {text.Replace("\r", "").Replace("\n", " | ")}");
            Application.RaiseLog(text, stackTrace, type);
        }
    }
}
