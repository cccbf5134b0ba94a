using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.TradeData;
using Xunit;

namespace Weldalio.Tests.Trading
{
    /// <summary>
    /// A position or condition order that the trade client sent with a bad market gets its quote
    /// security from the stock search: the hit with the trade's stock name, else the code's only hit.
    /// </summary>
    [Collection("StockSearch")]
    public class CodeMatcherTests
    {
        // The same hits as StockValidationTests' search, which registers in the same place.
        private sealed class Search : IStockSearchProvider
        {
            public Task<IEnumerable<StockSearchResult>> SearchAsync(string keyword)
            {
                var all = new[]
                {
                    new StockSearchResult { Code = "600000", Market = "USHA", Name = "Bank" },
                    new StockSearchResult { Code = "600000", Market = "USHI", Name = "Index" },
                    new StockSearchResult { Code = "600001", Market = "USHA", Name = "Other" },
                };
                return Task.FromResult(all.Where(it => it.Code.StartsWith(keyword)));
            }
        }

        [Fact]
        public async Task CodesAreMatchedByNameOrTheirOnlyHitOnceRequested()
        {
            McpBridge.RegisterLocalService<IStockSearchProvider>(new Search());
            Assert.True(Security.IsNullOrBad(CodeMatcher.Find("600001", "Other")));

            await CodeMatcher.RequstCodeName(new List<string> { "600000", "600001", "999999" });

            Assert.Equal(new Security("USHI", "600000"), CodeMatcher.Find("600000", "Index"));
            Assert.Equal(new Security("USHA", "600001"), CodeMatcher.Find("600001", "Renamed"));
            Assert.True(Security.IsNullOrBad(CodeMatcher.Find("600000", "Renamed")));
            Assert.True(Security.IsNullOrBad(CodeMatcher.Find("999999", "")));
        }
    }
}
