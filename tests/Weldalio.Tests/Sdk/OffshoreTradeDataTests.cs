using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>The header tags' currency label: a security's trading currency from the server's currency blocks.</summary>
    public class OffshoreTradeDataTests
    {
        [Fact]
        public async Task CurrencyComesFromTheBlocksAndARestartAsksAgain()
        {
            var cnyCounter = new Security(Markets.ShanghaiStockA, "600000");
            var usd = new Security(Markets.ShanghaiStockB, "900901");
            var blocks = new Dictionary<int, Security[]> { { Blocks.RMB.id, new[] { cnyCounter } }, { Blocks.MY.id, new[] { usd, cnyCounter } } };
            var asked = 0;
            var data = new OffshoreTradeData(block =>
            {
                asked++;
                return Task.FromResult(blocks.TryGetValue(block.id, out var members) ? members.AsEnumerable() : null);
            });
            var changed = 0;
            data.ReceiveDataChanged += (sender, e) => changed++;

            Assert.Equal("CNY", (await data.GetDataAsync(cnyCounter)).CurCode);
            Assert.Equal("900901", (await data.GetDataAsync(usd)).StockCode);
            Assert.Equal("USD", (await data.GetDataAsync(usd)).CurCode);
            Assert.False(await data.HasDataAsync(new Security(Markets.ShanghaiStockA, "600001")));
            Assert.Equal(5, asked);

            blocks[Blocks.MY.id] = new Security[0];
            await data.RestartDataFeedAsync();
            Assert.Equal(1, changed);
            Assert.Null(await data.GetDataAsync(usd));
        }
    }
}
