/*
 * Holds string keys named after response fields, kept as constants so parsing code shares one
 * spelling. Every value except TradeClass is the snake-case form of its field name.
 */
namespace Weldalio.Api.Quotes.Protocols.Api.Define
{
    internal static class ResponseDefinition
    {
        internal static readonly string Data = "data";

        internal static readonly string QuoteData = "quote_data";

        internal static readonly string CodesData = "codes_data";

        internal static readonly string CodesStatus = "codes_status";

        internal static readonly string SortData = "sort_data";

        internal static readonly string SortCount = "sort_count";

        internal static readonly string AppendData = "append_data";

        internal static readonly string Orders = "orders";

        internal static readonly string SortField = "sort_field";

        internal static readonly string Value = "value";

        internal static readonly string Describe = "describe";

        internal static readonly string TimeIndex = "time_index";

        internal static readonly string TimeInfo = "time_info";

        internal static readonly string TradeDate = "trade_date";

        internal static readonly string TradeStatus = "trade_status";

        internal static readonly string TradeTime = "trade_time";

        internal static readonly string TradeStages = "trade_stages";

        internal static readonly string TimeZone = "time_zone";

        internal static readonly string TradePeriod = "trade_period";

        internal static readonly string TradeRanges = "trade_ranges";

        /// <summary>
        /// BeginTime and EndTime match the begin_time and end_time keys that the V4 trend
        /// parameters serialize.
        /// </summary>
        internal static readonly string BeginTime = "begin_time";

        internal static readonly string EndTime = "end_time";

        /// <summary>
        /// Holds a numeric string, unlike the text key trade_class in TradeClassDefinition, so the
        /// two are not interchangeable.
        /// </summary>
        internal static readonly string TradeClass = "65541";

        internal static readonly string AppId = "app_id";

        internal static readonly string LogType = "log_type";

        internal static readonly string Id = "id";

        internal static readonly string Key = "key";

        internal static readonly string StatusCode = "status_code";
    }
}
