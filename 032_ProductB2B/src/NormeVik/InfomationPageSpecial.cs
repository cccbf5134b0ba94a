/*
 * Gives the information page three tabs, each pairing a tab name constant with a display title and
 * a web address; the array is built once per instance.
 */
namespace Product.B2B.NormeVik;

using Weldalio.NanoApps.LegacyPages;

internal class InfomationPageSpecial : B2B.InformationPage {
    protected override InfomationPageTabItemData[] AllTabItems { get; } = {
        new InfomationPageTabItemData(TabNames.InformationPage.FinancialHeadlines, "财经头条", "http://news.vendor.example/clientinfo/finance.html"),
        new InfomationPageTabItemData(TabNames.InformationPage.CompanyNews, "公司新闻", "http://news.vendor.example/clientinfo/news.html"),
        new InfomationPageTabItemData(TabNames.InformationPage.FullTimeScroll, "24小时滚动", "http://news.vendor.example/clientinfo/24hourscroll.html"),
    };
}
