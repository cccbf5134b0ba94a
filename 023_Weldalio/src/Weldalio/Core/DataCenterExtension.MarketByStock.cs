/*
 * Builds V3 data requests for market-by-stock queries. Each method defaults the trading day to
 * now, then joins a session key, a callback string and a query-prefixed parameter string into a
 * sign, and sends it through the data center.
 */
using System;
using System.Threading.Tasks;
using App.Text;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    public static partial class DataCenterExtension
    {
        public static async Task<DataResponseV3> GetMarketbyStockAsync(this DataCenter dataCenter, string query, string methodName, DateTime? tradingDay = null)
        {
            // For a DateTime? the default is null, so leaving out tradingDay means the current
            // local time is used.
            if (tradingDay == default)
                tradingDay = DateTime.Now;
            string sessionKey = StringTable.CachedString1083();
            var callback = StringTable.CachedString1161();
            var @params = StringTable.CachedString1160() + query;
            string sign = JoinWithSeparator(new[] { sessionKey, callback, @params });
            // The same sign is passed both as the request key and into the statistic record built
            // for this request.
            var ret = await dataCenter.RequestDataV3Async(sign, GetDefaultHqStatisticRec(sign, methodName, tradingDay, StringTable.Text64()));
            return ret;
        }
        /// <summary>
        /// Follows the same steps as GetMarketbyStockAsync, but uses a different callback string,
        /// so the joined sign is different.
        /// </summary>
        public static async Task<DataResponseV3> GetTBT5MMarketbyStockAsyn(this DataCenter dataCenter, string query, string methodName, DateTime? tradingDay = null)
        {
            if (tradingDay == default)
                tradingDay = DateTime.Now;
            string sessionKey = StringTable.CachedString1083();
            var callback = StringTable.CachedString1159();
            var @params = StringTable.CachedString1160() + query;
            string sign = JoinWithSeparator(new[] { sessionKey, callback, @params });
            var ret = await dataCenter.RequestDataV3Async(sign, GetDefaultHqStatisticRec(sign, methodName, tradingDay, StringTable.Text64()));
            return ret;
        }

        /// <summary>
        /// Unset is declared first, so it is the value of default(DataSourceKind).
        /// </summary>
        private enum DataSourceKind
        {
            Unset,
            Primary,
            Secondary
        }
    }
}
