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
        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));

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

        private static void Write(LogType type, object message, string stackTrace = "")
        {
            var text = message?.ToString() ?? "Null";
            Console.Out.WriteLine($"[{type}] {text.Replace("\r", "").Replace("\n", " | ")}");
            Application.RaiseLog(text, stackTrace, type);
        }
    }
}
