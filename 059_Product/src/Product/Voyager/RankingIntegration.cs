/*
 * Keeps one floating window that shows a shared 3x3 grid of ranking widgets, and opens, restores
 * or closes it through a command delegate hooked up in the constructor. init_summary_rank_grid
 * lays out the grid, and init_summary_rank_window either restores a window whose Tag is "open" or
 * builds a new one. A new window is sized and placed at the bottom-right of the main window, then
 * given keyboard, load, state and close handlers. The grid's Parent and the window's Tag string
 * are the shared state that summary_rank_click and init_summary_rank_window read to choose between
 * opening, restoring and closing. While a window is loaded, do_request_data restarts the feeds of
 * visible widgets when the data service raises Onlined.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using Weldalio.UI.Controls;

namespace Product.Voyager
{
    public partial class RankingIntegration
    {
        private const double window_height = 528;
        /// <summary>
        /// Set from Misc.OS.dpi_scale on every init_summary_rank_window call; mini_window divides
        /// working-area pixel sizes by it to get WPF units, so a working width of 3840 with scale 2
        /// gives 1920.
        /// </summary>
        double dpi_X;
        private const char MinimizeChar = '0';
        private const char MaximizeChar = '1';
        private const char RestoreChar = '2';
        private const char CloseChar = 'r';

        bool is_level2 = DataService.Current.auth_info.IsServicePermission(36, 1);


        /// <summary>
        /// The single grid instance that each new window takes as Content; other methods test its
        /// Parent to learn whether a window exists, and since an element has only one parent the
        /// old window's Content must be cleared before reuse.
        /// </summary>
        public Grid summary_rank_grid = new Grid();
        //--控件 指针 定义算一层， 然后 widget集合指针再加一层

        //-- 是一个综合的容器容器容器，管理 层层套套的 容器


        List<Widget> summary_rank_nav_list = new List<Widget>();
        List<Widget> summary_rank_nav_border_list = new List<Widget>();
        Widget summary_rank_nav_rise_percentage;
        Widget summary_rank_nav_fall_percentage;
        Widget summary_rank_nav_five_rise_speed;
        Widget summary_rank_nav_five_fall_speed;
        Widget summary_rank_nav_transaction_volume;
        Widget summary_rank_nav_volume_ratio;
        Widget summary_rank_nav_comission_ratio_asc;
        Widget summary_rank_nav_comission_ratio_desc;
        Widget summary_rank_nav_amplitude;

        /// <summary>
        /// Subtracted when computing Top so the window's bottom edge sits 31 units above the bottom
        /// of the reference area.
        /// </summary>
        double m_status_bar_Widget_height = 31;
        /// <summary>
        /// Guards the MarketChanged lambda below, which is anonymous and cannot be removed, so it
        /// is added once per object.
        /// </summary>
        bool market_changed_subscribed = false;
        public RankingIntegration()
        {

            // Routes the open-window command to summary_rank_click, which toggles the window.
            command_delegate_class.open_summary_rank_window += this.summary_rank_click;

        }
        //open summary_rank_grid window
        public void init_summary_rank_window()
        {
            dpi_X = Misc.OS.dpi_scale;

            //seems to solve nav loss when closed bugs
            foreach (var nav_widget in summary_rank_nav_list)
            {
                // Makes every widget visible again before the grid is shown in a window.
                if (nav_widget.Visibility != Visibility.Visible)
                    nav_widget.Visibility = Visibility.Visible;
            }
            
            // A live window tagged "open" is only restored to Normal; the early return skips
            // building a window, re-subscribing handlers and focusing the main window.
            if ((summary_rank_grid.Parent is WeldalioWindow) && ((summary_rank_grid.Parent as WeldalioWindow).Tag as string == "open"))// check if exist any children window
            {

                (summary_rank_grid.Parent as WeldalioWindow).WindowState = WindowState.Normal;
                return;
            }
            else
            {
                // A closed window can still hold the grid as Content; detaching it lets the new
                // window take the grid.
                if (summary_rank_grid.Parent is WeldalioWindow)
                {
                    (summary_rank_grid.Parent as WeldalioWindow).Content = null;
                }

                var summary_rank_window = new WeldalioWindow(false, false)
                {
                    Title = "综合排名",
                    ShowInTaskbar = true,
                    Content = summary_rank_grid,
                    Owner = Application.Current.MainWindow,
                    ResizeMode = ResizeMode.NoResize,
                    WindowStartupLocation = WindowStartupLocation.Manual
                };
                // Runs before Show, so size and position apply before display; IsLoaded is still
                // false here, so mini_window skips the title.
                mini_window(summary_rank_window);

                // Escape does the same cleanup as the Closed handler, setting Tag and
                // unsubscribing do_request_data.
                summary_rank_window.PreviewKeyDown += (sender, e) =>
                {
                    if (e.Key.Equals(Key.Escape))
                    {
                        summary_rank_window.Owner?.Focus();

                        summary_rank_window.Close();
                        summary_rank_window.Tag = "closed";

                        DataService.Current.Onlined -= do_request_data;
                        DataService.Current.MarketChanged -= do_request_data;
                    }
                };

                summary_rank_window.Loaded += new RoutedEventHandler((sender, e) =>
                {
                    summary_rank_window.SetTitleContent("综合排名  (上海A股综合排名 = 81、深圳A股综合排名 = 83)");
                    summary_rank_window.CaptionBar.Title.SetFontSizeKey("FontSize.Smaller");

                    summary_rank_window.CaptionBar.Title.VerticalAlignment = VerticalAlignment.Center;
                    summary_rank_window.CaptionBar.dock_panel.VerticalAlignment = VerticalAlignment.Center;
                    summary_rank_window.CaptionBar.dock_panel.LastChildFill = true;
                    // do_request_data is subscribed on Loaded and removed on close; the market
                    // handler is added only once for the lifetime of this object.
                    DataService.Current.Onlined += do_request_data;
                    if (!market_changed_subscribed)
                    {
                        market_changed_subscribed = true;
                        DataService.Current.MarketChanged += (sender2, e2) =>
                        {
                            // Forwards the new market only to widgets that are visible.
                            foreach (var nav_widget in summary_rank_nav_list)
                            {
                                if (nav_widget.IsVisible)
                                    nav_widget.MarketChanged(e2.market);
                            }
                        };
                    }

                    summary_rank_window.BorderThickness = new Thickness(1);
                    // Maximized calls refresh_grid(false) and Normal calls refresh_grid(true);
                    // Minimized leaves the grid unchanged.
                    summary_rank_window.StateChanged += (sender2, e2) =>
                    {
                        if (summary_rank_window.WindowState == WindowState.Maximized)
                        {
                            refresh_grid(false);
                        }
                        else if (summary_rank_window.WindowState == WindowState.Normal)
                        {
                            refresh_grid(true);
                        }


                    };

                    // Covers closing by any route, so the next init_summary_rank_window sees
                    // "closed" and builds a fresh window.
                    summary_rank_window.Closed += (sender1, e1) =>
                    {

                        summary_rank_window.Tag = "closed";
                        DataService.Current.Onlined -= do_request_data;
                        DataService.Current.MarketChanged -= do_request_data;
                    };
                });
                summary_rank_window.Show();
                // This Tag is what the early-return branch checks on the next call.
                summary_rank_window.Tag = "open";// open state flag
            }
            Application.Current.MainWindow.Focus();
        }

        /// <summary>
        /// Stops and then restarts each visible widget's feed, so its data is requested again;
        /// hidden widgets are skipped.
        /// </summary>
        public void do_request_data(object o, EventArgs e)
        {
            foreach (var nav_widget in summary_rank_nav_list)
            {
                if (nav_widget.IsVisible)
                {
                    nav_widget.StopDataFeed();
                    nav_widget.StartDataFeed();
                }
            }
        }

        /// <summary>
        /// Fixes the size at 680 by window_height and anchors the bottom-right corner. Example with
        /// a non-maximized main window at Left 100, Width 1200, Top 50, Height 900: Left =
        /// 100+1200-680-1 = 619, Top = 50+900-528-31 = 391.
        /// </summary>
        private void mini_window(WeldalioWindow summary_rank_window)
        {
            if (summary_rank_window.IsLoaded)
            {
                summary_rank_window.SetTitleContent("综合排名  (上海A股综合排名 = 81、深圳A股综合排名 = 83)");
            }
            refresh_grid(true);

            summary_rank_window.Height = window_height;
            summary_rank_window.Width = 680;
            if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
            {
                // When the main window is maximized, the screen working area, converted by dpi_X,
                // is the reference instead of the main window's bounds.
                summary_rank_window.Left = (System.Windows.Forms.SystemInformation.WorkingArea.Width / dpi_X) - summary_rank_window.Width - 1;
                summary_rank_window.Top = (System.Windows.Forms.SystemInformation.WorkingArea.Height / dpi_X) - summary_rank_window.Height - m_status_bar_Widget_height;
            }
            else
            {
                summary_rank_window.Left = Application.Current.MainWindow.Left + Application.Current.MainWindow.Width - summary_rank_window.Width - 1;
                summary_rank_window.Top = Application.Current.MainWindow.Top + Application.Current.MainWindow.Height - summary_rank_window.Height - m_status_bar_Widget_height;
            }
        }

        /// <summary>
        /// Each call appends three equal star columns and three equal star rows to the grid.
        /// </summary>
        public void init_summary_rank_grid()
        {
            // div into 3 columns
            for (int i = 0; i < 3; i++)
            {
                ColumnDefinition col = new ColumnDefinition();
                col.Width = new GridLength(1, GridUnitType.Star);
                summary_rank_grid.ColumnDefinitions.Add(col);
            }
            // div into 3 rows
            for (int i = 0; i < 3; i++)
            {
                RowDefinition row = new RowDefinition();
                row.Height = new GridLength(1, GridUnitType.Star);
                summary_rank_grid.RowDefinitions.Add(row);
            }
        }
        /// <summary>
        /// Keyboard entry point that opens the window for the given block instead of the default
        /// one.
        /// </summary>
        public void summary_rank_keyboard_elf_open(Block id)
        {
            open_summary_rank(id);
        }


        /// <summary>
        /// With no window, opens with Blocks.sh_sz_a; with a visible window, marks it closed,
        /// unsubscribes and closes it; with a window that exists but is not visible, opens again.
        /// </summary>
        public void summary_rank_click()
        {
    
            if (!(summary_rank_grid.Parent is WeldalioWindow))//not open
            {
                open_summary_rank(Blocks.sh_sz_a);

            }
            else if ((summary_rank_grid.Parent as WeldalioWindow).IsVisible)
            {
                // fix nav loss when closed and then reopened bugs . Elf-instance's object still have point to old widgets , hereby damaged widgets are no longer usable
                (summary_rank_grid.Parent as WeldalioWindow).Tag = "closed";
                DataService.Current.Onlined -= this.do_request_data;
                DataService.Current.MarketChanged -= this.do_request_data;
                (summary_rank_grid.Parent as WeldalioWindow).Close();
            }
            else
            {
                open_summary_rank(Blocks.sh_sz_a);

            }
        }

    } //--class
} ///--namespace
