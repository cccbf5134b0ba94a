/*
 * Title bar for the CyraRio edition: it sets which top-level pages have buttons, which page key is
 * dropped from the expand page, the logo drawing resource and multi-language support.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Collections.Generic;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Product.B2B.CyraRio
{
    public class TitleBarWidgetSpecial : TitleBarWidget
    {
        /// <summary>
        /// The order here is the order in which the page buttons are listed for the title bar.
        /// </summary>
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
            PageNames.TradePage
        };

        public TitleBarWidgetSpecial(ViewableModule parent_module) : base(parent_module)
        {
            // Set in the constructor after the base constructor has run, replacing whatever value
            // the base class set.
            DrawingAboutKey = "DrawingGroup.CyleRaLogo";
        }

        /// <summary>
        /// Page keys removed from the expand page's entries; only the Shanghai gold page is removed
        /// here.
        /// </summary>
        protected override List<string> ExpandPageRemoveKey { get; set; } = new List<string>()
        {
            PageNames.ShangHaiGoldPage
        };

        protected override bool EnableMultiLanguage => true;
    }
}
