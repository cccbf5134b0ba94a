using System.Collections.Generic;
using Weldalio.NanoApps.LegacyPages;
using static Weldalio.NanoApps.LegacyPages.TabNames;

namespace Product.B2B.QuameNo
{
    /// <summary>
    /// Empty subclass keeps every base favourite page behaviour unchanged.
    /// </summary>
    class FavouritePageSpecial: FavouritePage
    {

    }

    public class HkPageSpecial : HkPage
    {
        /// <summary>
        /// Same tab set as the MelleTor Hong Kong page; change both together to keep the two
        /// clients alike.
        /// </summary>
        protected override List<string> EnabledPages { get; set; } = new List<string> {
            TabNames.HkPage.HkHome,
            TabNames.HkPage.HKIndex,
            TabNames.HkPage.AllHK,
            TabNames.HkPage.SsHk,
            TabNames.HkPage.ChinaHkComparision,
            TabNames.HkPage.HKInfo,
            Weldalio.Sdk.HongKongSecondAndThirdPageKeys.HongKongBlocks,
        };
    }

    class InfomationPageSpecial : InformationPage
    {
        /// <summary>
        /// Same news tabs and addresses as the MelleTor information page; captions are shown as
        /// written.
        /// </summary>
        protected override InfomationPageTabItemData[] AllTabItems { get; } = new InfomationPageTabItemData[] {
            new InfomationPageTabItemData(TabNames.InformationPage.InfoIndex                 , "资讯首页"   ,"http://news.10jqka.com.cn/clientinfo/index.html"        ),
            new InfomationPageTabItemData(TabNames.InformationPage.FinancialHeadlines       , "财经头条"   ,"http://news.10jqka.com.cn/clientinfo/finance.html"      ),
            new InfomationPageTabItemData(TabNames.InformationPage.CompanyNews              , "公司新闻"   ,"http://news.10jqka.com.cn/clientinfo/news.html"         ),
            new InfomationPageTabItemData(TabNames.InformationPage.FullTimeScroll           , "24小时滚动" ,"http://news.10jqka.com.cn/clientinfo/24hourscroll.html"   ),
        };
    }
}
