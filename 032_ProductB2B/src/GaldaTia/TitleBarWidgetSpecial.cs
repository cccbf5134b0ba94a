/*
 * Tailors this product's title bar: a logo drawing key, a hidden search box, the same ten enabled
 * pages as the other title bars and two expand-page removals.
 */
using System.Windows;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Collections.Generic;
using Weldalio.Context.Misc;


namespace Product.B2B.GaldaTia
{
    public class TitleBarWidgetSpecial : TitleBarWidget
    {
        public TitleBarWidgetSpecial(ViewableModule parent_module) : base(parent_module)
        {
            DrawingAboutKey = "DrawingGroup.GaldaTiaLogo";
            // Collapsed also frees the layout space, and SearchWidget is touched only after the
            // base constructor has run.
            SearchWidget.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Same removals as DorvaNo.
        /// </summary>
        protected override List<string> ExpandPageRemoveKey { get; set; } = new List<string>
            {PageNames.ShangHaiGoldPage, PageNames.OptionPage};

      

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
