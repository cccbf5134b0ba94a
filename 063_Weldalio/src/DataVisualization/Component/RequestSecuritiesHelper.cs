/*
 * Chooses the securities a grid page shows from the grid's local list. It returns either a plain
 * slice of that list or, for sort fields the local path cannot handle, a sorted page fetched
 * through BlockSecurityRequestManager. A sorted reply also sets the grid's scrollbar maximum to
 * the reply's total. Timeouts, empty replies and an empty local list all give an empty list rather
 * than null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.BusinessModule;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Util;

namespace Weldalio.DataVisualization.Component
{
    internal static class RequestSecuritiesHelper
    {
        internal static async Task<List<Security>> SetDisplaySecuritiesFromLocalAsync(ISecurityGrid securityGrid, IPaintGridOuterDataProvider dataProvider, SortArgs gridSortArgs)
        {
            if (securityGrid.LocalSecurities != null && securityGrid.LocalSecurities.Count > 0)
            {
                //because the Choose/Industry sortable column is not supported by the atom server so fetch all the local securities.
                if (((ISecurityGridViewInterface)securityGrid).ColumnSortable && dataProvider.SortField.FieldID > 0 && !dataProvider.LocalSortFields.Contains(dataProvider.SortField))
                {
                    SortedSecurityReply replyData = await BlockSecurityRequestManager.GetSortLocalSecurities(securityGrid.LocalSecurities, gridSortArgs);
                    // A timed-out request gives an empty page and leaves the scrollbar unchanged.
                    if (replyData.isTimeOut)
                    {
                        return new List<Security>();
                    }
                    return HandleSortedCollectionReplayData(securityGrid, replyData);
                }
                return GetSafeRange(securityGrid.LocalSecurities, gridSortArgs.begin, gridSortArgs.count);
            }
            LogHelper.Quote.LogWarn("Show Local Securities error, count is zero!");
            return new List<Security>();
        }

        private static List<Security> GetSafeRange(List<Security> source, int begin, int count)
        {
            if (source == null || source.Count == 0)
            {
                return new List<Security>();
            }
            // Clamps begin into 0..Count and count to what remains, so GetRange never throws. With
            // 10 items, begin 8 and count 5 give items 8 and 9; begin 15 gives an empty list; a
            // negative begin or count is treated as 0.
            int startIndex = System.Math.Max(0, System.Math.Min(begin, source.Count));
            int safeCount = System.Math.Max(0, System.Math.Min(source.Count - startIndex, count));
            return source.GetRange(startIndex, safeCount);
        }
        
        internal static List<Security> HandleSortedCollectionReplayData(ISecurityGrid securityGrid, SortedSecurityReply replyData)
        {
            // The scrollbar maximum comes from the reply's total rather than the page size, so the
            // scroll range matches the whole sorted result. A zero total or a null list leaves the
            // scrollbar untouched.
            if (replyData.total > 0 && replyData.securities != null)
            {
                ((ISecurityGridScrollBar)securityGrid).SetScrollbarMaxValue(replyData.total, false);
                return replyData.securities;
            }
            return new List<Security>();
        }
    }
}
