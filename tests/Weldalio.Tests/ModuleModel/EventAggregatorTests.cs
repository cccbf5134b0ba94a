using System;
using System.Collections.Generic;
using Weldalio.EventAggragetor;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.ModuleModel
{
    /// <summary>
    /// The modules' event aggregator: a payload reaches the subscribers of its type that its filter
    /// lets through, and nothing more once a handler is unsubscribed or its token disposed.
    /// </summary>
    public class EventAggregatorTests
    {
        [Fact]
        public void PayloadsReachTheirTypesFilteredSubscribersUntilUnsubscribed()
        {
            var bus = new EventAggregator();
            var all = new List<int>();
            var even = new List<int>();
            var strings = new List<string>();
            Action<int> toAll = all.Add;
            Action<int> toEven = even.Add;
            Action<string> toStrings = strings.Add;
            bus.Subscribe(toAll, true);
            bus.Subscribe(toEven, i => i % 2 == 0);
            bus.Subscribe(toStrings, true);
            bus.Publisher(1);
            bus.Publisher(2);
            Assert.Equal(new[] { 1, 2 }, all);
            Assert.Equal(new[] { 2 }, even);
            Assert.Empty(strings);

            Assert.True(bus.Contains(toAll));
            bus.Unsubscribe(toAll);
            bus.Publisher(3);
            Assert.False(bus.Contains(toAll));
            Assert.Equal(new[] { 1, 2 }, all);

            var count = 0;
            var token = bus.GetEvent<DownShiftEvent>().Subscribe(() => count++, true);
            bus.GetEvent<DownShiftEvent>().Publish();
            token.Dispose();
            bus.GetEvent<DownShiftEvent>().Publish();
            Assert.Equal(1, count);
        }
    }
}
