using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Snapshots
{
    /// <summary>
    /// The other half of the trade-day tick dispatcher (TickSliceRequestAdapter.cs): the request it
    /// sends for one security, taking the end time and the count as 121's RequestTradeHistoryV2
    /// does. The pre- and post-market tick requests give it as RequestDataV2, the intraday trade
    /// history as RequestTradeHistoryV2; the plain trade history is sent when neither is given.
    /// </summary>
    abstract partial class BaseTradeDayDispatcher
    {
        private Task<DataResponseV2> RequestTradeHistoryAsync(DataCenter dataCenter, Security security, int endTime, int count, List<QuoteField> fieldIDs)
        {
            return RequestDataV2(dataCenter, security, endTime, count, fieldIDs);
        }

        protected virtual Task<DataResponseV2> RequestDataV2(DataCenter dataCenter, Security security, int beginTime, int endTime, List<QuoteField> fieldIDs)
        {
            return RequestTradeHistoryV2(dataCenter, security, beginTime, endTime, fieldIDs);
        }

        protected virtual Task<DataResponseV2> RequestTradeHistoryV2(DataCenter dataCenter, Security security, int beginTime, int endTime, List<QuoteField> fieldIDs)
        {
            return dataCenter.RequestTradeHistoryV2(security, beginTime, endTime, fieldIDs);
        }
    }
}
