using Weldalio.Core;
using Weldalio.DataModel.Business;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The exchanges' standard arbitrage contracts (Dalian, Zhengzhou, Guangzhou) are told apart from
    /// the futures they combine, as the grid menus and the code column need.
    /// </summary>
    public class ArbitrageMarketTests
    {
        [Fact]
        public void OnlyTheThreeArbitrageMarketsCount()
        {
            Assert.True(Market.Parse("UDFM").IsArbitrageMarket());
            Assert.True(Markets.UZFM.IsArbitrageMarket());
            Assert.True(Markets.UGAM.IsArbitrageMarket());
            Assert.False(Markets.DaLianFutures.IsArbitrageMarket());
            Assert.False(Markets.DLOption.IsArbitrageMarket());
        }
    }
}
