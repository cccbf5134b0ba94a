using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Snapshots
{
    abstract partial class BaseTickDispatcher
    {
        /// <summary>
        /// The V1 trade-history request of one session kind (pre-market, post-market), which each
        /// dispatcher gives with its own period.
        /// </summary>
        protected abstract Task<DataResponseV1> RequestTradeHistoryV1(DataCenter dataCenter, Security security, IEnumerable<QuoteField> fieldIDs, long beginTime, long endTime, int userDefined);

        /// <summary>
        /// The ticks GetDataAsync asks for: the dispatcher's trade-history request, its trade date as
        /// the request's user value.
        /// </summary>
        protected Task<DataResponseV1> RequestTradeTickDataAsync(DataCenter dataCenter, Security security, IEnumerable<QuoteField> fields, long beginTime, int endTime, int tradeDate) =>
            RequestTradeHistoryV1(dataCenter, security, fields, beginTime, endTime, tradeDate);
    }
}
