using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.BusinessModule;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.FuturePro;
using Xunit;
using AppService = Jalsavan.Sdk.AppService;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// The DIY watch-list grid's favourites tabs: its futures and stock grids ask the favourites with
    /// their kind, and each gets its half of the one list; a grid of no such kind gets it whole.
    /// </summary>
    public class DiyWatchListKindTests
    {
        /// <summary>The product's favourites as the requests read them (the list held; no edits).</summary>
        private sealed class Favourites : ISelfStockFun
        {
            public List<Security> SelfSecuities { get; } = new List<Security>();
            public List<Security> CurrentSecuities => SelfSecuities;
            public Task<List<Security>> Query() => Task.FromResult(SelfSecuities);
            public bool Contains(Security security) => SelfSecuities.Contains(security);
            public Task SyncNow(SelfStockOptions options = SelfStockOptions.none) => throw new NotSupportedException();
            public void Add(Security security, bool addToBegin = true) => throw new NotSupportedException();
            public void AddRange(IEnumerable<Security> securities, bool addToBegin = true) => throw new NotSupportedException();
            public void Remove(Security security) => throw new NotSupportedException();
            public void RemoveRange(IEnumerable<Security> list) => throw new NotSupportedException();
            public void MoveSecuritiesBefore(Security at, IEnumerable<Security> moved) => throw new NotSupportedException();
            public void MoveSecuritiesAfter(Security at, IEnumerable<Security> moved) => throw new NotSupportedException();
            public void MoveSecuritiesToEnd(IEnumerable<Security> moved) => throw new NotSupportedException();
            public void MoveSecuritiesToBegin(IEnumerable<Security> moved) => throw new NotSupportedException();
            public int GetMaxCount => 600;
            public Task NotifyUpdate(int data_version) => throw new NotSupportedException();
            public bool IsSelfStockChanged => false;
            public event SelfStockChangedEventHandler SelfStockChanged { add { } remove { } }
            public event Action MarkChanged { add { } remove { } }
            public void NotifyMarkChanged() => throw new NotSupportedException();
            public void SubscribeEvents(Weldalio.PPC.InterfaceRequest.IPPCAggragetorEvent aggragetorEvent) => throw new NotSupportedException();
        }

        [Fact]
        public async Task EachKindGetsItsHalfOfTheFavourites()
        {
            var stock = new Security("USHA600000");
            var copper = new Security(Markets.ShangHaiFutures, "cu2409");
            var held = AppService.GetService<ISelfStockFun>();
            var favourites = new Favourites();
            favourites.SelfSecuities.AddRange(new[] { stock, copper });
            AppService.RegisterService<ISelfStockFun>(favourites);
            try
            {
                var all = new SortArgs(0, 10, SortOrder.None, QuoteFields.zero);

                var futures = await BlockSecurityRequestManager.GetSortSelfSecurities(WatchListType.Futures, null, true, false, "", all);
                var stocks = await BlockSecurityRequestManager.GetSortSelfSecurities(WatchListType.Stock, null, true, false, "", all);
                var whole = await BlockSecurityRequestManager.GetSortSelfSecurities(WatchListType.Position, null, false, false, "", all);

                Assert.Equal(new[] { copper }, futures.securities);
                Assert.Equal(new[] { stock }, stocks.securities);
                Assert.Equal(2, whole.total);
            }
            finally
            {
                AppService.RegisterService(held);
            }
        }
    }
}
