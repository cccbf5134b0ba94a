/*
 * Replaces the LorveRel information page's tabs with four fixed entries, each pairing a
 * TabNames.InformationPage key with a display title and the address of the web page shown for that
 * tab.
 */
using Weldalio.Common;
using Weldalio.NanoApps.LegacyPages;
using TabNames = Weldalio.NanoApps.LegacyPages.TabNames;

namespace Product.B2B.LorveRel
{
    class InfomationPageSpecial : InformationPage
    {
        /// <summary>
        /// The entries are identical to SydeNo's list but kept as a separate copy, so editing one
        /// leaves the other unchanged.
        /// </summary>
        protected override InfomationPageTabItemData[] AllTabItems { get; } =
      {
          new InfomationPageTabItemData(TabNames.InformationPage.InfoIndex, "资讯首页", "http://news.cyvinor.com.cn/clientinfo/index.html"),
          new InfomationPageTabItemData(TabNames.InformationPage.FinancialHeadlines, "财经头条", "http://news.cyvinor.com.cn/clientinfo/finance.html"),
          new InfomationPageTabItemData(TabNames.InformationPage.CompanyNews, "公司新闻", "http://news.cyvinor.com.cn/clientinfo/news.html"),
          new InfomationPageTabItemData(TabNames.InformationPage.FullTimeScroll, "24小时滚动", "http://news.cyvinor.com.cn/clientinfo/24hourscroll.html")
      };
    }
}
