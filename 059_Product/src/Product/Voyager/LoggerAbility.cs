/*
 * Writes log text to the TelnoRex queue after translating the interface's levels to the tool's
 * levels. A message is queued only when two conditions hold: the shared DebugLogLevel is at least
 * the level's numeric value, and the level has a mapping.
 */
using Weldalio.Tool;
using System.Collections.Generic;

namespace Product.Voyager
{
    internal class LoggerAbility : Weldalio.Core.Interfaces.ILogger
    {
        private Dictionary<Weldalio.Core.Interfaces.LogLevel, LogLevel> _dictionnaryOfLogLevel = new Dictionary<Weldalio.Core.Interfaces.LogLevel, LogLevel>()
        {
            {Weldalio.Core.Interfaces.LogLevel.Error, LogLevel.ERROR},
            {Weldalio.Core.Interfaces.LogLevel.Warning, LogLevel.WARNING },
            {Weldalio.Core.Interfaces.LogLevel.Info, LogLevel.DEBUG },
            {Weldalio.Core.Interfaces.LogLevel.Prompt, LogLevel.INFO },
            {Weldalio.Core.Interfaces.LogLevel.Debug, LogLevel.TRACE},
        };
        public LoggerAbility(string productName)
        {
            // The file name is set on TelnoRex rather than on this object, so constructing another
            // LoggerAbility replaces it.
            TelnoRex.LogFileName = productName;
        }

        public void Output(Weldalio.Core.Interfaces.LogLevel level, string content)
        {
            LogLevel logLevel;
            if (Weldalio.Core.Protocols.Logger.DebugLogLevel >= (int)level && _dictionnaryOfLogLevel.TryGetValue(level, out logLevel))
            {
                TelnoRex.Enquene(logLevel, content);
            }
        }
    }
}
