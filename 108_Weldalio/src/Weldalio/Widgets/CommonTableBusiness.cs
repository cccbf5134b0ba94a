/*
 * Supplies a table widget with the securities for one block and their total count, choosing a
 * fetch-and-sort route from the requested sort field. GetSecurities builds the SortArgs, then
 * takes one of three routes: it reads the block list from InitTransXml under a static lock, runs
 * the first matching special handler from a predicate table, or falls back to server-side block
 * sorting. When a handler returns the whole block, GetSecurities cuts it down to the visible
 * window. The result then passes through a filter chosen by TableFunctionType. Block totals for
 * some sort fields are cached per block id on the instance.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Datas;
using Weldalio.Widgets.WeldalioTable;
using Weldalio.Table;
using SortArgs = Weldalio.Core.SortArgs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Widgets
{
    public class CommonTableBusiness : TableBusinessBase
    {
        /// <summary>
        /// Static, so one lock is shared by every instance; it guards only the InitTransXml lookup
        /// in GetSecurities.
        /// </summary>
        private static readonly object _lock = new(); 

        /// <summary>
        /// Maps Block.id to the block's total security count, and is written only by
        /// ProcessDefaultSortingAsync. The dictionary is built on first access, and no method of
        /// this class removes entries.
        /// </summary>
        private Lazy<Dictionary<int, int>> _blockId2SecsMapCache = new Lazy<Dictionary<int, int>>();
        /// <summary>
        /// The header switch menus are created only when enableHeaderMenu is true, so
        /// enableHeaderSwitch has no effect when the menu is disabled.
        /// </summary>
        public CommonTableBusiness(GridBoardTypes type, QuoteField sortField, SortOrder sortOrder, bool enableHeaderMenu = true, bool enableHeaderSwitch = false)
        {
            SortOrder = sortOrder;
            SortField = sortField;
            SetGridIdentity(type, string.Empty);
            SetMenuBussiness(new CommonMenus());
            if (enableHeaderMenu)
            {
                HeaderSwitchMenus = new HeaderSwitchMenus(enableHeaderSwitch);
            }
        }

        
        /// <summary>
        /// A visibleRowCount of zero returns the same list instance, untouched. Otherwise the count
        /// is clamped to what remains: with 50 items, begin 40 and 20 rows, Min(50-40, 20) gives
        /// 10, so items 40 to 49 are returned. The index itself is not clamped, so callers must
        /// pass a begin no greater than the count.
        /// </summary>
        private static List<Security> ListSecuritiesGetRange(List<Security> listSecurites, int visibleBegin, int visibleRowCount)
        {
            if (visibleRowCount == 0)
            {
                return listSecurites;
            }
            return listSecurites.GetRange(visibleBegin, Math.Max(0, Math.Min(listSecurites.Count - visibleBegin, visibleRowCount)));
        }
        /// <summary>
        /// The special handlers are chosen by the sortField parameter, but the bond handler and
        /// DealNewThree sort by the SortField and SortOrder properties instead of the parameters.
        /// </summary>
        public override async Task<ListSecuritiesAndTotalCount> GetSecurities(int visibleBegin, int visibleRowCount, SortOrder sortOrderType, Field sortField, BlockSortType blockSortType)
        {
            ListSecuritiesAndTotalCount securities = new();
            var args = new SortArgs(visibleBegin, visibleRowCount, sortOrderType, sortField);
            // Exclusion settings travel in the args only for the sh_sz_a block, and
            // RequestRiseLimitSortSecuritesList reads them back from the args.
            if (Block == Blocks.sh_sz_a)
            {
                args.excludeOption = ExcludeOption;
                args.excludeCodes = ExcludeCodes;
                args.excludeBlockIds = ExcludeBlockIds;
                args.ExcludeSecurities = ExcludeSecurities;
            }
            List<Security> secList = null;
            // Each key is a predicate on the sort field, and its value is the request to run when
            // that predicate matches; the lookup below runs the first key in enumeration order
            // whose predicate returns true. The bond entry ignores the args and always fetches the
            // whole block.
            var dicSpecialSortRequest = new Dictionary<Func<Field, bool>, Func<SortArgs, Task<ListSecuritiesAndTotalCount>>>()
            {
                {
                    sf => Block == Blocks.kezhuan_bonds && sf is QuoteField && CalculatorCenter.IsSpecialCalclatorId(sf as QuoteField),
                    async args => await RequestBondsSortSecuritesList()
                },
                {
                    sf => Block == Blocks.kezhuan_bonds && sf is QuoteField && sf.Equals(QuoteFields.ZGIndustry),
                    async args => await RequestZGIndustrySortSecuritesList(args)
                },
                {
                    sf => sf.Equals(QuoteFields.position_increase_daily) || sf.Equals(QuoteFields.futures_price_diff),
                    async args=> await RequestLocalSortSecuritesList(args)
                },
                {
                    sf => sf.Equals(QuoteFields.RiseLimitState)||sf.Equals(QuoteFields.RiseLimitType),
                    async args => await RequestRiseLimitSortSecuritesList(args)
                }
            };
            //先放这里，以后可能不止一个板块用“全部A股”作为内部筛选条件，logic应该不会有这么大变化的，所以放在这还挺合理的
            if (sortField as QuoteField == QuoteFields.LocalSecurities)
            {
                // The lock serialises only the lookup; the returned list is used outside it.
                lock (_lock)
                {
                    secList = InitTransXml.GetSecuritiesByBlockId(Block);
                }
                // Setting the total to the full list length lets the slicing step below cut out
                // the visible window.
                securities.TotalCount = secList.Count;
            }
            else
            {
                // When no predicate matches, the default server sort runs and secList stays null,
                // so its already windowed list skips the slicing step.
                var specialCond = dicSpecialSortRequest.Keys.FirstOrDefault(cond => cond.Invoke(sortField));
                if (specialCond != null)
                {
                    var ret = await dicSpecialSortRequest[specialCond].Invoke(args);
                    secList = ret.ListSecurities;
                    securities.TotalCount = ret.TotalCount;
                }
                else
                {
                    securities = await ProcessDefaultSortingAsync(visibleBegin, visibleRowCount, args, blockSortType);
                }
            }
            if (secList != null)
            {
                // Slicing happens only when the list is non-empty and its length equals the total,
                // meaning the handler returned the whole set. With 5000 entries, a total of 5000,
                // begin 100 and 40 rows, entries 100 to 139 are kept. A handler that returned only
                // a page, with count below total, passes through unchanged. Begin is clamped to
                // the count so GetRange cannot be given an index past the end.
                securities.ListSecurities = secList.Count > 0 && secList.Count == securities.TotalCount ? ListSecuritiesGetRange(secList, Math.Min(visibleBegin, secList.Count), visibleRowCount) : secList;
            }
            // This filter runs after slicing, so in the NewThree modes it can replace the windowed
            // list.
            securities = await ProcessTableFunctionTypeAsync(securities);
            return securities;
        }
        /// <summary>
        /// Only the NewThree_New and NewThree_Add types change the result; any other type returns
        /// the input as is. DealNewThree mutates the object it is given, so its return value is not
        /// needed here.
        /// </summary>
        private async Task<ListSecuritiesAndTotalCount> ProcessTableFunctionTypeAsync(ListSecuritiesAndTotalCount listSecuritiesAndTotalCount)
        {
            if (this.TableFunctionType == TableFunctionType.NewThree_New)
            {
                await DealNewThree("Y", listSecuritiesAndTotalCount);
            }
            else if(this.TableFunctionType == TableFunctionType.NewThree_Add)
            {
                await DealNewThree("D", listSecuritiesAndTotalCount);
            }
            return listSecuritiesAndTotalCount;
        }
        /// <summary>
        /// Collects up to 100 securities in ascending and up to 100 in descending ZRZT order,
        /// merges them, and fetches live ZRZT values for the merged list. Only securities whose
        /// ZRZT string equals sign are kept. An empty sorted reply in either direction leaves the
        /// input untouched. No matches clears the list and sets the total to zero.
        /// </summary>
        private async Task<ListSecuritiesAndTotalCount> DealNewThree(string sign, ListSecuritiesAndTotalCount listSecuritiesAndTotalCount)
        {
            var zrztSortArg = new SortArgs(0, 100, SortOrder.ascending, QuoteFields.ZRZT);
            var resp1AscV2 = await Sdk.NewProtocol.DataCenter.RequestSortedCollectionV2(Block.id, zrztSortArg);
            var replyData = new SortedCollectionReplyData(resp1AscV2, zrztSortArg);
            if (replyData.securities.Count == 0)
            {
                return listSecuritiesAndTotalCount;
            }
            zrztSortArg = new SortArgs(0, 100, SortOrder.descending, QuoteFields.ZRZT);
            var resp2DescV2 = await Sdk.NewProtocol.DataCenter.RequestSortedCollectionV2(Block.id, zrztSortArg);
            var descData = new SortedCollectionReplyData(resp2DescV2, zrztSortArg);
            if (descData.securities.Count == 0)
            {
                return listSecuritiesAndTotalCount;
            }
            replyData.securities.AddRange(descData.securities);
            var rsp_v3 = await Sdk.NewProtocol.DataCenter.RequestRealtimeV2(replyData.securities, new List<QuoteField> { QuoteFields.ZRZT });
            var secsRespreply = new RealtimeReplyData(rsp_v3, new List<QuoteField> { QuoteFields.ZRZT });
            rsp_v3.Reset();
            var newThreeList = new List<Security>();
            foreach (var item in secsRespreply.data)
            {
                // The string comparison is exact, so a value differing only in case or spacing is
                // dropped.
                if (item.Value.TryGetValue(QuoteFields.ZRZT, out var data) && data.ValueAsString() == sign)
                {
                    newThreeList.Add(item.Key);
                }
            }
            if (newThreeList.Count == 0)
            {
                listSecuritiesAndTotalCount.ListSecurities = new List<Security>();
                listSecuritiesAndTotalCount.TotalCount = 0;
                return listSecuritiesAndTotalCount;
            }

            // When SortField is zero, or the sort reports an error, the input object is returned
            // without the filtered list being applied.
            if (newThreeList.Any()&& !SortField.Equals(QuoteFields.zero))
            {
                // Begin 0 and a count equal to the list length sort the whole filtered set, so the
                // result is not windowed.
                var sortArgs = new SortArgs(0, newThreeList.Count, SortOrder, SortField);
                var results = await SortHelper.SecuriteisSortedAsync(newThreeList, sortArgs,true);
                if (results.ErrorCode == SortedError.None)
                {
                    listSecuritiesAndTotalCount.ListSecurities = results.Securities.ToList();
                    listSecuritiesAndTotalCount.TotalCount = results.Securities.Count;
                    return listSecuritiesAndTotalCount;
                }
            }
            return listSecuritiesAndTotalCount;
        }

        /// <summary>
        /// 默认排序处理
        /// </summary>
        /// <param name="visibleBegin"></param>
        /// <param name="visibleRowCount"></param>
        /// <param name="args"></param>
        /// <param name="blockSortType"></param>
        /// <returns></returns>
        private async Task<ListSecuritiesAndTotalCount> ProcessDefaultSortingAsync(int visibleBegin, int visibleRowCount, SortArgs args, BlockSortType blockSortType)
        {
            // The real field decides the widening below and the Iwencai test after the request.
            Field field = TableFieldHelper.GetRealField(args.sort_by);
            // With zero visible rows and an Iwencai or industry field, the request is widened to
            // 200 rows starting up to 100 rows earlier. For example, a visibleBegin of 250 becomes
            // begin 150 with count 200, and a visibleBegin of 30 becomes begin 0.
            if (visibleRowCount == 0)
            {
                if (field is IwencaiField || field.Equals(QuoteFields.industry))
                {
                    visibleBegin = Math.Max(0, visibleBegin - 100);
                    visibleRowCount = 200;
                    args.begin = visibleBegin;
                    args.count = visibleRowCount;
                }
            }
            ListSecuritiesAndTotalCount securities = new();
            SortedResult replyData = await SortHelper.BlockSortedAsync(Block.id, args, blockSortType);
            // Only these two error codes yield an empty result; any other code passes through with
            // whatever securities the reply holds.
            if (replyData.ErrorCode == SortedError.Unknown || replyData.ErrorCode == SortedError.BaseboardFailure)
            {
                return securities;
            }
            securities.ListSecurities = replyData.Securities.ToList();
            securities.TotalCount = replyData.TotalCount;
            // Here industry is tested on args.sort_by, while the widening above tested the mapped
            // field.
            if (field is IwencaiField || args.sort_by.Equals(QuoteFields.industry))
            {
                //获取板块总数量的方案，有些板块由于股票数量过大导致每次切换都请求一次，从而导致卡顿
                int rspTotal = replyData.TotalCount;
                // A second request runs when the reply total is not positive or no total is cached
                // for the block. When a total is cached and the reply total is positive,
                // TryGetValue overwrites rspTotal with the cached value. For example, a reply
                // total of 4800 with 5100 cached reports 5100.
                if (rspTotal <= 0 || !_blockId2SecsMapCache.Value.TryGetValue(Block.id, out rspTotal))
                {
                    // The args object is changed in place, so the follow-up request keeps the same
                    // begin and count but sorts by rise_percentage descending.
                    args.sort_by = QuoteFields.rise_percentage; //rise_percentage requies less time
                    args.order = SortOrder.descending; //降序由于服务器计算更快，好像是这样
                                                       //由于请求返回的板块个数与实际你查询时的entry数量不一样，
                                                       //导致二次请求的时候可能会使用不正确的secs作为基数导致返回0的问题
                                                       //因此采取的方式是请求最大区间的数据，防止这个问题
                    var listReply = await SortHelper.BlockSortedAsync(Block.id, args);
                    // The total is always taken from the second request. If the first reply had
                    // no rows, the second reply replaces it entirely.
                    rspTotal = listReply.TotalCount; //证券的总数可能子啊滚动过程中发生变化，所以每次应该取最新的
                    // An empty first reply is replaced by the follow-up reply, so the rows shown
                    // then come from the rise_percentage order.
                    if (replyData.Securities.Count == 0)
                    {
                        replyData = listReply;//差一正常的data
                        securities.ListSecurities = replyData.Securities.ToList();
                    }
                    // The newest total overwrites any earlier cache entry for this block.
                    _blockId2SecsMapCache.Value[Block.id] = rspTotal;
                }
                replyData.TotalCount = rspTotal;
                securities.TotalCount = replyData.TotalCount;
            }
            return securities;
        }
        /// <summary>
        /// Fetches the whole block with count 0 in latest order, then fetches the SortField value
        /// for each security. It sorts them locally with SpecialCalcFieldcomparer, descending only
        /// when the SortOrder property is descending. The total equals the list length, so
        /// GetSecurities windows the result. Any exception is logged and leaves an empty result.
        /// </summary>
        private async Task<ListSecuritiesAndTotalCount> RequestBondsSortSecuritesList()
        {
            ListSecuritiesAndTotalCount securities = new ListSecuritiesAndTotalCount();

            try
            {
                var args = new SortArgs(0, 0, SortOrder.descending, QuoteFields.latest);
                var getSortedRealtimeDataRsp = new RealtimeReplyData(await Sdk.NewProtocol.DataCenter.RequestSortedCollectionV2(Block.id, args));
                List<Security> seclist = getSortedRealtimeDataRsp.data.Keys.ToList();
                List<QuoteField> qFields = new() { SortField as QuoteField };
                var rsp_v3 = await Sdk.NewProtocol.DataCenter.RequestRealtimeV2(seclist, qFields);
                var secsRespreply = new RealtimeReplyData(rsp_v3, seclist, qFields);
                rsp_v3.Reset();

                var dicSecShowData = secsRespreply.data;
                seclist.Sort(new SpecialCalcFieldcomparer(dicSecShowData, SortOrder == SortOrder.descending, SortField as QuoteField));

                securities.ListSecurities = seclist;
                securities.TotalCount = seclist.Count;
            }
            catch (Exception ex)
            {
                Logger.Warning("特殊计算字段排序失败" + ex);
            }

            return securities;
        }
        /// <summary>
        /// Exclusions, built only for sh_sz_a, combine the explicit codes with codes gathered from
        /// the excluded block ids. A count of 0 fetches the full block by full_code and re-sorts it
        /// on the V3 statistics service. Otherwise the request goes either by market domains, for
        /// blocks that map to markets, or by a cached or freshly fetched code list. A zero total
        /// then falls back to a server rise_percentage sort of the requested window.
        /// </summary>
        public async Task<ListSecuritiesAndTotalCount> RequestRiseLimitSortSecuritesList(SortArgs args)
        {
            ListSecuritiesAndTotalCount securities = new ListSecuritiesAndTotalCount();
            List<string> listExcludeCodes = new List<string>();
            if (Block == Blocks.sh_sz_a)
            {
                if (args.excludeCodes != null)
                {
                    listExcludeCodes.AddRange(args.excludeCodes);
                }             
                var listcodes = await GetFilterListSecuritiesParallel(args.excludeBlockIds);
                listExcludeCodes.AddRange(listcodes);
            }

            List<Security> list = new List<Security>();
            int totalCount = 0;
            if (args.count == 0)
            {
                var _args = new SortArgs(0, 0, args.order, QuoteFields.full_code);//第一次请求全部的数据
                var replyData = await SortHelper.BlockSortedAsync(Block.id, _args);
                if (replyData.ErrorCode == SortedError.Unknown || replyData.ErrorCode == SortedError.BaseboardFailure)
                {
                    return securities;
                }
                list = replyData.Securities.ToList();
            
                (list, totalCount) = await SortSecuritiesByV3ServcerAsync(list, args, listExcludeCodes);
            }
            else
            {
                var markets = GetMarketsBasedOnBlock(Block);
                if (markets != null)
                {
                    // Both V3 requests send market names first and then name-plus-parentheses
                    // strings. Here the parentheses are empty because whole markets are queried,
                    // with no code list.
                    List<string> _strMarkets = markets.Select(market => market.OldIdOrNewMarket).ToList();
                    List<string> doms = markets.Select(market => market.OldIdOrNewMarket + "()").ToList();
                    HxStatsReplyDataV3 rsp = new HxStatsReplyDataV3(await Sdk.NewProtocol.DataCenter.RequestStatssortRealtimeV3(_strMarkets, doms, args, listExcludeCodes));
                    if (rsp != null)
                    {
                        var data = rsp.Data;
                        list = data.Keys.ToList();
                        totalCount = rsp.TotalCount;
                    }
                }
                else
                {
                    // A list fetched on a cache miss is used for this call only; this method does
                    // not store it in DicBlockIdToCacheSecurities.
                    if (!DicBlockIdToCacheSecurities.TryGetValue(Block, out list))//第一次请求全部的数据，统计数据部能取
                    {
                        var _args = new SortArgs(0, 0, args.order, QuoteFields.full_code);
                        var replyData = await SortHelper.BlockSortedAsync(Block.id, _args);
                        if (replyData.ErrorCode == SortedError.Unknown || replyData.ErrorCode == SortedError.BaseboardFailure)
                        {
                            return securities;
                        }
                        list = replyData.Securities.ToList();
                    }
                    (list, totalCount) = await SortSecuritiesByV3ServcerAsync(list, args, listExcludeCodes);
                }

                // The fallback exists only in the non-zero-count branch; the count 0 branch
                // returns whatever total the V3 sort reported, including 0.
                if (totalCount == 0)//排序后没有数据，需要die fault处理
                {
                    var _args = new SortArgs(args.begin, args.count, args.order, QuoteFields.rise_percentage);
                    var replyData = await SortHelper.BlockSortedAsync(Block.id, _args);
                    if (replyData.ErrorCode == SortedError.Unknown || replyData.ErrorCode == SortedError.BaseboardFailure)
                    {
                        return securities;
                    }
                    list = replyData.Securities.ToList();
                    totalCount = replyData.TotalCount;
                }
            }
            securities.ListSecurities = list;
            securities.TotalCount = totalCount;
            return securities;
        }
        /// <summary>
        /// 从最大涨跌幅服务器上用统计数据给code排序
        /// </summary>
        /// <param name="list"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        private async Task<(List<Security>, int)> SortSecuritiesByV3ServcerAsync(List<Security> list, SortArgs args, List<string> listExcludeCodes)
        {
            (List<string> doms, List<string> marketcodes) = GenerateMarketData(list);
            // The returned order is the key order of the reply data, and the total comes from the
            // reply, not from the input list length.
            HxStatsReplyDataV3 rsp = new HxStatsReplyDataV3(await Sdk.NewProtocol.DataCenter.RequestStatssortRealtimeV3(doms, marketcodes, args, listExcludeCodes));
            if (rsp != null)
            {
                var data = rsp.Data;
                list = data.Keys.ToList();
                int totalCount = rsp.TotalCount;
                return (list, totalCount);
            }
            return (list, 0);
        }

        /// <summary>
        /// Groups security codes by market, keeping each market's codes in input order. For
        /// example, codes 1 and 3 in market M1 and code 2 in market M2 give names M1 and M2 with
        /// strings M1(1,3) and M2(2). The input is scanned once per distinct market.
        /// </summary>
        private (List<string> doms, List<string> marketcodes) GenerateMarketData(IEnumerable<Security> securities)
        {
            // 使用HashSet确保市场名的唯一性
            HashSet<string> marketSet = new HashSet<string>();
            List<string> marketcodes = new List<string>();

            foreach (var security in securities)
            {
                marketSet.Add(security.Market.ToString());
            }
            foreach (var _market in marketSet)
            {
                string codesString = string.Join(",", securities.Where(item => item.Market.ToString() == _market).Select(item => item.Code));
                marketcodes.Add(_market + "(" + codesString + ")");
            }
            return (marketSet.ToList(), marketcodes);
        }

        /// <summary>
        /// The map is rebuilt on every call. Blocks not listed return null, which sends
        /// RequestRiseLimitSortSecuritesList to its code-list path.
        /// </summary>
        private List<Market> GetMarketsBasedOnBlock(Block block)
        {
            var blockMarketsMap = new Dictionary<Block, List<Market>>
            {
                {
                    Blocks.sh_sz_a, new List<Market> { Markets.ShanghaiStockA, Markets.ShanghaiRisk, Markets.ShenzhenStockA  }
                },
                {
                    Blocks.sh_sz_bj, new List<Market>
                    {
                        Markets.ShanghaiStockA, Markets.ShanghaiRisk, Markets.ShenzhenStockA, Markets.USTM
                    }
                },
                {
                    Blocks.sh_a, new List<Market>
                    {
                        Markets.ShanghaiStockA, Markets.ShanghaiRisk
                    }
                },
                {
                    Blocks.sz_a, new List<Market>
                    {
                        Markets.ShenzhenStockA
                    }
                }
            };

            // 根据block获取市场列表
            if (!blockMarketsMap.TryGetValue(block, out List<Market> markets))
            {
                // 如果没有找到，返回null
                return null;
            }

            return markets;
        }
        /// <summary>
        /// Fetches the whole block in latest order, maps it through
        /// NewUndirectedGraph.Instance.Query, and has the server sort the mapped list by industry.
        /// It then maps each result back to the first related security that is in the block and not
        /// yet added. The total is the block size, so if some results do not map back, the list is
        /// shorter than the total and GetSecurities does not slice it.
        /// </summary>
        private async Task<ListSecuritiesAndTotalCount> RequestZGIndustrySortSecuritesList(SortArgs args)
        {
            ListSecuritiesAndTotalCount securities = new();

            try
            {
                var getSortedRealtimeDataRsp = new RealtimeReplyData(await Sdk.NewProtocol.DataCenter.RequestSortedCollectionV2(Block.id, new SortArgs(0, 0, SortOrder.descending, QuoteFields.latest)));
                List<Security> seclist = getSortedRealtimeDataRsp.data.Keys.ToList();
                var seclistSort = NewUndirectedGraph.Instance.Query(seclist);
                args.sort_by = QuoteFields.industry;
                // A count of 0 is replaced by the block size so the industry request covers every
                // mapped security.
                if (args.count == 0) args.count = seclist.Count;
                var getSortedSecuritiesDataReply = new SortedCollectionReplyData(await Sdk.NewProtocol.DataCenter.RequestIndustrySortedSecuritiesV2(seclistSort, args), args);

                List<Security> sortedSecList = new();
                foreach (var item in getSortedSecuritiesDataReply.securities)
                {
                    foreach (var item2 in NewUndirectedGraph.Instance.Query(item))
                    {
                        // Both Contains calls scan lists, so this loop grows roughly with the
                        // square of the block size.
                        if (seclist.Contains(item2) && !sortedSecList.Contains(item2))
                        {
                            sortedSecList.Add(item2);
                            break;
                        }
                    }
                }

                securities.ListSecurities = sortedSecList;
                securities.TotalCount = getSortedRealtimeDataRsp.data.Count;
            }
            catch (Exception ex)
            {
                Logger.Warning("特殊计算字段排序失败" + ex);
            }

            return securities;
        }

        /// <summary>
        /// Gets the requested window from the server sorted by the sort field, fetches live values
        /// for it, and re-orders it locally with good_future_compare_data. If every realtime
        /// response is bad, an empty result is returned. The total is set to the resulting list
        /// length, so GetSecurities applies its window to this list as well.
        /// </summary>
        private async Task<ListSecuritiesAndTotalCount> RequestLocalSortSecuritesList(SortArgs sortArgs)
        {
            ListSecuritiesAndTotalCount securities = new();
            try
            {
                var sortedDataRsp = new SortedCollectionReplyData(await Sdk.NewProtocol.DataCenter.RequestSortedCollectionV2(Block.id, sortArgs), sortArgs);
                var sortedSecs = sortedDataRsp.securities;
                if (sortedSecs.Any())
                {
                    var rsp_v3 = await Sdk.NewProtocol.DataCenter.RequestRealtimeV2(sortedSecs, new List<QuoteField> { sortArgs.sort_by as QuoteField });
                    if (rsp_v3.All(rsp => rsp.IsBad))
                    {
                        return securities;
                    }
                    // The wrapping and local ordering run on the thread pool rather than on the
                    // calling context.
                    var sortedSecsWithData = await Task.Run(() =>
                    {
                        var wrapSecData = new RealtimeReplyData(rsp_v3, new List<QuoteField> { sortArgs.sort_by as QuoteField });
                        if (sortArgs.sort_by.Equals(QuoteFields.futures_price_diff) && wrapSecData.data != null && wrapSecData.data.Count > 0)
                        {
                            // These three securities are removed only for futures_price_diff
                            // sorting, before ordering.
                            wrapSecData.data.Remove(Security.FromString("USHI1B0016"));
                            wrapSecData.data.Remove(Security.FromString("USHI1B0905"));
                            wrapSecData.data.Remove(Security.FromString("USZI399300"));
                        }
                        var sortedData = good_future_compare_data.instance.OrderBy(wrapSecData.data, sortArgs);
                        return new SortedCollectionReplyData(sortedData.Securities, sortedData.Total);
                    });
                    securities.ListSecurities = sortedSecsWithData.securities;
                    securities.TotalCount = sortedSecsWithData.securities.Count;
                }
            }
            catch (Exception ex)
            {
                Logger.Warning("本地排序失败" + ex);
            }

            return securities;
        }
    }
}
