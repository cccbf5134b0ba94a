/*
 * Builds industry trees from SDK data. Root industries come from sorting the hy_index_bk block
 * through SortHelper. Sub-industries and sorted member securities come from NewProtocol.DataCenter
 * requests. Root fetches log a trace ID on timeout and return an empty list on any failure. Every
 * Industry created here has ChildIsIndustry false, so GetIndustryChildCount takes the
 * realtime-count path unless a caller sets the flag.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Sdk;
using Weldalio.Sdk.Datas;
using WeldalioCore = Weldalio.Core;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Context
{
    public class IndustryManager : IIndustryManager
    {
        public async Task<IReadOnlyCollection<IIndustry>> GetAllRootIndustries()
        {
            // The root list is sorted by rise_percentage, descending.
            WeldalioCore.SortArgs sortArgs =  new WeldalioCore.SortArgs(0, 0, WeldalioCore.SortOrder.Descending, WeldalioCore.QuoteFields.rise_percentage);
            SortedResult hy_index_bk_sorted = await SortHelper.BlockSortedAsync(WeldalioCore.Blocks.hy_index_bk.id, sortArgs);
            // A timeout is recorded through TraceIDControl before returning empty. Plain errors
            // and bad results return empty without a trace.
            if (hy_index_bk_sorted.ErrorCode == SortedError.TimeOut)
            {
                TraceIDControl.Instance.AddTraceID("BlockSortedTimeOut",
                     10000538,
                     "板块请求超时",
                     "1011", TraceIDControl.Instance.GetV2Ip());
                return new List<IIndustry>();
            }
            if (hy_index_bk_sorted.ErrorCode == SortedError.Error || hy_index_bk_sorted.IsBad())
            {
                return new List<IIndustry>();
            }
            // Root industries are created with no parent and with ChildIsIndustry left at false.
            return hy_index_bk_sorted.Securities.Select(security => new Industry { Security = security }).ToList();           
        }

        public async Task<IReadOnlyCollection<IIndustry>> GetSubIndustries(IIndustry industry)
        {
            // This has no timeout or error check, so a failure here surfaces from the request or
            // from DetailIndustryReplyData.
            var ret = await NewProtocol.DataCenter.RequestDetailsIndustry(industry.Security);
            return new WeldalioCore.DetailIndustryReplyData(ret).Securities.Select(security => new Industry { Security = security, ParentIndustry = industry, ChildIsIndustry = false }).ToList();
        }
        /// <summary>
        /// This explicit interface version repeats GetAllRootIndustries but builds the sort
        /// arguments from the caller's begin, count, order and field.
        /// </summary>
        async Task<IReadOnlyList<IIndustry>> IIndustryManager.GetRootIndustriesSortedByField(ISortArgs sortArgs)
        {
            WeldalioCore.SortArgs args = new WeldalioCore.SortArgs(sortArgs.Begin,sortArgs.Count,sortArgs.Order,sortArgs.QuoteField);
            SortedResult hy_index_bk_sorted = await SortHelper.BlockSortedAsync(WeldalioCore.Blocks.hy_index_bk.id, args);
            if (hy_index_bk_sorted.ErrorCode == SortedError.TimeOut)
            {
                TraceIDControl.Instance.AddTraceID("BlockSortedTimeOut",
                     10000538,
                     "板块请求超时",
                     "1011", TraceIDControl.Instance.GetV2Ip());
                return new List<IIndustry>();
            }
            if (hy_index_bk_sorted.ErrorCode == SortedError.Error || hy_index_bk_sorted.IsBad())
            {
                return new List<IIndustry>();
            }
            return hy_index_bk_sorted.Securities.Select(security => new Industry { Security = security }).ToList();
        }
        public async Task<IReadOnlyList<Security>> GetSecuritiesSortByField(IIndustry industry,ISortArgs sortArgs)
        {
            // Sorting and paging are handed to the data center. This method only unwraps the
            // securities from the reply.
            var ret = await NewProtocol.DataCenter.RequestRelatedSecuritiesV2(industry.Security, sortArgs.Begin, sortArgs.Count, sortArgs.QuoteField, sortArgs.Order);
            return new WeldalioCore.SortedCollectionReplyData(ret).securities;
        }
        public async Task<int> GetIndustryChildCount(IIndustry industry)
        {
            // Industry-typed children are counted by fetching them all. Otherwise a single
            // realtime stock-count field is requested.
            if (industry.ChildIsIndustry)
            {
                return (await GetSubIndustries(industry)).Count;
            }
            else
            {
                var sec_list = new List<Security> { industry.Security};
                var stats = new List<WeldalioCore.QuoteField> { WeldalioCore.QuoteFields.total_stock_count_in_current_kind };
                var rawValue = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(sec_list, stats);
                var cache_value = new WeldalioCore.RealtimeReplyDataWithCache(rawValue,stats);
                // Each step must succeed: the security must have a row, the row must not be bad,
                // the field must be present, and its value must not be bad. If any step fails, the
                // count is 0.
                if (cache_value.Data.TryGetValue(industry.Security, out var value) && !value.IsBad() && value.TryGetValue(WeldalioCore.QuoteFields.total_stock_count_in_current_kind, out var count_obj) && !count_obj.IsBad())
                {
                    return (int)count_obj;
                }
                else
                {
                    return 0;
                }
            }
        }
    }
}
