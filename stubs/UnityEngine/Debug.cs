// Stand-in for UnityEngine.Debug: log lines to standard error while Debug.unityLogger.logEnabled.
using System;

namespace UnityEngine
{
    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public static class Debug
    {
        private sealed class Logger : ILogger
        {
            public bool logEnabled { get; set; } = true;
        }

        public static ILogger unityLogger { get; } = new Logger();

        public static void Log(object message) => Write("", message);

        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));

        public static void LogWarning(object message) => Write("Warning: ", message);

        public static void LogError(object message) => Write("Error: ", message);

        public static void LogErrorFormat(string format, params object[] args) => Write("Error: ", string.Format(format, args));

        /// <summary>
        /// Unity keeps the log type apart from the message text, but this stub marks it with a
        /// prefix on one standard error line.
        /// </summary>
        private static void Write(string kind, object message)
        {
            if (unityLogger.logEnabled)
            {
                Console.Error.WriteLine(kind + message);
            }
        }
    }
}
