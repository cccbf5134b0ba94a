/*
 * Configures the ZalvoVel title bar: the top-level pages it enables, the items in RecomandItems,
 * the expand-page keys to remove, its logo key and the risk-notice document path. Unlike the
 * JalbeRio title bar of the same name, it enables both TradePage and SmartTradePage, eleven pages
 * in all.
 */
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.Sdk;
using System.Collections.Generic;

namespace Product.B2B.ZalvoVel;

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
        PageNames.TradePage,
        PageNames.SmartTradePage


    };

    protected override List<CodeListItem> RecomandItems { get; set; } = new List<CodeListItem>()
    {
        new CodeListItem("USHI","1A0001","上证指数","1A0001","沪深"),
        new CodeListItem("USZI","399006","创业板指数","399006","沪深"),
        new CodeListItem("USHA","600155","示例股份","600155","沪深"),
        new CodeListItem("","","","具有高增长能力的成长股","发现")
    };

    protected override List<string> ExpandPageRemoveKey { get; set; } = new List<string>
    {
        PageNames.ShangHaiGoldPage
    };

    protected override string ZongHeUserAgreeUrl { get { return Utility.Instance.GetPath(@"ProductRes/html/风险提示说明书"); } }

    public TitleBarWidgetSpecial(Weldalio.Sdk.ModuleModel.ViewableModule parent_module) : base(parent_module)
    {
        // The auto-property initializers above run before the base constructor, but this
        // assignment runs only after the base constructor returns.
        DrawingAboutKey = "DrawingGroup.ZalvoVelLogo";

    }
}
