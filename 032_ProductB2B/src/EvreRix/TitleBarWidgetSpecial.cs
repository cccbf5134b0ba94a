/*
 * Sets up this edition's title bar with ten enabled page names in a fixed order and a removal list
 * holding the Shanghai gold page key. The constructor sets the resource key of the logo drawing.
 */
using Weldalio.Common;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using System.Collections.Generic;
using System.Windows;
using Weldalio.Context.Misc;

namespace Product.B2B.EvreRix
{
    public class TitleBarWidgetSpecial : TitleBarWidget
    {
        protected override string[] EnablePages { get; } =
        {
            PageNames.FavouritesPage, PageNames.QuotationPage, PageNames.ChineseMarketPage,
            PageNames.HkPage, PageNames.GlobalMarketPage, PageNames.ExpandPage, PageNames.IwencaiPage,
            PageNames.DiscoveryPage, PageNames.InfoPage, PageNames.TradePage,
        };

        protected override List<string> ExpandPageRemoveKey { get; set; } = new List<string> { PageNames.ShangHaiGoldPage };
        public TitleBarWidgetSpecial (ViewableModule parent_module) : base (parent_module)
        {
            // This runs after the base constructor, so any value the base set for DrawingAboutKey
            // is replaced here.
            DrawingAboutKey = "DrawingGroup.EvreRixLogo";
        }
    }
}
