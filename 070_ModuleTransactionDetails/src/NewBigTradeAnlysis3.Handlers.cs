/*
 * Handles the big-trade analysis control's UI events and holds its helper types: a comparer that
 * orders entries by price times volume with the largest first, a time/money record, and a
 * code-list row that reports clicks to the owning control. Pressing calculate parses the amount
 * bounds and resets the slider and totals. While is_delay_request is still set and the security,
 * date and bounds match the last request, it restarts m_timer_fresh to recompute from data already
 * held. Otherwise it starts a request chain: a realtime quote for the previous close, then a
 * transaction-detail request whose reply goes to OnHandleReply. m_timer_elapsed clears
 * is_delay_request, which closes that reuse window.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Quotes;
using Module.TransactionDetails.Tools;
using Weldalio.UI.Controls;
using CodeListItem = Weldalio.Core.CodeListItem;

#endregion

using Weldalio.Core;
using Weldalio.DataModel.Business;
using WarnTag = Weldalio.Sdk.Warn.WarnTag;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
namespace Module.TransactionDetails
{
    // 主控件，大单分析
    public partial class NewBigTradeAnlysis3 : UserControl, IWeakEventListener
    {
        #region 成员变量初始化

      
        #region ImageType

        /// <summary>
        /// Selects which arrow icon InitRightImage builds; the load handler picks Left when the
        /// saved collapsed-button setting is "true" and Right otherwise.
        /// </summary>
        public enum ImageType
        {
            Right,
            Left
        }


        #endregion
        #region 比较器
        /// <summary>
        /// 数值最大到最小比较器
        /// </summary>
        public partial class double_max_to_min_comparer : IComparer<data_struct>
        {
            /// <summary>
            /// Sorts by turnover, price × vol, descending, by returning -1 when x is larger.
            /// Example: x at 10 × 500 = 5000 and y at 20 × 200 = 4000 gives -1, so x sorts first;
            /// equal products give 0.
            /// </summary>
            public virtual int Compare(NewBigTradeAnlysis3.data_struct x, NewBigTradeAnlysis3.data_struct y)
            {
                double dX = (x.price * x.vol);
                double dY = (y.price * y.vol);
                if (dX > dY)
                {
                    return -1;
                }
                else if (dX == dY)
                {
                    return 0;
                }
                return 1;
            }
        }
        //time sorted method
        public class struct_time_to_value
        {
            /// <summary>
            /// Declared as a class, so every holder of a reference shares one instance; the
            /// constructor sets all three fields at once.
            /// </summary>
            public DateTime time;
            public double money;
            public double price; // 价格的问题 预留

            public struct_time_to_value(DateTime ti, double mo, double pr)
            {
                time = ti;
                money = mo;
                price = pr;
            }
        }
        #endregion
        #region 键盘大师
        public class WarnKeyboardElfItem : UserControl
        {
            /// <summary>
            /// Uses the static market_brush, which is initialised before any instance is created.
            /// </summary>
            public TextBlock market_text = new TextBlock()
            {
                Foreground = market_brush,
                Width = 45
            };

            public WarnKeyboardElfItem(NewBigTradeAnlysis3 parent_control)
            {
                // Field initializers run before this body, so code_text, name_text and
                // format_panel already exist even though they are declared further down.
                Padding = new Thickness(2, 2, 0, 0);

                DockPanel.SetDock(code_text, Dock.Left);
                format_panel.Children.Add(code_text);

                DockPanel.SetDock(name_text, Dock.Left);
                format_panel.Children.Add(name_text);

                // Docked right while LastChildFill is false, so the market text keeps its 45-pixel
                // width at the right edge instead of stretching over the space left by the 64- and
                // 90-pixel code and name columns.
                DockPanel.SetDock(market_text, Dock.Right);
                format_panel.Children.Add(market_text);

                Content = format_panel;

                // The handler captures parent_control, so a left click reaches the owning
                // control's on_result_item_click with this row as the argument.
                MouseLeftButtonDown +=
                    delegate(object sender, MouseButtonEventArgs e)
                    {
                        parent_control.on_result_item_click(this);
                    };
            }

            private CodeListItem _code_item;

            public CodeListItem code_item
            {
                get { return _code_item; }
                // Assigning refreshes all three text blocks from the item; _code_item is stored
                // first, and a null value then throws on the first property read.
                set
                {
                    _code_item = value;
                    code_text.Text = value.code_display;
                    name_text.Text = value.name;
                    market_text.Text = value.market_display;
                }
            }

            private TextBlock code_text = new TextBlock()
            {
                Width = 64
            };

            private ShowTipTextBlock name_text = new ShowTipTextBlock()
            {
                Width = 90
            };

            /// <summary>
            /// Static, so one brush (RGB 0, 150, 255) is shared by every row.
            /// </summary>
            internal static System.Windows.Media.Brush market_brush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 150, 255));

            private DockPanel format_panel = new DockPanel()
            {
                LastChildFill = false
            };

            public static double RowHight = 20;
        }
        /// <summary>
        /// Adds nothing to ListBoxItem; it only gives these list items their own type.
        /// </summary>
        public class KeyboardElfListBoxItem : ListBoxItem
        {
            public KeyboardElfListBoxItem()
            {
            }
        }
        #endregion

        #endregion

        #region 页面加载

        #region 超级资金选择时间框弹出和关闭方法
        /// <summary>
        /// Opens the time-filter slider. When trade data is loaded, the last element's time, passed
        /// to converter.to_datetime with an offset argument of -8 × 3600 = -28800, becomes the
        /// slider's upper bound; otherwise the previous bound stays.
        /// </summary>
        private void mian_window_top_image_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.list_all_trade_data.Count > 0)
            {
                DateTime dt = converter.to_datetime((long)this.list_all_trade_data[this.list_all_trade_data.Count - 1].time, -8 * 3600, false);
                this.slider.right_value_max = dt;
            }
            
            this.panel_slider.Visibility = Visibility.Visible;
            WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Unknown, BratenorUserInput.Unknown, BratenorBurying.Unknown,
                 new string[] { "时间筛选", "超级资金" });
        }

        /// <summary>
        /// Undoes time filtering: hides the panel, clears both filter flags, disables
        /// btn_reset_push, makes pushed data scroll to the end again, then redraws through
        /// out_put_data(false).
        /// </summary>
        private void picker_slider_reset_click(object sender, RoutedEventArgs e)
        {
            this.panel_slider.Visibility = Visibility.Collapsed;
            this._is_filter_time = false;
            this.slider.is_filter = false;
            this.btn_reset_push.IsEnabled = false;
            this._is_to_end_when_push = true;
            this._is_watch_scroll_change = false;
            this.slider.left_value_min = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 9, 30, 0);
            this.slider.right_value_max = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 15, 00, 00);
            // Copies the bounds just set, so both thumbs sit at today's 9:30 and 15:00 before
            // reset() runs.
            this.slider.left_value = this.slider.left_value_min;
            this.slider.right_value = this.slider.right_value_max;
            this.slider.reset();
            this.out_put_data(false);
        }
        #endregion

        #region 加载
        /// <summary>
        /// 加载完成时触发
        /// </summary>
        private void module_window_bigTrade_while_workSpace_loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The PreviewMouseDown handler and request_ad run only on the first Loaded event;
                // is_first_loaded is cleared after them, so a repeated Loaded event neither
                // attaches a second handler nor requests again.
                if (this.is_first_loaded)
                {
                    // Any mouse press in the control rewrites main_textbox as code, a space, then
                    // the name when its Tag holds a WarnTag; any other Tag leaves the text alone.
                    this.PreviewMouseDown += (sender1, e1) =>
                    {
                        WarnTag warn = this.main_textbox.Tag as WarnTag;
                        if (warn != null)
                        {
                            this.main_textbox.Text = warn.WarnSecurity.Code + " " + warn.Name;
                        }
                        
                    };
                    this.is_first_loaded = false;
                    this.request_ad();
                }
            }
            catch (Exception) { }
            // Runs on every load, outside the try. A saved value of exactly "true" shows the Left
            // arrow and br_expand; any other value shows the Right arrow and hides br_expand.
            if (personal_center.instance.GetValue("layout_set/layout_btn_state/bigtrade_collapsed_button") == "true")
            {
                WeldalioIcon imge_left = this.InitRightImage(ImageType.Left);
                this.lb_right_image.Content = imge_left;
                this.br_expand.Visibility = Visibility.Visible;
            }
            else
            {
                WeldalioIcon imge_right = this.InitRightImage(ImageType.Right);
                this.lb_right_image.Content = imge_right;
                this.br_expand.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Closes the reuse window: btn_cal_Click sets is_delay_request and starts m_timer, and
        /// stopping here makes it fire once per start, so the next calculation sends a fresh
        /// request.
        /// </summary>
        private void m_timer_elapsed(object sender, ElapsedEventArgs e)
        {
            this.is_delay_request = false;
            this.m_timer.Stop();
        }
        
        #endregion
        #endregion

        #region 方法

        #region 计算金额和请判断
        /// <summary>
        /// 计算大单的金额
        /// </summary>
        private void btn_cal_Click(object sender, RoutedEventArgs e)
        {
            Bratenor.Current.SendAction("", "", "超级资金.计算", Bratenor.input_mode_type.both_have, "");
            WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Unknown, BratenorUserInput.Unknown, BratenorBurying.Unknown,
                    new string[] { "计算金额" + this.tb1.Text, "超级资金" });
            this._is_to_end_when_push = true;
            this._is_watch_scroll_change = false;
            
            // Strips the ↑ and ↓ sort markers from every header whose content is not a Button, so
            // no column still shows a sort direction after recalculation.
            foreach (DataGridColumn col in this.data_grid.Columns)
            {
                if (col.Header is DataGridColumnHeader)
                {
                    object content = (col.Header as DataGridColumnHeader).Content;
                    
                    if (!(content is Button))
                    {
                        string con_str = content.ToString();
                        con_str = con_str.Replace("↑", "");
                        con_str = con_str.Replace("↓", "");
                        (col.Header as DataGridColumnHeader).Content = con_str;
                    }
                }
            }
            // The range is reset to today's 9:30–15:00, not to the picked date.
            this.slider.left_value_min = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 9, 30, 0);
            this.slider.right_value_max = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 15, 00, 00);
            this.reset_state();
            // Within the m_timer window, the bounds are reparsed and compared with the last
            // request's. If security, picked date and both bounds match, m_timer_fresh recomputes
            // from data already held and no request is sent.
            if (is_delay_request)
            {
                try
                {
                    limit_start = Convert.ToDouble(this.tb1.Text);
                    if ((limit_start < 0) || (limit_start > 99999))
                    {
                        limit_start = 0;
                    }
                    limit_end = Convert.ToDouble(this.tb2.Text);
                    if ((limit_end < 0) || (limit_end > 99999))
                    {
                        limit_end = 30;
                    }
                }
                catch (Exception) { }


                //判断是否可以直接计算
                if ((this.last_security == this.security) && (this.last_datetime == this.picker.SelectedDate.Value)
                    && (this.limit_start == this.last_limit_start) && (this.limit_end == this.last_limit_end))
                {
                    //直接重新计算
                    this.list_data.Clear();
                    this.tb_buy.Text = "";
                    this.tb_sell.Text = "";
                    this.tb_jmr.Text = "";
                    this.tb_0_10.Text = "";
                    this.tb_10_30.Text = "";
                    this.tb_30_100.Text = "";
                    this.tb_100.Text = "";
                    this.lb.Content = "";

                    // Stop then Start restarts the timer's interval from now.
                    m_timer_fresh.Stop();
                    m_timer_fresh.Start();
                    return;
                }
            }
            // From here a new request is made: is_delay_request opens the reuse window, and the
            // security and date are recorded for the next comparison.
            this.newest_datetime = -1;
            is_delay_request = true;
            this.last_security = this.security;
            this.last_datetime = this.picker.SelectedDate.Value;

            m_timer.Stop();
            m_timer.Start();
            // m_timer_time_out is stopped here only on the unsupported-market and NaN-close paths;
            // on the other paths it keeps running after this method returns.
            this.m_timer_time_out.Start();

            // Both limit prices stay -1 until the quote reply computes them from the previous
            // close.
            this._uplimit_price = -1;
            this._lowerlimit_price = -1;
            if(this.data_subscriptor!=null)
            {
                this.data_subscriptor.Cancel();
            }
            // lock_obj is static, so this clear is serialised with every instance of the control
            // that takes the same lock.
            lock (NewBigTradeAnlysis3.lock_obj)
            {
                this.dic_index_to_price_volume.Clear();
            }


            this.tb_buy.Text = "";
            this.tb_sell.Text = "";
            this.tb_jmr.Text = "";
            this.tb_0_10.Text = "";
            this.tb_10_30.Text = "";
            this.tb_30_100.Text = "";
            this.tb_100.Text = "";
            this.lb.Content = "";


            // Only Shanghai/Shenzhen A-share markets and Markets.QuitArrange continue. Any other
            // market shows the unsupported message and returns with is_delay_request and the last
            // security and date already updated.
            if (!this.security.Market.IsOneOfShanghaiShenzhenStockA())
            {
                if (this.security.Market != Markets.QuitArrange)
                {
                    this.tb_state.Text = "暂不支持当前品种！";
                    this.m_timer_time_out.Stop();
                    this.reset_state();
                    return;
                }
                
            }
            this.tb_state.Text = "正在请求";
            this.br_total.Child = this.tb_state;

            // The inputs stay disabled after this method returns; nothing here enables them again.
            this.slider.IsEnabled = false;
            this.btn_cal.IsEnabled = false;
            this.btn_clear.IsEnabled = false;
            this.tb1.IsEnabled = false;
            this.tb2.IsEnabled = false;
            this.main_textbox.IsEnabled = false;
            this.picker.IsEnabled = false;
            try
            {
                limit_start = Convert.ToDouble(this.tb1.Text);
                if ((limit_start < 0) || (limit_start > 99999))
                {
                    limit_start = 0;
                }
                limit_end = Convert.ToDouble(this.tb2.Text);
                if ((limit_end < 0) || (limit_end > 99999))
                {
                    limit_end = 30;
                }
            }
            catch (Exception) { }
            // Recorded after parsing so the next click can compare its bounds with these.
            this.last_limit_start = this.limit_start;
            this.last_limit_end = this.limit_end;

            // The detail request covers 9:25 to 15:00 on the picked date.
            DateTime tss = this.picker.SelectedDate.Value;
            this.end_time = new DateTime(tss.Year, tss.Month, tss.Day, 15, 0, 0);
            this.start_time = new DateTime(tss.Year, tss.Month, tss.Day, 9, 25, 0);
            

            // The quote supplies the previous close, so the limit prices are known before
            // transaction details are requested.
            HashSet<Field> fields = new HashSet<Field>
            {
                QuoteField.full_code,
                QuoteField.prev_close,
                QuoteField.security_name,
                QuoteField.latest
            };
            RealtimeRequestArgs request_arg = new RealtimeRequestArgs(this._security, fields);

            DataService.Current.Provider.SendRequest(request_arg).RequestReplied((_, data) =>
            {
                RealtimeReplyData quote_data = data as RealtimeReplyData;
                // A reply without this security ends the chain here: no detail request is sent and
                // m_timer_time_out is not stopped.
                if (!quote_data.data.ContainsKey(this._security))
                    return;
                double prev_close = quote_data.data[this._security][QuoteField.prev_close].ValueAs<double>();
                // A NaN previous close is reported through request_next on the UI thread, and no
                // detail request is sent.
                if (double.IsNaN(prev_close))
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        this.request_next("  该日期暂无交易数据");
                    }));
                    this.m_timer_time_out.Stop();
                    return;
                }
                this._prev_close_price = prev_close;
                // Adding 0.005 before truncating to cents rounds half up for positive prices.
                // Example: previous close 10.37 gives 11.407 + 0.005 = 11.412, ×100 = 1141.2,
                // truncated to 1141, so 11.41; the lower limit is 9.333 + 0.005 = 9.338, so 9.33.
                this._uplimit_price = (int)((this._prev_close_price * 1.1 + 0.005) * 100) / 100.0;
                this._lowerlimit_price = (int)((this._prev_close_price * 0.9 + 0.005) * 100) / 100.0;

                // The detail request takes end_time before start_time; its reply goes to
                // OnHandleReply, and the request is also registered with GC_Timer_Instance.
                transaction_detail_RequestArgs request_arg1 = new transaction_detail_RequestArgs(this._security, this.end_time, this.start_time, this.request_fileds);
                var Request_2 = DataService.Current.Provider.SendRequest(request_arg1);
                Request_2.RequestReplied(this.OnHandleReply);
                GC_Timer_Instance.GetInstance().AddNewRequest(Request_2);
            });
        }
        #endregion

        #region 其他方法
        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            try
            {
                // Hands the link's absolute URI to Process.Start as the file name; any exception
                // is swallowed.
                Process update_url = new Process { StartInfo = { FileName = e.Uri.AbsoluteUri } };
                update_url.Start();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 点击使用说明 自动弹出使用说明
        /// </summary>
        private void ShowInstruction(object sender, RoutedEventArgs e)
        {
            // Each call opens a new non-modal window, 807 × 540 and centred on screen; as a WPF
            // owned window it stays above the main window.
            WeldalioWindow module_window = new WeldalioWindow(true, true)
            {
                Content = new UserControl1(),
                Width = 807,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            module_window.Focus();
            module_window.Height = 540;
            module_window.Owner = Application.Current.MainWindow;
            module_window.EnableEscapeQuit();
            // Title, caption margin and the hidden maximize button are applied once the window has
            // loaded.
            module_window.Loaded += (sender1, e1) =>
            {
                module_window.Title = "全市场大单监控";
                module_window.SetTitleContent("全市场大单监控");
                module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                module_window.MaximizeButton.Visibility = Visibility.Collapsed;
            };
            // Clearing Content on Unloaded detaches the UserControl1 instance from the window.
            module_window.Unloaded += (s1, e1) =>
            {
                module_window.Content = null;
            };
            module_window.Show();
        }

        /// <summary>
        /// 使用说明窗口加载后设置标题和按钮
        /// </summary>
        private static void init_instruction_window(WeldalioWindow module_window)
        {
            // Sets a fixed caption, hides maximize and minimize, and forbids resizing; being
            // static, it acts only on the window passed in.
            module_window.SetTitleContent("远航超级资金使用说明");
            module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
            module_window.MaximizeButton.Visibility = Visibility.Collapsed;
            module_window.MinimizeButton.Visibility = Visibility.Collapsed;
            module_window.ResizeMode = ResizeMode.NoResize;
        }
        #endregion

        #endregion
    }
}
