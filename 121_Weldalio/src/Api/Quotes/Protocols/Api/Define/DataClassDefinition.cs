/*
 * Holds the data class names used in subscription payloads as shared constants. The tick helper
 * puts Tick into each subscribe item's data class and object key.
 */
namespace Weldalio.Api.Quotes.Protocols.Api.Define
{
    internal static class DataClassDefinition
    {
        internal static readonly string Snapshot = "snapshot";

        internal static readonly string Calc = "calc";

        internal static readonly string Tick = "tick";

        /// <summary>
        /// The trend subscription helper uses KLine, not this value, for its data class and object
        /// key.
        /// </summary>
        internal static readonly string Trend = "trend";

        internal static readonly string KLine = "kline";

        internal static readonly string CodeStatus = "code_status";

        internal static readonly string OrderBook = "orderbook";

        internal static readonly string DataClass = "data_class";

        internal static readonly string LastExtSnapshot = "last_ext_snapshot";

        internal static readonly string ExtendFields = "extend_calc_fields";

        internal static readonly string StockWatch = "gms-ext-hq-dxjl";

        internal static readonly string OptionBlock = "gms-ext-uus-option-block-trade";
    }
}
