using System;
using System.Collections.Generic;
using Weldalio.Sdk.OpsIndicators;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>
    /// What the gateway monitor hands its listeners: each query and subscription under the service its client was
    /// registered for, unless switched off or filtered out by service.
    /// </summary>
    public class GatewayClientMonitorTests
    {
        [Fact]
        public void RecordsGoOutUnderTheirServiceUnlessFilteredOrSwitchedOff()
        {
            var seen = new List<GatewaySyncMonitorData>();
            Action<GatewaySyncMonitorData> listener = data => { if (data.Handle == 7001 || data.Handle == 7002) seen.Add(data); };
            GatewayClientMonitor.OnCommunication += listener;
            try
            {
                GatewayClientMonitor.RegisterHandle(7001, "optioncalc");
                var id = GatewayClientMonitor.GenerateRequestId();
                GatewayClientMonitor.RecordQueryTransaction(7001, "query", "{}", "{\"ok\":1}", true, id, DateTime.Now, responseTimeMs: 12);
                GatewayClientMonitor.RecordSubscribe(7002, "topic/a");

                Assert.Equal(2, seen.Count);
                Assert.Equal((GatewaySyncType.QueryResponse, "optioncalc", id, 12L), (seen[0].Type, seen[0].ServiceName, seen[0].RequestId, seen[0].ResponseTimeMs));
                Assert.Equal((GatewaySyncType.Subscribe, "7002", "topic/a"), (seen[1].Type, seen[1].ServiceName, seen[1].Topic));
                Assert.True(GatewayClientMonitor.GenerateRequestId() > id);

                GatewayClientMonitor.FilterServiceNames.Add("OPTIONCALC");
                GatewayClientMonitor.RecordUnsubscribe(7002, "topic/a");
                GatewayClientMonitor.RecordUnsubscribe(7001, "topic/b");
                GatewayClientMonitor.CapturePush = false;
                GatewayClientMonitor.RecordSubscribe(7001, "topic/c");

                Assert.Equal(3, seen.Count);
                Assert.Equal((GatewaySyncType.Unsubscribe, "topic/b"), (seen[2].Type, seen[2].Topic));
            }
            finally
            {
                GatewayClientMonitor.OnCommunication -= listener;
                GatewayClientMonitor.FilterServiceNames.Clear();
                GatewayClientMonitor.CapturePush = true;
            }
        }
    }
}
