/*
 * Builds the product entry point and its title bar. Product hands a new InstanceFactory to
 * B2BProduct. That factory's CreateTitleBarWidgetInstance returns the TitleBarWidgetSpecial
 * defined here. The title bar lists the top-level pages to show, removes one key from the expand
 * page and, after the base menu is built, inserts a safety guide item into the personal menu.
 */
using Weldalio.NanoApps;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Weldalio.Sdk.Trade;
using System.Windows;
using ZenveFen.NET.SDK;
using Weldalio.Api.Quotes;
using System.Diagnostics.CodeAnalysis;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Product.B2B.DormeRen
{
    /// <summary>
    /// 产品容器
    /// </summary>
    public class Product : B2BProduct
    {
        /// <summary>
        /// One factory is created per Product and handed to the base, which builds components
        /// through it.
        /// </summary>
        public Product() : base(new InstanceFactory())
        {
        }

        /// <summary>
        /// The display name comes from ApplicationSpecial.ProductName rather than a literal.
        /// </summary>
        public override string DisplayName { get { return ApplicationSpecial.ProductName; } }
    }

    /// <summary>
    /// 标题栏toolbar
    /// </summary>
    public class TitleBarWidgetSpecial : TitleBarWidget
    {
        /// <summary>
        /// Ten top-level pages in this order; InfoPage and IwencaiPage match the Name values the
        /// factory assigns to those pages.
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

        /// <summary>
        /// ShangHaiGoldPage is the only key listed for removal from the expand page.
        /// </summary>
        protected override List<string> ExpandPageRemoveKey { get; set; } = new List<string> { PageNames.ShangHaiGoldPage };

        public TitleBarWidgetSpecial(ViewableModule parent_module) : base(parent_module)
        {
            // Set in the constructor body, so it runs after the base constructor has finished.
            DrawingAboutKey = "DrawingGroup.DormeRenLogo";
        }

        protected override void init_menu()
        {
            // The base call must come first, because the steps below look up item_about in
            // m_personal_context_menu and insert into that menu.
            base.init_menu();

            // IndexOf returns -1 when item_about is not in the menu, which makes index 0. Example:
            // about at position 3 gives index 4, so the guide lands right after it.
            int index = m_personal_context_menu.Items.IndexOf(this.item_about) + 1;
            // The fallback index equals Count, so Insert appends, and index always stays within
            // 0..Count.
            if (index <= 0)
            {
                index = m_personal_context_menu.Items.Count;
            }

            // Built with the inherited MakeMenu helper from a setting text key and a help drawing
            // key.
            MenuItem item_safetyGuide = MakeMenu("Setting.SafetyOfficialGuidelines","DrawingGroup.Help.New");
            // The handler opens the guide page through Utility.Instance.StartWebProcess on every
            // click.
            item_safetyGuide.Click += (sender, e) =>
            {
                Utility.Instance.StartWebProcess("https://www.securities.example/#/OnlineTrading/StateEncryption");
            };
            m_personal_context_menu.Items.Insert(index, item_safetyGuide);
        }
    }
}
