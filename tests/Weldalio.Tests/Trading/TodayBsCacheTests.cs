using System;
using System.Linq;
using Weldalio.Sdk.Trade;
using Xunit;

namespace Weldalio.Tests.Trading
{
    /// <summary>Today's trade rows written to the cache: one row a deal, whichever way it arrives.</summary>
    public class TodayBsCacheTests
    {
        private static TodayBsCacheRow Row(string deal, string contract, double amount, string payload) => new TodayBsCacheRow
        {
            Code = "600000", Market = 17, TradeDate = 20261215, TradeTime = new DateTime(2026, 12, 15, 9, 31, 5),
            DealNumber = deal, Contract = contract, Price = 10.5, Amount = amount, Operate = 1, Payload = payload
        };

        [Fact]
        public void ASameDealReplacesItsRowAnIdenticalRowIsDroppedAndOtherDealsAreAdded()
        {
            var existing = new[] { Row("D1", "C1", 100, "old"), Row("0", "C2", 200, "no deal") };
            var incoming = new[]
            {
                Row("D1", "C9", 300, "same deal"),   // the deal number alone decides: replaced
                Row("-1", "C2", 200, "again"),       // no deal number, all else equal: dropped
                Row("D2", "C3", 100, "new deal"),    // another deal: added
            };

            var merged = TodayBsCachePolicy.MergeForWrite(existing, incoming);

            Assert.Equal(new[] { "same deal", "no deal", "new deal" }, merged.Select(r => r.Payload));
            Assert.Empty(TodayBsCachePolicy.SelectFallbackForLoad(merged, new long[] { 20261215 }));
        }
    }
}
