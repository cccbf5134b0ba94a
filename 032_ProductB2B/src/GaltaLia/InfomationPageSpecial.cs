/*
 * Gives the information page its four tabs, each pairing a tab key with a Chinese caption and the
 * news page it loads.
 */
using Weldalio;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Plugins;
using Weldalio.Sdk;
using static Weldalio.UI.Theme;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace Product.B2B.GaltaLia
{
    class InfomationPageSpecial : InformationPage
    {
        /// <summary>
        /// Captions read index, finance headlines, company news and 24-hour scroll; every URL here
        /// is plain http.
        /// </summary>
        protected override InfomationPageTabItemData[] AllTabItems { get; } = new InfomationPageTabItemData[]
        {
            new InfomationPageTabItemData(TabNames.InformationPage.InfoIndex,        "资讯首页",     @"http://news.quote-vendor.example/clientinfo/index.html"),
            new InfomationPageTabItemData(TabNames.InformationPage.FinancialHeadlines,     "财经头条",     @"http://news.quote-vendor.example/clientinfo/finance.html"),
            new InfomationPageTabItemData(TabNames.InformationPage.CompanyNews,  "公司新闻",     @"http://news.quote-vendor.example/clientinfo/news.html"),
            new InfomationPageTabItemData(TabNames.InformationPage.FullTimeScroll,  "24小时滚动",     @"http://news.quote-vendor.example/clientinfo/24hourscroll.html"),

        };
    }
}
