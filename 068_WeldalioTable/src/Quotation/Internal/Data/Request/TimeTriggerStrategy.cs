/*
 * Decides, for timer-driven refreshes, whether to drop a request or skip it: an empty visible list
 * cancels it, and an unchanged set of visible securities avoids requesting again.
 */
using System.Linq;
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Table.Quotation.Internal.Data.Request
{
    /// <summary>
    /// 定时触发请求策略
    /// </summary>
    internal class TimeTriggerStrategy : IRequestStrategy
    {
        /// <summary>
        /// 是否应该取消请求
        /// </summary>
        /// <param name="media"></param>
        /// <param name="newRequestInfo"></param>
        /// <returns></returns>
        public bool IsCancelRequest(IMediator media, ListSecuritiesAndTotalCount newRequestInfo)
        {
            // 没有可视证券时取消请求
            if (newRequestInfo.ListSecurities == null || newRequestInfo.ListSecurities.Count == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 是否需要请求数据
        /// </summary>
        /// <param name="media"></param>
        /// <param name="newRequestInfo"></param>
        /// <returns></returns>
        public bool IsNeedRequestData(IMediator media, ListSecuritiesAndTotalCount newRequestInfo)
        {
            // 尝试获取可视区证券列表
            List<Security> oldlistSecurities = media.GetListSecurities(string.Empty);
            // Except is a set difference, so order and duplicates are ignored and a new list that
            // is a subset of the old one counts as unchanged; e.g. new {A, B} against old {A, B,
            // C} returns false.
            if (oldlistSecurities != null
                && newRequestInfo.ListSecurities != null)
            {
                // 判断每次定时触发时的证券列表是否有变动
                if (!newRequestInfo.ListSecurities.Except(oldlistSecurities).Any())
                {
                    // 可视证券和当前请求可视证券相同则不再请求
                    return false;
                }
            }
            // Reached when either list is null or a new security appears.
            return true;
        }
    }
}
