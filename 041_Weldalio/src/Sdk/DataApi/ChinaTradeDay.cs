/*
 * Finds the trading day a given number of days before an end date, using the dates of the shIndex
 * security's daily candles as the calendar. GetTradeDayBefore fills a date list from a candle
 * request sized by request_count, and GetTradeDayBeforeByCache does the lookup. BinarySearch needs
 * the dates in ascending order. A market change clears the list, so the next call requests it
 * again.
 */
using Weldalio.Util;
using Weldalio.Core;
using Jalsavan.Sdk;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Sdk.DataApi
{
    public static class DateTimeExtension
    {
        /// <summary>
        /// Compares calendar dates only against the local DateTime.Today; time of day is ignored.
        /// </summary>
        public static bool IsToday(this DateTime dt)
        {
            DateTime today = DateTime.Today;
            return dt.Year == today.Year && dt.Month == today.Month && dt.Day == today.Day;
        }
    }

    public class ChinaTradeDay: Singleton<ChinaTradeDay>
    {
        private List<DateTime> cache = new List<DateTime>();

        /// <summary>
        /// Because of this subscription, every market change for the life of the instance resets
        /// the cache.
        /// </summary>
        public ChinaTradeDay()
        {
            DataService.MarketChanged += DataService_MarketChanged;
        }

        private void DataService_MarketChanged(object sender, MarketChangedEventArgs e)
        {
            cache.Clear();
        }

        public async Task<DateTime?> GetTradeDayBefore(DateTime endtime, int request_count)
        {
            // A call that asks for more days than are cached requests them again; otherwise the
            // answer comes from the cache.
            if (cache != null && cache.Count > 0 && cache.Count >= request_count)
            {
                return GetTradeDayBeforeByCache(endtime, request_count);
            }

            // Requests request_count daily candles carrying only the close field, with
            // RightStatus.None.
            var result = new CandleReplyDataV2(await DataCenter.Current.RequestCandleV2(shIndex, Periods.day, request_count, "0",
                  new List<QuoteField> { QuoteFields.close }, RightOpt), Periods.day);

            if (!result.data.Any())
            {
                return null;
            }

            var dates = new List<DateTime>();
            foreach (var item in result.data)
            {
                // Rows whose date_time is not yyyyMMdd are skipped, so the cache can hold fewer
                // than request_count days.
                if (DateTime.TryParseExact(item[QuoteFields.date_time].ValueAsString(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var dt))
                {
                    dates.Add(dt);
                }
            }

            // If the candles returned are too few, the cache stays short, and counts that reach
            // past it give null.
            cache = dates;
            return GetTradeDayBeforeByCache(endtime, request_count);
        }

        private DateTime? GetTradeDayBeforeByCache(DateTime endtime, int request_count)
        {
            int index = -1;
            // For today, the answer counts back from the newest cached day. Example: 250 cached
            // days, request_count 20 gives index 230.
            if (endtime.IsToday())
            {
                index = cache.Count - request_count;
            }
            else
            {
                // For a past date, that exact day must be in the cache. Example: the end is at
                // index 100 and request_count is 5, so index is 95, the fifth trading day before
                // it.
                int findindex = cache.BinarySearch(endtime.Date, Comparer<DateTime>.Create((DateTime a, DateTime b) => a.CompareTo(b)));
                if (findindex == -1)
                {
                    return null;
                }

                index = findindex - request_count;
            }

            // Counting back past the oldest cached day gives null rather than the oldest date.
            if (index < 0)
            {
                return null;
            }

            return cache[index];
        }

        private static readonly Security shIndex = new Security("USHI", "1A0001");
        private static readonly RightArgs RightOpt = new RightArgs { Status = RightStatus.None, IsVolumeExclude = false };
    }
}
