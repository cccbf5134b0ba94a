/*
 * A singleton that appends timestamped performance lines to modules/performance/apm.log under the
 * app base directory. It does so only when the config's Debug/Performance element has
 * EnableLog="true". Initialize must run first; then WriteLog appends and StopRecord closes the
 * writer for good.
 */
using Weldalio.Core.Protocols;
using System;
using System.IO;
using System.Text;

namespace Weldalio.Sdk.ApmReport
{
    internal class ApmLocalLog
    {
        private static readonly ApmLocalLog instance = new ApmLocalLog();

        private ApmLocalLog() { }


        private bool _enableLog = false;

        private StreamWriter _logWriter;

        public void Initialize()
        {
            var debugXml = NewProtocol.DataCenter.ConfigXml.Element("Debug");

            if (debugXml != null)
            {
                var perfXml = debugXml.Element("Performance");
                if (perfXml != null)
                {
                    var enableLog = perfXml.Attribute("EnableLog");
                    // Only the exact string true enables logging. A missing attribute or any other
                    // value, including True, leaves it off.
                    _enableLog = enableLog == null ? false : enableLog.Value == "true";
                }
            }

            if (_enableLog)
            {
                try
                {
                    _logWriter = new StreamWriter(new FileStream(AppDomain.CurrentDomain.BaseDirectory
                        + "/modules/performance/apm.log", FileMode.Append), Encoding.Default);
                }
                catch (Exception ex)
                {
                    // On failure the writer stays null, so IsInvalid becomes true and later writes
                    // are skipped without error.
                    Logger.Error($"Performance Log File Created Failed! {ex}");
                }
            }
        }

        public bool IsInvalid { get { return !_enableLog || _logWriter == null; } }

        public void WriteLog(string logMessage)
        {
            if (IsInvalid)
            {
                return;
            }
            _logWriter.WriteLine("[" + DateTime.Now.ToString() + "] " + logMessage);
        }

        public void StopRecord()
        {
            if (IsInvalid)
            {
                return;
            }
            // Clearing the flag makes IsInvalid true, so later WriteLog calls return before
            // reaching the disposed writer.
            _enableLog =  false;
            _logWriter.Dispose();
        }

        public static ApmLocalLog Instance => instance;
    }
}
