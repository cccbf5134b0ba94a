using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using Weldalio.Sdk;
using Weldalio.Sdk.Quotes;
using Weldalio.Tests.Services;
using Xunit;

namespace Weldalio.Tests.SdkQuotes
{
    /// <summary>
    /// The old SDK's timed request (the Hong Kong connect strip and the custom quote panel poll a
    /// server file through it). Subscriptor and Requestor reach the WPF dispatcher, which Mono
    /// cannot load, so the subscription and the request are driven as ServiceProvider drives them
    /// (MakeSubscription, SendAsync with a push handler; MakeRequest, SendAsync), by reflection.
    /// </summary>
    public class TimingRequestSubscriptionTests
    {
        private const BindingFlags Inner = BindingFlags.Instance | BindingFlags.NonPublic;

        private static Subscription Subscribe(SubscriptionArgs args, InternalSubscriptionPushHandler push)
        {
            var subscription = (Subscription)typeof(SubscriptionArgs).GetMethod("MakeSubscription", Inner).Invoke(args, null);
            typeof(Subscription).GetMethod("SendAsync", Inner).Invoke(subscription, new object[] { push });
            return subscription;
        }

        [Fact]
        public void EachTickPushesTheRepliedTextUntilCancelled()
        {
            using (var server = new LocalHttpServer())
            {
                int served = 0;
                server.Reply = r => (200, "<result>" + Interlocked.Increment(ref served) + "</result>");
                var pushes = new BlockingCollection<PushData>();
                var args = new TimingRequestSubscriptionArgs("timer", new http_RequestArgs(server.Url + "zx/shhk.xml"), 200);

                var subscription = Subscribe(args, pushes.Add);

                Assert.True(pushes.TryTake(out var first, 30000));
                Assert.True(pushes.TryTake(out var second, 30000));
                var text = ((http_ReplyData)((TimingRequestPushData)first).request_ReplyData).data;
                // Replies of overlapping requests may arrive out of order: any served reply is pushed as is.
                Assert.Matches("^<result>[0-9]+</result>$", text);
                Assert.IsType<http_ReplyData>(((TimingRequestPushData)second).request_ReplyData);
                Assert.Equal("/zx/shhk.xml", server.Last.Path);

                subscription.Cancel();
                Thread.Sleep(200);
                while (pushes.TryTake(out _)) { }
                Thread.Sleep(300);
                Assert.Empty(pushes);
            }
        }

        [Fact]
        public void AnHttpErrorFailsTheRequestWithItsStatus()
        {
            using (var server = new LocalHttpServer())
            {
                server.Reply = r => (404, "none");
                var replies = new BlockingCollection<object>();
                var args = new http_RequestArgs(server.Url + "missing");
                var request = (BaseRequest)typeof(RequestArgs).GetMethod("MakeRequest", Inner).Invoke(args, new object[] {
                    new InternalReplyHandler(replies.Add), new InternalFailHandler(replies.Add) });

                request.SendAsync(CancellationToken.None);

                Assert.True(replies.TryTake(out var result, 30000));
                Assert.StartsWith("404", Assert.IsType<FailData>(result).message);
            }
        }
    }
}
