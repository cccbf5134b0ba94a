/*
 * Replaces the information page's tabs with four entries. Each entry pairs a tab-name key with a
 * Chinese display title and the page address that the tab loads.
 */
using InfoTabNames = Weldalio.NanoApps.LegacyPages.TabNames.InformationPage;

namespace Product.B2B.ValvoLin
{
  internal class InfomationPageSpecial : InformationPage
  {
    /// <summary>
    /// This is a getter-only auto property, so the array is created once per page instance and
    /// every read returns that same array.
    /// </summary>
    protected override InfomationPageTabItemData[] AllTabItems { get; } = new InfomationPageTabItemData[]
        {
          new InfomationPageTabItemData(
            InfoTabNames.InfoIndex,
            "资讯首页",
            "http://news.example/clientinfo/index.html"),
          new InfomationPageTabItemData(
            InfoTabNames.FinancialHeadlines,
            "财经头条",
            "http://news.example/clientinfo/finance.html"),
          new InfomationPageTabItemData(
            InfoTabNames.CompanyNews,
            "公司新闻",
            "http://news.example/clientinfo/news.html"),
          new InfomationPageTabItemData(
            InfoTabNames.FullTimeScroll,
            "24小时滚动",
            "http://news.example/clientinfo/24hourscroll.html"),
        };
  }
}
