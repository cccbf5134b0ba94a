using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Sdk.Controls;
using Xunit;

namespace Weldalio.Tests.Modules
{
    /// <summary>
    /// The level-2 order queue under the bid/ask boards (108 Sdk/Controls QueueDisplayModel with its
    /// DelegateIndex): big-order runs, the user's marked and trading orders found by volume and time.
    /// </summary>
    public class OrderQueueDisplayTests
    {
        private static readonly DateTime T0 = new DateTime(2026, 12, 14, 9, 30, 0);

        private static IOrderLevelItem Order(long volume, int seconds, bool big = false) =>
            new OrderLevelItem { Volume = volume, Time = T0.AddSeconds(seconds), IsBid = big };

        private static QueueDisplayModel Model(params IOrderLevelItem[] orders)
        {
            var model = new QueueDisplayModel();
            model.RefreshDetailInfo(QueueDisplayModel.Initializer.Calculate(orders.ToList()));
            return model;
        }

        private static (long, long)[] Spans(IEnumerable<Weldalio.Sdk.Controls.Range> ranges) => ranges.Select(r => (r.Start, r.Offset)).ToArray();

        [Fact]
        public void ConsecutiveBigOrdersFormOneRangeAndTheQueueIsRefreshedOnce()
        {
            var model = new QueueDisplayModel();
            var refreshes = 0;
            model.RefreshRequested += (s, e) => refreshes++;

            model.RefreshDetailInfo(QueueDisplayModel.Initializer.Calculate(new List<IOrderLevelItem>
            {
                Order(100, 0, true), Order(200, 1, true), Order(50, 2), Order(300, 3, true),
            }));

            Assert.Equal(new[] { (0L, 300L), (350L, 300L) }, Spans(model.MainForce));
            Assert.Equal(650, model.Total);
            Assert.Equal(1, refreshes);
            Assert.Null(QueueDisplayModel.Initializer.Calculate(null));
        }

        [Fact]
        public void TheUsersOrderIsFoundOnlyWithinTheTimeWindow()
        {
            var model = Model(Order(100, 0), Order(300, 2), Order(300, 20), Order(50, 21));

            Assert.True(model.RefreshTrading(new[] { new EntrustSimpleItem { WTAmount = 300, WTTime = T0.AddSeconds(16) } }));
            Assert.Equal(new[] { (400L, 300L) }, Spans(model.Trading));

            Assert.False(model.RefreshTrading(new[] { new EntrustSimpleItem { WTAmount = 300, WTTime = T0.AddSeconds(30) } }));
            Assert.Empty(model.Trading);
        }

        [Fact]
        public void AnOpenOrderWithNoPlacingTimeIsFoundAtAnyTime()
        {
            var model = Model(Order(100, 0), Order(300, 2));

            Assert.True(model.RefreshTrading(new[] { new EntrustSimpleItem { WTAmount = 300, WTTime = DelegateSearchIndexConst.MatchAny } }));
            Assert.Equal(new[] { (100L, 300L) }, Spans(model.Trading));
        }

        [Fact]
        public void AMarkWithoutAnExactOrderMarksEveryOrderOfItsVolumeMergingNeighbours()
        {
            var model = Model(Order(50, 0), Order(50, 1), Order(10, 2), Order(50, 60));

            model.RefreshMark(new[] { (50L, T0.AddSeconds(40)) });
            Assert.Equal(new[] { (0L, 100L), (110L, 50L) }, Spans(model.Mark));

            model.RefreshMark(new[] { (50L, T0.AddSeconds(58)) });
            Assert.Equal(new[] { (110L, 50L) }, Spans(model.Mark));
        }
    }
}
