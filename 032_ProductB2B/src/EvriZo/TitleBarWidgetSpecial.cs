/*
 * Title bar for this edition. It fixes which pages the bar enables, supplies its own notice
 * object, defines two expand-trade menu headers and removes two pages from the expand page.
 * init_menu first lets the base build the personal context menu and then inserts two extra entries
 * just before the About item, falling back to the end of the menu when About is absent.
 */
namespace Product.B2B.EvriZo
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using Weldalio.Core;
    using Weldalio.Sdk;
    using Weldalio.Sdk.ModuleModel;
    using PageNames = Weldalio.Context.Misc.PageNames;
    using global::Product.B2B.NormeVik;
    using global::Product.B2B.EvriZoLogin;

    public class TitleBarWidgetSpecial : TitleBarWidget
    {
        /// <summary>
        /// One notice object per title bar, created with the widget and returned by NoticeSpecial
        /// on every read.
        /// </summary>
        private INoticeSpecial _noticeSpecial = new NormeVikNotice();
        /// <summary>
        /// Eleven page names, created once per instance.
        /// </summary>
        protected override string[] EnablePages { get; } = {
                                                              PageNames.FavouritesPage,
                                                              PageNames.QuotationPage,
                                                              PageNames.ChineseMarketPage,
                                                              PageNames.HkPage,
                                                              PageNames.GlobalMarketPage,
                                                              PageNames.ExpandPage,
                                                              PageNames.IwencaiPage,
                                                              PageNames.DiscoveryPage,
                                                              PageNames.InfoPage,
                                                              PageNames.ExpandTradePage,
                                                              PageNames.FinancingPage
                                                          };

        protected override INoticeSpecial NoticeSpecial => this._noticeSpecial;
        /// <summary>
        /// Two entries, one of type Trade and one of type Neptune, each built from the same six
        /// positional arguments. The list is created per instance and can be replaced through the
        /// setter.
        /// </summary>
        protected override List<ExpandTradeInfo> ExpandTradeMenuHeadersKeys { get; set; } = new List<ExpandTradeInfo>
        {
            new ExpandTradeInfo(
                ExpandTradeType.Trade,
                "TitleTag.Transaction",
                "xiadan",
                 null,
                null,
                "TitleBarWidget.ExpandTrade.Recommend"
                ),
            new ExpandTradeInfo
            (
                ExpandTradeType.Neptune,
                "TitleTag.TransactionEx",
                "Tc",
                "neptune",
                null,
                null
            )
        };

        /// <summary>
        /// Two page names, created per instance.
        /// </summary>
        protected override List<string> ExpandPageRemoveKey { get; set; } = new List<string>()
                                                                            { //扩展页面移除的页面标签
                                                                                PageNames.ShangHaiGoldPage,
                                                                                PageNames.OptionPage
                                                                            };

        /// <summary>
        /// Only forwards the parent module to TitleBarWidget.
        /// </summary>
        public TitleBarWidgetSpecial(ViewableModule parent_module)
            : base(parent_module)
        {
        }

        protected override void init_menu()
        {
            // Must run first, because the context menu and item_about read below are only used
            // after the base has built the menu.
            base.init_menu();

            // IndexOf returns -1 when item_about is not among the menu items.
            var index_add = this.m_personal_context_menu.Items.IndexOf(this.item_about);
            if (index_add < 0)
            {
                // With no About item, the new entries are appended at the end, so Insert always
                // gets an index between 0 and Count.
                index_add = this.m_personal_context_menu.Items.Count;
            }

            // add 公司制度信息
            var item_companySystemInfo = this.MakeMenu("Setting.CompanySystemListInfo", "Geometry.Data");
            item_companySystemInfo.Click += (sender, e) => SuggestAndCompanySystemInfo.ShowComplainAndSuggest();
            this.m_personal_context_menu.Items.Insert(index_add, item_companySystemInfo);


            //add 投诉与建议
            var item_complainAndSuggestInfo = this.MakeMenu("Setting.ComplainAndSuggest", "DrawingGroup.Account");
            item_complainAndSuggestInfo.Click += (sender, e) => SuggestAndCompanySystemInfo.ShowComplainInfo();
            // Both inserts use the same index, so the second pushes the first down. For example,
            // if About is at 5, the first insert puts its item at 5 and About moves to 6, then
            // this insert takes 5, giving this item at 5, the other at 6 and About at 7.
            this.m_personal_context_menu.Items.Insert(index_add, item_complainAndSuggestInfo);

        }
    }
}
