using Weldalio.Core.Interfaces;
using Weldalio.Util;

namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// The quote layer's log: every line goes to the quote area of the application log. The flag
    /// that most calls pass asks for the line to be written out even when it repeats; the log keeps
    /// every line, so it changes nothing here. Debug lines are written only while DebugLogLevel
    /// reaches LogLevel.Debug.
    /// </summary>
    public static class Logger
    {
        private static AreaLogger Area => LogHelper.Quote;

        public static int DebugLogLevel { get; set; } = (int)LogLevel.Info;

        public static void Error(string message, bool force = false) => Area.LogError(message);

        public static void Warning(string message, bool force = false) => Area.LogWarn(message);

        public static void Info(string message, bool force = false) => Area.LogInfo(message);

        public static void Prompt(string message, bool force = false) => Area.LogInfo(message);

        public static void Ok(string message, bool force = false) => Area.LogInfo(message);

        public static void PerformanceOutput(string message, bool force = false) => Area.LogInfo(message);

        public static void KLineLog(string message, bool force = false) => Debug(message, force);

        public static void Debug(string message, bool force = false)
        {
            if (DebugLogLevel >= (int)LogLevel.Debug)
            {
                Area.LogDebug(message);
            }
        }

        /// <summary>
        /// A line about a connection to host over the named channel (GMS, TCP ...).
        /// </summary>
        public static void ConnectInfo(string message, string host, string channel) =>
            Area.LogInfo($"[{channel}] {host}: {message}");

        public static void ConnectInfoSuccess() => Area.LogInfo("connected");

        public static void Output(string message, LogLevel level, bool force = false)
        {
            switch (level)
            {
                case LogLevel.Error:
                    Error(message, force);
                    break;
                case LogLevel.Warning:
                    Warning(message, force);
                    break;
                case LogLevel.Debug:
                    Debug(message, force);
                    break;
                default:
                    Info(message, force);
                    break;
            }
        }
    }
}
