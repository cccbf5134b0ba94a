/*
 * Customises the title bar for this product: it narrows the pages on which the bar is enabled,
 * drops the gold page from the expand list and adds three links to the personal menu that open web
 * pages in an in-app browser dialog. init_menu runs the base menu setup first and then inserts the
 * extra items in front of the about item. All three items share one dialog through the cefWinform
 * field. The first click builds a window and browser, and later clicks only navigate that browser.
 * Closing the window disposes the browser and clears the field, so the next click starts over.
 */
using CefSharp;
using Weldalio;
using Weldalio.Plugins;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Sdk.WebIntegration;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.ModuleModel;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Product.B2B.FenviVio
{
    public class TitleBarWidgetSpecial : TitleBarWidget
    {
        /// <summary>
        /// Browser of the open web dialog, or null when none is open; set by on_show_web_dialog and
        /// cleared by the window's Closed handler.
        /// </summary>
        CefWinformBrowser cefWinform;
        protected override string[] EnablePages { get; } = new string[]
        {
            PageNames.FavouritesPage ,
            PageNames.QuotationPage ,
            PageNames.ChineseMarketPage ,
            PageNames.HkPage ,
            PageNames.GlobalMarketPage ,
            PageNames.ExpandPage ,
            PageNames.IwencaiPage ,
            PageNames.DiscoveryPage ,
            PageNames.InfoPage ,
            PageNames.TradePage ,
        };
        protected override List<string> ExpandPageRemoveKey { get; set; } = new List<string>
        {
            PageNames.ShangHaiGoldPage
        };
        public TitleBarWidgetSpecial(ViewableModule parent_module) : base(parent_module)
        {
            DrawingAboutKey = "DrawingGroup.FenviVioLogo";
        }

        protected override void init_menu()
        {
            base.init_menu();
            // The new items go just before the about item; if it is not in the menu, IndexOf gives
            // -1 and they are appended at the end. With about at position 4, the items land at 4,
            // 5 and 6 and about moves to 7.
            var index = m_personal_context_menu.Items.IndexOf(item_about);
            if (index < 0) index = m_personal_context_menu.Items.Count;

            var item_Gsgg =  MakeMenuItem("Setting.MenuItem.FenviVio.Gsgg", "DrawingGroup.Help.New", GsggUrl);
            var item_Help = MakeMenuItem("Setting.MenuItem.FenviVio.Help", "DrawingGroup.Help.New", HelpUrl);
            var item_Tsjy = MakeMenuItem("Setting.MenuItem.FenviVio.Tsjy", "DrawingGroup.Help.New", TsjyUrl);

            m_personal_context_menu.Items.Insert(index++, item_Gsgg);
            m_personal_context_menu.Items.Insert(index++, item_Help);
            m_personal_context_menu.Items.Insert(index++, item_Tsjy);
        }

        MenuItem MakeMenuItem(string headerKey, string iconKey, string url)
        {
            var item_menu = new MenuItem();
            item_menu.Focusable = false;
            item_menu.Height = 30;
            var menuItem = MakeUserMenuItem(headerKey, iconKey, 0);
            item_menu.Header = menuItem;
            // Each click passes the captured URL, so it either opens the dialog on that page or
            // redirects the already open dialog to it.
            item_menu.Click += (sender, e) =>
            {
                on_show_web_dialog(url);
            };
            return item_menu;
        }

        private static string GsggUrl { get { return "https://www.broker-portal.example/main/teachingbase/teachingpro/zxlb/index.shtml"; } }
        private static string HelpUrl { get { return "https://help.quote-vendor.example/faq/front/1/main"; } }

        private static string TsjyUrl { get { return "https://www.broker-portal.example/main/include/tsyjy.shtml"; } }
        void on_show_web_dialog(string url)
        {
            if (cefWinform == null)
            {
                WeldalioWindow web_window = new WeldalioWindow();
                web_window.EnableEscapeQuit();

                cefWinform = new CefWinformBrowser(DispatchType.Weldalio)
                {
                    EnableHttps = false,
                    Url = url,
                    Background = Brushes.White
                };
                web_window.Content = cefWinform;
                web_window.Width = 950;
                web_window.Height = 700;
                web_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                // The dialog is owned by the main window and centred on screen, and Escape closes
                // it.
                web_window.Owner = Application.Current.MainWindow;

                EventHandler<TitleChangedEventArgs> onTitleChanged = (object sender1, TitleChangedEventArgs e1) =>
                {
                    // The browser may raise TitleChanged off the WPF thread, so the update is
                    // queued to the application dispatcher before the window is touched.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            // The captured web_window is set to null on close, so an update still
                            // queued when the window closes returns here.
                            if (web_window == null)
                            {
                                return;
                            }
                            string newTitle = e1.Title;
                            // Empty titles are ignored and the previous title stays; otherwise the
                            // title is shortened by get_limited_title and shown both in the
                            // caption content and in Title.
                            if (!string.IsNullOrEmpty(newTitle) && web_window.IsLoaded)
                            {
                                newTitle = newTitle.get_limited_title();
                                web_window.SetTitleContent(newTitle);
                                web_window.Title = newTitle;
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Warning("on_show_web_dialog Error " + ex.ToString(), true);
                        }
                    }));
                };
                cefWinform.webBrowser.TitleChanged += onTitleChanged;
                EventHandler onClosed = (object sender3, EventArgs e3) =>
                {
                    // Disposing and clearing the field here lets the next menu click build a fresh
                    // window instead of navigating a closed browser.
                    cefWinform?.CefDisposed();
                    cefWinform = null;
                    web_window = null;
                };
                web_window.Closed += onClosed;
                web_window.Show();
            }
            else
            {
                // The open dialog is only navigated; it is not shown again or brought to the
                // front.
                cefWinform.Navigate(url);
            }
        }
    }
}
