using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Weldalio.Sdk.GatewayPro;
using Weldalio.Sdk.OpsIndicators;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>
    /// The option indicators' gateway wrapper: a query's reply reaches the caller and the monitor under the wrapper's
    /// service; a query the client cannot send ends with an empty error reply and frees the serial slot.
    /// </summary>
    public class GatewayClientMonitorWrapperTests
    {
        [Fact]
        public async Task QueriesReturnTheGatewayReplyOrAnEmptyErrorWithoutHoldingTheSerialSlot()
        {
            using (var idle = new GatewayClientMonitorWrapper(new GatewayClient("test", "1"), "optioncalc"))
            {
                Assert.Equal((GatewayClient.GatewayErrorCode.GATEWAY_ERROR_UNKNOWN, ""), await idle.QuerySerialAsync("optioncalc", "trend", "{}"));
                Assert.Equal((GatewayClient.GatewayErrorCode.GATEWAY_ERROR_UNKNOWN, ""), await idle.QuerySerialAsync("optioncalc", "trend", "{}"));
            }

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var server = Task.Run(() =>
            {
                using (var socket = listener.AcceptTcpClient())
                {
                    var stream = socket.GetStream();
                    var reader = new BinaryReader(stream, Encoding.UTF8);
                    reader.ReadBytes(reader.ReadInt32());
                    Reply(stream, w => { w.Write((byte)1); w.Write(0); w.Write("ok"); });
                    var query = new BinaryReader(new MemoryStream(reader.ReadBytes(reader.ReadInt32())), Encoding.UTF8);
                    query.ReadByte();
                    long id = query.ReadInt64();
                    string text = query.ReadString() + "/" + query.ReadString() + "/" + query.ReadString();
                    Reply(stream, w => { w.Write((byte)2); w.Write(id); w.Write(0); w.Write("{\"echo\":\"" + text + "\"}"); });
                    try
                    {
                        stream.Read(new byte[4], 0, 4);
                    }
                    catch (IOException)
                    {
                        return;
                    }
                }
            });
            var records = new List<GatewaySyncMonitorData>();
            var connected = new TaskCompletionSource<bool>();
            GatewayClient.ConnectCallback onConnect = (code, message, data) => connected.TrySetResult(code == GatewayClient.GatewayErrorCode.GATEWAY_ERROR_SUCCESS);
            Action<GatewaySyncMonitorData> monitor = data => { lock (records) records.Add(data); };
            GatewayClientMonitor.OnCommunication += monitor;
            try
            {
                using (var wrapper = new GatewayClientMonitorWrapper(new GatewayClient("test", "1"), "optioncalc"))
                {
                    wrapper.SetConnectCallback(onConnect, IntPtr.Zero);
                    Assert.Equal(0, wrapper.Connect("u", "user", "pass", "optioncalc", "127.0.0.1", (ushort)((IPEndPoint)listener.LocalEndpoint).Port));
                    Assert.True(await connected.Task);

                    var reply = await wrapper.QueryParallelAsync("optioncalc", "trend", "{\"code\":\"10000001\"}");

                    Assert.Equal((GatewayClient.GatewayErrorCode.GATEWAY_ERROR_SUCCESS, "{\"echo\":\"optioncalc/trend/{\"code\":\"10000001\"}\"}"), reply);
                    // The monitor is static: other tests' records may come first, so wait for this wrapper's.
                    Predicate<GatewaySyncMonitorData> ours = r => r.Handle == wrapper.Handle && r.ServiceName == "optioncalc" && r.Type == GatewaySyncType.QueryResponse;
                    for (int i = 0; i < 250 && !HasRecord(records, ours); i++)
                        await Task.Delay(20);
                    lock (records)
                        Assert.Contains(records, ours);
                }
            }
            finally
            {
                GatewayClientMonitor.OnCommunication -= monitor;
                listener.Stop();
            }
            await server;
        }

        private static bool HasRecord(List<GatewaySyncMonitorData> records, Predicate<GatewaySyncMonitorData> match)
        {
            lock (records)
                return records.Exists(match);
        }

        private static void Reply(Stream stream, Action<BinaryWriter> body)
        {
            var buffer = new MemoryStream();
            var writer = new BinaryWriter(buffer, Encoding.UTF8);
            body(writer);
            writer.Flush();
            var frame = buffer.ToArray();
            stream.Write(BitConverter.GetBytes(frame.Length), 0, 4);
            stream.Write(frame, 0, frame.Length);
        }
    }
}
