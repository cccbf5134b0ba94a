using System;
using System.Globalization;

namespace Weldalio.Core
{
    /// <summary>
    /// Trade sessions from session strings: comma-separated yyyyMMddHHmm times, taken two at a
    /// time as start and stop (the form time_zone_market_info_service.GetSession gives).
    /// </summary>
    public static class TradeTimeSpanCollectionHelper
    {
        const string TimeFormat = "yyyyMMddHHmm";

        /// <summary>
        /// Start/stop pairs in yyyyMMddHHmm form, such as ("201707050930", "201707051130").
        /// </summary>
        public static TradeTimeSpanCollection FromFieldStrings(params string[] field_strings)
        {
            var collection = new TradeTimeSpanCollection();
            for (int i = 0; i + 1 < field_strings.Length; i += 2)
            {
                collection.Add(new TradeTimeSpan(Parse(field_strings[i]), Parse(field_strings[i + 1])));
            }
            return collection;
        }

        /// <summary>
        /// Start/stop pairs as above, each time moved from the argument's time zone to its target zone
        /// (the overlay trend's sessions, shown in exchange or local time).
        /// </summary>
        public static TradeTimeSpanCollection FromFieldStrings(string[] field_strings, ConvertTimeArg arg)
        {
            var collection = new TradeTimeSpanCollection();
            for (int i = 0; i + 1 < field_strings.Length; i += 2)
            {
                collection.Add(new TradeTimeSpan(Convert(Parse(field_strings[i]), arg), Convert(Parse(field_strings[i + 1]), arg)));
            }
            return collection;
        }

        /// <summary>
        /// The sessions of a session string, each time moved from the argument's time zone to its
        /// target zone.
        /// </summary>
        public static TradeTimeSpanCollection GetTradeTime(Market market, string session, ConvertTimeArg arg)
        {
            var times = session.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            var collection = new TradeTimeSpanCollection();
            for (int i = 0; i + 1 < times.Length; i += 2)
            {
                collection.Add(new TradeTimeSpan(Convert(Parse(times[i]), arg), Convert(Parse(times[i + 1]), arg)));
            }
            return collection;
        }

        /// <summary>
        /// Sets the market's trade time to the sessions of the string.
        /// </summary>
        public static void ChangeTradeTime(Market market, string session, ConvertTimeArg arg)
        {
            market.Info.TradeTime = GetTradeTime(market, session, arg);
        }

        static DateTime Parse(string time) => DateTime.ParseExact(time.Trim(), TimeFormat, CultureInfo.InvariantCulture);

        static DateTime Convert(DateTime time, ConvertTimeArg arg)
        {
            return TimeConvertHelper.DateTimeToOtherDateTime(new ConvertTimeArg
            {
                Time = time,
                TimeZone = arg.TimeZone,
                IsDayLight = arg.IsDayLight,
                TimeZoneConvert = arg.TimeZoneConvert,
                IsDayLightConvert = arg.IsDayLightConvert
            });
        }
    }
}
