/*
 * Lists the second-page tab keys enabled on this product's Chinese market page: the market view
 * tab name plus twelve string keys, held in one array created once per page instance.
 */
namespace Product.B2B.LantaZo
{
	class ChinaMarketPageSpecial : ChinaMarketPage
	{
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
			"Product.REITs",
		};
	}
}
