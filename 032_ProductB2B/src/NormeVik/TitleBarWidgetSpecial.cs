/*
 * Configures this edition's title bar: which pages appear, which expand-trade entries and expand
 * pages are kept, the notice handling and the about logo. It also adds two items to the personal
 * menu that open the windows built by SuggestAndCompanySystemInfo.
 */
namespace Product.B2B.NormeVik;

using System.Collections.Generic;
using System.Windows;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using PageNames = Weldalio.Context.Misc.PageNames;

public class TitleBarWidgetSpecial : TitleBarWidget {
    protected override string[] EnablePages { get; } = new[] {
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
        PageNames.FinancingPage,
        PageNames.EtfZonePage,
        PageNames.BusinessPage,
    };

    protected override List<ExpandTradeInfo> ExpandTradeMenuHeadersKeys { get; set; } = new() {
        new ExpandTradeInfo(ExpandTradeType.Trade, "TitleTag.Transaction", "xiadan", null, null, "TitleBarWidget.ExpandTrade.Recommend"),
        new ExpandTradeInfo(ExpandTradeType.Neptune, "TitleTag.TransactionEx", "Tc", "neptune", null, null),
    };

    protected override List<string> ExpandPageRemoveKey { get; set; } = new() {
        PageNames.ShangHaiGoldPage,
        PageNames.OptionPage,
    };

    protected override INoticeSpecial NoticeSpecial { get; } = new NormeVikNotice();

    public TitleBarWidgetSpecial(ViewableModule parent_module) : base(parent_module) {
        this.DrawingAboutKey = "DrawingGroup.NormeVikLogo";
    }

    /// <summary>
    /// Runs base.init_menu() first so that the menu and its about item exist. Both new items then
    /// go in just above About, or at the end of the menu when About is not found.
    /// </summary>
    protected override void init_menu() {
        base.init_menu();
        int index = this.m_personal_context_menu.Items.IndexOf(this.item_about);
        if (index < 0) {
            index = this.m_personal_context_menu.Items.Count - 0;
        }

        var siFrimOrgItem = this.MakeMenu("Setting.CompanySystemListInfo", "Geometry.Data");
        siFrimOrgItem.Click += (object sender, RoutedEventArgs e) => {
            SuggestAndCompanySystemInfo.ShowComplainAndSuggest();
        };
        this.m_personal_context_menu.Items.Insert(index, siFrimOrgItem);

        var suggestAndComplainItem = this.MakeMenu("Setting.ComplainAndSuggest", "DrawingGroup.Account");
        suggestAndComplainItem.Click += (object sender, RoutedEventArgs e) => {
            SuggestAndCompanySystemInfo.ShowComplainInfo();
        };
        // Inserting at the same index again pushes the first item down, so the final order is
        // complaint item, system list item, About. For example, About at index 3 ends at index 5.
        this.m_personal_context_menu.Items.Insert(index, suggestAndComplainItem);
    }
}
