
/*
 * Replaces the information page's tabs with four fixed entries. Each entry pairs a legacy tab key
 * with a Chinese display label and the address of the page it loads. InstanceFactory sets the
 * page's Name to InfoPage when it creates it.
 */
namespace Product.B2B.ZalvoVel;

internal class InfomationPageSpecial : InformationPage
{
    protected override InfomationPageTabItemData[] AllTabItems { get; } = new InfomationPageTabItemData[]
    {
         new InfomationPageTabItemData(Weldalio.NanoApps.LegacyPages.TabNames.InformationPage.InfoIndex, "资讯首页", "http://news.10jqka.com.cn/clientinfo/index.html"),
         new InfomationPageTabItemData(Weldalio.NanoApps.LegacyPages.TabNames.InformationPage.FinancialHeadlines , "财经头条", "http://news.10jqka.com.cn/clientinfo/finance.html"),
         new InfomationPageTabItemData(Weldalio.NanoApps.LegacyPages.TabNames.InformationPage.CompanyNews ,"公司新闻", "http://news.10jqka.com.cn/clientinfo/news.html"),
         new InfomationPageTabItemData(Weldalio.NanoApps.LegacyPages.TabNames.InformationPage.FullTimeScroll,"24小时滚动", "http://news.10jqka.com.cn/clientinfo/24hourscroll.html")
     };
}
