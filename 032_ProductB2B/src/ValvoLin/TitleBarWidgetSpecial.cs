/*
 * Customizes the ValvoLin title bar: the pages it offers, its logo, its notice object and two
 * extra entries in the personal context menu. After the base menu is built, init_menu inserts a
 * portal menu and a risk-warning item just before the About item. The portal menu is generated
 * from PortalUrlsMap, where separator keys become separators and the investor-education key
 * becomes a nested submenu instead of a link. Link items open their address in an external
 * browser. The risk-warning item opens a bundled PDF in a popup when the file is present.
 */
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using PageNames = Weldalio.Context.Misc.PageNames;
namespace Product.B2B.ValvoLin
{
    public class TitleBarWidgetSpecial : TitleBarWidget
    {
        /// <summary>
        /// Same ten pages as the RentaDex title bar.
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
        /// Only the Shanghai gold page is dropped from the expand page.
        /// </summary>
        protected override List<string> ExpandPageRemoveKey { get; set; } = new List<string>()
        {
            PageNames.ShangHaiGoldPage//上海金
        };


        public TitleBarWidgetSpecial(ViewableModule parent_module) : base(parent_module)
        {
            // Resource key of the logo drawing for this product.
            DrawingAboutKey = "DrawingGroup.ValvoLinLogo";
        }

        /// <summary>
        /// One ValvoLinNotice is created per title bar and returned by the NoticeSpecial override.
        /// </summary>
        private INoticeSpecial _noticeSpecial { get; } = new ValvoLinNotice();
        protected override INoticeSpecial NoticeSpecial => _noticeSpecial;

        /// <summary>
        /// MakePortalMenuItem enumerates these entries and turns them into portal menu items. Keys
        /// must be unique, which is why the two separators are named Separator1 and Separator2.
        /// Their empty values, and the Educate key's, are never opened.
        /// </summary>
        private Dictionary<string, string> PortalUrlsMap { get; } = new Dictionary<string, string>()
        {
            {"Product.TitleBarMenu.ValvoLin.Portal.Item1","https://e.broker.example/" },
            {"Product.TitleBarMenu.ValvoLin.Portal.Item2","https://www.broker.example/" },
            {"Product.TitleBarMenu.ValvoLin.Portal.Item3","https://www.broker.example/ListDetail/List-RJXZ/" },
            {"Product.TitleBarMenu.ValvoLin.Portal.Item4","https://broker.example/main/investoreducation/businesscolumn/openingguide/index.shtml" },
            {"Product.TitleBarMenu.ValvoLin.Portal.Item5","https://e.broker.example/download.html" },
            {"Separator1",""},
            {"Product.TitleBarMenu.ValvoLin.Educate",""},
            {"Separator2",""},
            {"Product.TitleBarMenu.ValvoLin.Portal.Item6","https://www.broker.example/" },
            {"Product.TitleBarMenu.ValvoLin.Portal.Item7","https://www.bank.example/" }
        };
        /// <summary>
        /// Links of the investor-education submenu, built by MakeEducateMenuItem.
        /// </summary>
        private Dictionary<string, string> EducateUrlsMap { get; } = new Dictionary<string, string>()
        {
            {"Product.TitleBarMenu.ValvoLin.Educate.Item1","https://www.investor.org.cn/" },
            {"Product.TitleBarMenu.ValvoLin.Educate.Item2","https://edu.sse.com.cn/" },
            {"Product.TitleBarMenu.ValvoLin.Educate.Item3","https://investor.szse.cn/" }
        };

        /// <summary>
        /// Runs the base menu setup first, because item_about and the menu items are looked up in
        /// it. For example, About at index 5 puts the portal menu at 5 and the risk warning at 6,
        /// and moves About to 7. With no About item, both are appended at the end.
        /// </summary>
        protected override void init_menu()
        {
            base.init_menu();
            int index = m_personal_context_menu.Items.IndexOf(item_about);
            if (index < 0)
            {
                index = m_personal_context_menu.Items.Count;
            }
            MenuItem PortalMenu = MakePortalMenuItem();
            m_personal_context_menu.Items.Insert(index++, PortalMenu);
            MenuItem DisclaimerMenu = MakeDisclaimerMenuItem();
            m_personal_context_menu.Items.Insert(index++, DisclaimerMenu);
        }
        private MenuItem MakePortalMenuItem()
        {
            var portal = MakeMenu("Product.TitleBarMenu.ValvoLin.Portal", "Geometry.Data");
            foreach (var item in PortalUrlsMap)
            {
                // Any key containing Separator becomes a separator, not only exact names.
                if (item.Key.Contains("Separator"))
                {
                    portal.Items.Add(new Separator());
                    continue;
                }
                if (item.Key.Equals("Product.TitleBarMenu.ValvoLin.Educate"))
                {
                    var educateMenu = MakeEducateMenuItem();
                    portal.Items.Add(educateMenu);
                    continue;
                }
                MenuItem tempItem = new MenuItem();
                tempItem.set_header_text(item.Key);
                // The handler captures the current entry. foreach gives each iteration its own
                // variable, so each item opens its own address.
                tempItem.Click += (sender, e) =>
                {
                    Utility.Instance.StartWebProcess(item.Value);
                };
                portal.Items.Add(tempItem);
            }
            return portal;
        }
        private MenuItem MakeDisclaimerMenuItem()
        {
            var disclaimer = MakeMenu("Product.TitleBarMenu.ValvoLin.RiskWarning", "Geometry.Data");
            // A missing PDF makes the click do nothing. Otherwise the file is shown in a 950 by
            // 700 CEF popup.
            disclaimer.Click += (sender, e) =>
            {
                string path = Utility.Instance.GetPath(@"ProductRes/PC风险提示.pdf");
                if (File.Exists(path))
                {
                    Utility.Instance.ShowNormalCefPopupWindow(path, CefWinformBrowser.DefaultType, 950, 700);
                }
            };
            return disclaimer;
        }
        /// <summary>
        /// Built from a plain MenuItem rather than MakeMenu, with the Educate key as its header.
        /// </summary>
        private MenuItem MakeEducateMenuItem()
        {
            var educate = new MenuItem();
            educate.set_header_text("Product.TitleBarMenu.ValvoLin.Educate");
            foreach (var item in EducateUrlsMap)
            {
                MenuItem tempItem = new MenuItem();
                tempItem.set_header_text(item.Key);
                tempItem.Click += (sender, e) =>
                {
                    Utility.Instance.StartWebProcess(item.Value);
                };
                educate.Items.Add(tempItem);
            }
            return educate;
        }
    }
}
