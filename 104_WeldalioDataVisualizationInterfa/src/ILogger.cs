namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// The log the line-drawing tool module writes to through IDrawLineTool.Logger.
    /// </summary>
    public interface ILogger
    {
        enum LogLevel
        {
            Debug,
            Info,
            Warn,
            Error,
            Inner,
        }

        void Log(LogLevel loggerLevel, string message);
    }
}
