using System;
using System.Diagnostics;

namespace Flight.Base
{
    /// <summary>
    /// 交易模块日志，写到 Trace 监听器（调试器或配置的日志文件）。
    /// </summary>
    public static class Logger
    {
        public static void LogInfo(string msg)
        {
            Trace.TraceInformation("{0:HH:mm:ss.fff} {1}", DateTime.Now, msg);
        }

        public static void LogError(string msg)
        {
            Trace.TraceError("{0:HH:mm:ss.fff} {1}", DateTime.Now, msg);
        }

        public static void LogFatal(string msg)
        {
            Trace.TraceError("{0:HH:mm:ss.fff} FATAL {1}", DateTime.Now, msg);
        }
    }
}
