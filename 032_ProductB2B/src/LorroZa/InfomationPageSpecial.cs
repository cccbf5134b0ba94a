/*
 * Replaces the information page's tabs with four web tabs. Each tab pairs a
 * TabNames.InformationPage key with a display title and the address of the page it loads.
 */
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using static Weldalio.NanoApps.LegacyPages.InformationPage;

namespace Product.B2B.LorroZa
{
	internal class InfomationPageSpecial : InformationPage
	{
        /// <summary>
        /// Each entry is built as (key, title, address). The titles are literal Chinese text rather
        /// than resource keys. The static using of InformationPage lets its nested tab data type be
        /// named without qualification.
        /// </summary>
        protected override InfomationPageTabItemData[] AllTabItems { get; } = new InfomationPageTabItemData[]
        {
            new InfomationPageTabItemData(TabNames.InformationPage.InfoIndex,"资讯首页","http://news.vendor.example/clientinfo/index.html"),
            new InfomationPageTabItemData(TabNames.InformationPage.FinancialHeadlines,"财经头条","http://news.vendor.example/clientinfo/finance.html"){},
            new InfomationPageTabItemData(TabNames.InformationPage.CompanyNews,"公司新闻","http://news.vendor.example/clientinfo/news.html"){},
            new InfomationPageTabItemData(TabNames.InformationPage.FullTimeScroll,"24小时滚动","http://news.vendor.example/clientinfo/24hourscroll.html"){},
        };
    }
}
