/*
 * Buffers trace entries in memory through one lazily created shared instance: AddTraceIdToTemp
 * wraps its arguments in a TraceLogStruct and appends it to ListTempLogs. If that fails, the error
 * is logged rather than thrown back to the caller.
 */
namespace Weldalio.Sdk
{

    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Holds one buffered trace entry; the two string fields start empty, so an entry built without
    /// them never holds null there.
    /// </summary>
    internal class TraceLogStruct
    {
        public ClientMonitor.ModuleType module;
        public ClientMonitor.SubModuleType subModule;
        public Double rt;
        public String logInfo = "";
        public String errorCode = "";
    }
    public class TraceLogTemp
    {
        private static TraceLogTemp _Instance;
        public static TraceLogTemp Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new TraceLogTemp();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// Only this class can replace the list, but code in the same assembly can read it and
        /// change its contents.
        /// </summary>
        internal List<TraceLogStruct> ListTempLogs { get; private set; } = new List<TraceLogStruct>();


        /// <summary>
        /// 添加临时trace: 为了不依赖UI框架(方便ios,android移植),SDK提供添加临时trace接口
        /// </summary>
        public void AddTraceIdToTemp(Weldalio.Sdk.ClientMonitor.ModuleType module,
            Weldalio.Sdk.ClientMonitor.SubModuleType subModule,
            Double rt = 0,
            String logInfo = "",
            String errorCode = "")
        {
            try
            {
                TraceLogStruct log = new TraceLogStruct();
                log.module = module;
                log.subModule = subModule;
                log.rt = rt;
                log.logInfo = logInfo;
                log.errorCode = errorCode;
                ListTempLogs.Add(log);
            }
            catch (Exception ex)
            {
                // Catching here means a failed append is only logged, and the caller carries on
                // without an exception.
                Weldalio.Core.Protocols.Logger.Error("增加TraceId失败：" + ex.Message, true);
            }
        }
    }
}
