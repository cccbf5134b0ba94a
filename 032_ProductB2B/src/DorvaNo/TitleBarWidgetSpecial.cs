/*
 * Sets this product's title bar logo key, the ordered top-level pages it enables and two
 * expand-page keys to remove.
 */
using System.Collections.Generic;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Context.Misc;


namespace Product.B2B.DorvaNo
{
    public class TitleBarWidgetSpecial : TitleBarWidget
    {
        public TitleBarWidgetSpecial(ViewableModule parent_module) : base(parent_module)
        {
            // Assigned only after the base constructor has finished.
            DrawingAboutKey = "DrawingGroup.DorvaNoLogo";
        }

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
        /// <summary>
        /// Lists the Shanghai gold and option pages, where the DalteNo title bar lists only the
        /// former; the setter lets the list be replaced later.
        /// </summary>
        protected override List<string> ExpandPageRemoveKey { get; set; } = new List<string>
            { PageNames.ShangHaiGoldPage,PageNames.OptionPage };
    }
}
