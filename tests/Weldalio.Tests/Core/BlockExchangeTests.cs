using System.Linq;
using Weldalio.Core;
using Weldalio.Core.WeldalioLinq;
using Weldalio.DataModel.Business;
using Xunit;

namespace Weldalio.Tests.Core
{
    public class BlockExchangeTests
    {
        [Fact]
        public void FuturesBlocksMapToTheirExchangeIds()
        {
            Assert.True(Blocks.shang_futures.isMarketBlock());
            Assert.Equal("SHFE", Blocks.shang_futures.GetExchangeIdByBlock());
            Assert.Equal("INE", Blocks.ShanghaiEngery.GetExchangeIdByBlock());
            Assert.Equal("DCE", Blocks.da_shang_futures.GetExchangeIdByBlock());
            Assert.Equal("CZCE", Blocks.zheng_shang_futures.GetExchangeIdByBlock());
            Assert.Equal("CFFEX", Blocks.shanghai_gold_exchange.GetExchangeIdByBlock());
            Assert.False(Blocks.shanghai_gold_exchange.isMarketBlock());
            Assert.Equal(string.Empty, Blocks.HongKongFutures.GetExchangeIdByBlock());
        }

        [Fact]
        public void RandomTakePicksAtMostFiftyDistinctItemsOfTheSource()
        {
            var source = Enumerable.Range(0, 200).ToList();
            var taken = source.RandomTake().ToList();
            Assert.Equal(50, taken.Count);
            Assert.Equal(50, taken.Distinct().Count());
            Assert.All(taken, i => Assert.Contains(i, source));

            Assert.Equal(Enumerable.Range(0, 10), Enumerable.Range(0, 10).RandomTake().OrderBy(i => i));
            Assert.Empty(new int[0].RandomTake());
        }
    }
}
