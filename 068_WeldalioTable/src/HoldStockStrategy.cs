/*
 * Sorts the user's position-manager securities for one visible window and reports the total number
 * of holdings. A start row past the end returns an empty result. Otherwise a mark-sort result is
 * used first when MarkSortHelper supplies one. The zero field keeps the holdings order and slices
 * it locally, and other fields are sorted by the server. Any exception is logged as a warning, and
 * whatever was filled so far is returned.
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
    class HoldStockStrategy : ISecuritySortStrategy
    {
        public async Task<ListSecuritiesAndTotalCount> GetSecuritiesAsync(Block block, ISecuritySortArg sortArgs, Security security, TableBusinessBase bussiness, HashSet<Field> requestFields, IRequestService requestService)
        {
            var securities = new ListSecuritiesAndTotalCount();
            try
            {
                var mySecurites = await TableServiceProvider.Instance.SelfStockService.GetPositionManagerSecurities();
                // With 10 holdings and Begin 10 nothing is visible, so the result keeps its
                // default list and a TotalCount of 0.
                if (mySecurites.Count - (sortArgs.Begin) <= 0)
                    return securities;

                var markResult = new ListSecuritiesAndTotalCount();
                // A successful mark sort replaces every later step, and its result is returned as
                // is.
                if (MarkSortHelper.TryGetMarkSortResult(mySecurites, sortArgs, out markResult))
                    return markResult;

                if (sortArgs.Field.Equals(QuoteFields.zero))
                {
                    // The count is clamped to the rows left after Begin. With 25 holdings, Begin
                    // 20 and Count 10, min(25−20, 10) gives rows 20–24.
                    securities.ListSecurities = SecuritySortRange.ListSecuritiesGetRange(mySecurites, sortArgs.Begin, Math.Max(0, Math.Min(mySecurites.Count - (sortArgs.Begin), sortArgs.Count)));
                    securities.TotalCount = mySecurites.Count;
                }
                else
                {
                    if (sortArgs.Field.FieldID.Equals(QuoteFields.position_increase_daily.FieldID))
                    {
                        var ojb = new CommonSortFunction();
                    }
                    else
                    {
                        var replyData = await requestService.RequestInterface.SecuriteisSortedAsync(mySecurites, sortArgs);
                        // The helper compares the holdings count with the reply's total. When it
                        // asks for completion, the whole list is sorted again with full arguments.
                        // Holdings missing from that reply are added back, and the window is then
                        // cut locally from the completed list.
                        if (SortedSecurityCompletionHelper.ShouldComplete(mySecurites.Count, replyData.TotalCount))
                        {
                            var fullReplyData = await requestService.RequestInterface.SecuriteisSortedAsync(mySecurites, SortedSecurityCompletionHelper.CreateFullSortArgs(sortArgs));
                            var completedList = SortedSecurityCompletionHelper.CompleteWithMissingSecurities(fullReplyData.Securities, mySecurites);
                            securities.ListSecurities = SecuritySortRange.ListSecuritiesGetRange(completedList, sortArgs.Begin, sortArgs.Count);
                        }
                        else
                        {
                            securities.ListSecurities = replyData.Securities.ToList();
                        }
                        // The total is the holdings count, not the server's, so securities missing
                        // from the reply still count toward paging.
                        securities.TotalCount = mySecurites.Count;
                    }
                }
            }
            catch (Exception ex)
            {
                var logService = TableServiceProvider.Instance.WeldalioContext.GetInterface<ILogger>();
                logService?.Warning("持仓股排序失败" + ex);
            }
            return securities;
        }
    }
}
