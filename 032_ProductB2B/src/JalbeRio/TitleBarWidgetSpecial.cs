using Weldalio.Sdk;
using System.Collections.Generic;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Product.B2B.JalbeRio;

/// <summary>
/// Same class name as the ZalvoVel title bar but in a separate namespace, so the two never clash.
/// This one drops TradePage and keeps SmartTradePage.
/// </summary>
public class TitleBarWidgetSpecial : TitleBarWidget
{
    protected override string[] EnablePages { get; } = new string[]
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
        PageNames.SmartTradePage
    };

    protected override List<string> ExpandPageRemoveKey { get; set; } = new List<string>
    {
        PageNames.ShangHaiGoldPage
    };

    public TitleBarWidgetSpecial(Weldalio.Sdk.ModuleModel.ViewableModule parent_module) : base(parent_module)
    {
        DrawingAboutKey = "DrawingGroup.JalbeRioLogo";
    }

    /// <summary>
    /// Calls base first so the default menu exists before the complaint link is added after it.
    /// </summary>
    protected override void init_menu()
    {
        base.init_menu();
        AddLinkMenu("Setting.ComplainAndSuggest", "DrawingGroup.Account", "https://www.broker.example/main/kjtd/kfzx/tsyjy/index.shtml", item_about);
    }
}
