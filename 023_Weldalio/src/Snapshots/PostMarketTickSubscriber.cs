/*
 * Post-market tick dispatcher that reuses TickQuoteDispatcher with SingleTickPostMarketRequest and
 * only sets its owner id to PostMarketTick.
 */
using App.Dispatchers;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using KlineRequests;

namespace Snapshots
{
    /// <summary>
    /// 盘后逐笔推送逻辑
    /// </summary>
    class PostMarketTickSubscriber : TickQuoteDispatcher<SingleTickPostMarketRequest>
    {
        #region 构造方法
        public PostMarketTickSubscriber()
        {
            OwenerUId = ApiGuids.PostMarketTick;
        }
        #endregion
    }
}
