using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Table;
using SortArgs = Weldalio.Table.SortArgs;
using Xunit;

namespace Weldalio.Tests.Controls
{
    /// <summary>
    /// The recent-securities table: the serial-number column keeps the recent list's order, any other
    /// column is sorted by the server and what the server leaves out follows.
    /// </summary>
    [Collection("TableServiceProvider")]
    public class SortStrategyTests
    {
        private class Requests : IRequestService
        {
            public IRequestInterface RequestInterface { get; set; }
        }

        private static List<Security> Securities(params string[] codes) =>
            codes.Select(code => Security.FromString("USHA" + code)).ToList();

        private static readonly List<Security> Recent = Securities("600000", "600001", "600002", "600003");

        public SortStrategyTests()
        {
            var selfStock = new Answering<ISelfStockInterface>(new Dictionary<string, Func<object[], object>>
            {
                ["GetRecentSecurities"] = _ => new List<Security>(Recent),
            });
            TableServiceProvider.Instance.InitConvert(null, null, null, selfStock.Object);
        }

        [Fact]
        public async Task TheSerialColumnPagesTheRecentListInItsOrder()
        {
            var result = await new RecentStockSortStrategy().GetSecuritiesAsync(null,
                new SortArgs(1, 2, SortOrder.Descending, QuoteFields.zero), null, null, null, null);

            Assert.Equal(Securities("600001", "600002"), result.ListSecurities);
            Assert.Equal(4, result.TotalCount);
        }

        [Fact]
        public async Task AnotherColumnIsSortedByTheServerAndWhatItLeavesOutFollows()
        {
            ISecuritySortArg asked = null;
            var server = new Answering<IRequestInterface>(new Dictionary<string, Func<object[], object>>
            {
                ["SecuriteisSortedAsync"] = args =>
                {
                    asked = (ISecuritySortArg)args[1];
                    return Task.FromResult(new TableSortedResult { TotalCount = 2, Securities = Securities("600003", "600001") });
                },
            });

            var result = await new RecentStockSortStrategy().GetSecuritiesAsync(null,
                new SortArgs(0, 3, SortOrder.Descending, QuoteFields.latest), null, null, null,
                new Requests { RequestInterface = server.Object });

            // the whole list is asked for, and the page is cut here
            Assert.Equal((0, 0, SortOrder.Descending), (asked.Begin, asked.Count, asked.Order));
            Assert.Equal(Securities("600003", "600001", "600000"), result.ListSecurities);
            Assert.Equal(4, result.TotalCount);
        }
    }
}
