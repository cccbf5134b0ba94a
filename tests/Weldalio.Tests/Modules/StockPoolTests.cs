using System.Linq;
using Module.TorteLio;
using Newtonsoft.Json;
using Xunit;

namespace Weldalio.Tests.Modules
{
    /// <summary>049's negative stock pool: the pool's text as NegativeStockPoolWidget reads it, one newest entry a stock.</summary>
    public class StockPoolTests
    {
        [Fact]
        public void ThePoolKeepsEachStocksNewestEntry()
        {
            const string text = "{\"errorcode\":\"0\",\"result\":[" +
                "{\"stock\":\"600000\",\"ctime\":\"2026-03-01 09:30:00\",\"avoid_reason\":\"old\",\"avoid_cycle\":\"5\",\"remain_avoid_cycle\":\"1\"}," +
                "{\"stock\":\"000001\",\"ctime\":\"2026-03-02 09:30:00\",\"avoid_reason\":\"only\",\"avoid_cycle\":\"3\",\"remain_avoid_cycle\":\"3\"}," +
                "{\"stock\":\"600000\",\"ctime\":\"2026-03-03 09:30:00\",\"avoid_reason\":\"new\",\"avoid_cycle\":\"5\",\"remain_avoid_cycle\":\"4\"}]}";
            var pool = JsonConvert.DeserializeObject<PoolData>(text);
            pool.Disinct();
            Assert.Equal(new[] { ("600000", "new", "4"), ("000001", "only", "3") },
                pool.result.Select(i => (i.Stock, i.avoid_reason, i.remain_avoid_cycle)));
        }
    }
}
