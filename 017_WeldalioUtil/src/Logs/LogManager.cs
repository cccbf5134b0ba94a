using System;
using System.IO;
using Serilog.Core;
using Serilog.Events;

namespace Weldalio.Util.Logs
{
    /// <summary>
    /// The client log's current settings, as the debug monitor reads them. The log itself is LogHelper's; this only reports its state.
    /// </summary>
    public static class LogManager
    {
        public static LoggerModel CurrentLoggerModel { get; } = new LoggerModel();
    }

    /// <summary>
    /// One logger's settings: Enable is whether the quote log writes its debug lines (the switch the
    /// log settings turn on).
    /// </summary>
    public class LoggerModel
    {
        public bool Enable
        {
            get => LogHelper.Quote.EnableDebugLog;
            set => LogHelper.Quote.EnableDebugLog = value;
        }

        /// <summary>The program's log folder ("log" beside it, as the telemetry log's), where a library's own log goes.</summary>
        public string LogFilePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log");

        /// <summary>The lowest level written: debug lines while Enable is on, else information.</summary>
        public LoggingLevelSwitch LoggingLevel => new LoggingLevelSwitch(Enable ? LogEventLevel.Debug : LogEventLevel.Information);
    }
}
