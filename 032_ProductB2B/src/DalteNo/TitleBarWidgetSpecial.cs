/*
 * Customises the title bar for this product: its logo drawing key, which top-level pages it
 * enables and which expand-page entry it removes.
 */
using System.Collections.Generic;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Context.Misc;


namespace Product.B2B.DalteNo
{
    public class TitleBarWidgetSpecial : TitleBarWidget
    {
        public TitleBarWidgetSpecial(ViewableModule parent_module) : base(parent_module)
        {
            // Set in the constructor body, so the base constructor has already run before this
            // value replaces its default.
            DrawingAboutKey = "DrawingGroup.DalteNoLogo";
        }
        /// <summary>
        /// Unlike DorvaNo and GaldaTia, only the Shanghai gold page is listed for removal.
        /// </summary>
        protected override List<string> ExpandPageRemoveKey { get; set; } = new List<string>
            {PageNames.ShangHaiGoldPage};
        /// <summary>
        /// Like the list above, initialized before the base constructor runs.
        /// </summary>
        protected override string[] EnablePages { get; } =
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
    }
}
