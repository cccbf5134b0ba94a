/*
 * Decides whether a realtime deal becomes a trade point and which time stamps it.
 */
using System;

namespace Weldalio.Sdk.Trade
{
    internal static class RealtimeTradePointFilter
    {
        /// <summary>
        /// Requires order status 2 or 3, a positive price and amount, and a deal time that is set.
        /// </summary>
        public static bool ShouldCreateTradePoint(int orderStatus, double dealPrice, double dealAmount, DateTime dealTime)
        {
            return (orderStatus == 2 || orderStatus == 3)
                && dealPrice > 0
                && dealAmount > 0
                && dealTime != DateTime.MinValue;
        }
    }

    internal static class RealtimeTradePointTimeResolver
    {
        public static DateTime Resolve(DateTime dealTime, DateTime orderTime)
        {
            // default equals DateTime.MinValue, so this falls back to the order time exactly when
            // the filter would reject the deal time.
            return dealTime != default ? dealTime : orderTime;
        }
    }
}
