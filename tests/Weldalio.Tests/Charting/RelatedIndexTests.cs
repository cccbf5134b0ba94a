using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The range statistic compares a stock with its related index: the exchange's index, or for Shenzhen
    /// the small-board and ChiNext indexes by code; other markets have none.
    /// </summary>
    public class RelatedIndexTests
    {
        [Fact]
        public void StocksMapToTheirExchangeBoardIndex()
        {
            Assert.Equal(releated_securites.sh_index, new Security(Markets.ShanghaiStockA, new Code("600000")).GetReleatedMarketSecurity());
            Assert.Equal(releated_securites.sz_small_market, new Security(Markets.ShenzhenStockA, new Code("002001")).GetReleatedMarketSecurity());
            Assert.Equal(releated_securites.sz_cyb_market, new Security(Markets.ShenzhenStockA, new Code("300750")).GetReleatedMarketSecurity());
            Assert.Equal(releated_securites.sz_index, new Security(Markets.ShenzhenStockA, new Code("000001")).GetReleatedMarketSecurity());
            Assert.True(Security.IsNullOrBad(new Security(Markets.ShanghaiIndex, new Code("1A0001")).GetReleatedMarketSecurity()));
        }
    }
}
