using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Base;
using Weldalio.Core.Protocols.V3;
using Xunit;

namespace Weldalio.Tests.Quotes
{
    /// <summary>
    /// A V3 request sent through its session and answered through the session's pack client (the
    /// reply pack a test makes, handed to the client as the reading loop hands a received pack),
    /// then read as the reply data the widgets use.
    /// </summary>
    public class DataSessionDispatchTests
    {
        const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;
        const short TestMarketId = 0x6B;
        static readonly Market TestMarket = Market.Parse("UTSA");

        static DataSessionDispatchTests()
        {
            DataModelConstants.MarketDictionary[TestMarket] = new MarketInfo { OldID = TestMarketId };
        }

        // One HQ record file: heads, field infos (id, type, width), the security index, the records.
        static byte[] HqSegment(string code, uint price, int volume)
        {
            var file = new MemoryStream();
            var w = new BinaryWriter(file);
            w.Write(2); w.Write(1); w.Write(8);
            w.Write(10u); w.Write((ushort)0x7000); w.Write((ushort)4);
            w.Write(13u); w.Write((ushort)0x3000); w.Write((ushort)4);
            var nativeCode = new byte[16];
            nativeCode[0] = (byte)TestMarketId;
            Encoding.ASCII.GetBytes(code).CopyTo(nativeCode, 1);
            w.Write(nativeCode); w.Write(0); w.Write(1);
            w.Write(price); w.Write(volume);
            return BitConverter.GetBytes((int)file.Length).Concat(file.ToArray()).ToArray();
        }

        static BinaryPack Reply(string method, int instanceId, byte[] segment, string extra = "")
        {
            var info = Encoding.ASCII.GetBytes($"method={method}\ninstid={instanceId}\n{extra}");
            var pack = new BinaryPack();
            pack.FillBody(info.Concat(new byte[] { 0 }).Concat(segment).ToArray());
            return pack;
        }

        static (DataSessionV3 session, BinaryPackClient client) ConnectedSession(Func<DataRequest, BinaryPack> answer)
        {
            var session = new DataSessionV3();
            var client = new BinaryPackClient { Sesseion = session };
            var sessionType = typeof(DataSession<Weldalio.Core.Protocols.V3.DataRequestV3, DataResponseV3, DataSubscriptionV3, DataPushJob>);
            sessionType.GetProperty("PackClient", Hidden).SetValue(session, client);
            var received = typeof(BinaryPackClient).GetMethod("HandleDataPackReceived", Hidden);
            RequestedEventHandler onRequested = request => Task.Run(() => received.Invoke(client,
                new object[] { new PackReceivedEventArgs { ReceivedPack = answer(request), ReceivedTime = DateTime.Now } }));
            sessionType.GetEvent("Requested", Hidden).AddMethod.Invoke(session, new object[] { onRequested });
            return (session, client);
        }

        [Fact]
        public async Task A_V3_reply_reaches_its_request_and_reads_as_realtime_reply_data()
        {
            var (session, _) = ConnectedSession(request => Reply("statssort", request.InstanceID, HqSegment("600001", 12345u | (2u << 28) | (1u << 31), 300)));

            var response = await session.RequestDataAsync(new RequestInfo { RequestString = "method=statssort\nmarket=UTSA\n" });

            Assert.False(response.IsBad);
            Assert.False(response.IsTimeOutResponse);
            var data = new RealtimeReplyDataV3(new[] { response }).data;
            var security = new Security(TestMarket, "600001");
            Assert.Equal(123.45, Convert.ToDouble(data[security][QuoteFields.latest]), 6);
            Assert.Equal(300.0, Convert.ToDouble(data[security][QuoteFields.transaction_volume]));
        }

        [Fact]
        public async Task A_reply_for_another_request_is_dropped_and_the_request_times_out()
        {
            var (session, _) = ConnectedSession(request => Reply("statssort", request.InstanceID + 1000, HqSegment("600001", 1u, 1)));
            session.ResponseTimeout = 200;

            var response = await session.RequestDataAsync(new RequestInfo { RequestString = "method=statssort\n" });

            Assert.True(response.IsTimeOutResponse);
        }

        [Fact]
        public async Task A_subscription_method_is_not_waited_for()
        {
            var (session, _) = ConnectedSession(request => Reply("subfundcalc", request.InstanceID, HqSegment("600001", 1u, 1)));

            var response = await session.RequestDataAsync(new RequestInfo { RequestString = "method=subfundcalc\nmarket=UTSA\n" });

            Assert.True(response.IsBad);
            Assert.False(response.IsTimeOutResponse);
        }
    

        [Fact]
        public async Task A_push_reaches_the_subscribed_job_and_merges_into_the_pool()
        {
            var (session, client) = ConnectedSession(request => null);
            var job = session.SubscribeDataAsync("method=subfundcalc\nmarket=UTSA\n");
            var pushed = new TaskCompletionSource<DataResponse>();
            job.Pushed += (sender, response) => pushed.TrySetResult(response);

            var push = Reply("subfundcalc", 0, HqSegment("600002", 4200u | (2u << 28) | (1u << 31), 7), "market=UTSA\n");
            typeof(BinaryPackClient).GetMethod("HandleDataPackReceived", Hidden).Invoke(client,
                new object[] { new PackReceivedEventArgs { ReceivedPack = push, ReceivedTime = DateTime.Now } });
            var received = await Task.WhenAny(pushed.Task, Task.Delay(5000)) == pushed.Task ? pushed.Task.Result : null;

            Assert.NotNull(received);
            received.AsPushChanged();
            Assert.Equal(42.0, Convert.ToDouble(DataPool.GetValue(new Security(TestMarket, "600002"), QuoteFields.latest)), 6);
        }
    }
}
