/*
 * Sets which second-level tabs the China market page shows for this product, and makes the market
 * view tab the default.
 */
using TabNames = Weldalio.NanoApps.LegacyPages.TabNames;

namespace Product.B2B.ValvoLin
{
  internal class ChinaMarketPageSpecial : ChinaMarketPage
  {
    protected override string DefaultPageKey => Weldalio.NanoApps.LegacyPages.TabNames.ChineseMarketPage.MarketView;

    /// <summary>
    /// The default key is also the first entry here; the other entries are plain string keys rather
    /// than TabNames constants.
    /// </summary>
    protected override string[] EnableSecondPageKeys { get; } = new string[] {
      Weldalio.NanoApps.LegacyPages.TabNames.ChineseMarketPage.MarketView,
      "Product.HsIndex",
      "Product.HSJ",
      "Product.HotBlock",
      "Product.CapitalFlow" ,
      "Product.NewShare" ,
      "Product.SsHk" ,
      "Product.KCB" ,
      "Product.CDR",
      "Product.StockIndexFuture" ,
      "Product.HsB" ,
      "Product.JalsavanFund",
      "Product.REITs",
    };
  }
}
