namespace Weldalio.Util.Logs
{
    /// <summary>
    /// The client log's current settings, as the debug monitor reads them (written from its callers:
    /// no file held it). The log itself is LogHelper's; this only reports its state.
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
    }
}
