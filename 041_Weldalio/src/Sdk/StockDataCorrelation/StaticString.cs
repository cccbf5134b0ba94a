/*
 * Holds the fixed strings used by the stock data code. In these files, SecuritieCodes names the
 * XML attribute that lists a block's codes, and CodeList is matched inside INI keys. Normal,
 * NotContainsStar and NotContainsAll select the parsing mode of GetSecuritiesByLongString.
 */
using Weldalio.Core;

namespace Weldalio.Sdk.StockDataCorrelation
{
    public static class StaticString
    {
        public static string VolumeUnit { get; } = "VolumeUnit";
        public static string PriceDecimal { get; } = "PriceDecimal";
        public static string CodeUnit { get; } = "CodeUnit";
        public static string CodeDecimal { get; } = "CodeDecimal";



        internal static string CodeList { get; } = "CodeList";
        internal static readonly string BlockId = "BlockId";
        internal static readonly string DisplayName = "DisplayName";

        internal static readonly string SecuritieCodes = "SecuritieCodes";
        internal static readonly string Securities = "Securities";

        /// <summary>
        /// The modes are compared with ==, which compares string contents, so any equal string
        /// selects the same mode.
        /// </summary>
        internal static readonly string Normal = "Normal";
        internal static readonly string NotContainsStar = "NotContainsStar";
        internal static readonly string NotContainsAll = "NotContainsAll";
    }
}
