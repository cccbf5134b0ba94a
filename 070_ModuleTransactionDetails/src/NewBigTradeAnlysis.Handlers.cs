/*
 * Provides the event handlers and helper types for a control that requests a security's
 * transaction details for a chosen day and shows them with amount limits and a time filter. The
 * cal handler reads the two amount limits, strips sort arrows from the grid headers and resets the
 * time slider. It then either re-shows the last result, when the same security, date and limits
 * are asked again while is_delay_request is set, or cancels the previous subscription and sends a
 * realtime request for the previous close. That reply yields the day's up and down limit prices
 * and sends a transaction detail request, whose replies go to OnHandleReply. pop_show and pop_hide
 * open and close the time filter panel; pop_hide puts back the full session range and outputs the
 * data again without the filter.
 */
using System;
using System.Collections.Generic;

using Weldalio.Sdk;
using Weldalio.Sdk.Quotes;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Controls;

using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Timers;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Threading;
using Weldalio.UI.Controls;
using CodeListItem = Weldalio.Core.CodeListItem;



using Weldalio.Core;
using Weldalio.DataModel.Business;
using ReplyData = Weldalio.Sdk.ReplyData;
using WarnTag = Weldalio.Sdk.Warn.WarnTag;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
namespace Module.TransactionDetails
{
    public partial class NewBigTradeAnlysis : UserControl, IWeakEventListener
    {
        /// <summary>
        /// Window that help_window_Loaded styles; show_monitor_window declares its own local of the
        /// same name, so it does not set this field.
        /// </summary>
        WeldalioWindow module_window = null;
        public partial class double_max_to_min_comparer : IComparer<data_struct>
        {

            /// <summary>
            /// Sorts in descending order of traded amount (price times volume). For example, 10.00
            /// x 500 = 5000 against 8.00 x 1000 = 8000 returns 1, so the 8000 row comes first;
            /// equal amounts return 0.
            /// </summary>
            public virtual int Compare(data_struct x, data_struct y)
            {
                double x1 = x.price * ((double)x.vol);
                double y1 = y.price * ((double)y.vol);
                if (x1 > y1)
                {
                    return -1;
                }
                else if (x1 == y1)
                {
                    return 0;
                }
                return 1;
            }
        }

        public enum ImageType
        {
            Right,
            Left
        }

        /// <summary>
        /// Opens the link's absolute URI with Process.Start and ignores any exception, so a failed
        /// launch leaves the control as it was.
        /// </summary>
        private void link_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            try
            {
                Process.Start(e.Uri.AbsoluteUri);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Each call builds and shows a new window, owned by the application's main window and
        /// closed with Escape, that hosts a Tools.UserControl1 at 807 by 540.
        /// </summary>
        private void show_monitor_window(object sender, RoutedEventArgs e)
        {
            WeldalioWindow module_window = new WeldalioWindow(true, true);
            module_window.Content = new Tools.UserControl1();
            module_window.Width = 807;
            module_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            module_window.Focus();
            module_window.Height = 540;
            module_window.Owner = Application.Current.MainWindow;
            module_window.EnableEscapeQuit();
            // Titles and the caption margin are set in Loaded, after the window's template parts
            // such as CaptionBar and MaximizeButton exist.
            module_window.Loaded += delegate
            {
                module_window.Title = "全市场大单监控";
                module_window.SetTitleContent("全市场大单监控");
                module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                module_window.MaximizeButton.Visibility = Visibility.Collapsed;

            };
            // Clearing Content on unload detaches the hosted control from the closed window.
            module_window.Unloaded += (s1, e1) =>
            {
                module_window.Content = null;
            };
            module_window.Show();
        }

        /// <summary>
        /// Gives the help window its caption, hides its maximize and minimize buttons and makes it
        /// fixed size.
        /// </summary>
        private void help_window_Loaded(object sender, RoutedEventArgs e)
        {
            module_window.SetTitleContent("远航超级资金使用说明");
            module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
            module_window.MaximizeButton.Visibility = Visibility.Collapsed;
            module_window.MinimizeButton.Visibility = Visibility.Collapsed;
            module_window.ResizeMode = ResizeMode.NoResize;
        }

        /// <summary>
        /// Holds one time point with its money and price values.
        /// </summary>
        public class struct_time_to_value
        {
            public struct_time_to_value(DateTime ti, double mo, double pr)
            {
                time = ti;
                money = mo;
                price = pr;
            }
            public DateTime time;
            public double money;
            public double price;
        }

        /// <summary>
        /// One result row showing code, name and market, laid out in a DockPanel that does not
        /// stretch its last child. Clicking the row passes the row itself to the parent's
        /// on_result_item_click.
        /// </summary>
        public class WarnKeyboardElfItem : UserControl
        {
            internal static Brush market_brush = new SolidColorBrush(Color.FromRgb(0, 150, 255));
            public static double RowHight = 20.00;

            /// <summary>
            /// The TextBlocks and panel are field initialisers, so they already exist when this
            /// constructor docks and adds them.
            /// </summary>
            public WarnKeyboardElfItem(NewBigTradeAnlysis parent_control)
            {
                this.Padding = new Thickness(2, 2, 0, 0);
                DockPanel.SetDock(this.code_text, Dock.Left);
                format_panel.Children.Add(this.code_text);
                DockPanel.SetDock(this.name_text, Dock.Left);
                format_panel.Children.Add(this.name_text);
                DockPanel.SetDock(this.market_text, Dock.Right);
                format_panel.Children.Add(this.market_text);
                this.Content = this.format_panel;
                this.MouseLeftButtonDown += delegate(object sender, MouseButtonEventArgs e)
                {
                    parent_control.on_result_item_click(this);
                };
            }
            TextBlock code_text = new TextBlock() { Width = 64 };
            Weldalio.Sdk.Controls.ShowTipTextBlock name_text = new Weldalio.Sdk.Controls.ShowTipTextBlock() { Width = 90 };
            public TextBlock market_text = new TextBlock() { Foreground = market_brush, Width = 45 };
            DockPanel format_panel = new DockPanel() { LastChildFill = false };
            private CodeListItem _code_item;
            /// <summary>
            /// Setting the item copies its display code, name and market text into the three text
            /// blocks.
            /// </summary>
            public CodeListItem code_item
            {
                get
                {
                    return _code_item;
                }
                set
                {
                    this._code_item = value;
                    code_text.Text = value.code_display;
                    this.name_text.Text = value.name;
                    this.market_text.Text = value.market_display;
                }
            }
        }


        public class KeyboardElfListBoxItem : ListBoxItem
        {
            public KeyboardElfListBoxItem() { }
        }
        /// <summary>
        /// When trades are loaded, the slider's upper bound becomes the time of the last trade in
        /// list_all_trade_data, converted with converter.to_datetime, so the filter cannot go past
        /// the latest data.
        /// </summary>
        void pop_show()
        {
            if (list_all_trade_data.Count > 0)
            {
                DateTime d = Weldalio.Sdk.Misc.converter.to_datetime((long)list_all_trade_data[list_all_trade_data.Count - 1].time, -28800, false);
                slider.right_value_max = d;
            }
            panel_slider.Visibility = Visibility.Visible;
            Weldalio.Sdk.WeldalioBratenor.Current.SendActionInPage((Weldalio.Sdk.BratenorInputDevice)0, (Weldalio.Sdk.BratenorUserInput)0, (Weldalio.Sdk.BratenorBurying)0, new string[]{

                "时间筛选",
                "超级资金"
            
            });

        }
        /// <summary>
        /// Closing the filter clears both filter flags, disables the reset-push button and turns
        /// scroll watching off, so new pushes scroll to the end again.
        /// </summary>
        void pop_hide()
        {
            panel_slider.Visibility = Visibility.Collapsed;
            _is_filter_time = false;
            slider.is_filter = false;
            btn_reset_push.IsEnabled = false;
            _is_to_end_when_push = true;
            _is_watch_scroll_change = false;
            // The slider range and both thumbs go back to today's 09:30 to 15:00 before reset, and
            // out_put_data(false) redraws the grid without the time filter.
            slider.left_value_min = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 9, 30, 0);
            slider.right_value_max = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 15, 0, 0);
            slider.left_value = slider.left_value_min;
            slider.right_value = slider.right_value_max;
            slider.reset();
            out_put_data(false);
        }


        bool is_first_loaded = true;
        /// <summary>
        /// On the first load only, it hooks PreviewMouseDown and calls request_ad. On every call it
        /// picks the arrow icon and br_expand visibility from the saved collapsed-button layout
        /// setting.
        /// </summary>
        private void reset(object sender, RoutedEventArgs e)
        {
            if (is_first_loaded)
            {
                this.PreviewMouseDown += new MouseButtonEventHandler(delegate(Object sender1, MouseButtonEventArgs e1)
                {
                    // A click anywhere in the control puts the tagged security back into
                    // main_textbox as code, space, name, undoing any partly typed search text.
                    WarnTag tag = this.main_textbox.Tag as WarnTag;
                    if (tag != null)
                    {
                        this.main_textbox.Text = tag.WarnSecurity.Code + " " + tag.Name;
                    }
                });
                is_first_loaded = false;
                request_ad();
            }

            if (personal_center.instance.GetValue("layout_set/layout_btn_state/bigtrade_collapsed_button") == "true")
            {
                WeldalioIcon lb_content = InitRightImage(ImageType.Left);
                lb_right_image.Content = lb_content;
                br_expand.Visibility = Visibility.Visible;
            }
            else
            {
                WeldalioIcon lb_content = InitRightImage(ImageType.Right);
                lb_right_image.Content = lb_content;
                br_expand.Visibility = Visibility.Collapsed;

            }
        }

        /// <summary>
        /// While true, a repeat calculation with unchanged inputs re-shows the last result instead
        /// of sending new requests; request_timeout clears it.
        /// </summary>
        bool is_delay_request = false;

        /// <summary>
        /// Ends the repeat window: clears is_delay_request and stops m_timer.
        /// </summary>
        void request_timeout(object sender, System.Timers.ElapsedEventArgs e)
        {
            is_delay_request = false;
            m_timer.Stop();
        }



        /// <summary>
        /// Runs one calculation, and the order of steps matters. It logs the action, resets the
        /// headers and the slider, checks for a repeat, then clears state and sends the realtime
        /// request whose reply starts the detail request.
        /// </summary>
        private void cal(object sender, RoutedEventArgs e)
        {

            Bratenor.Current.SendAction("", "", "超级资金.计算", Bratenor.input_mode_type.none, "");
            Weldalio.Sdk.WeldalioBratenor.Current.SendActionInPage((Weldalio.Sdk.BratenorInputDevice)0, (Weldalio.Sdk.BratenorUserInput)0, (Weldalio.Sdk.BratenorBurying)0, new string[]{

                "计算金额"+tb1.Text,
                "超级资金"
            
            });
            _is_to_end_when_push = true;
            _is_watch_scroll_change = false;
            // Only headers that are DataGridColumnHeader with non-Button content are touched.
            // Removing the ↑ and ↓ marks clears any sort indicator, because the new data arrives
            // unsorted.
            foreach (DataGridColumn g in this.data_grid.Columns)
            {
                if (!(g.Header is DataGridColumnHeader))
                {
                    continue;
                }
                object content = (g.Header as DataGridColumnHeader).Content;
                if (content is Button)
                {
                    continue;
                }
                string name = content.ToString();
                name = name.Replace("↑", "");
                name = name.Replace("↓", "");
                (g.Header as DataGridColumnHeader).Content = name;
            }
            slider.left_value_min = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 9, 30, 0);
            slider.right_value_max = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 15, 0, 0);

            this.reset_state();

            if (is_delay_request)
            {
                try
                {
                    // Out-of-range limits fall back to defaults: tb1 "-5" becomes 0 and tb2
                    // "100000" becomes 30. Text that does not parse throws, and the catch keeps
                    // the previous limit values.
                    limit_start = System.Convert.ToDouble(tb1.Text);
                    if (limit_start < 0 || limit_start > 99999)
                    {
                        limit_start = 0;
                    }
                    limit_end = System.Convert.ToDouble(tb2.Text);
                    if (limit_end < 0 || limit_end > 99999)
                    {
                        limit_end = 30;
                    }
                }
                catch (System.Exception)
                {
                }
                // A repeat needs the same security, picked date and both limits as the last
                // request. It then clears the list and summary texts and restarts m_timer_fresh
                // instead of requesting again.
                if (this.last_security == this.security)
                {
                    if (this.last_datetime == this.picker.SelectedDate.Value)
                    {
                        if (limit_start == last_limit_start && limit_end == last_limit_end)
                        {
                            this.list_data.Clear();
                            tb_buy.Text = "";
                            tb_sell.Text = "";
                            tb_jmr.Text = "";
                            tb_0_10.Text = "";
                            tb_10_30.Text = "";
                            tb_30_100.Text = "";
                            tb_100.Text = "";
                            lb.Content = "";
                            this.m_timer_fresh.Stop();
                            this.m_timer_fresh.Start();
                            return;
                        }
                    }
                }
            }
            // This marks the start of a new request: it records the security and date used by the
            // repeat check, resets the newest trade time and restarts the delay timer.
            this.newest_datetime = -1;
            is_delay_request = true;
            this.last_security = this.security;
            last_datetime = this.picker.SelectedDate.Value;
            m_timer.Stop();
            m_timer.Start();
            // The timeout timer runs from here; the unsupported-market path and the NaN
            // previous-close reply stop it.
            m_timer_time_out.Start();
            // -1 marks the limit prices as not yet known until the realtime reply sets them.
            _uplimit_price = -1;
            _lowerlimit_price = -1;
            if (this.data_subscriptor != null)
            {
                this.data_subscriptor.Cancel();
            }
            // The price and volume map is cleared under the class-wide static lock_obj, not an
            // instance lock.
            lock (NewBigTradeAnlysis.lock_obj)
            {
                dic_index_to_price_volume.Clear();
            }
            this.tb_buy.Text = "";
            this.tb_sell.Text = "";
            this.tb_jmr.Text = "";
            this.tb_0_10.Text = "";
            this.tb_10_30.Text = "";
            this.tb_30_100.Text = "";
            this.tb_100.Text = "";

            this.lb.Content = "";

            // Only Shanghai and Shenzhen A-share markets and Markets.QuitArrange go on; any other
            // market shows the unsupported message and returns.
            if (!this.security.Market.IsOneOfShanghaiShenzhenStockA() &&
                            this.security.Market != Markets.QuitArrange
                            )
            {
                this.tb_state.Text = "暂不支持当前品种！";
                m_timer_time_out.Stop();
                this.reset_state();
                return;
            }
            this.tb_state.Text = "正在请求";
            this.br_total.Child = this.tb_state;
            // Slider, buttons, limit boxes, search box and date picker are disabled so the inputs
            // cannot change while the request is pending.
            slider.IsEnabled = false;
            this.btn_cal.IsEnabled = false;
            this.btn_clear.IsEnabled = false;
            this.tb1.IsEnabled = false;
            this.tb2.IsEnabled = false;
            this.main_textbox.IsEnabled = false;
            this.picker.IsEnabled = false;
            try
            {
                limit_start = System.Convert.ToDouble(tb1.Text);
                if (limit_start < 0 || limit_start > 99999)
                {
                    limit_start = 0;
                }
                limit_end = System.Convert.ToDouble(tb2.Text);
                if (limit_end < 0 || limit_end > 99999)
                {
                    limit_end = 30;
                }
            }
            catch (System.Exception)
            {
            }
            // These saved limits are what the repeat check in the next call compares against.
            last_limit_start = limit_start;
            last_limit_end = limit_end;
            // The detail window runs from 09:25 to 15:00 of the picked day, so the day's opening
            // auction trades are included.
            DateTime old = this.picker.SelectedDate.Value;
            end_time = new DateTime(old.Year, old.Month, old.Day, 15, 0, 0);
            start_time = new DateTime(old.Year, old.Month, old.Day, 9, 25, 0);
            HashSet<Field> set_2 = new HashSet<Field>
                {
                    QuoteField.full_code,
                    QuoteField.prev_close,
                    QuoteField.security_name,
                    QuoteField.latest

                };

            RealtimeRequestArgs rq_asked = new RealtimeRequestArgs(_security, set_2);

            DataService.Current.Provider.SendRequest(rq_asked).RequestReplied
            (

            delegate(Requestor _, ReplyData data)
            {
                RealtimeReplyData obj_info = data as RealtimeReplyData;

                // If the reply has no entry for the security, nothing further happens and no
                // detail request is sent.
                if (obj_info.data.ContainsKey(_security))
                {
                    double prev = obj_info.data[_security][QuoteField.prev_close].ValueAs<double>();

                    // A NaN previous close shows the no-data message and stops the timeout timer;
                    // no limit prices are computed and no detail request is sent.
                    if (double.IsNaN(prev))
                    {
                        this.Dispatcher.Invoke(new Action(delegate()
                        {
                            request_next("  该日期暂无交易数据");
                        }));
                        m_timer_time_out.Stop();
                        return;
                    }
                    _prev_close_price = prev;
                    // Limit prices are rounded half up to cents. Previous close 12.34 gives 12.34
                    // x 1.1 + 0.005 = 13.579, x100 = 1357.9, truncated to 1357, so 13.57. The
                    // lower limit gives 11.106 + 0.005 = 11.111, so 11.11.
                    _uplimit_price = (int)((_prev_close_price * 1.1 + 0.005) * 100) / ((double)100);
                    _lowerlimit_price = (int)((_prev_close_price * 0.9 + 0.005) * 100) / ((double)100);
                    // The constructor takes the end time before the start time.
                    transaction_detail_RequestArgs rq = new transaction_detail_RequestArgs(_security, end_time, start_time, request_fileds); //请求 历史分时交易 数据 

                    Requestor k = DataService.Current.Provider.SendRequest(rq);

                    // The detail request's replies go to OnHandleReply, and the requestor is then
                    // registered with GC_Timer_Instance.
                    k.RequestReplied(this.OnHandleReply);

                    GC_Timer_Instance.GetInstance().AddNewRequest(k);
                }
            }
           );
        }
    }
}
