using Weldalio.Util;

namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// The client's log, written through the Quote area of LogHelper (Serilog). Debug lines are
    /// written only while EnableDebugLog is on, unless the caller asks for them in the log file
    /// (addLineFile); every line also reaches LogHelper's listeners (the log page). DebugLogLevel is the
    /// level the user chose (4 Info, 2 Warning, anything else Debug), read by loggers that filter
    /// on it.
    /// </summary>
    public static class Logger
    {
        public static bool EnableDebugLog
        {
            get => LogHelper.Quote.EnableDebugLog;
            set => LogHelper.Quote.EnableDebugLog = value;
        }

        public static int DebugLogLevel { get; set; }

        public static void Debug(string content, bool addLineFile = false)
        {
            if (addLineFile)
            {
                LogHelper.Quote.LogInfo(content);
            }
            else
            {
                LogHelper.Quote.LogDebug(content);
            }
        }

        /// <summary>An information line; with preciseTime it leads with the time to the millisecond (the chart group's timing lines).
        /// manualReport marks a line the user's log report carries (the limit-up market choice's read and save failures): it is written the same way.</summary>
        public static void Info(string content, bool outputToUi = false, bool preciseTime = false, bool manualReport = false) =>
            LogHelper.Quote.LogInfo(preciseTime ? $"[{System.DateTime.Now:HH:mm:ss.fff}] {content}" : content);

        public static void Ok(string content, bool force = false) => LogHelper.Quote.LogInfo(content);

        public static void Prompt(string content, bool force = false) => LogHelper.Quote.LogInfo(content);

        public static void Warning(string content, bool force = false) => LogHelper.Quote.LogWarn(content);

        public static void Error(string content, bool toPrompt = false) => LogHelper.Quote.LogError(content);

        /// <summary>A debug line under its short name (016's Util dispatcher logs through HZLog.Logger.D).</summary>
        public static void D(string content) => Debug(content);

        /// <summary>
        /// Chart (K-line) tracing: a debug line, written to the file like Debug's when asked.
        /// </summary>
        public static void KLineLog(string content, bool addLineFile = false) => Debug(content, addLineFile);

        public static void PerformanceOutput(string content) => LogHelper.Quote.PerformanceLog(content);

        /// <summary>
        /// Whether each quote request is logged as it is sent (set from the Debug/Request node of the config).
        /// </summary>
        public static bool EnableRequestLog { get; set; }

        /// <summary>
        /// A line about a connection to host (and port) over the named channel (GMS, TCP ...).
        /// </summary>
        public static void ConnectInfo(string content, string host, string channel) => LogHelper.Quote.LogInfo($"[{channel}] {host}: {content}");

        public static void ConnectInfo(string content, string host, int port, string channel) => ConnectInfo(content, $"{host}:{port}", channel);

        public static void ConnectInfoSuccess() => LogHelper.Quote.LogInfo("connected");

        public static void ConnectInfoSuccess(string host, int port) => LogHelper.Quote.LogInfo($"connected {host}:{port}");

        public static void Output(string content, Weldalio.Core.Interfaces.LogLevel level, bool force = false)
        {
            switch (level)
            {
                case Weldalio.Core.Interfaces.LogLevel.Error:
                    Error(content);
                    break;
                case Weldalio.Core.Interfaces.LogLevel.Warning:
                    Warning(content);
                    break;
                case Weldalio.Core.Interfaces.LogLevel.Debug:
                    Debug(content, force);
                    break;
                default:
                    Info(content);
                    break;
            }
        }
    }
}
