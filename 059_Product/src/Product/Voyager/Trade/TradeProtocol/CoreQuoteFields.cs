using Weldalio.Core.Protocols;

namespace Product.Voyager.Trade.TradeProtocol
{
    /// <summary>
    /// Field numbers of the V1 wire that the trade handlers treat apart.
    /// </summary>
    internal enum CoreQuoteFields : uint
    {
        /// <summary>
        /// The quote time (SM_HQ_TIME): for a trend request (period 8192) it carries the times of the
        /// trend's points, beside the prices that the latest price carries.
        /// </summary>
        snum = HdV1Const.SM_HQ_TIME,
    }
}
