using System;
using System.Text.Json;
using System.Threading;
using Weldalio.Custom.Personal;
using Weldalio.PPC;
using Xunit;

namespace Weldalio.Tests.Quotes
{
    // The personal channel's self-stock version is the signed-in user's (041's SelfStock sets it after a cloud sync).
    [Collection("SignedInUser")]
    public class PushChannelTests
    {
        private static JsonElement Push(string json) => JsonDocument.Parse(json).RootElement;

        // DataParser finds its strategies by scanning every type of the assembly, which Mono cannot
        // load (WPF); the strategies are taken here by the names their [Parser] keys stand on.
        private static BaseStrategy Strategy(string name) =>
            (BaseStrategy)Activator.CreateInstance(typeof(DataParser).Assembly.GetType("Weldalio.PPC." + name));

        private static T PublishAndWait<T>(string strategy, string push, out bool parsed) where T : class
        {
            var bus = new EventBusPersonalized();
            T received = null;
            var arrived = new ManualResetEventSlim();
            Action<T> handler = data => { received = data; arrived.Set(); };
            bus.Subscribe(handler);
            try
            {
                parsed = Strategy(strategy).ParseDataAndPublish(Push(push), bus);
                if (parsed)
                {
                    Assert.True(arrived.Wait(TimeSpan.FromSeconds(30)));
                }
                return received;
            }
            finally
            {
                bus.Unsubscribe(handler);
                GC.KeepAlive(handler);
            }
        }

        [Fact]
        public void KeyedPushIsParsedAndPublishedToItsSubscriber()
        {
            var info = PublishAndWait<RealtimeAnalysisInfo>("RealtimeAnalysisParserStrategy",
                "{\"key\":\"159\",\"push_type\":3,\"data\":{\"title\":\"Volume alert\",\"notify_id\":\"n-7\",\"protocol\":\"{}\"}}",
                out bool parsed);

            Assert.True(parsed);
            Assert.Equal("Volume alert", info.Title);
            Assert.Equal("n-7", info.NotifyId);
        }

        [Fact]
        public void PopUpPushHasItsNestedProtocolRead()
        {
            var info = PublishAndWait<PopUpMessageInfo>("PopUpMsgParserStrategy",
                "{\"key\":\"unknown\",\"push_type\":1,\"data\":{\"title\":\"Notice\",\"protocol\":\"{\\\"url\\\":\\\"https://example.test/a\\\"}\"}}",
                out bool parsed);

            Assert.True(parsed);
            Assert.Equal("Notice", info.Title);
            Assert.Equal("https://example.test/a", info.Protocol.Url);
        }

        [Theory]
        [InlineData("PopUpMsgParserStrategy", "{\"key\":\"\",\"push_type\":1,\"data\":{\"title\":\"x\"}}")] // popup without its protocol
        [InlineData("RealtimeAnalysisParserStrategy", "{\"key\":\"159\",\"data\":\"not json\"}")]   // data that is no object
        [InlineData("RealtimeAnalysisParserStrategy", "{\"key\":\"159\"}")]                         // no data at all
        [InlineData("LivePushParserStrategy", "{\"key\":\"k\",\"log_type\":\"t\",\"data\":{}}")] // envelope without its id
        public void PushesThatCannotBeParsedPublishNothing(string strategy, string push)
        {
            var received = PublishAndWait<object>(strategy, push, out bool parsed);

            Assert.False(parsed);
            Assert.Null(received);
        }

        [Fact]
        public void NotificationCentrePushKeepsItsEnvelope()
        {
            var push = PublishAndWait<Weldalio.PPC.PushDataModel.LivePush>("LivePushParserStrategy",
                "{\"key\":\"sidebar_operation_live_notification_all\",\"log_type\":\"live\",\"id\":\"p1\",\"priority\":\"2\"," +
                "\"push_type\":\"x\",\"endtime\":\"1700000000\",\"data\":{\"type\":\"notice\",\"time\":\"soon\"}}",
                out bool parsed);

            Assert.True(parsed);
            Assert.Equal("p1", push.PushID);
            Assert.Equal("live", push.AppID);
            Assert.Equal(2, push.Priority);
            Assert.Equal(0, push.PushType);   // not a number: left unset
            Assert.Equal(1700000000, push.EndTime);
            Assert.Equal("notice", push.ObjectData.Type);
            Assert.Equal(0, push.ObjectData.Time);
            // the whole envelope is needed: data alone is never enough
            Assert.False(Strategy("LivePushParserStrategy").ParseData("{}", out IParseData _));
        }

        [Fact]
        public void SelfStockChangesFromOtherDevicesNewerThanTheLocalVersionArePublished()
        {
            var channel = PersonalizedPushChannel.Instance;
            channel.InitInfo.DeviceID = "this-pc";
            channel.SelfStockVersion = 5;
            string Change(long ver, string client) =>
                "{\"key\":\"mobileweb_optdata_selfstock_modify_notify\",\"data\":{\"ver\":" + ver + ",\"time\":1,\"client_id\":\"" + client + "\"}}";

            var info = PublishAndWait<SchemeModifiedNotifyInfo>("SelfStockParserStrategy", Change(6, "phone"), out bool parsed);
            Assert.True(parsed);
            Assert.Equal(6, info.Ver);

            Assert.Null(PublishAndWait<SchemeModifiedNotifyInfo>("SelfStockParserStrategy", Change(5, "phone"), out parsed)); // stale
            Assert.False(parsed);
            Assert.Null(PublishAndWait<SchemeModifiedNotifyInfo>("SelfStockParserStrategy", Change(9, "this-pc"), out parsed)); // our own echo
            Assert.False(parsed);
        }

        [Fact]
        public void HeaderSchemeChangesAreDroppedOnlyWhenTheyComeFromThisDevice()
        {
            PersonalizedPushChannel.Instance.InitInfo.DeviceID = "this-pc";
            string Change(string client) =>
                "{\"key\":\"mobileweb_optdata_selfheader_modify_notify\",\"data\":{\"ver\":1,\"client_id\":\"" + client + "\"}}";

            var info = PublishAndWait<SchemeModifiedNotifyInfo>("HeadSchemeParserStrategy", Change("phone"), out bool parsed);
            Assert.True(parsed);
            Assert.Equal("phone", info.ClientId);
            Assert.Null(PublishAndWait<SchemeModifiedNotifyInfo>("HeadSchemeParserStrategy", Change("this-pc"), out parsed));
            Assert.False(parsed);
        }

        [Fact]
        public void GroupChangesReachThisUserAndVersionUpdatesEveryUserOfTheProduct()
        {
            var info = PersonalizedPushChannel.Instance.InitInfo;
            info.ProType = "pc";
            info.UName = "u1";
            bool Parse(string proType, int dataType, string user) => Strategy("SelfBlockParserStrategy").ParseData(
                "{\"proType\":\"" + proType + "\",\"dataType\":" + dataType + ",\"usrid\":\"" + user + "\",\"data\":{\"ver\":\"3\"}}", out IParseData _);

            Assert.True(Parse("pc", (int)UpdateType.VersionUpdate, "u2"));
            Assert.True(Parse("pc", 1, "u1"));
            Assert.False(Parse("pc", 1, "u2"));                              // another user's groups
            Assert.False(Parse("web", (int)UpdateType.VersionUpdate, "u1")); // another product type
        }

        [Fact]
        public void StartingTheChannelTellsItsSubscribersThePersonalLoginSucceeded()
        {
            var arrived = new ManualResetEventSlim();
            Weldalio.PPC.PushDataModel.PersonalLoginSuccess received = null;
            Action<Weldalio.PPC.PushDataModel.PersonalLoginSuccess> handler = msg => { received = msg; arrived.Set(); };
            PersonalizedPushChannel.Instance.PPCAggragetorEvent.Subscribe(handler);
            try
            {
                PersonalizedPushChannel.Instance.Start();
                Assert.True(arrived.Wait(TimeSpan.FromSeconds(30)));
                Assert.True(received.LoginSuccess);
            }
            finally
            {
                PersonalizedPushChannel.Instance.PPCAggragetorEvent.Unsubscribe(handler);
                GC.KeepAlive(handler);
            }
        }
    }
}
