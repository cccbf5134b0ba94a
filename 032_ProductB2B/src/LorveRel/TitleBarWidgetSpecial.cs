/*
 * Sets up the LorveRel title bar with the same ten page names and order as EvreRix and the
 * Shanghai gold page key in the removal list. The constructor sets the LorveRel logo drawing key.
 */
using Weldalio.Common;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Collections.Generic;
using System.Windows;
using Weldalio.Context.Misc;

namespace Product.B2B.LorveRel
{
    /// <summary>
    /// Adds DiscoveryPage to the title bar, unlike the SyriTro edition.
    /// </summary>
    public class TitleBarWidgetSpecial : TitleBarWidget
    {
        protected override string[] EnablePages { get; } =
        {
            PageNames.FavouritesPage, PageNames.QuotationPage, PageNames.ChineseMarketPage,
            PageNames.HkPage, PageNames.GlobalMarketPage, PageNames.ExpandPage, PageNames.IwencaiPage,
            PageNames.DiscoveryPage, PageNames.InfoPage, PageNames.TradePage,
        };
        /// <summary>
        /// The property has a setter, so code holding the widget can replace this one-item list
        /// after construction.
        /// </summary>
        protected override List<string> ExpandPageRemoveKey { get; set; } = new List<string> { PageNames.ShangHaiGoldPage };
        public TitleBarWidgetSpecial (ViewableModule parent_module) : base (parent_module)
        {
            // This runs after the base constructor, so it overrides any logo key the base set.
            DrawingAboutKey = "DrawingGroup.LorveRelLogo";
        }
    }
}
