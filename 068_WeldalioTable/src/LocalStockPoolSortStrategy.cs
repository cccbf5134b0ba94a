/*
 * Sorts and pages a list of securities for a stock-pool table and returns one page plus a total
 * count. GetSecuritiesAsync picks one of three paths by sort field: limit-up fields in V3Fields go
 * to a realtime remote sort built by GetLimitUpSortSecurity; local fields are sorted in memory
 * from the business object's StockPoolData, typed through CodeFieldDic; every other field goes to
 * the request service's general sort. Any exception is logged as a warning and the result built so
 * far is returned.
 */
using Weldalio.Core;
using Weldalio.Context;
using Weldalio.DataModel.Business;
using System.Linq;
using Weldalio.Core.DataModel;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;

namespace Weldalio.Table
{
    internal class LocalStockPoolSortStrategy
    {
        public static Dictionary<Field, string> CodeFieldDic { get; set; } = new Dictionary<Field, string>
        {
            { Weldalio.DataModel.Business.StockPoolSortFields.ListCode_Type, "CodeString" },
            { Weldalio.DataModel.Business.StockPoolSortFields.ListCode_Price, "CodeDouble" },
            { Weldalio.DataModel.Business.StockPoolSortFields.ListCode_Volume ,"CodeDouble" },
            { Weldalio.DataModel.Business.StockPoolSortFields.ListCode_SealTime, "CodeDataTimeyyyyMMdd" },
            { Weldalio.DataModel.Business.StockPoolSortFields.ListCode_SealTimeAtMinute, "CodeDataTimeyyyyMMddmm" },
            { Weldalio.DataModel.Business.StockPoolSortFields.ListCode_TotalRiseCount, "CodeString" },
            { Weldalio.DataModel.Business.StockPoolSortFields.ListCode_TotalRiseDay, "CodeDouble" },
            { Weldalio.DataModel.Business.StockPoolSortFields.ListCode_HighestPrice, "CodeString" },
            { Weldalio.DataModel.Business.StockPoolSortFields.ListCode_AverageReturnOfHistoryLimitUp, "CodeDouble" },
            { Weldalio.DataModel.Business.StockPoolSortFields.ListCode_MaxStayUpDay, "CodeDouble" },
            { Weldalio.DataModel.Business.StockPoolSortFields.ListCode_OpenCount, "CodeString" },
            { Weldalio.DataModel.Business.StockPoolSortFields.ListCode_MaxUpAndDownCount, "CodeDouble" },
            { Weldalio.DataModel.Business.StockPoolSortFields.ListCode_OpenDay, "CodeDouble" },
            { Weldalio.DataModel.Business.StockPoolSortFields.ListCode_PrevLatestKBoardHistoryNum, "CodeString" }
        };
        /// <summary>
        /// Sort fields that skip local sorting and take the realtime remote sort path.
        /// </summary>
        private HashSet<QuoteField> V3Fields = new HashSet<QuoteField>()
        {
            Weldalio.Core.QuoteFields.RiseLimitState,
            Weldalio.Core.QuoteFields.RiseLimitType,
            Weldalio.Core.QuoteFields.SCZTTIME,
            Weldalio.Core.QuoteFields.ZZZTTIME
        };
        public async Task<ListSecuritiesAndTotalCount> GetSecuritiesAsync(TableBusinessBase bussiness,List<Security> listSecurities,Block block, ISecuritySortArg sortArgs, IRequestService requestService)
        {
            ListSecuritiesAndTotalCount securities = new ListSecuritiesAndTotalCount();
            try
            {
                if (V3Fields.Contains(sortArgs.Field))
                {
                    var stocks = await GetLimitUpSortSecurity(listSecurities, sortArgs, requestService);
                    // An empty remote result leaves the returned object untouched, so neither
                    // TotalCount nor ListSecurities is assigned.
                    if (stocks.Count > 0)
                    {
                        // The total is the caller's list size, not the number of keys returned.
                        securities.TotalCount = listSecurities.Count;
                        securities.ListSecurities = SecuritySortRange.ListSecuritiesGetRange(stocks.Keys.ToList(), sortArgs.Begin, sortArgs.Count);
                    }
                    return securities;
                }
                // 前端处理
                var stockDic = bussiness.StockPoolData?.data;
                // Stays null unless the local branch runs, which also skips the append loop below.
                Dictionary<Security, Dictionary<Field, object>> NoEffectiveSecurity = null;
                if (sortArgs.Field.IsBelongsToLocal() && stockDic != null)
                {
                    // 处理空值
                    NoEffectiveSecurity = stockDic.Where(q => q.Value[sortArgs.Field]?.ToString() == "--").ToDictionary(q => q.Key, o => o.Value);
                    // Entries whose value reads "--" are split off so the converters below never
                    // see them. A pool entry without the sort field makes the dictionary indexer
                    // throw.
                    var security = stockDic.Where(q => NoEffectiveSecurity.Keys.Contains(q.Key) == false).ToDictionary(q => q.Key, o => o.Value);

                    // Any order other than Descending sorts ascending.
                    if (sortArgs.Order != SortOrder.Descending)
                    {
                        // Values are compared as objects; if they are strings the comparison is
                        // textual, so "10" sorts before "9".
                        if (CodeFieldDic[sortArgs.Field] == "CodeString")
                        {
                            listSecurities = security.OrderBy(q => q.Value[sortArgs.Field]).ToDictionary(q => q.Key, o => o.Value).Keys.ToList();
                        }
                        else if (CodeFieldDic[sortArgs.Field] == "CodeDouble")
                        {
                            listSecurities = security.OrderBy(q => Convert.ToDouble(q.Value[sortArgs.Field])).ToDictionary(q => q.Key, o => o.Value).Keys.ToList();
                        }
                        else if (CodeFieldDic[sortArgs.Field] == "CodeDataTimeyyyyMMdd")
                        {
                            listSecurities = security.OrderBy(q => DateTime.ParseExact(q.Value[sortArgs.Field].ToString(), "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture)).ToDictionary(q => q.Key, o => o.Value).Keys.ToList();
                        }
                        else if (CodeFieldDic[sortArgs.Field] == "CodeDataTimeyyyyMMddmm")
                        {
                            // Despite the tag name, values must be in dash-separated form with
                            // time to the second.
                            listSecurities = security.OrderBy(q => DateTime.ParseExact(q.Value[sortArgs.Field].ToString(), "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture)).ToDictionary(q => q.Key, o => o.Value).Keys.ToList();
                        }
                    }
                    else {
                        if (CodeFieldDic[sortArgs.Field] == "CodeString")
                        {
                            listSecurities = security.OrderByDescending(q => q.Value[sortArgs.Field]).ToDictionary(q => q.Key, o => o.Value).Keys.ToList();
                        }
                        else if (CodeFieldDic[sortArgs.Field] == "CodeDouble")
                        {
                            listSecurities = security.OrderByDescending(q => Convert.ToDouble(q.Value[sortArgs.Field])).ToDictionary(q => q.Key, o => o.Value).Keys.ToList();
                        }
                        else if (CodeFieldDic[sortArgs.Field] == "CodeDataTimeyyyyMMdd")
                        {
                            listSecurities = security.OrderByDescending(q => DateTime.ParseExact(q.Value[sortArgs.Field].ToString(), "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture)).ToDictionary(q => q.Key, o => o.Value).Keys.ToList();
                        }
                        else if (CodeFieldDic[sortArgs.Field] == "CodeDataTimeyyyyMMddmm")
                        {
                            listSecurities = security.OrderByDescending(q => DateTime.ParseExact(q.Value[sortArgs.Field].ToString(), "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture)).ToDictionary(q => q.Key, o => o.Value).Keys.ToList();
                        }
                    }
                }
                // The "--" entries are appended after sorting, so they come last in both ascending
                // and descending order. They keep the pool dictionary's enumeration order.
                if (NoEffectiveSecurity != null)
                {
                    foreach (var item in NoEffectiveSecurity.Keys)
                    {
                        // Duplicates are detected by string form rather than reference, so an
                        // equal security already in the list is not added twice.
                        if (!listSecurities.Any(q => q.ToString() == item.ToString()))
                        {
                            listSecurities.Add(item);
                        }
                    }
                }

                // Local fields and QuoteFields.zero are paged here with no remote call; for zero
                // the incoming list is used in its original order.
                if (sortArgs.Field.IsBelongsToLocal() || sortArgs.Field.Equals(QuoteFields.zero))
                {
                    // Begin is clamped into the list. With 10 items, Begin 15 gives start 9, so
                    // the last item is returned instead of an empty page; with 0 items start is 0.
                    int start = Math.Max(0, Math.Min(sortArgs.Begin, listSecurities.Count - 1));
                    // With 10 items, start 8 and Count 5 gives count 2; it never goes below zero.
                    int count = Math.Max(0, Math.Min(listSecurities.Count - start, sortArgs.Count));
                    securities.ListSecurities = SecuritySortRange.ListSecuritiesGetRange(listSecurities, start, count);
                    securities.TotalCount = listSecurities.Count;
                    return securities;
                }

                // The remote sort receives listSecurities as it stands at this point.
                var result = await requestService.RequestInterface.SecuriteisSortedAsync(listSecurities, sortArgs, false);
                // A non-positive total, or an IwencaiField or industry sort, falls back to the
                // size of the list that was sent.
                if (result.TotalCount <= 0 ||
                    sortArgs.Field is IwencaiField || sortArgs.Field.Equals(QuoteFields.industry))
                {
                    result.TotalCount = listSecurities.Count;
                }
                // Only the count is clamped here. With 20 results, Begin 15 and Count 10, it
                // requests 5 items.
                securities.ListSecurities = SecuritySortRange.ListSecuritiesGetRange(result.Securities.ToList(),
                    sortArgs.Begin,
                    Math.Max(0, Math.Min(result.Securities.Count - sortArgs.Begin, sortArgs.Count)));

                securities.TotalCount = result.TotalCount;
            }
            catch (Exception e)
            {
                // Logs the full exception. The method then returns whatever was assigned before
                // the failure, which may be nothing.
                TableServiceProvider.Instance.WeldalioContext.GetInterface<ILogger>().Warning($"本地stockpool排序失败{e.ToString()}");
            }
            return securities;
            
        }

        private async Task<IDictionary<Security, Dictionary<Field, object>>> GetLimitUpSortSecurity(List<Security> securities, ISecuritySortArg sortArgs, IRequestService requestService)
        {
            // markets collects each distinct market once, as text.
            List<string> markets = new List<string>();
            List<string> marketCodes = new List<string>();
            // Market order follows first appearance in the input list.
            foreach (var securitiesInfo in securities)
            {
                if (!markets.Contains(securitiesInfo.Market.ToString()))
                {
                    markets.Add(string.Format("{0}", securitiesInfo.Market));
                }
            }
            foreach (var market in markets)
            {
                // Codes are joined with a trailing comma: two codes C1 and C2 in market M become
                // "M(C1,C2,)".
                string codes = "";
                foreach (var securitiesInfo in securities)
                {
                    if (securitiesInfo.Market.ToString().Equals(market))
                    {
                        codes += string.Format("{0},", securitiesInfo.Code);
                    }
                }
                marketCodes.Add(market + "(" + codes + ")");
            }
            // Begin and Count are zero in this request; the caller pages the result itself using
            // the original sortArgs. Exclusions are copied over so the service can apply them.
            var fullSortArgs = new SortArgs(0, 0, sortArgs.Order, sortArgs.Field) {
                ExcludeBlock = sortArgs.ExcludeBlock,
                ExcludeCodes = sortArgs.ExcludeCodes
            };
            var stocks = (await requestService.RequestInterface.RequestStatssortRealtimeV3(markets, marketCodes, fullSortArgs));
            // Only the first tuple item is used; its keys, in the order the service returned them,
            // become the sorted list.
            return stocks.Item1;
        }
    }
}
