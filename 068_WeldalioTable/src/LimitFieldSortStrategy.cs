/*
 * Picks a sorted page of a block's securities through up to three attempts, each run only while
 * the total count is still zero. It first asks the realtime V3 sort for whole markets, then sorts
 * the block's members by explicit code lists, and finally falls back to the block sort on rise
 * percentage. The member list fetched for the second attempt is stored per block on the request
 * interface and reused by later calls.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Weldalio.Table
{
    internal class LimitFieldSortStrategy : ISecuritySortStrategy
    {
        internal static HashSet<QuoteField> LimitFields = new HashSet<QuoteField>()
        {
            QuoteFields.RiseLimitState,
            QuoteFields.RiseLimitType,
            QuoteFields.SCZTTIME,
            QuoteFields.ZZZTTIME,
        };

        public async Task<ListSecuritiesAndTotalCount> GetSecuritiesAsync(Block block, ISecuritySortArg sortArgs, Security security, TableBusinessBase bussiness, HashSet<Field> requestFields, IRequestService requestService)
        {
            var securities = new ListSecuritiesAndTotalCount();
            List<Security> list = new List<Security>();
            int totalCount = 0;
            // A zero count skips the market-wide request and goes straight to the block-member
            // path.
            if (sortArgs.Count != 0)
            {
                var marketList = GetMarketsBasedOnBlock(block);
                if (marketList != null)
                {
                    var marketIds = marketList.Select(market => market.OldIdOrNewMarket).ToList();
                    // Each market argument carries empty parentheses, whereas GenerateMarketData
                    // lists codes inside them.
                    var marketArguments = marketList.Select(market => $"{market.OldIdOrNewMarket}()").ToList();
                    var res = await requestService.RequestInterface.RequestStatssortRealtimeV3(marketIds, marketArguments, sortArgs);
                    // Only a non-null key set counts as success; otherwise totalCount stays zero
                    // and the next attempt runs.
                    if (res.Item1?.Keys != null)
                    {
                        list = res.Item1.Keys.ToList();
                        totalCount = res.Item2;
                    }
                }
            }

            if (totalCount == 0)
            {
                // The cache is keyed by block and shared through the request interface, so a hit
                // skips the member fetch entirely.
                if (!requestService.RequestInterface.DicBlockIdToCacheSecurities.TryGetValue(block, out list))
                {
                    // Begin and count are zero and the field is full_code, so this request serves
                    // to obtain the block's members.
                    var codeArgs = new SortArgs(0, 0, sortArgs.Order, QuoteFields.full_code)
                    {
                        ExcludeCodes = sortArgs.ExcludeCodes,
                        ExcludeBlock = sortArgs.ExcludeBlock
                    };
                    var sortedResult = await requestService.RequestInterface.BlockSortedAsync(block.id, codeArgs);
                    if (sortedResult == null || sortedResult.Securities == null || !sortedResult.Securities.Any())
                    {
                        // An empty block ends the call with an empty result instead of reaching
                        // the rise-percentage fallback.
                        return securities;
                    }
                    list = sortedResult.Securities.ToList();
                    requestService.RequestInterface.DicBlockIdToCacheSecurities[block] = list;
                }

                // With no requested count, the V3 sort is asked for every member: a 120-member
                // block gives Begin 0 and Count 120.
                var args = sortArgs.Count != 0 ?
                sortArgs :
                new SortArgs(0, list.Count, sortArgs.Order, sortArgs.Field)
                {
                    ExcludeCodes = sortArgs.ExcludeCodes,
                    ExcludeBlock = sortArgs.ExcludeBlock,
                };
                (list, totalCount) = await SortSecuritiesByV3ServcerAsync(list, args, requestService);
            }


            if (totalCount == 0)
            {
                // Paging is passed through only when a count was requested; otherwise both values
                // are zero.
                var begin = sortArgs.Count == 0 ? 0 : sortArgs.Begin;
                var count = sortArgs.Count == 0 ? 0 : sortArgs.Count;
                var newArgs = new SortArgs(begin, count, sortArgs.Order, QuoteFields.rise_percentage)
                {
                    ExcludeCodes = sortArgs.ExcludeCodes,
                    ExcludeBlock = sortArgs.ExcludeBlock
                };
                var sortedResult = await requestService.RequestInterface.BlockSortedAsync(block.id, newArgs);
                if (sortedResult == null || sortedResult.Securities == null)
                {
                    return securities;
                }
                list = sortedResult.Securities.ToList();
                totalCount = sortedResult.TotalCount;
            }

            securities.ListSecurities = list;
            securities.TotalCount = totalCount;

            return securities;
        }


        private List<Market> GetMarketsBasedOnBlock(Block block)
        {
            // Blocks not listed here give null, which skips the market-wide request.
            var marketDict = new Dictionary<Block, List<Market>>
            {
                { Blocks.sh_sz_a, new List<Market> { Markets.ShanghaiStockA, Markets.ShanghaiRisk, Markets.ShenzhenStockA } },
                { Blocks.sh_sz_bj, new List<Market> { Markets.ShanghaiStockA, Markets.ShanghaiRisk, Markets.ShenzhenStockA, Markets.USTM } },
                { Blocks.sh_a, new List<Market> { Markets.ShanghaiStockA, Markets.ShanghaiRisk } },
                { Blocks.sz_a, new List<Market> { Markets.ShenzhenStockA } }
            };

            return marketDict.TryGetValue(block, out var markets) ? markets : null;
        }

        /// <summary>
        /// On a null result the unsorted input list comes back with total 0, which makes the caller
        /// fall through to the rise-percentage sort.
        /// </summary>
        private async Task<(List<Security>, int)> SortSecuritiesByV3ServcerAsync(List<Security> list, ISecuritySortArg args, IRequestService requestService)
        {
            (List<string> ids, List<string> market) marketData = GenerateMarketData(list);
            var res = await requestService.RequestInterface.RequestStatssortRealtimeV3(marketData.ids, marketData.market, args);
            if (res.Item1 != null)
            {
                list = res.Item1.Keys.ToList();
                return (list, res.Item2);
            }
            return (list, 0);
        }

        /// <summary>
        /// Groups codes by market: codes 600000 and 600001 on a market whose string is X, plus
        /// 000001 on market Y, give ids [X, Y] and arguments ["X(600000,600001)", "Y(000001)"];
        /// both lists come from the same set enumeration, so positions line up.
        /// </summary>
        private (List<string> ids, List<string> market) GenerateMarketData(IEnumerable<Security> securities)
        {
            var marketIds = new HashSet<string>();
            var marketArguments = new List<string>();
            foreach (var sec in securities)
            {
                marketIds.Add(sec.Market.ToString());
            }
            foreach (var _market in marketIds)
            {
                var _args = string.Join(",", securities.Where(item => item.Market.ToString() == _market).Select(item => item.Code));
                marketArguments.Add($"{_market}({_args})");
            }
            return (marketIds.ToList(), marketArguments);
        }
    }
}
