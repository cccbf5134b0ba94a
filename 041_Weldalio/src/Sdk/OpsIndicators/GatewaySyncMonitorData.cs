using System;

namespace Weldalio.Sdk.OpsIndicators
{
    /// <summary>What one exchange with the gateway was (GatewayClientMonitor's records).</summary>
    public enum GatewaySyncType
    {
        QueryResponse,
        Subscribe,
        Unsubscribe,
    }

    /// <summary>
    /// One exchange with the gateway as GatewayClientMonitor hands it to its listeners: a query with its reply and
    /// time, or a subscription's topic.
    /// </summary>
    public class GatewaySyncMonitorData
    {
        public GatewaySyncType Type { get; set; }

        /// <summary>The gateway client's handle, and the service it was registered for.</summary>
        public nint Handle { get; set; }

        public string ServiceName { get; set; }

        /// <summary>The query's id (GatewayClientMonitor.GenerateRequestId); 0 for a subscription.</summary>
        public long RequestId { get; set; }

        public string Method { get; set; }

        public string RequestJson { get; set; }

        public string ResponseJson { get; set; }

        public bool IsSuccess { get; set; }

        public string ErrorMessage { get; set; }

        public int ErrorCode { get; set; }

        /// <summary>When the query was sent, or when the subscription was asked for.</summary>
        public DateTime Timestamp { get; set; }

        public long ResponseTimeMs { get; set; }

        /// <summary>A subscription's topic.</summary>
        public string Topic { get; set; }
    }
}
