/*
 * Singleton logger that maps LoggerLevel values to the tool's LogLevel, writes each message to the
 * TelnoRex queue, and then passes it to every registered outputter. The message gate and the
 * LoggerLevel setter both use the static Core.Protocols.Logger.DebugLogLevel. Changing LoggerLevel
 * here therefore also changes what LoggerAbility lets through.
 */
using Weldalio.Context;
using Weldalio.Core.Protocols;
using Weldalio.Tool;
using Weldalio.Util;
using System.Collections.Generic;

namespace Weldalio.Context
{
    internal class Logger : Singleton<Logger>, ILogger
    {
        /// <summary>
        /// Because this is a set, registering the same outputter twice keeps only one entry.
        /// </summary>
        private HashSet<ILoggerOutputter> _outputters = new HashSet<ILoggerOutputter>();
        private static Dictionary<LoggerLevel, LogLevel> _dictionnaryOfLogLevel = new Dictionary<LoggerLevel, LogLevel>()
        {
            {LoggerLevel.Error, LogLevel.ERROR},
            {LoggerLevel.Warning, LogLevel.WARNING },
            {LoggerLevel.Info, LogLevel.DEBUG },
            {LoggerLevel.Prompt, LogLevel.INFO },
            {LoggerLevel.Debug, LogLevel.TRACE}
        };

        public void Debug(string content)
        {
            OutputLog(LoggerLevel.Debug, content);
        }

        public void Error(string content)
        {
            OutputLog(LoggerLevel.Error, content);
        }

        public void Fatal(string content)
        {
            // Fatal has no level of its own and is logged exactly like Error.
            OutputLog(LoggerLevel.Error, content);
        }

        public void Info(string content)
        {
            OutputLog(LoggerLevel.Info, content);
        }

        public void Prompt(string content)
        {
            OutputLog(LoggerLevel.Prompt, content);
        }

        public void Warning(string content)
        {
            OutputLog(LoggerLevel.Warning, content);
        }

        public LoggerLevel LoggerLevel
        {
            get { return (LoggerLevel)Core.Protocols.Logger.DebugLogLevel; }
            set 
            {
                LogLevel logLevel;
                if (_dictionnaryOfLogLevel.TryGetValue(value, out logLevel))
                {
                    // The setter stores the integer of the mapped tool level, while the getter
                    // casts the stored integer straight back to LoggerLevel.
                    Core.Protocols.Logger.DebugLogLevel = (int)logLevel;
                }
                
            }
        }

        public void RegisterOutputter(ILoggerOutputter outputter)
        {
            _outputters.Add(outputter);
        }

        public void UnRegisterOutputter(ILoggerOutputter outputter)
        {
            _outputters.Remove(outputter);
        }

        private void OutputLog(LoggerLevel level, string content)
        {
            LogLevel logLevel;
            // A message passes only when DebugLogLevel is at least the level's numeric value and
            // the level is mapped. Only then are TelnoRex and the outputters written, and null
            // outputters are skipped.
            if ( Weldalio.Core.Protocols.Logger.DebugLogLevel >= (int) level && _dictionnaryOfLogLevel.TryGetValue(level, out logLevel))
            {
                TelnoRex.Enquene(logLevel, content);

                foreach (var outPutTerminal in _outputters)
                {
                    outPutTerminal?.Output(level, content);
                }
            }
        }
    }
}
