using System;
using Serilog;
using Serilog.Events;

namespace Weldalio.Util
{
    /// <summary>
    /// The process's logs by area: Quote and Trade. Each line goes to Serilog's Log.Logger,
    /// tagged with its area, and to the LogOutput listeners (the log page); performance lines go
    /// to the POutput listeners (the performance page) as well.
    /// </summary>
    public static class LogHelper
    {
        public static AreaLogger Quote { get; } = new AreaLogger("Quote");

        public static AreaLogger Trade { get; } = new AreaLogger("Trade");
    }

    /// <summary>
    /// The log of one area. Debug lines are written only while EnableDebugLog is on, and
    /// LogWhenInnerUser lines only for the inner users of InnerUser.
    /// </summary>
    public class AreaLogger
    {
        private readonly string _area;

        public AreaLogger(string area)
        {
            _area = area;
        }

        public bool EnableDebugLog { get; set; }

        public event Action<string, LogEventLevel> LogOutput;

        public event Action<string, LogEventLevel> POutput;

        private void Write(LogEventLevel level, string content)
        {
            Log.Logger.ForContext("Area", _area).Write(level, "{Content}", content);
            LogOutput?.Invoke(content, level);
        }

        public void LogDebug(string content)
        {
            if (EnableDebugLog)
            {
                Write(LogEventLevel.Debug, content);
            }
        }

        public void LogInfo(string content) => Write(LogEventLevel.Information, content);

        public void LogWarn(string content) => Write(LogEventLevel.Warning, content);

        public void LogError(string content) => Write(LogEventLevel.Error, content);

        public void LogFatal(string content) => Write(LogEventLevel.Fatal, content);

        public void LogWhenInnerUser(string content)
        {
            if (InnerUser.IsInner())
            {
                Write(LogEventLevel.Information, content);
            }
        }

        public void PerformanceLog(string content)
        {
            Write(LogEventLevel.Information, content);
            POutput?.Invoke(content, LogEventLevel.Information);
        }
    }
}
