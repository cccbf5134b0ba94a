/*
 * China market page for the JalbeRio edition, which opens on the market view tab and limits
 * second-level tabs to a fixed list of keys.
 */
using TabNames = Weldalio.NanoApps.LegacyPages.TabNames;
using Weldalio.Sdk;

namespace Product.B2B.JalbeRio
{
	class ChinaMarketPageSpecial : ChinaMarketPage
	{
		protected override string DefaultPageKey => Weldalio.NanoApps.LegacyPages.TabNames.ChineseMarketPage.MarketView;

		/// <summary>
		/// Apart from the first entry, which is the market view key, these keys are literal strings
		/// with a Product prefix rather than TabNames constants, so they must match the keys used
		/// elsewhere character for character.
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
