/*
 * Configures the RentaDex title bar: the top-level pages it offers, the expand-page entry it
 * drops, and the logo it draws.
 */
using PageNames = Weldalio.Context.Misc.PageNames;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Product.B2B.RentaDex
{
    public class TitleBarWidgetSpecial : TitleBarWidget
    {
        /// <summary>
        /// Ten pages, each with its display name in a trailing comment.
        /// </summary>
        protected override string[] EnablePages { get; } = new string[]
        {
            PageNames.FavouritesPage,//自选
            PageNames.QuotationPage,//行情
            PageNames.ChineseMarketPage,//A股
            PageNames.HkPage,//港股
            PageNames.GlobalMarketPage,//全球
            PageNames.ExpandPage,//拓展功能
            PageNames.IwencaiPage,//ai问财
            PageNames.DiscoveryPage,//发现
            PageNames.InfoPage,//资讯
            PageNames.TradePage,//交易(落地要求必须这样做）
        };

        /// <summary>
        /// Keys removed from the expand page, which here is only the Shanghai gold page.
        /// </summary>
        protected override List<string> ExpandPageRemoveKey { get; set; } = new List<string>()
        {
            PageNames.ShangHaiGoldPage//上海金
        };

        public TitleBarWidgetSpecial(ViewableModule parent_module) : base(parent_module)
        {
            // Resource key of the logo drawing.
            DrawingAboutKey = "DrawingGroup.RentaDexLogo";
        }
    }
}
