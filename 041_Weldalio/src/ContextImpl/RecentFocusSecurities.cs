/*
 * Builds two short lists from one block's sorted collection in the data center: today's top
 * risers, and recent leaders by turnover. Each request is wrapped in SortedCollectionReplyData and
 * filtered through remove_addition before it is counted. GetRecentFocus then sends its top 20 back
 * to the data center, sorted by ZHANGDIFU_5D. Any shortfall or null reply yields an empty list.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Util;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core.Protocols;

namespace Weldalio.ContextImpl
{
    /// <summary>
    /// 最近热点
    /// </summary>
    class RecentFocusSecurities : Singleton<RecentFocusSecurities>, IRecentFocusSecurities
    {
        /// <summary>
        /// Securities dropped from both results; matches rely on Security equality as used by
        /// List.IndexOf.
        /// </summary>
        List<Core.Security> removed_list = new List<Core.Security> {
            new Core.Security("URFI", "885338"),
            new Core.Security("URFI", "885520"),
            new Core.Security("URFI", "885391")
        };

        /// <summary>
        /// 获取当日热点
        /// </summary>
        /// <returns></returns>
        public async Task<IReadOnlyList<Weldalio.Core.Security>> GetTodayFocus()
        {
            var sortArgs = new SortArgs(0, 0, SortOrder.Descending, QuoteFields.rise_percentage);
            var response = await DataCenterExtension.RequestSortedCollectionV2(NewProtocol.DataCenter, Blocks.jalsavan_hs_bk_gn.id, sortArgs);
            var data = new SortedCollectionReplyData(response, sortArgs);

            var securities = data.securities;
            if (securities != null)
            {
                // Filtering runs before counting, so removed entries never take one of the nine
                // slots.
                securities.RemoveAll(remove_addition);
                // With fewer than nine survivors the method falls through to an empty list, not a
                // partial one.
                if (securities.Count >= 9)
                    return securities.GetRange(0, 9);
            }
            return new List<Core.Security>();
        }

        /// <summary>
        /// True when the code text starts with "882" or the security is in removed_list; IndexOf ==
        /// 0 is a prefix test, so a code with 882 elsewhere is kept.
        /// </summary>
        bool remove_addition(Weldalio.Core.Security code)
        {
            return code.Code.ToString().IndexOf("882") == 0 || removed_list.IndexOf(code) >= 0;
        }

        /// <summary>
        /// 获取最近热点
        /// </summary>
        /// <returns></returns>
        public async Task<IReadOnlyList<Weldalio.Core.Security>> GetRecentFocus()
        {
            var sortArgs = new SortArgs(0, 0, SortOrder.Descending, QuoteFields.transaction_amount);
            var response = await DataCenterExtension.RequestSortedCollectionV2(NewProtocol.DataCenter, Blocks.jalsavan_hs_bk_gn.id, sortArgs);
            var data = new SortedCollectionReplyData(response, sortArgs);

            var securities = data.securities;
            if (securities != null)
            {
                securities.RemoveAll(remove_addition);
                // Needs at least 20 sectors after filtering; otherwise the result is empty.
                if (securities.Count >= 20)
                {
                    securities = securities.GetRange(0, 20);
                    // The second request sorts only these 20 securities, descending by
                    // ZHANGDIFU_5D, and its reply is returned without further filtering.
                    var today_sort_args = new SortArgs(0, 9, SortOrder.Descending, QuoteFields.ZHANGDIFU_5D);

                    var recent_response = await DataCenterExtension.RequestSortedSecuritiesV2(NewProtocol.DataCenter, securities, today_sort_args);
                    var recent_data = new SortedCollectionReplyData(recent_response, today_sort_args);

                    return recent_data.securities;
                }
            }

            return new List<Weldalio.Core.Security>();
        }
    }
}
