/*
 * Output target for log content at a given level; register it through ILogger.
 */
namespace Weldalio.Context
{
    public interface ILoggerOutputter
    {
        void Output(LoggerLevel loggerLevel, string content);
    }
}
