/*
 * Collects slow or bad request traces in a process-wide queue and later drains them into one text
 * of JSON records. Init must run first: until it enables statistics, both Add methods return
 * without queuing. AddStatisticData keeps only requests slower than the threshold, and
 * AddBadOrTimeOutData keeps only bad packs. GetStatisticInfos turns per-server totals from the
 * DataCenter plus every queued trace into JSON records, with TransformNode adding stage durations
 * to each normal trace. All state is static and shared by every caller.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.DataModel.Enum;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Operations;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Concurrent;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using App.Text;

namespace Weldalio.Api.Quotes.Trace
{
    public static class StatisticPackService
    {
        /// <summary>
        /// Thread-safe queue shared by every producer; GetStatisticInfos is the only code here that
        /// removes items.
        /// </summary>
        public static ConcurrentQueue<HqStatisticTraceInfo> TraceList { get; set; } = new ConcurrentQueue<HqStatisticTraceInfo>();
        /// <summary>
        /// Public and static. It stays false until Init sets it, which keeps both Add methods from
        /// queuing anything.
        /// </summary>
        public static bool _isEnableStatistic;
        /// <summary>
        /// Threshold in milliseconds for AddStatisticData; it is 0 until Init runs.
        /// </summary>
        static int delyTime;
        static string node;

        /// <summary>
        /// A call with no arguments leaves statistics disabled with a 1000 ms threshold.
        /// </summary>
        public static void Init(bool isEnabled = false, int delyTime = 1000 )
        {
            _isEnableStatistic = isEnabled;
            StatisticPackService.delyTime = delyTime;
        }

        /// <summary>
        /// 添加统计数据
        /// </summary>
        public static void AddStatisticData(HqStatisticTraceInfo traceInfo)
        {
            try
            {
                if (!_isEnableStatistic)
                {
                    return;
                }

                // Elapsed milliseconds from the business send to the end of response parsing. With
                // the default threshold of 1000, a 1500 ms request is queued and one of exactly
                // 1000 ms is not, since the test is strictly greater.
                var isTimeOut = (traceInfo.TraceTime.ResponseParsingCompletedTime - traceInfo.TraceTime.BusinessSendTime).TotalMilliseconds;
                if (isTimeOut > delyTime)
                {                    
                    TraceList.Enqueue(traceInfo);
                }
            }
            catch (Exception ec)
            {
                Logger.Error(StringTable.Text48() + ec.Message, true);
            }
        }
        /// <summary>
        /// 添加统计数据添加差错包
        /// </summary>
        public static void AddBadOrTimeOutData(HqStatisticTraceInfo traceInfo)
        {
            try
            {
                if (!_isEnableStatistic)
                {
                    return;
                }

                // Only the two bad pack types are queued; any other pack type passed here is
                // dropped.
                if (traceInfo.PackType == StatisticPackType.BadPack || traceInfo.PackType == StatisticPackType.BadPackRealPackType)
                {
                    TraceList.Enqueue(traceInfo);
                }
            }
            catch (Exception ec)
            {
                Logger.Error(StringTable.Text49() + ec.Message, true);
            }
        }
       
        /// <summary>
        /// 获取统计数据信息
        /// </summary>
        public static string GetStatisticInfos(DataCenter dataCenter)
        {
            try
            {
                var sb = new StringBuilder();
                // The count is read once before draining, so traces queued while the loop runs
                // wait for the next call instead of extending this one.
                var traceListCount = TraceList.Count;
                var opt = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
                // Per-server totals come from the data center, together with the client IP that is
                // stamped on every record below.
                var traceTotalCountDictInfos = dataCenter.PopTraceTotalCountInfo(out var  currentCip);
                foreach (var dictInfo in traceTotalCountDictInfos)
                {
                    // Each total becomes its own record with a fixed table text as request type,
                    // the server address from Item1 and the count from Item2.
                    var traceTotalCountInfo = CreateTraceInfo(StringTable.Text50(), dictInfo.Item1, dictInfo.Item2);
                    traceTotalCountInfo.Cip = currentCip;
                    traceTotalCountInfo.XRealIp = currentCip;
                    // Each record is one JSON object followed by the table separator text.
                    sb.Append(JsonSerializer.Serialize(traceTotalCountInfo, opt)).Append(StringTable.Text51());
                }

                for (int i = 0; i < traceListCount; i++)
	            {
                    // TryDequeue can fail if another caller drained the queue in the meantime;
                    // that slot is then skipped.
                    var isOk = TraceList.TryDequeue(out HqStatisticTraceInfo traceInfo);
                    if (isOk)
                    {
                        traceInfo.Cip = currentCip;
                        traceInfo.XRealIp = currentCip;
                        sb.Append(JsonSerializer.Serialize(TransformNode(traceInfo), opt)).Append(StringTable.Text51());                   
                    }
	            }
            
                return sb.ToString();
            }
            catch (Exception ex)
            {
                // A failure returns null rather than a partial text, and traces already dequeued
                // in this call are not put back.
                Logger.Error(StringTable.Text52()+ ex.Message, true);
                return null;
            }
        }


        /// <summary>
        /// 创建耗时信息
        /// </summary>
        public static HqStatisticTraceInfo CreateTraceInfo(string requestType, string serverIp, int totalCount)
        {
            // The version comes from the running executable and the user ID from
            // DataCenter.Current, not from the data center passed to GetStatisticInfos.
            return new HqStatisticTraceInfo
            {
                Requesttype = requestType,
                Var = HealthReport.GetExeVersion(),
                Serverip = serverIp,
                TotalCount = totalCount,
                LogTime = DateTime.Now.ToString(StringTable.Text53()),
                Uid = DataCenter.Current.UserToken.UserId,
            };
        }

        /// <summary>
        /// 取分析耗时
        /// </summary>
        private static HqStatisticTraceInfo TransformNode(HqStatisticTraceInfo traceInfo)
        {
            try
            {
                // Bad packs keep their fields as received and get no durations.
                if (traceInfo.PackType == StatisticPackType.BadPack)
                {
                    return traceInfo;
                }
                else if (traceInfo.PackType == StatisticPackType.BadPackRealPackType)
                {
                    return traceInfo;
                }

                // Stages are numbered 1 business send, 2 pick session start, 3 send start, 4 send
                // completed, 5 response received, 6 parsing start, 7 parsing completed. Tx1 is the
                // time from stage 1 to stage x; for example, send at 0 ms and parsing done at 1200
                // ms gives T71 = 1200.
                traceInfo.T71 = (traceInfo.TraceTime.ResponseParsingCompletedTime - traceInfo.TraceTime.BusinessSendTime).TotalMilliseconds;
                traceInfo.T61 = (traceInfo.TraceTime.ResponseParsingStartTime - traceInfo.TraceTime.BusinessSendTime).TotalMilliseconds;
                traceInfo.T51 = (traceInfo.TraceTime.ReceivedResponseTime - traceInfo.TraceTime.BusinessSendTime).TotalMilliseconds;
                traceInfo.T41 = (traceInfo.TraceTime.SendRequestCompletedTime - traceInfo.TraceTime.BusinessSendTime).TotalMilliseconds;
                traceInfo.T31 = (traceInfo.TraceTime.SendRequestStartTime - traceInfo.TraceTime.BusinessSendTime).TotalMilliseconds;
                traceInfo.T21 = (traceInfo.TraceTime.PickSessionStartTime - traceInfo.TraceTime.BusinessSendTime).TotalMilliseconds;

                // Each Txy between adjacent stages is the time spent in one step, so T76 + T65 +
                // T54 + T43 + T32 + T21 adds up to T71.
                traceInfo.T76 = (traceInfo.TraceTime.ResponseParsingCompletedTime - traceInfo.TraceTime.ResponseParsingStartTime).TotalMilliseconds;
                traceInfo.T65 = (traceInfo.TraceTime.ResponseParsingStartTime - traceInfo.TraceTime.ReceivedResponseTime).TotalMilliseconds;
                traceInfo.T54 = (traceInfo.TraceTime.ReceivedResponseTime - traceInfo.TraceTime.SendRequestCompletedTime).TotalMilliseconds;
                traceInfo.T43 = (traceInfo.TraceTime.SendRequestCompletedTime - traceInfo.TraceTime.SendRequestStartTime).TotalMilliseconds;
                traceInfo.T32 = (traceInfo.TraceTime.SendRequestStartTime - traceInfo.TraceTime.PickSessionStartTime).TotalMilliseconds;
                return traceInfo;
            }
            catch (Exception ex)
            {
                Logger.Error(StringTable.Text54() + ex.Message, true);
            }
            // After an error an empty trace is returned; GetStatisticInfos still stamps the client
            // IP on it and serializes it.
            return new HqStatisticTraceInfo();
        }
    
    }
}
