/*
 * Writes log lines through Weldalio.Tool.TelnoRex after filtering by a threshold and mapping this
 * product's LogLevel onto the tool's own enum.
 */
namespace Product.B2B
{
    using System.Collections.Generic;
    using Weldalio.Core.Interfaces;
    using Weldalio.Core.Protocols;

    internal class LoggerAbility : ILogger
    {
        private Dictionary<LogLevel, Weldalio.Tool.LogLevel> _dictionnaryOfLogLevel = new Dictionary<LogLevel, Weldalio.Tool.LogLevel>()
            {
                {LogLevel.Debug,Weldalio.Tool.LogLevel.Debug },
                {LogLevel.Error,Weldalio.Tool.LogLevel.Error },
                {LogLevel.Info,Weldalio.Tool.LogLevel.Info },
                {LogLevel.Prompt,Weldalio.Tool.LogLevel.Prompt },
                {LogLevel.Warning,Weldalio.Tool.LogLevel.Warning },
            };

        public LoggerAbility(string productName)
        {
            // Sets a file name that is shared rather than per instance, so the most recently
            // constructed logger decides it for all of them.
            Weldalio.Tool.TelnoRex.LogFileName = productName;
        }

        public void Output(LogLevel level, string content)
        {
            // A level passes only if its numeric value is at most Logger.DebugLogLevel; with a
            // threshold of 2, a level valued 3 is dropped.
            if (Logger.DebugLogLevel >= (int)level
                && _dictionnaryOfLogLevel.TryGetValue(level, out var lll))
            {
                Weldalio.Tool.TelnoRex.Enquene(lll, content);
            }
        }
    }
}
