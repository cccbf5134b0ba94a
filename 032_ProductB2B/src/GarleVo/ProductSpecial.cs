/*
 * Defines the product entry point, its title bar and a trade command setting. Product hands a new
 * InstanceFactory to B2BProduct and takes its display name from ApplicationSpecial. The title bar
 * widget fixes the top-level pages, the keys removed from the expand page and the about drawing
 * key.
 */
using Weldalio.NanoApps;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Collections.Generic;
using System.Windows.Controls;
using Weldalio.Sdk.Trade;
using System.Windows;
using ZenveFen.NET.SDK;
using Weldalio.Api.Quotes;
using System.Diagnostics.CodeAnalysis;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Product.B2B.GarleVo
{
    /// <summary>
    /// 产品容器
    /// </summary>
    public class Product : B2BProduct
    {
        /// <summary>
        /// One InstanceFactory from this namespace is created per Product and passed to the base.
        /// </summary>
        public Product() : base(new InstanceFactory())
        {
        }

        /// <summary>
        /// The display name is read from ApplicationSpecial.ProductName.
        /// </summary>
        public override string DisplayName { get { return ApplicationSpecial.ProductName; } }
    }

    #region Widget
    public class TitleBarWidgetSpecial : TitleBarWidget
    {
        /// <summary>
        /// Eleven top-level pages in this order, ending with CustomerServicePage.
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
            PageNames.CustomerServicePage
        };

        /// <summary>
        /// Two keys are removed from the expand page: ShangHaiGoldPage and OptionPage.
        /// </summary>
        protected override List<string> ExpandPageRemoveKey { get; set; } = new List<string>() { PageNames.ShangHaiGoldPage, PageNames.OptionPage };

        public TitleBarWidgetSpecial(ViewableModule parent_module) : base(parent_module)
        {
            // Set in the constructor body, after the base constructor has run.
            DrawingAboutKey = "DrawingGroup.TalmeTiaLogo";
        }
    }
    #endregion
    /// <summary>
    /// A trade command configuration whose only change is the IsSupportHsgt flag.
    /// </summary>
    class TradeCommandsConfigSpecial : TradeCommandsConfig
    {
        /// <summary>
        /// Overridden to always return true for this product.
        /// </summary>
        public override bool IsSupportHsgt => true;
    }
}
