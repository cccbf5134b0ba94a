/*
 * Title bar for this edition: it lists the top-level pages the bar may show, removes the Shanghai
 * gold entry from the expand page, and chooses the logo drawing. Both lists are auto-property
 * initializers, which C# runs before the base constructor, so they are already set while
 * base(parent_module) runs. The logo key is assigned only after that.
 */
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Product.B2B.BaseControl;
using Product.B2B.RalvoVio;
using System.Collections.Generic;
using Weldalio.Context.Misc;

namespace Product.B2B.RalvoVio
{
    /// <summary>
    /// B2B.RalvoVio 的行情界面导航栏
    /// </summary>
    public class TitleBarWidgetSpecial : TitleBarWidget
    {
        #region Data Members
        /// <summary>
        /// 界面开放的page key
        /// </summary>
        protected override string[] EnablePages { get; } = new string[]
        {
            PageNames.FavouritesPage,
            PageNames.QuotationPage,
            PageNames.ChineseMarketPage,
            PageNames.HkPage,
            PageNames.UsaPage,
            PageNames.GlobalMarketPage,
            PageNames.ExpandPage,
            PageNames.IwencaiPage,
            PageNames.DiscoveryPage,
            PageNames.InfoPage,
            PageNames.TradePage
        };

        protected override List<string> ExpandPageRemoveKey { get; set; } = new List<string>
        {
            PageNames.ShangHaiGoldPage,
        };
        #endregion

        public TitleBarWidgetSpecial(ViewableModule parent_module)
            : base(parent_module)
        {
            // Set in the constructor body, after the base constructor, so code inside the base
            // constructor would not see this value.
            DrawingAboutKey = "DrawingGroup.RalvoVioLogo";
        }
    }
}
