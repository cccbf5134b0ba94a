using System;
using System.Collections.Generic;
using System.Threading;
using Weldalio.EventAggragetor;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.ModuleModel
{
    public class EventAggregatorTests
    {
        [Fact]
        public void PublishReachesEverySubscriberOfThePayloadType()
        {
            var bus = new EventAggregator();
            var first = new List<int>();
            var second = new List<int>();
            var strings = new List<string>();
            Action<int> a = first.Add;
            Action<int> b = second.Add;
            Action<string> c = strings.Add;
            bus.Subscribe(a);
            bus.Subscribe(b, true);
            bus.Subscribe(c, true);

            bus.Publisher(7);

            Assert.Equal(new[] { 7 }, first);
            Assert.Equal(new[] { 7 }, second);
            Assert.Empty(strings);
        }

        [Fact]
        public void AFilterKeepsOtherPayloadsFromTheSubscriber()
        {
            var bus = new EventAggregator();
            var even = new List<int>();
            Action<int> handler = even.Add;
            bus.Subscribe(handler, i => i % 2 == 0);

            bus.Publisher(1);
            bus.Publisher(2);

            Assert.Equal(new[] { 2 }, even);
        }

        [Fact]
        public void UnsubscribedHandlersGetNothingMore()
        {
            var bus = new EventAggregator();
            var seen = new List<int>();
            Action<int> handler = seen.Add;
            bus.Subscribe(handler, true);
            Assert.True(bus.Contains(handler));

            bus.Unsubscribe(handler);
            bus.Publisher(3);

            Assert.False(bus.Contains(handler));
            Assert.Empty(seen);
        }

        [Fact]
        public void DisposingTheTokenUnsubscribes()
        {
            var bus = new EventAggregator();
            var count = 0;
            var token = bus.GetEvent<DownShiftEvent>().Subscribe(() => count++, true);

            bus.GetEvent<DownShiftEvent>().Publish();
            token.Dispose();
            bus.GetEvent<DownShiftEvent>().Publish();

            Assert.Equal(1, count);
            Assert.False(bus.GetEvent<DownShiftEvent>().Contains(token));
        }

        [Fact]
        public void AWeaklyHeldSubscriberIsDroppedOnceCollected()
        {
            var bus = new EventAggregator();
            var received = new List<int>();
            SubscribeThroughShortLivedListener(bus, received);

            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            bus.Publisher(5);

            Assert.Empty(received);
        }

        private static void SubscribeThroughShortLivedListener(EventAggregator bus, List<int> received)
        {
            var listener = new Listener(received);
            bus.Subscribe<int>(listener.OnValue, false);
        }

        private sealed class Listener
        {
            private readonly List<int> _received;
            public Listener(List<int> received) { _received = received; }
            public void OnValue(int value) { _received.Add(value); }
        }

        [Fact]
        public void BackgroundSubscribersRunOffThePublishersThread()
        {
            var bus = new EventAggregator();
            var done = new ManualResetEventSlim();
            int handlerThread = 0;
            Action<string> handler = _ => { handlerThread = Thread.CurrentThread.ManagedThreadId; done.Set(); };
            bus.Subscribe(handler, ThreadOption.BackgroundThread, true);

            bus.Publisher("go");

            Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, handlerThread);
        }
    }
}
