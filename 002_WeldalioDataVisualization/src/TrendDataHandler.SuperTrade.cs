using TradeHistoryReplyData = Weldalio.Core.TradeHistoryReplyData;
using TradeHistroyDataItem = Weldalio.Core.TradeHistroyDataItem;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// The super-trade view's day (SuperTradePack): the trend of one day drawn from that day's
    /// trade details (TrendDetailsDataCache), the earlier days of a multi-day view the same way,
    /// and the details pushed for the latest day.
    /// </summary>
    public partial class TrendDataHandler
    {
        /// <summary>
        /// Told of each day's details as they arrive (the day's date as asked, "" for the latest).
        /// </summary>
        public OnDataRelyChanged onMultiDataRelyChanged;

        /// <summary>
        /// The day the super-trade view shows; a reply for another day is an earlier day of a
        /// multi-day view.
        /// </summary>
        public DateTime CurrentDate { get; set; }

        /// <summary>
        /// Requests one day's details ("" for the latest trade day) and hands them to
        /// onMultiDataRelyChanged; a reply for a security no longer shown is dropped.
        /// </summary>
        public async Task RequestTrendDataAsync(Security reqSecurity, string date)
        {
            if (Security.IsNullOrBad(reqSecurity))
            {
                return;
            }
            var day = TrendDetailsDataCache.instance.GetDateTime(reqSecurity, date);
            var details = await TrendDetailsDataCache.instance.RequestData(reqSecurity, day);
            if (reqSecurity != security)
            {
                return;
            }
            onMultiDataRelyChanged?.Invoke(reqSecurity, date, ToCoreReply(details));
        }

        /// <summary>
        /// Requests the shown earlier days of a multi-day view that are not cached yet (or only
        /// the given day); each arrives through onMultiDataRelyChanged. False when none is asked.
        /// </summary>
        public bool RequestMultiTrendDataAsync(Security reqSecurity, string date)
        {
            var dates = !string.IsNullOrEmpty(date)
                ? new List<string> { date }
                : Enumerable.Range(2, Math.Max(0, _multipleTrendCount - 1)).Select(GetMultipleTrendDate).ToList();
            var missing = dates.Where(d => !string.IsNullOrEmpty(d) && !_multipleTrendDataCacheDic.ContainsKey(d)).ToList();
            foreach (var d in missing)
            {
                _ = RequestTrendDataAsync(reqSecurity, d);
            }
            return missing.Count > 0;
        }

        /// <summary>
        /// Caches one day's details as trend rows: the shown day ("" or CurrentDate) becomes the
        /// trend with its previous close as base line; another day goes to the multi-day cache
        /// under its date.
        /// </summary>
        public void CachedMultiData(Security code, string date, TradeHistoryReplyData reply)
        {
            if (code != security || reply?.data == null)
            {
                return;
            }
            var day = TrendDetailsDataCache.instance.GetDateTime(code, date);
            var dataEx = new Dictionary<Field, FieldValue> { [QuoteFields.full_code] = new FieldValue(code.ToString()) };
            var preValues = new Dictionary<Field, object>();
            foreach (var field in new[] { QuoteFields.prev_close, QuoteFields.pre_settlement, QuoteFields.open })
            {
                var value = TrendDetailsDataCache.instance.GetExtraDataAsDouble(code, day, field);
                if (!double.IsNaN(value))
                {
                    dataEx[field] = new FieldValue(value);
                    preValues[field] = value;
                }
            }
            var rows = reply.data.OrderBy(it => it.date_time).Select(it => ToTrendItem(it, false)).ToList();
            var trend = new TrendReplyData(rows, dataEx);

            if (string.IsNullOrEmpty(date) || day.Date == CurrentDate.Date)
            {
                trendReplyData = trend;
                trendReplyDataCache = new TrendReplyData(rows.ToList(), dataEx);
                // The base line (CalcTrendData) reads the previous close from the pre-realtime cache.
                CachePreRealtimeData(new Dictionary<Security, Dictionary<Field, object>> { [code] = preValues }, code, false);
            }
            else
            {
                _multipleTrendDataCacheDic[date] = trend;
            }
        }

        /// <summary>
        /// Details pushed for the latest day (the context's reply form).
        /// </summary>
        public void CacheRealTimeData(Weldalio.Context.Misc.TradeHistoryReplyData reply)
        {
            CachedRealTimePushData(ToCoreReply(reply));
        }

        /// <summary>
        /// Details pushed for the shown day: a row at a cached time replaces it, a new one is added
        /// in time order. Nothing is cached before the day itself has arrived.
        /// </summary>
        public void CachedRealTimePushData(TradeHistoryReplyData data)
        {
            if (trendReplyData?.data == null || data?.data == null)
            {
                return;
            }
            MergeDetailRows(trendReplyData.data, data.data);
        }

        /// <summary>
        /// Pushed detail rows into a day's trend rows (kept in time order): a row at a cached time
        /// replaces it, a new one is inserted at its time. Fields other than quote fields are left out.
        /// </summary>
        public static void MergeDetailRows(List<TrendReplyDataItem> cached, IEnumerable<TradeHistroyDataItem> pushed)
        {
            foreach (var row in pushed)
            {
                var item = ToTrendItem(row, true);
                var index = cached.FindIndex(it => it.date_time == item.date_time);
                if (index >= 0)
                {
                    cached[index] = item;
                }
                else
                {
                    var at = cached.FindIndex(it => it.date_time > item.date_time);
                    cached.Insert(at < 0 ? cached.Count : at, item);
                }
            }
        }

        /// <summary>
        /// Drops the opening and closing auctions and their lines.
        /// </summary>
        public void ClearAuctionData()
        {
            bidReplyData = null;
            auctionCloseReplyData = null;
            AuctionSeriesData.Points.Clear();
            AuctionLeadIndexData.Points.Clear();
            AuctionCloseSeriesData.Points.Clear();
            AuctionCloseLeadIndexData.Points.Clear();
        }

        /// <summary>
        /// The auction of the shown day: only the latest day's auction is requested (the auction
        /// request asks the current session).
        /// </summary>
        internal Task RequestAuctionData(Security reqSecurity, string date, bool isClose, bool isLatest)
        {
            return isLatest ? RequestAuctionData(reqSecurity, isClose) : Task.CompletedTask;
        }

        /// <summary>
        /// Adds an earlier day to the view; the earlier days count back from the latest day, so a
        /// past day's view adds none.
        /// </summary>
        internal Task<bool> AddMultipleTrendAsync(bool isLatest)
        {
            return isLatest ? AddMultipleTrendAsync() : Task.FromResult(false);
        }

        /// <summary>
        /// The time axis of the security's sessions with the given auction spans (null: none).
        /// </summary>
        internal void SetAuctionTimes(TradeTimeSpan auction, TradeTimeSpan closeAuction)
        {
            if (security?.Market?.Info?.TradeTime == null)
            {
                return;
            }
            var sessions = new TradeTimeSpanCollection();
            sessions.AddRange(security.Market.Info.TradeTime);
            trendXAxisHandler.SetAuctionTimes(sessions, auction, closeAuction, (GetXAxis() as TrendDiscreteDateTimeAxis).TrendDiscreteXAxisData);
        }

        private static TrendReplyDataItem ToTrendItem(TradeHistroyDataItem row, bool isPush)
        {
            var values = (row.values ?? new Dictionary<Field, FieldValue>())
                .Where(it => it.Key is QuoteField)
                .ToDictionary(it => (QuoteField)it.Key, it => it.Value);
            return new TrendReplyDataItem(row.date_time, values, isPush);
        }

        private static TradeHistoryReplyData ToCoreReply(Weldalio.Context.Misc.TradeHistoryReplyData reply)
        {
            var rows = (reply?.data ?? new List<Weldalio.Context.Misc.TradeHistroyDataItem>())
                .Select(it => new TradeHistroyDataItem { date_time = it.date_time, values = it.values })
                .ToList();
            return new TradeHistoryReplyData(rows) { Code = reply?.Code ?? Security.BadSecurity };
        }
    }
}
