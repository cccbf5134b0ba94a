/*
 * Configures the Chinese market page for this product: it opens on the market view tab, limits the
 * second-level tabs to the listed keys and supplies ChinaHkConnectSpecial as its connect page.
 */
using Weldalio;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;
using Weldalio.Sdk.Auth;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.UI;
using System.Windows;
using System.Windows.Controls;
using Control = System.Windows.Controls.Control;

namespace Product.B2B.GaltaLia
{
    class ChinaMarketPageSpecial : ChinaMarketPage
    {
        protected override string DefaultPageKey => TabNames.ChineseMarketPage.MarketView;
        protected override Weldalio.NanoApps.LegacyPages.china_hk_connect MakeChinaHKConnect()
        {
            return new ChinaHkConnectSpecial();
        }
        /// <summary>
        /// Only these second-level keys are enabled; the default tab key MarketView is the first
        /// entry.
        /// </summary>
        protected override string[] EnableSecondPageKeys { get; } = new string[]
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
