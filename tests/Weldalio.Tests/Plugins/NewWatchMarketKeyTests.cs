using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Plugins;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Plugins
{
    /// <summary>
    /// The new-watch plug-in shows the key-statistics fields of a security's market key: A shares, indexes, and the
    /// fund and Stock Connect boards that the quotes server's blocks name.
    /// </summary>
    public class NewWatchMarketKeyTests
    {
        [Fact]
        public void EachSecurityTakesTheKeyOfItsMarketOrBoard()
        {
            var blocks = SecurityToBlock.instance;
            var lof = new Security("USZJ160105");
            var lgtEtf = new Security("USHJ510050");
            // etf_fund as QuotationSubPageRulesTests seeds it, so that neither test asks the server for it
            blocks.SetBlockSecurities(Blocks.etf_fund, new[] { new Security("USHA510300") });
            blocks.SetBlockSecurities(Blocks.sh_sz_close_fund, new Security[0]);
            blocks.SetBlockSecurities(Blocks.lofs_fund, new[] { lof });
            blocks.SetBlockSecurities(Blocks.t_zero_fund, new Security[0]);
            blocks.SetBlockSecurities(Blocks.LGTXTJJ, new Security[0]);
            blocks.SetBlockSecurities(Blocks.LGTETF, new[] { lgtEtf });

            Assert.Equal("SHSZ", MarketKeyHelper.GetMarketKey(new Security("USHA600000")));
            Assert.Equal("AStockIndex", MarketKeyHelper.GetMarketKey(new Security("USHI000001")));
            Assert.Equal("AStockFund", MarketKeyHelper.GetMarketKey(lof));
            Assert.Equal("AStockETF", MarketKeyHelper.GetMarketKey(lgtEtf));
        }
    }
}
