/*
 * Customizes the title bar for this build. It enables eleven pages, ending with customer service,
 * and lists the Shanghai gold and option pages for removal from the expand page. The constructor
 * sets a build-specific logo drawing key.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Collections.Generic;
using Weldalio.Context.Misc;

namespace Product.B2B.TalmeTia
{
    /// <summary>
    /// 可以自己做一个界面
    /// </summary>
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
                    PageNames.CustomerServicePage
                };

        protected override List<string> ExpandPageRemoveKey { get; set; } = new List<string>() { PageNames.ShangHaiGoldPage,PageNames.OptionPage };

        public TitleBarWidgetSpecial(ViewableModule parent_module) : base(parent_module)
        {
            // This is set after the base constructor has run, so any value the base left there is
            // overwritten.
            this.DrawingAboutKey = "DrawingGroup.TalmeTiaLogo";
        }
    }
}
