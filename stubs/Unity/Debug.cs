// Stand-in for Unity's Debug and logger (engine): writes to the console (stdout).
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public interface ILogger
    {
        bool logEnabled { get; set; }
        LogType filterLogType { get; set; }
        void Log(object message);
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
        public LogType filterLogType { get; set; } = LogType.Log;
        public void Log(object message) { Write(LogType.Log, message); }
        internal void Write(LogType type, object message)
        {
            if (!logEnabled) return;
            if (type == LogType.Log && filterLogType < LogType.Log) return;
            if (type == LogType.Warning && filterLogType < LogType.Warning && filterLogType != LogType.Log) return;
            string prefix = type == LogType.Warning ? "Warning: " : type == LogType.Error || type == LogType.Assert ? "Error: " : type == LogType.Exception ? "Exception: " : "";
            Console.Out.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
        }
    }

    public static class Debug
    {
        static readonly Logger s_logger = new Logger();
        public static ILogger unityLogger { get { return s_logger; } }
        [Obsolete] public static ILogger logger { get { return s_logger; } }
        // The host runs the program as a development build, so the game keeps its log on.
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { s_logger.Write(LogType.Log, message); }
        /// <summary>
        /// The context argument is ignored here and only the text is written, unlike Unity, which
        /// keeps the context object with the log entry so the editor can highlight it when the
        /// entry is selected.
        /// </summary>
        public static void Log(object message, Object context) { s_logger.Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { s_logger.Write(LogType.Log, string.Format(format, args)); }
        public static void LogFormat(Object context, string format, params object[] args) { s_logger.Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { s_logger.Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { s_logger.Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { s_logger.Write(LogType.Warning, string.Format(format, args)); }
        public static void LogWarningFormat(Object context, string format, params object[] args) { s_logger.Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { s_logger.Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { s_logger.Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { s_logger.Write(LogType.Error, string.Format(format, args)); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { s_logger.Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception exception) { s_logger.Write(LogType.Exception, exception); }
        public static void LogException(Exception exception, Object context) { s_logger.Write(LogType.Exception, exception); }
        public static void Assert(bool condition) { if (!condition) s_logger.Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) s_logger.Write(LogType.Assert, message); }
    }
}
