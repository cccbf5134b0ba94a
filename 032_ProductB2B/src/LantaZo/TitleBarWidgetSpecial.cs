/*
 * Customizes the title bar for this edition. It sets which top-level pages are enabled, two
 * expanded trade menu entries, two pages removed from the expand menu, the about logo key and a
 * notice handler. init_menu extends the base menu by adding two entries to the personal context
 * menu just ahead of the about item.
 */
using Weldalio.Common;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Collections.Generic;
using System.Windows;
using Weldalio.UI.Controls;
using System;
using Product.B2B.NormeVik;
using System.Windows.Controls;
using System.Runtime.CompilerServices;

using PageNames = Weldalio.Context.Misc.PageNames;
namespace Product.B2B.LantaZo
{
    public partial class TitleBarWidgetSpecial : TitleBarWidget
    {
        /// <summary>
        /// Lists eleven page names in a fixed order, and the array is created once per widget.
        /// </summary>
        protected override string[] EnablePages { get; } = new[]
        {
            PageNames.FavouritesPage,
            PageNames.QuotationPage,
            PageNames.ChineseMarketPage,
            PageNames.HkPage,
            PageNames.GlobalMarketPage,
            PageNames.ExpandPage,
            PageNames.IwencaiPage,
            PageNames.DiscoveryPage,
            PageNames.InfoPage,
            PageNames.TradePage,
            PageNames.FinancingPage,
        };

        protected override List<ExpandTradeInfo> ExpandTradeMenuHeadersKeys { get; set; } = new List<ExpandTradeInfo>()//这个用来控制页面具体内容和顺序
        {
            new ExpandTradeInfo(ExpandTradeType.Trade, "TitleTag.Transaction", "xiadan", null, null, "TitleBarWidget.ExpandTrade.Recommend"),
            new ExpandTradeInfo(ExpandTradeType.Neptune, "TitleTag.TransactionEx", "Tc", "neptune", null, null)
        };

        protected override List<string> ExpandPageRemoveKey { get; set; } = new List<string>()//移除了扩展菜单的黄金和期权菜单
        {
            PageNames.ShangHaiGoldPage,
            PageNames.OptionPage
        };

        /// <summary>
        /// Created together with the widget and returned by NoticeSpecial, so every read yields
        /// this same instance.
        /// </summary>
        private INoticeSpecial _noticeSpecial = new NormeVikNotice();

        public TitleBarWidgetSpecial(Weldalio.Sdk.ModuleModel.ViewableModule parent_module) : base(parent_module)
        {
            // Runs after the base constructor, so this key replaces any value the base set.
            DrawingAboutKey = "DrawingGroup.NormeVikLogo";
        }

        protected override INoticeSpecial NoticeSpecial
        {
            get
            {
                return _noticeSpecial;
            }
        }

        protected override void init_menu()
        {
            base.init_menu();

            // IndexOf returns -1 when item_about is not in the menu, and that case falls through
            // to appending at the end.
            int index = m_personal_context_menu.Items.IndexOf(item_about);
            if (index < 0)
            {
                index = m_personal_context_menu.Items.Count;//没找到插队列
            }

            var CompanySystemMenu = MakeMenu("Setting.CompanySystemListInfo", "Geometry.Data");
            CompanySystemMenu.Click += (sender, e) => SuggestAndCompanySystemInfo.ShowComplainAndSuggest();
            m_personal_context_menu.Items.Insert(index, CompanySystemMenu);

            var MakeInfo = MakeMenu("Setting.ComplainAndSuggest", "DrawingGroup.Account");
            MakeInfo.Click += (sender, e) => SuggestAndCompanySystemInfo.ShowComplainInfo();
            // Both inserts use the same index, so the second entry lands before the first.
            // Example: with items [X, About], index is 1. After the first insert the menu is [X,
            // CompanySystem, About]; after the second it is [X, ComplainAndSuggest, CompanySystem,
            // About].
            m_personal_context_menu.Items.Insert(index, MakeInfo);
        }

    }
}
