using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>A tool's code and market checked against the stock search service.</summary>
    [Collection("StockSearch")]
    public class StockValidationTests
    {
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
        public async Task CodeAndMarketAreMatchedOrCandidatesGiven()
        {
            McpBridge.RegisterLocalService<IStockSearchProvider>(new Search());

            var ok = await StockValidationHelper.ValidateAndSearchAsync(" 600000 ", "USHI");
            Assert.True(ok.IsValid);
            Assert.Equal("Index", ok.Name);

            var wrong = await StockValidationHelper.ValidateAndSearchAsync("6000", "USHA", maxResults: 2);
            Assert.False(wrong.IsValid);
            Assert.Contains("6000", wrong.ErrorMessage);
            Assert.Equal(new[] { "Bank", "Index" }, wrong.Candidates.Select(c => c.Name));

            Assert.False((await StockValidationHelper.ValidateAndSearchAsync("", "USHA")).IsValid);
        }
    }
}
