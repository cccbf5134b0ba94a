/*
 * Sets up the Chinese market page exactly as the EvreRix edition does: it opens on the market view
 * tab and enables the same thirteen second-level keys in the same order. Each class holds its own
 * array, so changing one edition's list leaves the other unchanged.
 */
using Weldalio.Core.DataModel;
using Weldalio.NanoApps.LegacyPages;
using System.Collections.Concurrent;

namespace Product.B2B.SyriTro
{
    internal class ChinaMarketPageSpecial : ChinaMarketPage
    {
        protected override string DefaultPageKey => TabNames.ChineseMarketPage.MarketView;

        protected override string[] EnableSecondPageKeys { get; } = new[]
        {
            TabNames.ChineseMarketPage.MarketView,
            "Product.HsIndex",
            "Product.HSJ",
            "Product.HotBlock",
            "Product.CapitalFlow",
            "Product.NewShare",
            "Product.SsHk",
            "Product.KCB",
            "Product.CDR",
            "Product.StockIndexFuture",
            "Product.HsB",
            "Product.JalsavanFund",
            "Product.REITs",
           };
    }
}
