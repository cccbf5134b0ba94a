/*
 * Collects gateway traffic records into one static event stream. Callers build a
 * GatewaySyncMonitorData for a query result, a subscribe or an unsubscribe, and RaiseCommunication
 * drops it unless the global switch, the per-type switches and the service-name and handle filters
 * all let it through; it then hands the record to OnCommunication subscribers. RegisterHandle maps
 * handles to readable service names and should run before records for that handle are made, or the
 * record carries the handle's numeric text instead. Request ids come from one process-wide counter
 * shared by every caller.
 */
using Weldalio.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace Weldalio.Sdk.OpsIndicators
{
    public static class GatewayClientMonitor
    {
        /// <summary>
        /// 全局开关（默认开启）
        /// </summary>
        public static bool IsEnabled { get; set; } = true;

        /// <summary>
        /// 仅捕获请求响应（默认开启）
        /// </summary>
        public static bool CaptureRequest { get; set; } = true;

        /// <summary>
        /// 仅捕获推送（默认开启）
        /// </summary>
        public static bool CapturePush { get; set; } = true;

        /// <summary>
        /// 服务名过滤（空 = 全部）
        /// </summary>
        public static HashSet<string> FilterServiceNames { get; } = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// 句柄过滤（空 = 全部）
        /// </summary>
        public static HashSet<nint> FilterHandles { get; } = new();

        /// <summary>
        /// 通信事件
        /// </summary>
        public static event Action<GatewaySyncMonitorData>? OnCommunication;

        /// <summary>
        /// 句柄到服务名映射
        /// </summary>
        private static readonly ConcurrentDictionary<nint, string> _handleToServiceName = new();

        /// <summary>
        /// 请求id自增计数器
        /// </summary>
        private static long _requestIdCounter = 0;

        public static void RegisterHandle(nint handle, string serviceName)
        {
            // Last registration wins: registering the same handle again overwrites its name.
            _handleToServiceName[handle] = serviceName;
        }

        public static string GetServiceName(nint handle)
        {
            // Falls back to the handle's decimal text, so an unregistered handle 4096 yields
            // "4096", and a service-name filter will not match it unless "4096" is itself in the
            // filter.
            return _handleToServiceName.TryGetValue(handle, out var serviceName)
                ? serviceName
                : handle.ToString();
        }

        /// <summary>
        /// 统一的通信事件触发方法（按开关与过滤条件筛选通信数据）
        /// </summary>
        internal static void RaiseCommunication(GatewaySyncMonitorData data)
        {
            if (!IsEnabled)
            {
                return;
            }

            // Type 过滤
            if (data.Type == GatewaySyncType.QueryResponse)
            {
                // CaptureRequest gates only QueryResponse records and CapturePush gates only
                // Subscribe and Unsubscribe; a record of any other type passes both checks.
                if (!CaptureRequest)
                {
                    return;
                }
            }
            else if (data.Type == GatewaySyncType.Subscribe || data.Type == GatewaySyncType.Unsubscribe)
            {
                if (!CapturePush)
                {
                    return;
                }
            }

            // 服务名过滤
            if (FilterServiceNames.Count > 0 && !FilterServiceNames.Contains(data.ServiceName))
            {
                // An empty set disables this filter; with entries, names compare ignoring case, so
                // a filter entry "Foo" matches a record named "foo".
                return;
            }

            // 句柄过滤
            if (FilterHandles.Count > 0 && !FilterHandles.Contains(data.Handle))
            {
                // Applies on top of the name filter: when both sets are non-empty, a record must
                // be in both.
                return;
            }

            // 触发事件
            try
            {
                // Handlers run synchronously on the recording thread; if one throws, the handlers
                // after it in the invocation list are skipped and the exception is logged rather
                // than passed back to the code that recorded the traffic.
                OnCommunication?.Invoke(data);
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"[GatewayClientMonitor] 事件触发异常: {ex.Message}");
            }
        }

        /// <summary>
        /// 生成下一个请求的 id（线程安全的递增计数器）
        /// 使用场景：在发起 Query 请求时调用此方法获取唯一 id，传给 RecordQueryTransaction
        /// </summary>
        /// <returns>新生成的请求 id</returns>
        public static long GenerateRequestId()
        {
            // The counter starts at 0, so the first id is 1; concurrent callers each get a
            // distinct value.
            return Interlocked.Increment(ref _requestIdCounter);
        }

        public static void RecordQueryTransaction(nint handle, string method, string requestJson,
            string responseJson, bool isSuccess, long requestId, DateTime requestTime,
            string? errorMessage = null, int errorCode = 0, long responseTimeMs = 0)
        {
            // Timestamp is the caller-supplied send time rather than the moment of recording, and
            // ResponseTimeMs is stored as given rather than computed here.
            RaiseCommunication(new GatewaySyncMonitorData
            {
                Type = GatewaySyncType.QueryResponse,
                Handle = handle,
                RequestId = requestId,
                ServiceName = GetServiceName(handle),
                Method = method,
                RequestJson = requestJson,
                ResponseJson = responseJson,
                IsSuccess = isSuccess,
                ErrorMessage = errorMessage,
                ErrorCode = errorCode,
                // 请求发送时间（传入参数）
                Timestamp = requestTime,
                // 接收请求时间 - 请求发送时间（计算得出）
                ResponseTimeMs = responseTimeMs
            });
        }
        #region 通知推送捕获

        public static void RecordSubscribe(nint handle, string topic)
        {
            // Subscribe records are stamped with the local time of this call and leave RequestId
            // unset.
            RaiseCommunication(new GatewaySyncMonitorData
            {
                Type = GatewaySyncType.Subscribe,
                Handle = handle,
                ServiceName = GetServiceName(handle),
                Topic = topic,
                Timestamp = DateTime.Now
            });
        }

        public static void RecordUnsubscribe(nint handle, string topic)
        {
            // Goes through the same CapturePush switch as RecordSubscribe, differing only in type.
            RaiseCommunication(new GatewaySyncMonitorData
            {
                Type = GatewaySyncType.Unsubscribe,
                Handle = handle,
                ServiceName = GetServiceName(handle),
                Topic = topic,
                Timestamp = DateTime.Now
            });
        }

        #endregion
    }
}
