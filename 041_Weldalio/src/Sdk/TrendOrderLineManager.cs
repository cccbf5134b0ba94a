using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The trend chart's order lines (the orders placed at a price of the intraday chart through the
    /// order window). Held by no file; written from its callers: 063's bid/ask order-line menu items
    /// ask which securities take such an order.
    /// </summary>
    public class TrendOrderLineManager
    {
        public static TrendOrderLineManager Instanse { get; } = new TrendOrderLineManager();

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
    }
}
