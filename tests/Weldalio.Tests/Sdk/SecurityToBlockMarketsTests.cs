using System.Linq;
using Weldalio.ContextImpl;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>
    /// What a block covers, as Voyager's block ability reads it (market or theme block, its markets, its
    /// entries): the futures boards stand for whole markets, every other block for the securities the
    /// server gave for it.
    /// </summary>
    public class SecurityToBlockMarketsTests
    {
        [Fact]
        public void AFuturesBoardIsAWholeMarket()
        {
            var blocks = SecurityToBlock.instance;

            Assert.True(blocks.IsMarketBlock(Blocks.shang_futures));
            Assert.Equal(new[] { Markets.ShangHaiFutures }, blocks.GetMarkets(Blocks.shang_futures).ToArray());
            var entries = blocks.GetBlockRegexs(Blocks.shang_futures);
            Assert.Equal(SecurityToBlock.WildCardsType.AllSecurity, Assert.Single(entries[Markets.ShangHaiFutures]).WildCards);
        }

        [Fact]
        public void AnyOtherBlockListsItsSecuritiesByMarket()
        {
            var blocks = SecurityToBlock.instance;
            var a = new Security("USHA600000");
            var b = new Security("USHA601318");
            var c = new Security("USZA000001");
            blocks.SetBlockSecurities(Blocks.hk_main, new[] { a, b, c });

            Assert.False(blocks.IsMarketBlock(Blocks.hk_main));
            Assert.False(blocks.IsMarketBlock(null));
            Assert.Equal(new[] { a.Market, c.Market }, blocks.GetMarkets(Blocks.hk_main).ToArray());
            var entries = blocks.GetBlockRegexs(Blocks.hk_main);
            Assert.Equal(new[] { "600000", "601318" }, entries[a.Market].Select(entry => entry.RegexString).ToArray());
            Assert.All(entries[c.Market], entry => Assert.Equal(SecurityToBlock.WildCardsType.Security, entry.WildCards));
            Assert.Empty(blocks.GetBlockRegexs(null));
        }

        [Fact]
        public void ASystemBlockListsTheSecuritiesOfItsBlock()
        {
            var a = new Security("USHA600036");
            var c = new Security("USZA000002");
            SecurityToBlock.instance.SetBlockSecurities(Blocks.hk_cyb, new[] { a, c });

            var group = new SystemBlockSecurityGroup(Blocks.hk_cyb, null);

            Assert.Equal(new[] { a, c }, group.GetSecurities());
            Assert.True(group.Contains(c));
            Assert.False(group.Contains(new Security("USHA600000")));
        }
    }
}
