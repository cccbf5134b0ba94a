/*
 * Defines fifteen string keys for market sub-pages, each being the member's own name prefixed with
 * "Product.", so callers can compare or look up pages without repeating literals.
 */
namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// Members are const, so their values are copied into calling assemblies at compile time;
    /// changing a value requires recompiling every caller.
    /// </summary>
    public sealed class ChinaMarketSubPageKey
    {
        public const string MarketView = "Product.MarketView";
        public const string HsIndex = "Product.HsIndex";
        public const string HsA = "Product.HsA";
        public const string HotBlock = "Product.HotBlock";
        public const string NewShare = "Product.NewShare";
        public const string SsHk = "Product.SsHk";
        public const string KCB = "Product.KCB";
        public const string CDR = "Product.CDR";
        public const string StockIndexFuture = "Product.StockIndexFuture";
        public const string HsB = "Product.HsB";
        public const string JalsavanFund = "Product.JalsavanFund";
        public const string CapitalFlow = "Product.CapitalFlow";
        public const string LimitUpperStock = "Product.LimitUpperStock";
        public const string BoomBorderStock = "Product.BoomBorderStock";
        public const string OtcFund = "Product.OtcFund";
    }
}
