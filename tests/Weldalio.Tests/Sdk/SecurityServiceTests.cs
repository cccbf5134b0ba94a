using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Util;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>A tool's code turned into a security, its market given or found by the stock search.</summary>
    [Collection("StockSearch")]
    public class SecurityServiceTests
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
        public async Task MarketIsGivenOrTakenFromTheFirstHitOfTheCode()
        {
            McpBridge.RegisterLocalService<IStockSearchProvider>(new Search());
            var service = SecurityService.GetInstance();

            Assert.Equal(new Security("USHA", "600000"), await service.GetSecurityAsync("-1", "600000"));
            Assert.Equal(new Security("USHI", "600001"), await service.GetSecurityAsync("USHI", "600001"));
            Assert.True(Security.IsNullOrBad(await service.GetSecurityAsync("-1", "6000")));
            Assert.True(Security.IsNullOrBad(await service.GetSecurityAsync("-1", " ")));
        }

        [Fact]
        public async Task ACodeListTakesItsMarketsInOrderAndDropsCodesWithoutASecurity()
        {
            McpBridge.RegisterLocalService<IStockSearchProvider>(new Search());

            // the trade client's code list: the markets it gives go with the first codes, the others are searched
            var found = await SecurityService.GetInstance().GetSecuritiesAsync(new[] { "600001", "600000", "6000" }, new[] { "USHI" });

            Assert.Equal(new[] { new Security("USHI", "600001"), new Security("USHA", "600000") }, found);
        }

        [Fact]
        public async Task AFoundCodeIsSearchedAgainOnlyAfterItsMarketIsInitialised()
        {
            var search = new CountingSearch();
            McpBridge.RegisterLocalService<IStockSearchProvider>(search);
            var service = SecurityService.GetInstance();
            service.HandleMarketChanged("USZA");

            await service.GetSecurityAsync("-1", "000777");
            await service.GetSecurityAsync("-1", "000777");
            service.HandleMarketChanged("USHA");
            await service.GetSecurityAsync("-1", "000777");
            Assert.Equal(1, search.Calls);

            service.HandleMarketChanged("USZA");
            Assert.Equal(new Security("USZA", "000777"), await service.GetSecurityAsync("-1", "000777"));
            Assert.Equal(2, search.Calls);
        }

        private sealed class CountingSearch : IStockSearchProvider
        {
            public int Calls;

            public Task<IEnumerable<StockSearchResult>> SearchAsync(string keyword)
            {
                Calls++;
                return Task.FromResult<IEnumerable<StockSearchResult>>(new[] { new StockSearchResult { Code = "000777", Market = "USZA", Name = "Only" } });
            }
        }
    }
}
