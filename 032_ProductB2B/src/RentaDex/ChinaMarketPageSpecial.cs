/*
 * Limits the RentaDex A-share market page to the listed second-level tabs. Unlike the MelleTor
 * variant, it keeps the base class's default page.
 */
using Weldalio.NanoApps.LegacyPages;
using TabNames = Weldalio.NanoApps.LegacyPages.TabNames;
using Weldalio.Sdk;
using System.Windows;
using System.Windows.Controls;

namespace Product.B2B.RentaDex
{
    class ChinaMarketPageSpecial : ChinaMarketPage
    {
        /// <summary>
        /// Same keys, in the same order, as the MelleTor list.
        /// </summary>
        protected override string[] EnableSecondPageKeys { get; } = new string[]
        { 
            Weldalio.NanoApps.LegacyPages.TabNames.ChineseMarketPage.MarketView,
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
            "Product.REITs"
        };
    }
}
