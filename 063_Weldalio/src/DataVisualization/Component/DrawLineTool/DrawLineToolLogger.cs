/*
 * Adapts the drawing tool's ILogger calls to LogHelper.Quote, sending each of the five levels to
 * the method of the same severity, with Inner going to LogWhenInnerUser.
 */
using Weldalio.DataVisualization.Interface;
using Weldalio.Util;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    internal class DrawLineToolLogger : ILogger
    {
        public void Log(ILogger.LogLevel loggerLevel, string message)
        {
            // Values outside the five listed cases match no branch, so the message is dropped
            // without error.
            switch (loggerLevel)
            {
                    case ILogger.LogLevel.Debug:
                        LogHelper.Quote.LogDebug(message);
                        break;
                    case ILogger.LogLevel.Info:
                        LogHelper.Quote.LogInfo(message);
                        break;
                    case ILogger.LogLevel.Warn:
                        LogHelper.Quote.LogWarn(message);
                        break;
                    case ILogger.LogLevel.Error:
                        LogHelper.Quote.LogError(message);
                        break;
                    case ILogger.LogLevel.Inner:
                        LogHelper.Quote.LogWhenInnerUser(message);
                        break;
            }
        }
    }
}
