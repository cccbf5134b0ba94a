using System;
using System.IO;
using System.Text;
using TalreVel;
using TalreVel.Protocol;
using Xunit;

namespace Weldalio.Tests.Quotes
{
    /// <summary>
    /// The TalreVel client up to its native calls: the gateway packet layout, and a client that
    /// refuses sends until its channel is connected (no native call is made on these paths).
    /// </summary>
    public class TalreVelClientTests
    {
        [Fact]
        public void RequestPacketReadsBackWithItsHeaderExtensionAndPayload()
        {
            var payload = Encoding.UTF8.GetBytes("{\"code\":\"600000\"}");
            var bytes = GatewayPacket.BuildRequest(7, UnifiedGwDataType.Json, "quote/realtime", "abc123", GatewayPacket.FuncFlags.Compress, payload, "zstd");

            var packet = GatewayPacket.Parse(bytes);
            Assert.Equal(GatewayPacket.ProtocolVersion, packet.Version);
            Assert.Equal((uint)bytes.Length, packet.TotalLen);
            Assert.Equal(7, packet.SeqId);
            Assert.Equal(UnifiedGwDataType.Json, packet.DataType);
            Assert.Equal("quote/realtime", packet.RouteStr);
            Assert.Equal("abc123", packet.TraceId);
            Assert.Equal("zstd", packet.CompressType);
            Assert.Equal("none", packet.EncodeType);
            Assert.True(packet.IsCompressed);
            Assert.False(packet.IsResponse || packet.IsPush || packet.IsHeartbeat);
            Assert.Equal(payload, packet.RawPayload);

            // a response heartbeat carries its trace id as field 1 of the response extension
            var heartbeat = GatewayPacket.Parse(GatewayPacket.BuildHeartbeatResponse(9, null));
            Assert.True(heartbeat.IsHeartbeat && heartbeat.IsResponse);
            Assert.Equal(new string('0', 32), heartbeat.TraceId);
            Assert.Null(heartbeat.RawPayload);
            Assert.True(GatewayPacket.IsPush((ushort)0x0008) && !GatewayPacket.IsPush((ushort)0x000C));
        }

        [Fact]
        public void ShortOrOversizedPacketsAreRefused()
        {
            var bytes = GatewayPacket.BuildRequest(1, UnifiedGwDataType.Binary, "r", "t", GatewayPacket.FuncFlags.None, new byte[] { 1, 2, 3 });

            Assert.Throws<ArgumentException>(() => GatewayPacket.Parse(bytes, 0, 12));
            Assert.Null(GatewayPacket.TryParse(bytes, 0, bytes.Length - 1));          // wait for the rest
            Assert.NotNull(GatewayPacket.TryParse(bytes, 0, bytes.Length));
            Assert.Throws<InvalidDataException>(() => GatewayPacket.Parse(bytes, 0, 14));   // extension cut short

            var huge = (byte[])bytes.Clone();
            BitConverter.GetBytes(uint.MaxValue).CopyTo(huge, 4);
            Assert.Throws<InvalidDataException>(() => GatewayPacket.TryParse(huge, 0, huge.Length));
            var longExtension = (byte[])bytes.Clone();
            BitConverter.GetBytes((ushort)2000).CopyTo(longExtension, 2);
            Assert.Throws<InvalidDataException>(() => GatewayPacket.Parse(longExtension));
        }

        [Fact]
        public void ClientRefusesSendsUntilItsChannelIsConnected()
        {
            var options = new HdpClientOptions { ChannelIndex = 5, DefaultRequestTimeoutMs = 50, MaxPendingRequests = 0 };
            using (var client = new HdpClient(options))
            {
                // out-of-range options are corrected when the client is made
                Assert.Equal(0, client.ChannelIndex);
                Assert.Equal(5000, options.DefaultRequestTimeoutMs);
                Assert.Equal(256, options.MaxPendingRequests);
                Assert.Equal(HdpConnectionState.Disconnected, client.State);

                var response = client.SendRequestAsync("quote/realtime", new byte[] { 1 }).Result;
                Assert.StartsWith("客户端未就绪或已释放", response.ErrorMessage);
                var sent = client.SendRequest("quote/realtime", new byte[] { 1 });
                Assert.False(sent.Success);
                Assert.Equal(HdpTransparentCode.Session, sent.ErrorCode);
                Assert.False(client.SendCommonRequest(default(HdpServiceType), new byte[0], 3).Success);
                Assert.Null(client.GetMetrics());
                Assert.Equal(0, client.PendingRequestCount);
            }
        }
    }
}
