/*
 * Customizes the title bar for this build and adds two web pages to the personal menu. The page
 * list and the expand-page removal list replace the base values, and the constructor sets the logo
 * drawing key. init_menu extends the menu the base builds with privacy and wtfsgs entries placed
 * before the about entry. Clicking either entry opens one shared browser window, which is created
 * on first use, reused by later clicks, and torn down when it closes.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Product.B2B.ZalvoTro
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
                    PageNames.TradePage
                };

        protected override List<string> ExpandPageRemoveKey { get; set; } = new List<string>() { PageNames.ShangHaiGoldPage };

        public TitleBarWidgetSpecial(ViewableModule parent_module) : base(parent_module)
        {
            this.DrawingAboutKey = "DrawingGroup.ZalvoTroLogo";
        }

        protected override void init_menu()
        {
            // The base menu must exist first, since the insert position is looked up in it.
            base.init_menu();

            // The new items go just before the about item. When that item is missing, IndexOf
            // gives -1 and they are appended at the end instead. Example: with about at 3, privacy
            // lands at 3, wtfsgs at 4, and about moves to 5.
            int index = m_personal_context_menu.Items.IndexOf(this.item_about);
            if (index < 0)
            {
                index = m_personal_context_menu.Items.Count;
            }

            MenuItem item_privacy = new MenuItem
            {
                Focusable = false,
                Height = 30
            };
            MenuItem item_wtfsgs = new MenuItem
            {
                Focusable = false,
                Height = 30
            };

            var privacy_item = MakeUserMenuItem("Setting.MenuItem.Privacy", "DrawingGroup.Help.New");
            var wtfsgs_item = MakeUserMenuItem("Setting.MenuItem.Wtfsgs", "DrawingGroup.Help.New");

            item_privacy.Header = privacy_item;
            item_wtfsgs.Header = wtfsgs_item;
            item_privacy.Click += Item_privacy_Click;
            item_wtfsgs.Click += Item_wtfsgs_Click;

            // The post-increment keeps the pair in order, with privacy at index and wtfsgs right
            // after it.
            m_personal_context_menu.Items.Insert(index++, item_privacy);
            m_personal_context_menu.Items.Insert(index, item_wtfsgs);
        }

        private string PrivacyUrl => @"http://203.0.113.26/download/jy/privacy_pc.html";
        private string WtfsgsUrl => @"http://203.0.113.26/download/jy/wtfsgs_pc.html";
        private void Item_privacy_Click(object sender, RoutedEventArgs e)
        {
            this.on_show_web_dialog(PrivacyUrl);
        }

        private void Item_wtfsgs_Click(object sender, RoutedEventArgs e)
        {
            this.on_show_web_dialog(WtfsgsUrl);
        }

        /// <summary>
        /// Opens url in the shared browser window. With no window open, it builds one at 950 by
        /// 700, centered on the application's main window. Otherwise it only navigates the existing
        /// browser and does not show or activate the window again.
        /// </summary>
        private void on_show_web_dialog(string url)
        {
            if (cefWinform == null)
            {
                WeldalioWindow web_window = new WeldalioWindow();
                web_window.EnableEscapeQuit();
                web_window.Content = cefWinform = new Weldalio.Sdk.WebIntegration.CefWinformBrowser(Weldalio.Sdk.WebIntegration.DispatchType.EsyQuote)
                {
                    EnableHttps = false,
                    Url = url,
                    Background = Brushes.White
            };
                web_window.Width = 950;
                web_window.Height = 700;
                web_window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                web_window.Owner = Application.Current.MainWindow;
                // The title handler posts its work to the application dispatcher before touching
                // the window. Empty titles and titles that arrive before the window has loaded are
                // ignored, and errors are logged as warnings.
                cefWinform.webBrowser.TitleChanged += (sender1, e1) =>
                {
                    Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        try
                        {
                            // The Closed handler nulls web_window, so callbacks queued after
                            // closing stop here.
                            if (web_window == null)
                                return;

                            string value = e1.Title;
                            if (!string.IsNullOrEmpty(value) && web_window.IsLoaded)
                            {
                                value = value.get_limited_title();
                                web_window.SetTitleContent(value);
                                web_window.Title = value;
                            }
                        }
                        catch (Exception Exce)
                        {
                            Weldalio.Core.Protocols.Logger.Warning("on_show_web_dialog Error " + Exce.ToString(), true);
                        }
                    }));
                };

                // Disposes the browser and clears the field, so the next call builds a fresh
                // window rather than navigating a disposed one.
                web_window.Closed += (sender1, e1) =>
                {
                    cefWinform?.CefDisposed();
                    cefWinform = null;
                    web_window = null;
                };
                web_window.Show();
            }
            else
            {
                cefWinform.Navigate(url);
            }
        }
        /// <summary>
        /// Null while no dialog is open; it is set when the window is created and cleared in its
        /// Closed handler.
        /// </summary>
        private Weldalio.Sdk.WebIntegration.CefWinformBrowser cefWinform = null;
    }
}
