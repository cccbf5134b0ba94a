/*
 * Defines the SydeNo title bar, with ten enabled pages, ShangHaiGoldPage removed from the expand
 * menu, and the SydeNo logo. Unlike the NorreTix bar, it leaves search, trading and
 * item_huk_level2 with their base behaviour.
 */
using PageNames = Weldalio.Context.Misc.PageNames;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Collections.Generic;
using Weldalio.Common;
using System.Windows.Controls;

namespace Product.B2B.SydeNo
{
    public class TitleBarWidgetSpecial : TitleBarWidget
    {
        /// <summary>
        /// Title-bar pages for this brokerage; unlike NorreTix there is no USA page.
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

        /// <summary>
        /// The list has a setter, so it can be replaced after construction.
        /// </summary>
        protected override System.Collections.Generic.List<string> ExpandPageRemoveKey { get; set; } = new System.Collections.Generic.List<string> { PageNames.ShangHaiGoldPage };

        public TitleBarWidgetSpecial(ViewableModule parent_module) : base(parent_module)
        {
         

            DrawingAboutKey = "DrawingGroup.SydeNoLogo";
        }
    }
}
