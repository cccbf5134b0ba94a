using System.Collections.Generic;
using System.Linq;
using Weldalio.DataVisualization.Component;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// One price level of the order-queue chart: its queued orders become one entry each, at the
    /// level's price and side (the price text is parsed again when it is replaced).
    /// </summary>
    public class PriceDelegateTests
    {
        [Fact]
        public void QueuedOrdersTakeTheLevelsPriceAndSide()
        {
            var level = new PriceDelegate
            {
                OrderAmounts = new List<int> { 300, 1200 },
                PriceFormatted = "10.50",
                Direction = OrderDirection.Ask,
            };

            Assert.Equal(new[] { 300, 1200 }, level.Delegates.Select(it => it.Amount));
            Assert.All(level.Delegates, it => Assert.Equal(OrderDirection.Ask, it.Direction));
            Assert.Equal(new[] { 3150.0, 12600.0 }, level.Delegates.Select(it => it.TotalMoney));

            level.PriceFormatted = "10.6";
            Assert.Equal(10.6, level.Price);
        }
    }
}
