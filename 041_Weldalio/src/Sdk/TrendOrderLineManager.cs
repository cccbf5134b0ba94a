using System.Collections.Concurrent;
using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The trend chart's order lines (the orders placed at a price of the intraday chart through the
    /// order window): the order client's entrust lines
    /// come in (059's CopyHqDataHandler), 063's trend order line draws the shown security's, and the
    /// bid/ask order-line menu items ask which securities take such an order.
    /// </summary>
    public class TrendOrderLineManager
    {
        public static TrendOrderLineManager Instanse { get; } = new TrendOrderLineManager();

        /// <summary>The entrust line of each security, by its code.</summary>
        private readonly ConcurrentDictionary<string, TrendOrderLineData> _orderLines = new ConcurrentDictionary<string, TrendOrderLineData>();

        private TrendOrderLineManager()
        {
        }

        /// <summary>
        /// The order window trades the Shanghai and Shenzhen securities, so only they take an order
        /// from the trend chart.
        /// </summary>
        public bool IsSupportType(Security security)
        {
            return !Security.IsNullOrBad(security) && security.Market.IsOneOfSHSZ();
        }

        /// <summary>An entrust line replaces the security's line; its withdrawal removes it.</summary>
        public void AddTrendEndalriVoData(TrendOrderLineData orderData)
        {
            if (orderData?.Code == null)
                return;
            if (orderData.OrderType == OrderType.WithdrawOrder)
                _orderLines.TryRemove(orderData.Code, out _);
            else
                _orderLines[orderData.Code] = orderData;
        }

        /// <summary>
        /// The order window's delete of its price line (059's CopyHqDataHandler, which passes 0): with 0 no
        /// entrust line is left to draw; another value keeps them as they are.
        /// </summary>
        public void RefreshTradeConditonLine(int count)
        {
            if (count == 0)
                _orderLines.Clear();
        }

        /// <summary>The security's entrust line, or null when it has none.</summary>
        public TrendOrderLineData GetTrendOrderData(Security security)
        {
            if (Security.IsNullOrBad(security))
                return null;
            return _orderLines.TryGetValue(security.Code.ToString(), out var orderData) ? orderData : null;
        }
    }
}
