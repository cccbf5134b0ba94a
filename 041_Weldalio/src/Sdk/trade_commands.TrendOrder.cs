namespace Weldalio.Sdk
{
    /// <summary>
    /// The order at a price the trend chart gives (063's bid/ask order-line menu items and the trend
    /// order line): sent to the order window as the quote-level orders are.
    /// </summary>
    public partial class trade_commands
    {
        /// <summary>
        /// A buy (XD_MAIRU) or sell (XD_MAICHU) of the security at the chart's price, as "&lt;price&gt;"
        /// (the form <see cref="DoPKXiadan"/> sends); an unreadable price is sent as none, and the order
        /// window asks for it.
        /// </summary>
        public void DoTrendOrder(Weldalio.Core.Security security, OrderDirection direction, string price)
        {
            DoPriceLineXiadan(direction == OrderDirection.Bid ? "XD_MAIRU" : "XD_MAICHU", security, price);
        }
    }
}
