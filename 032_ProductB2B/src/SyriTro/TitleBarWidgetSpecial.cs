/*
 * Sets up the SyriTro title bar with nine enabled page names, which are the EvreRix and LorveRel
 * list without DiscoveryPage, and ShangHaiGoldPage in the removal list. The SyriTro logo drawing
 * key is set after the base constructor runs.
 */
using Weldalio.Common;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Collections.Generic;
using System.Windows;
using Weldalio.Context.Misc;

namespace Product.B2B.SyriTro
{
    public class TitleBarWidgetSpecial : TitleBarWidget
    {
        protected override string[] EnablePages { get; } =
        {
            PageNames.FavouritesPage, PageNames.QuotationPage, PageNames.ChineseMarketPage,
            PageNames.HkPage, PageNames.GlobalMarketPage, PageNames.ExpandPage, PageNames.IwencaiPage,
            PageNames.InfoPage, PageNames.TradePage,
        };

        protected override List<string> ExpandPageRemoveKey { get; set; } = new List<string> { PageNames.ShangHaiGoldPage };
        public TitleBarWidgetSpecial (ViewableModule parent_module) : base (parent_module)
        {
            DrawingAboutKey = "DrawingGroup.SyriTroLogo";
        }
    }
}
