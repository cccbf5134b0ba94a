/*
 * Sorts a block's securities on the server through BlockSortedAsync and returns one visible window
 * of the result. For Iwencai and industry fields, a request with a zero row count is widened into
 * a larger window around the requested start. Those same fields also get a trusted total from a
 * second request sorted by rise_percentage. That total is kept in a static per-block cache, so
 * later calls for the same block can reuse it.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Table
{
    class DefaultSortStrategy : ISecuritySortStrategy
    {
        public async Task<ListSecuritiesAndTotalCount> GetSecuritiesAsync(Block block, ISecuritySortArg sortArgs, Security security,
            TableBusinessBase bussiness, HashSet<Field> requestFields, IRequestService requestService)
        {
            var securities = new ListSecuritiesAndTotalCount();
            Field sortField = TableFieldHelper.GetRealField(sortArgs.Field);
            int visibleBegin = sortArgs.Begin;
            int sortCount = sortArgs.Count;
            Field requestField = sortArgs.Field;
            // A zero Count means the caller gave no row count. For these fields the window becomes
            // 200 rows starting 100 rows earlier. Begin 350 gives rows 250–449, and Begin 30
            // clamps to 0.
            if (sortArgs.Count == 0)
            {
                if (((object)sortField is Weldalio.Core.IwencaiField || sortField.Equals((object)QuoteFields.industry)))
                {
                    visibleBegin = Math.Max(0, visibleBegin - 100);
                    sortCount = 200;
                }
            }
            requestField = sortField;
            var replyData = await requestService.RequestInterface.BlockSortedAsync(block.id, new SortArgs(visibleBegin, sortCount, sortArgs.Order, requestField) { ExcludeBlock = sortArgs.ExcludeBlock, ExcludeCodes = sortArgs.ExcludeCodes });
            securities.ListSecurities = replyData.Securities.ToList();
            securities.TotalCount = replyData.TotalCount;

            if (sortField is Weldalio.Core.IwencaiField || sortArgs.Field.Equals(QuoteFields.industry))
            {
                int rspTotal = replyData.TotalCount;
                // A cached total replaces the reply's count only when that count is positive. A
                // zero or negative count, or a missing cache entry, triggers the rise_percentage
                // request for the same window. The out argument always overwrites rspTotal, so the
                // reply's count is never used directly here.
                if (rspTotal <= 0 || !_blockId2SecsMapCache.Value.TryGetValue(block.id, out rspTotal))
                {
                    requestField = QuoteFields.rise_percentage;
                    TableSortedResult tableSortedResult = await requestService.RequestInterface.BlockSortedAsync(block.id, new SortArgs(visibleBegin, sortCount, SortOrder.Descending, requestField) { ExcludeBlock = sortArgs.ExcludeBlock, ExcludeCodes = sortArgs.ExcludeCodes });
                    rspTotal = tableSortedResult.TotalCount;
                    // When the primary sort returned no rows, the rows from the rise_percentage
                    // reply are shown instead of an empty page.
                    if (replyData.Securities.Count <= 0)
                    {
                        replyData = tableSortedResult;
                        securities.ListSecurities = replyData.Securities.ToList();
                    }
                    _blockId2SecsMapCache.Value[block.id] = rspTotal;
                }
                replyData.TotalCount = rspTotal;
                securities.TotalCount = replyData.TotalCount;
            }
            return securities;
        }
        /// <summary>
        /// Shared by every instance and keyed by block id. It holds the total count taken from the
        /// rise_percentage sort. Nothing in this class removes entries.
        /// </summary>
        static Lazy<Dictionary<int, int>> _blockId2SecsMapCache = new Lazy<Dictionary<int, int>>();
    }
}
