/*
 * Trade class values written into subscription items. The tick and trend helpers fall back to
 * Intraday when the changed subscription has none. TradeClass is the key name these values are
 * sent under.
 */
namespace Weldalio.Api.Quotes.Protocols.Api.Define
{
    public static class TradeClassDefinition
    {
        public static readonly string Intraday = "intraday";

        public static readonly string PreMarket = "pre_market";

        public static readonly string PostMarket = "post_market";

        public static readonly string Current = "current";

        public static readonly string Closed = "closed";

        public static readonly string All = "all";

        public static readonly string TradeClass = "trade_class";
    }
}
