using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Table;
using SortArgs = Weldalio.Table.SortArgs;
using Xunit;

namespace Weldalio.Tests.Controls
{
    /// <summary>
    /// The limit-up columns (068 LimitFieldSortStrategy, which the table's strategy factory picks for
    /// them): the board's markets are ranked on the server; when that gives nothing, the block's list
    /// (fetched once, then kept) is ranked; the last resort is the block by rise percentage.
    /// </summary>
    public class LimitFieldSortTests
    {
        private static List<Security> Securities(params string[] codes) =>
            codes.Select(code => Security.FromString("USHA" + code)).ToList();

        private static ISecuritySortStrategy Strategy() => (ISecuritySortStrategy)Activator.CreateInstance(
            typeof(ISecuritySortStrategy).Assembly.GetType("Weldalio.Table.LimitFieldSortStrategy"), true);


        private class Server
        {
            public readonly Dictionary<Block, List<Security>> Cache = new Dictionary<Block, List<Security>>();
            public readonly List<List<string>> RankedCodeLists = new List<List<string>>();
            public readonly List<ISecuritySortArg> BlockSorts = new List<ISecuritySortArg>();
            public Func<List<string>, (IDictionary<Security, Dictionary<Field, object>>, int)> Rank;
            public Func<ISecuritySortArg, TableSortedResult> SortBlock;

            public IRequestService Service => Requests.Of(new Answering<IRequestInterface>(new Dictionary<string, Func<object[], object>>
                {
                    ["get_DicBlockIdToCacheSecurities"] = _ => Cache,
                    ["RequestStatssortRealtimeV3"] = args =>
                    {
                        var codes = ((IEnumerable<string>)args[1]).ToList();
                        RankedCodeLists.Add(codes);
                        return Task.FromResult(Rank(codes));
                    },
                    ["BlockSortedAsync"] = args =>
                    {
                        BlockSorts.Add((ISecuritySortArg)args[1]);
                        return Task.FromResult(SortBlock((ISecuritySortArg)args[1]));
                    },
                }).Object);
        }

        private static (IDictionary<Security, Dictionary<Field, object>>, int) Ranked(int total, params string[] codes) =>
            (Securities(codes).ToDictionary(s => s, s => new Dictionary<Field, object>()), total);

        [Fact]
        public async Task TheBlockListIsRankedWhenTheMarketsGiveNothingAndIsKept()
        {
            var block = Securities("600000", "600001", "600002");
            var server = new Server
            {
                Rank = codes => codes[0].EndsWith("()") ? (null, 0) : Ranked(3, "600002", "600000"),
                SortBlock = _ => new TableSortedResult { Securities = block, TotalCount = 3 },
            };

            var result = await Strategy().GetSecuritiesAsync(Blocks.sh_a,
                new SortArgs(0, 2, SortOrder.Descending, QuoteFields.RiseLimitState), null, null, null, server.Service);

            Assert.Equal(Securities("600002", "600000"), result.ListSecurities);
            Assert.Equal(3, result.TotalCount);
            // the markets first, then the block's codes grouped by market
            var market = block[0].Market.ToString();
            Assert.Equal(2, server.RankedCodeLists.Count);
            Assert.Equal(new[] { $"{market}(600000,600001,600002)" }, server.RankedCodeLists[1]);
            Assert.Equal(QuoteFields.full_code, server.BlockSorts.Single().Field);
            Assert.Equal(block, server.Cache[Blocks.sh_a]);

            // a second sort takes the kept list
            await Strategy().GetSecuritiesAsync(Blocks.sh_a,
                new SortArgs(0, 2, SortOrder.Ascending, QuoteFields.RiseLimitType), null, null, null, server.Service);
            Assert.Single(server.BlockSorts);
        }

        [Fact]
        public async Task TheLastResortIsTheBlockByRisePercentageForTheAskedPage()
        {
            var server = new Server
            {
                Rank = _ => (null, 0),
                SortBlock = _ => new TableSortedResult { Securities = Securities("600001"), TotalCount = 9 },
            };
            server.Cache[Blocks.kezhuan_bonds] = Securities("600000", "600001");

            var result = await Strategy().GetSecuritiesAsync(Blocks.kezhuan_bonds,
                new SortArgs(4, 1, SortOrder.Descending, QuoteFields.SCZTTIME), null, null, null, server.Service);

            // a board without markets ranks only its kept list, then falls back
            Assert.Single(server.RankedCodeLists);
            var asked = server.BlockSorts.Single();
            Assert.Equal((4, 1, SortOrder.Descending), (asked.Begin, asked.Count, asked.Order));
            Assert.Equal(QuoteFields.rise_percentage, asked.Field);
            Assert.Equal(Securities("600001"), result.ListSecurities);
            Assert.Equal(9, result.TotalCount);
        }

        [Fact]
        public async Task ABlockWithNoSecuritiesGivesAnEmptyPage()
        {
            var server = new Server { Rank = _ => (null, 0), SortBlock = _ => new TableSortedResult() };

            var result = await Strategy().GetSecuritiesAsync(Blocks.kezhuan_bonds,
                new SortArgs(0, 5, SortOrder.Descending, QuoteFields.ZZZTTIME), null, null, null, server.Service);

            Assert.Empty(result.ListSecurities);
            Assert.Equal(0, result.TotalCount);
            Assert.Empty(server.Cache);
        }
    }
}
