using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The time information of each security, kept from the today-time-info reply (id 209) that
    /// callers fetch once and hand to SaveData: key=value lines (timeindex, auctiontime, peraft,
    /// markettimezone, daylight, newminute, tradedate). Time zone and daylight go to
    /// PublicDictionary, which the time conversions read.
    /// </summary>
    public class time_zone_market_info_service : ITimeZoneMarketInfoService
    {
        public static time_zone_market_info_service instance { get; } = new time_zone_market_info_service();

        readonly Dictionary<Security, Dictionary<string, string>> _data = new Dictionary<Security, Dictionary<string, string>>();

        public void SaveData(Security code, string data)
        {
            var values = new Dictionary<string, string>();
            foreach (var line in (data ?? string.Empty).Split('\n'))
            {
                int at = line.IndexOf('=');
                if (at > 0) values[line.Substring(0, at).Trim()] = line.Substring(at + 1).Trim();
            }
            lock (_data) _data[code] = values;
            if (values.TryGetValue("markettimezone", out var zone) && int.TryParse(zone, out int timezone))
            {
                set_time_zone(code, timezone);
            }
            var daylights = PublicDictionary.instance.combinecode_to_daylight;
            lock (daylights)
            {
                daylights.Remove(code);
                if (values.TryGetValue("daylight", out var daylight) && daylight != "0" && daylight != string.Empty) daylights.Add(code);
            }
        }

        string Value(Security code, string key)
        {
            lock (_data)
            {
                return _data.TryGetValue(code, out var values) && values.TryGetValue(key, out var value) ? value : string.Empty;
            }
        }

        public int get_time_zone(Security code) => PublicDictionary.instance.get_time_zone(code);

        public void set_time_zone(Security code, int timezone)
        {
            lock (PublicDictionary.instance.combinecode_to_time_zone) PublicDictionary.instance.combinecode_to_time_zone[code] = timezone;
        }

        public bool get_time_daylights(Security code) => PublicDictionary.instance.get_time_daylights(code);

        /// <summary>
        /// A market opens a new day: its securities' saved times are dropped, so the next reader
        /// fetches them again.
        /// </summary>
        public void MarketChanged(string market)
        {
            lock (_data)
            {
                foreach (var code in _data.Keys.Where(it => string.Equals(it.Market.ToString(), market, StringComparison.OrdinalIgnoreCase)).ToList())
                {
                    _data.Remove(code);
                }
            }
        }

        public void Clear()
        {
            lock (_data) _data.Clear();
        }

        /// <summary>
        /// Each security whose times are kept, with its time zone (the debug dump of the time axis).
        /// </summary>
        public Dictionary<Security, int> GetAllSessionData()
        {
            List<Security> codes;
            lock (_data) codes = _data.Keys.ToList();
            return codes.ToDictionary(code => code, get_time_zone);
        }

        /// <summary>
        /// The sessions as comma-separated yyyyMMddHHmm start/stop times, from the reply's packed
        /// minutes (minute 6 bits, hour 5, day 5, month 4, years since 1900 8).
        /// </summary>
        public string GetSession(Security code)
        {
            var times = Value(code, "timeindex").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            return string.Join(",", times.Where(it => long.TryParse(it, out _)).Select(it => UnpackMinute(long.Parse(it)).ToString("yyyyMMddHHmm")));
        }

        static DateTime UnpackMinute(long time)
        {
            return new DateTime((int)((time >> 20) & 0xff) + 1900, (int)((time >> 16) & 0xf), (int)((time >> 11) & 0x1f),
                (int)((time >> 6) & 0x1f), (int)(time & 0x3f), 0);
        }

        /// <summary>The auction times as the reply gives them: Unix seconds, comma-separated.</summary>
        public string GetNativeAuctiontimeSession(Security code) => Value(code, "auctiontime");

        /// <summary>The auction times for display: each one as a local yyyyMMddHHmm time.</summary>
        public string GetAuctiontimeSession(Security code)
        {
            return string.Join(",", AuctionTimes(code).Select(it => it.ToString("yyyyMMddHHmm")));
        }

        List<DateTime> AuctionTimes(Security code)
        {
            return GetNativeAuctiontimeSession(code).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(it => long.TryParse(it, out _)).Select(it => WeldalioHelper.UnixTimeStampToDateTime(long.Parse(it))).ToList();
        }

        public string GetBeforeAfterSession(Security code) => Value(code, "peraft");

        /// <summary>
        /// The trade date before the current one: the last daily candle's date before it.
        /// </summary>
        public async Task<string> GetPreTradeDate(Security code)
        {
            string tradeDate = GetTradeDate(code);
            if (tradeDate == string.Empty)
            {
                return string.Empty;
            }
            var replies = await NewProtocol.DataCenter.RequestCandleV2(code, Periods.day, 2, tradeDate, new List<QuoteField> { QuoteFields.close }, new RightArgs());
            var candles = new CandleReplyDataV2(replies, Periods.day);
            return candles.data?.Select(it => it[QuoteFields.date_time].ToString()).Where(it => string.CompareOrdinal(it, tradeDate) < 0).LastOrDefault() ?? string.Empty;
        }

        public string GetTradeDate(Security code) => Value(code, "tradedate");

        /// <summary>The day a date belongs to is the security's current trade date.</summary>
        public bool IsLastTradeDate(Security code, DateTime date) => date.ToString("yyyyMMdd") == GetTradeDate(code);

        /// <summary>The market keys a trade to the end of its minute (the reply's newminute).</summary>
        public bool IsNewTime(Security code)
        {
            var value = Value(code, "newminute");
            return value != string.Empty && value != "0";
        }

        public TradeTimeSpanCollection GetTradeTime(Security security, bool showExchangeTime = false)
        {
            return TradeTimeSpanCollectionHelper.GetTradeTime(security.Market, GetSession(security), Helpers.GetTimeConvertArg(security, showExchangeTime, security));
        }

        /// <summary>The opening auction (the first two auction times) or the closing one (the next two).</summary>
        public TradeTimeSpan GetAuctionTimeSpan(Security sec, bool isClose = false)
        {
            var times = AuctionTimes(sec);
            int at = isClose ? 2 : 0;
            return times.Count >= at + 2 ? new TradeTimeSpan(times[at], times[at + 1]) : null;
        }
    }
}
