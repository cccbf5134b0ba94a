/*
 * Defines the information page's tabs as three fixed entries. Each entry pairs a tab name constant
 * with a Chinese display title and a web address. The array is built once per page instance and
 * keeps the entries in the order written.
 */
namespace Product.B2B.LantaZo
{
	class InfomationPageSpecial : InformationPage
	{
		protected override InfomationPageTabItemData[] AllTabItems { get; }
			= new InfomationPageTabItemData[]
			{
				new InfomationPageTabItemData(Weldalio.NanoApps.LegacyPages.TabNames.InformationPage.FinancialHeadlines, "财经头条", "http://news.cyvinor.com.cn/clientinfo/finance.html"),
				new InfomationPageTabItemData(Weldalio.NanoApps.LegacyPages.TabNames.InformationPage.CompanyNews, "公司新闻", "http://news.cyvinor.com.cn/clientinfo/news.html"),
				new InfomationPageTabItemData(Weldalio.NanoApps.LegacyPages.TabNames.InformationPage.FullTimeScroll, "24小时滚动", "http://news.cyvinor.com.cn/clientinfo/24hourscroll.html"),
			};
	}
}
