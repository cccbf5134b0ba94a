/*
 * Configures the title bar in four ways. It enables ten pages and removes the Shanghai gold page
 * from the expand page's keys. It sets the drawing key for the about logo. It points the help
 * manual at a local HTML file, whose path is resolved through Utility.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using PageNames = Weldalio.Context.Misc.PageNames;
namespace Product.B2B.TorbeVel
{
    public class TitleBarWidgetSpecial : TitleBarWidget
    {
        /// <summary>
        /// The array holds ten page names taken from the aliased PageNames class.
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
                    PageNames.TradePage,
                   };
        protected override List<string> ExpandPageRemoveKey { get; set; } = new List<string>() { PageNames.ShangHaiGoldPage };
        public TitleBarWidgetSpecial(ViewableModule parent_module) : base(parent_module)
        {
            // Assigned after the base constructor has finished. Any use of DrawingAboutKey inside
            // the base constructor therefore still sees the earlier value.
            DrawingAboutKey = "DrawingGroup.TorbeVelLogo";
        }

        /// <summary>
        /// Expression-bodied, so Utility.Instance.GetPath is called again on every read.
        /// </summary>
        protected override string HelpManualUrl => Utility.Instance.GetPath("ProductRes/html/帮助说明书/index.html");

    }
}
