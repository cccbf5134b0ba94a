using System.Collections.Generic;
using System.Linq;
using Weldalio.Core.Interfaces;
using Weldalio.Widgets;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// The level-2 ten-level queue's data (OneByTenData.FromReply): an orders-by-levels reply that
    /// the test makes, shaped as the widget shows it.
    /// </summary>
    public class Level2OneByTenTests
    {
        [Fact]
        public void Levels_come_in_level_order_with_their_first_orders_in_lots()
        {
            var json = new JsonOrderLevelData
            {
                Market = "33",
                Code = "600000",
                OrderSide = 2,
                OrderLevels = new List<JsonOrderLevel>
                {
                    new JsonOrderLevel { OrderLevelId = 2, Price = 10.02m, OrderQueue = new List<string> { "300$1700000000" } },
                    new JsonOrderLevel
                    {
                        OrderLevelId = 1,
                        Price = 10.01m,
                        OrderQueue = Enumerable.Range(1, 12).Select(i => (i * 100 + 50) + "$1700000000").ToList(),
                    },
                },
            };

            var data = OneByTenData.FromReply(new global::Weldalio.Core.Interfaces.OrderLevelData(json), 100, 10);

            Assert.Equal(("33", "600000", 2), (data.market, data.code, data.orderside));
            Assert.Equal(new[] { 1, 2 }, data.orderlevels.Select(l => l.orderlevel));
            Assert.Equal(10.01, data.orderlevels[0].price, 6);
            Assert.Equal(Enumerable.Range(1, 10), data.orderlevels[0].ordersque);
            Assert.Equal(new[] { 3 }, data.orderlevels[1].ordersque);
        }
    }
}
