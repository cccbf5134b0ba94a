/*
 * Answers trading-calendar questions per security: auction-time and trade-time checks, plus the
 * most recent daily-candle dates. Auction sessions are cached in time_zone_market_info_service and
 * fetched from the data center only when no session is stored yet. Trade-time checks are delegated
 * to TimeHelper.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Util;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Weldalio.ContextImpl
{
    class MarketTimeManager : Singleton<MarketTimeManager>, IMarketTimeManager
    {
        public async Task<bool> IsInAutionTime(DateTime date, Weldalio.Core.Security security)
        {
            // The request runs once per security: after SaveData stores the reply, later calls
            // find a session and skip the request. A failed request returns false without storing
            // anything.
            if (string.IsNullOrEmpty(time_zone_market_info_service.instance.GetSession(security)))
            {
                var result = await NewProtocol.DataCenter.RequestTodayTimeInfoV2(security);
                if (result.IsBad)
                {
                    return false;
                }
                time_zone_market_info_service.instance.SaveData(security, result.AsString());
            }
            var msg = time_zone_market_info_service.instance.GetAuctionTimeSpan(security, false);
            // Lifted comparisons against a null msg evaluate to false, so a missing auction span
            // counts as not in auction. Both bounds are inclusive.
            return msg?.start <= date && msg?.stop >= date;
        }

        public async Task<bool> IsInTradeTime(DateTime date, Weldalio.Core.Security security)
        {
            return await TimeHelper.GetIsInTradeTime(date, security);
        }


        /// <summary>
        /// Requests count daily candles ending at date, sent as a yyyyMMdd integer, and keeps up to
        /// count parsed dates.
        /// </summary>
        public async Task<List<DateTime>> GetLastTradeDate(DateTime date, Weldalio.Core.Security security, int count)
        {
            var result = new List<DateTime>();
            if (int.TryParse(date.ToString("yyyyMMdd"), out int end_time))
            {
                var request = await NewProtocol.DataCenter.RequestCandleV2(
                    security,
                    (uint)Weldalio.Core.Periods.day.Id(),
                    count,
                    end_time,
                    new List<Weldalio.Core.QuoteField>() { QuoteFields.close },
                    string.Empty,
                    string.Empty);
                var response = new Weldalio.Core.CandleReplyDataV2(request, Weldalio.Core.Periods.day);
                if (response?.data == null)
                {
                    // Null signals missing candle data and differs from the empty list returned
                    // when the date does not parse as an integer.
                    return null;
                }
                // Walks from newest to oldest and inserts at the front, so the list ends up in
                // ascending order. Entries whose date does not parse as yyyyMMdd are skipped and
                // do not count toward the limit.
                for (int i = response.data.Count - 1; i >= 0 && result.Count < count; i--)
                {
                    var t = response.data[i][QuoteFields.date_time];
                    if (DateTime.TryParseExact(t.ToString(), "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime d))
                        result.Insert(0, d);
                }
            }
            return result;
        }
    }
}
