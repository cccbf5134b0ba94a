using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The trend chart's order line follows the order client's entrusts: a new entrust replaces the
    /// security's line, a withdrawal removes it, and only Shanghai and Shenzhen securities take one.
    /// </summary>
    public class TrendOrderLineTests
    {
        [Fact]
        public void EntrustLinesFollowTheOrderClient()
        {
            var manager = TrendOrderLineManager.Instanse;
            var security = new Security(Markets.ShanghaiStockA, "600519");

            manager.AddTrendEndalriVoData(new TrendOrderLineData("600519") { Price = 1500, Direction = OrderDirection.Bid });
            manager.AddTrendEndalriVoData(new TrendOrderLineData("600519") { Price = 1490, Direction = OrderDirection.Ask });
            var line = manager.GetTrendOrderData(security);
            Assert.Equal(1490, line.Price);
            Assert.Equal(OrderDirection.Ask, line.Direction);

            manager.AddTrendEndalriVoData(new TrendOrderLineData("600519") { OrderType = OrderType.WithdrawOrder });
            Assert.Null(manager.GetTrendOrderData(security));

            Assert.True(manager.IsSupportType(security));
            Assert.False(manager.IsSupportType(new Security(Markets.ShangHaiFutures, "rb2410")));
        }
    }
}
