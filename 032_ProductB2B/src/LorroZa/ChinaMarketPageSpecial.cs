/*
 * Sets the Chinese market page to open on the market view and enables only the listed second-level
 * tab keys. The default key is also the first entry of that list.
 */
using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B.LorroZa
{
	internal class ChinaMarketPageSpecial : ChinaMarketPage
	{
		protected override string DefaultPageKey => TabNames.ChineseMarketPage.MarketView;
		protected override string[] EnableSecondPageKeys { get; } = new string[]{
            TabNames.ChineseMarketPage.MarketView,
			"Product.HsIndex",//沪深指数
			"Product.HSJ",//沪深京
			"Product.HotBlock",//沪深概念热度榜 
			"Product.CapitalFlow",
			"Product.NewShare",//新股申购
			"Product.SsHk",//深港通
			"Product.KCB",//科创板
			"Product.CDR",
			"Product.StockIndexFuture",//股指期货
			"Product.HsB",
			"Product.JalsavanFund",
			"Product.REITs"
		};

	}
}
