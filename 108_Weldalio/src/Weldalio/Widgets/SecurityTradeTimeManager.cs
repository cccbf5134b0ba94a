using System;
using Weldalio.Core;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The trade sessions of a security from the session string that time_zone_market_info_service
    /// holds for it (comma-separated yyyyMMddHHmm start/stop times), moved into the zone the chart
    /// shows.
    /// </summary>
    public static class SecurityTradeTimeManager
    {
        /// <summary>
        /// False, with an empty collection, when the string holds no whole session or a time that
        /// is not in that form.
        /// </summary>
        public static bool TrySetTradeTime(Security security, string session, ConvertTimeArg convertArg, out TradeTimeSpanCollection tradeTime)
        {
            tradeTime = new TradeTimeSpanCollection();
            if (string.IsNullOrEmpty(session))
            {
                return false;
            }
            try
            {
                tradeTime = TradeTimeSpanCollectionHelper.GetTradeTime(security.Market, session, convertArg);
            }
            catch (FormatException)
            {
                return false;
            }
            return tradeTime.Count > 0;
        }
    }
}
