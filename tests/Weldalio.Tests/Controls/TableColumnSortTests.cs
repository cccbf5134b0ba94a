using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Context;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.DataModel.Business;
using Weldalio.Table;
using Weldalio.Table.BaseModel;
using SortArgs = Weldalio.Table.SortArgs;
using Xunit;

namespace Weldalio.Tests.Controls
{
    /// <summary>
    /// A quote table sorted by a column (068): the header column's field (TableFieldHelper), the
    /// block sort of the default strategy, the futures boards' market lists and the convertibles'
    /// linked-stock industry column.
    /// </summary>
    public class TableColumnSortTests
    {
        private static List<Security> Securities(params string[] codes) =>
            codes.Select(code => Security.FromString("USHA" + code)).ToList();

        private static ISecuritySortStrategy Strategy(string name) => (ISecuritySortStrategy)Activator.CreateInstance(
            typeof(ISecuritySortStrategy).Assembly.GetType("Weldalio.Table." + name), true);


        /// <summary>Sorts blocks as the given function says and keeps each request's arguments.</summary>
        private static IRequestService BlockSorter(List<ISecuritySortArg> asked, Func<ISecuritySortArg, TableSortedResult> sort) =>
            Requests.Of(new Answering<IRequestInterface>(new Dictionary<string, Func<object[], object>>
                {
                    ["BlockSortedAsync"] = args =>
                    {
                        asked.Add((ISecuritySortArg)args[1]);
                        return Task.FromResult(sort((ISecuritySortArg)args[1]));
                    },
                }).Object);

        [Fact]
        public void HeaderColumnsBecomeTheFieldsOfTheirKind()
        {
            var quote = TableFieldHelper.GetFieldFromIDDtos(new IDDtos { Type = IDDtosTypes.hq, ID = 10, FieldName = "最新" });
            Assert.IsType<QuoteField>(quote);
            Assert.Equal(10u, quote.FieldID);

            var wencai = IwencaiField.FromTrunkInfo("市盈率", "pe", 7001);
            Assert.Same(wencai, TableFieldHelper.GetFieldFromIDDtos(new IDDtos { Type = IDDtosTypes.iwc, RelatedObj = wencai }));

            Assert.Null(TableFieldHelper.GetFieldFromIDDtos(new IDDtos { Type = IDDtosTypes.DataAPI, ID = 5 }));
            var column = new IDDtos { Type = IDDtosTypes.DataAPI, ID = 939851776, DataAPIData = new DataAPIData { DataAPICode = "auction_yd_ratio" } };
            var dataApi = TableFieldHelper.GetFieldFromIDDtos(column);
            Assert.IsType<DataApiField>(dataApi);
            Assert.Same(dataApi, column.RelatedObj);
            Assert.Equal((int)dataApi.FieldID, column.ID);

            Assert.Equal(QuoteFields.zxjlr, TableFieldHelper.GetRealField(QuoteFields.JLR_NEW));
            Assert.Equal(QuoteFields.latest, TableFieldHelper.GetRealField(QuoteFields.latest));
        }

        [Fact]
        public async Task APlainColumnIsSortedOnTheServerByItsRealField()
        {
            var asked = new List<ISecuritySortArg>();
            var requests = BlockSorter(asked, _ => new TableSortedResult { Securities = Securities("600003", "600001"), TotalCount = 40 });

            var result = await Strategy("DefaultSortStrategy").GetSecuritiesAsync(new Block(9101),
                new SortArgs(20, 2, SortOrder.Ascending, QuoteFields.JLR_NEW), null, null, null, requests);

            Assert.Equal(Securities("600003", "600001"), result.ListSecurities);
            Assert.Equal(40, result.TotalCount);
            var request = Assert.Single(asked);
            Assert.Equal((20, 2, SortOrder.Ascending), (request.Begin, request.Count, request.Order));
            Assert.Equal(QuoteFields.zxjlr, request.Field);
        }

        [Fact]
        public async Task AnIndustryColumnWidensAnOpenWindowAndBorrowsTheBlocksTotalOnce()
        {
            var asked = new List<ISecuritySortArg>();
            var requests = BlockSorter(asked, args => args.Field.Equals(QuoteFields.rise_percentage)
                ? new TableSortedResult { Securities = Securities("600009"), TotalCount = 300 }
                : new TableSortedResult { Securities = Securities("600002"), TotalCount = 7 });
            var block = new Block(9102);

            var result = await Strategy("DefaultSortStrategy").GetSecuritiesAsync(block,
                new SortArgs(130, 0, SortOrder.Descending, QuoteFields.industry), null, null, null, requests);

            Assert.Equal(Securities("600002"), result.ListSecurities);
            Assert.Equal(300, result.TotalCount);
            Assert.Equal(new[] { (30, 200), (30, 200) }, asked.Select(a => (a.Begin, a.Count)));
            Assert.Equal(SortOrder.Descending, asked[1].Order);

            asked.Clear();
            result = await Strategy("DefaultSortStrategy").GetSecuritiesAsync(block,
                new SortArgs(0, 30, SortOrder.Ascending, QuoteFields.industry), null, null, null, requests);
            Assert.Equal(300, result.TotalCount);
            Assert.Single(asked);
        }

        [Fact]
        public async Task AFuturesBoardPageIsThePageOfItsMarketList()
        {
            var marketPages = new List<(Market, int, int)>();
            var page = Securities("600001", "600002");
            var reply = new Answering<ISortMarketReplyData>(new Dictionary<string, Func<object[], object>>
            {
                ["get_securities"] = _ => page,
                ["get_Total"] = _ => 12u,
            }).Object;
            var requests = Requests.Of(new Answering<IRequestInterface>(new Dictionary<string, Func<object[], object>>
                {
                    ["RequestMarketSecurityListAsync"] = args =>
                    {
                        marketPages.Add(((Market)args[0], (int)args[1], (int)args[2]));
                        return Task.FromResult(reply);
                    },
                }).Object);

            var result = await Strategy("SecurityByMarketSortStrategy").GetSecuritiesAsync(Blocks.da_shang_futures,
                new SortArgs(0, 2, SortOrder.Descending, QuoteFields.latest), null, null, null, requests);

            Assert.Equal(page, result.ListSecurities);
            Assert.Equal(12, result.TotalCount);
            Assert.Equal((Markets.DaLianFutures, 0, 2), marketPages[0]);

            // a later page is the page the server returns, as it comes
            marketPages.Clear();
            result = await Strategy("SecurityByMarketSortStrategy").GetSecuritiesAsync(Blocks.da_shang_futures,
                new SortArgs(2, 2, SortOrder.Descending, QuoteFields.latest), null, null, null, requests);
            Assert.Equal((Markets.DaLianFutures, 2, 2), marketPages[0]);
            Assert.Equal(page, result.ListSecurities);
            Assert.Equal(12, result.TotalCount);
        }

        [Fact]
        public async Task ALaterPageOfTheConvertiblesByIndustryIsTheServersPageOfTheirStocks()
        {
            var bonds = Securities("110001", "110002", "110003", "110004");
            var stocks = Securities("600001", "600002", "600003", "600004");
            ISecuritySortArg asked = null;
            ISortMarketReplyData Reply(List<Security> securities) => new Answering<ISortMarketReplyData>(new Dictionary<string, Func<object[], object>>
            {
                ["get_securities"] = _ => securities,
            }).Object;
            var requests = Requests.Of(new Answering<IRequestInterface>(new Dictionary<string, Func<object[], object>>
                {
                    ["RequestSortDataAsync"] = _ => Task.FromResult(Reply(bonds)),
                    ["QueryStockLinkCodes"] = _ => stocks,
                    ["RequestIndustrySortedSecurities"] = args =>
                    {
                        asked = (ISecuritySortArg)args[1];
                        // the server's page from 2: the last two stocks by industry
                        return Task.FromResult(Reply(new List<Security> { stocks[3], stocks[2] }));
                    },
                    ["QueryStockLinkCode"] = args => new List<Security> { bonds[stocks.IndexOf((Security)args[0])] },
                }).Object);

            var result = await Strategy("ZGIndustrySortStrategy").GetSecuritiesAsync(Blocks.kezhuan_bonds,
                new SortArgs(2, 2, SortOrder.Ascending, QuoteFields.ZGIndustry), null, null, null, requests);

            Assert.Equal((2, 2), (asked.Begin, asked.Count));
            Assert.Equal(new List<Security> { bonds[3], bonds[2] }, result.ListSecurities);
            Assert.Equal(4, result.TotalCount);
        }
    }
}
