using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Weldalio.Context;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.ApmReport;
using Weldalio.Sdk.ClientMonitor;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The client's trace ids: a failure or a slow step reported under its module, service code and
    /// error code. Each trace is logged, kept, and posted to the APM monitor (its exception entry)
    /// on the thread pool, in the order it was added; UpLoadTraceRigthNow posts the kept ones at once.
    /// </summary>
    public class TraceIDControl : ITraceIDControl
    {
        public static TraceIDControl Instance { get; } = new TraceIDControl();

        public static TraceIDControl instance => Instance;

        private readonly ConcurrentQueue<TraceRecord> _records = new ConcurrentQueue<TraceRecord>();
        private readonly object _uploadLock = new object();

        private TraceIDControl()
        {
        }

        public void AddTraceID(string moduleName, int serviceCode, string subName, string errorCode, string logInfo)
        {
            AddTraceID(moduleName, (long)serviceCode, subName, errorCode, logInfo, 0);
        }

        public void AddTraceID(string moduleName, int serviceCode, string subName, string errorCode, string logInfo, double runTime)
        {
            AddTraceID(moduleName, (long)serviceCode, subName, errorCode, logInfo, runTime);
        }

        public void AddTraceID(string moduleName, int serviceCode, string subName)
        {
            AddTraceID(moduleName, (long)serviceCode, subName, string.Empty, string.Empty, 0);
        }

        /// <summary>
        /// A trace of a client-monitor module: its service code is the sub-module's id (which
        /// carries its module's), the id type stands as its error code.
        /// </summary>
        public void AddTraceID(ModuleType module, SubModuleType subModule, int idType, string logInfo, string extInfo)
        {
            string info = string.IsNullOrEmpty(extInfo) ? logInfo : logInfo + " " + extInfo;
            AddTraceID(module.ToString(), (long)subModule, subModule.ToString(), idType.ToString(), info, 0);
        }

        public void AddTraceID(string moduleName, long serviceCode, string subName, string errorCode, string logInfo, double runTime = 0)
        {
            var record = new TraceRecord
            {
                ModuleName = moduleName,
                ServiceCode = serviceCode,
                SubName = subName,
                ErrorCode = errorCode,
                LogInfo = logInfo,
                RunTime = runTime,
                Time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
            };
            Logger.Info($"TraceID {serviceCode} {moduleName}/{subName} {errorCode} {logInfo}");
            _records.Enqueue(record);
            Task.Run(UpLoadTraceRigthNow);
        }

        /// <summary>Posts every kept trace on the calling thread.</summary>
        public void UpLoadTraceRigthNow()
        {
            lock (_uploadLock)
            {
                while (_records.TryDequeue(out var record))
                {
                    PerformanceMonitor.PostFunctionErrorToApm(JsonSerializer.Serialize(record));
                }
            }
        }

        /// <summary>The address of the quote (V2) server in use, empty when none is online.</summary>
        public string GetV2Ip()
        {
            return NewProtocol.DataCenter.CurrentV2Sessions.FirstOrDefault(s => s.IsOnline)?.CurrentServerGroup?.HostOrIp ?? string.Empty;
        }

        /// <summary>The address of the V3 server in use, empty when none is online.</summary>
        public string GetV3Ip()
        {
            return NewProtocol.DataCenter.CurrentV3Sessions.FirstOrDefault(s => s.IsOnline)?.CurrentServerGroup?.HostOrIp ?? string.Empty;
        }

        private class TraceRecord
        {
            public string ModuleName { get; set; }
            public long ServiceCode { get; set; }
            public string SubName { get; set; }
            public string ErrorCode { get; set; }
            public string LogInfo { get; set; }
            public double RunTime { get; set; }
            public string Time { get; set; }
        }
    }
}
