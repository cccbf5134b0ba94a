using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>
    /// Which bid/ask board page a security gets: Beijing bonds by their block before any market rule, the
    /// connect markets their own page, and options and B shares none while the order client does not trade them.
    /// </summary>
    public class BidAskBoardPageTypeTests
    {
        [Fact]
        public void TheBoardPageFollowsTheSecurityAndWhatTheOrderClientTrades()
        {
            var bond = new Security(Markets.USTD, "810001");
            SecurityToBlock.instance.SetBlockSecurities(Blocks.beijing_bonds, new[] { bond });

            Assert.Equal(BidAskBoardPageType.BJBonds, BidAskBoardMenuConfig.GetPageType(bond));
            Assert.Equal(BidAskBoardPageType.Other, BidAskBoardMenuConfig.GetPageType(new Security(Markets.USTD, "810002")));
            Assert.Equal(BidAskBoardPageType.Hsgt, BidAskBoardMenuConfig.GetPageType(new Security(Markets.USKM, "00700")));
            Assert.Equal(BidAskBoardPageType.Other, BidAskBoardMenuConfig.GetPageType(new Security(Markets.ShanghaiStockA, "600000")));
            Assert.False(trade_commands.instance.IsSupportMarketB);
            Assert.Equal(BidAskBoardPageType.Collapsed, BidAskBoardMenuConfig.GetPageType(new Security(Markets.ShanghaiStockB, "900901")));
            Assert.Equal(BidAskBoardPageType.Collapsed, BidAskBoardMenuConfig.GetPageType(new Security(Markets.SHOption, "10000001")));
            Assert.Equal(BidAskBoardPageType.Collapsed, BidAskBoardMenuConfig.GetPageType(null));
        }
    }
}
