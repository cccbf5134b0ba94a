/*
 * Handles user input for a trade-analysis control and prepares what its grid shows. A context menu
 * flips three display flags held in the check_menu_instance singleton, and each change updates the
 * button caption and calls out_put_data. Showing the control loads a trade date and realtime data
 * and starts a timer that fetches display text and a link; hiding it clears the cache and stops
 * that work. The calculate button checks the amount limits and then takes one of two paths: an
 * identical repeat within the m_timer window only restarts m_timer_fresh, while anything else
 * locks the inputs and starts a request with a timeout timer. Nested classes hold grid rows and
 * turn each row's extra info into a remark cell.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.StockWarn;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 显示行情
    /// </summary>
    public partial class NewBigTradeAnlysis : UserControl, INewThemeColorChangedInterface
    {
        #region control event

        /// <summary>
        /// 右键菜单
        /// </summary>
        private ContextMenu MakeDisplayMenu()
        {

            // The menu is built from scratch on each call. The check-state handler below finds
            // items by their header text, so those strings must match the headers set here
            // exactly.
            ContextMenu display_menu = new ContextMenu();
            if (display_menu.Items.Count > 0)//显示菜单每次都是重新创建
            {
                display_menu.Items.Clear();
            }
            MenuItem item_all = new MenuItem();
            display_menu.Items.Add(item_all);
            item_all.Header = "全选";
            // The select-all item works as a toggle. If any of the three flags is off, all three
            // are turned on; only when all three are already on are they all turned off. For
            // example, DaBan on, Sell off and Buy on gives all three on.
            item_all.Click += (sender, e) =>
            {
                if (check_menu_instance.get_instance().Option_Buy == false ||
                    check_menu_instance.get_instance().Option_DaBan == false ||
                    check_menu_instance.get_instance().Option_Sell == false)
                {
                    check_menu_instance.get_instance().Option_DaBan = true;
                    check_menu_instance.get_instance().Option_Sell = true;
                    check_menu_instance.get_instance().Option_Buy = true;
                }
                else
                {
                    check_menu_instance.get_instance().Option_DaBan = false;
                    check_menu_instance.get_instance().Option_Sell = false;
                    check_menu_instance.get_instance().Option_Buy = false;
                }
                // The caption and the table are both refreshed, because both read the shared
                // flags.
                change_menu_title_name();
                out_put_data();
            };


            MenuItem item_name = new MenuItem();
            display_menu.Items.Add(item_name);
            item_name.Header = "打板资金";
            item_name.Click += (sender, e) =>
            {
                // The flag is kept in check_menu_instance rather than in this control, so
                // SpecialConvert reads the same value when rows are converted again through
                // out_put_data.
                check_menu_instance.get_instance().Option_DaBan = !check_menu_instance.get_instance().Option_DaBan;
                out_put_data();
                change_menu_title_name();
            };

            MenuItem item_time = new MenuItem();
            display_menu.Items.Add(item_time);
            item_time.Header = "被动卖出";
            item_time.Click += (sender, e) =>
            {
                check_menu_instance.get_instance().Option_Sell = !check_menu_instance.get_instance().Option_Sell;
                out_put_data();
                change_menu_title_name();
            };

            MenuItem item_point = new MenuItem();
            display_menu.Items.Add(item_point);
            item_point.Header = "被动买入";
            item_point.Click += (sender, e) =>
            {
                check_menu_instance.get_instance().Option_Buy = !check_menu_instance.get_instance().Option_Buy;
                out_put_data();
                change_menu_title_name();
            };

            // Check marks are not bound to the flags. They are recomputed each time the menu
            // becomes visible, so they always reflect the current flag values when the menu opens.
            display_menu.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {

                    foreach (var i in display_menu.Items)
                    {
                        MenuItem item = i as MenuItem;
                        if (item != null)
                        {

                            if (item.Header.ToString() == "全选")
                            {
                                // Select-all shows as checked only when all three flags are true.
                                if (check_menu_instance.get_instance().Option_Buy == false ||
                                        check_menu_instance.get_instance().Option_DaBan == false ||
                                        check_menu_instance.get_instance().Option_Sell == false)
                                {
                                    item.IsChecked = false;
                                }
                                else
                                {
                                    item.IsChecked = true;
                                }
                            }
                            else if (item.Header.ToString() == "打板资金")
                            {
                                if (check_menu_instance.get_instance().Option_DaBan)
                                {
                                    item.IsChecked = true;
                                }
                                else
                                {
                                    item.IsChecked = false;
                                }
                            }
                            else if (item.Header.ToString() == "被动卖出")
                            {
                                if (check_menu_instance.get_instance().Option_Sell)
                                {
                                    item.IsChecked = true;
                                }
                                else
                                {
                                    item.IsChecked = false;
                                }
                            }
                            else if (item.Header.ToString() == "被动买入")
                            {
                                if (check_menu_instance.get_instance().Option_Buy)
                                {
                                    item.IsChecked = true;
                                }
                                else
                                {
                                    item.IsChecked = false;
                                }
                            }
                        }
                    }
                }
            };
            return display_menu;
        }

        #endregion

        #region menu 方法
        private void change_menu_title_name()
        {
            // Collects the enabled options in a fixed order: DaBan, then Sell, then Buy. That
            // order decides how the joined caption reads.
            List<string> list = new List<string>();
            if (check_menu_instance.get_instance().Option_DaBan)
            {
                list.Add("打板资金");
            }

            if (check_menu_instance.get_instance().Option_Sell)
            {
                list.Add("被动卖出");
            }

            if (check_menu_instance.get_instance().Option_Buy)
            {
                list.Add("被动买入");
            }

            string str_cotent = "";
            // When no option or all three are selected, the generic caption is used instead of a
            // list. Otherwise the names are joined with "&". For example, DaBan and Buy on gives
            // "打板资金&被动买入".
            if (list.Count == 0 || list.Count == 3)
            {
                str_cotent = "备注";
            }
            else
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0)
                    {
                        str_cotent += "&";
                    }
                    str_cotent += list[i];
                }
            }
            // The DockPanel is created once and then reused, so later calls only change its text.
            // tb_title is added last, so with DockPanel's default LastChildFill it fills the space
            // left beside tb_btn.
            if (panel_beizhu == null)
            {
                panel_beizhu = new DockPanel();
                panel_beizhu.Children.Add(tb_btn);
                panel_beizhu.Children.Add(tb_title);
                DockPanel.SetDock(tb_title, Dock.Left);
                DockPanel.SetDock(tb_btn, Dock.Right);
                menu_button.Content = panel_beizhu;
            }
            tb_title.Text = str_cotent;
            // The tooltip repeats the caption, so a combined caption that gets cut off can still
            // be read in full.
            menu_button.ToolTip = str_cotent;
        }

        #endregion

        #region 活动入口

        private async void request_ad()
        {
            // Nothing is fetched while _ParentModule is null. Otherwise the response string goes
            // straight to par_text.
            if (_ParentModule == null)
                return;
            string str_text = await Core.Globals.HttpGetStringAsync("http://ads.example/ads/api/get/adinfo/167-1303/", false);
            par_text(str_text);
        }
        /// <summary>
        /// Parses the JSON response. Display text and a link are used only when errorcode reads "0"
        /// and the path result, then the fixed key, then data, then ad exists.
        /// </summary>
        private void par_text(string str_text)
        {
            string str_utf8text;
            string str_url;
            // Invalid JSON, or a missing property reached through GetProperty (which throws), is
            // caught by the outer handler and ignored, so the current text and link stay as they
            // are.
            try
            {
                using System.Text.Json.JsonDocument doc = System.Text.Json.JsonDocument.Parse(str_text);
                var root = doc.RootElement;
                var error_code = root.GetProperty("errorcode");
                if(error_code.ToString()== "0")
                {
                    var result =  root.GetProperty("result");
                    result = result.GetProperty("167-1303");
                    var data = result.GetProperty("data");
                    str_utf8text = "";
                    str_url = "";
                    // The loop only checks whether data has an "ad" member. Inside ad, each child
                    // object may give "text" and "ad_url"; if several children have them, the last
                    // value of each wins, and each field is taken on its own.
                    foreach (var information in data.EnumerateObject())
                    {
                        if (information.Name == "ad")
                        {
                            var info = data.GetProperty("ad");
                            foreach (var child in info.EnumerateObject())
                            {
                                result = child.Value;
                                if(result.TryGetProperty("text",out var str_utf8text_json))
                                {
                                    string str_temp = str_utf8text_json.ToString();
                                    str_utf8text = str_temp;
                                }
                                result = child.Value;
                                if (result.TryGetProperty("ad_url", out var str_utf8text_json_url))
                                {
                                    string str_temp_url = str_utf8text_json_url.ToString();
                                    str_url = str_temp_url;
                                }
                            }
                        }
                    }
                    // The UI is touched only when both the text and the link are non-empty, so a
                    // half-filled response changes nothing.
                    if (string.IsNullOrEmpty(str_utf8text) == false && string.IsNullOrEmpty(str_url) == false)
                    {
                        // run and hyper_link are UI elements, so the update is posted to the
                        // Dispatcher. par_text can be reached from a timer callback through
                        // request_ad.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            run.Text = str_utf8text;
                            try
                            {
                                if(str_url.IndexOf("http://") >= 0 || str_url.IndexOf("https://") >= 0)
                                    hyper_link.NavigateUri = new Uri(str_url);
                                else
                                    hyper_link.NavigateUri = new Uri("http://" + str_url);
                            }
                            catch(Exception ex)
                            {
                                Weldalio.Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(new Weldalio.Sdk.Apm.WidgetStatisticInfo() { WidgetName = "NewBigTradeAnlysis", Business = "par_text" }, ex);
                            }
                        }));
                    }

                }
            }
            catch (Exception)
            {
                // ignore
            }
        }
        #endregion


        #region 右侧的 > 按钮
        private WeldalioIcon InitRightImage(ImageType imageType)
        {
            // Returns a fixed-size icon for Left or Right. Any other ImageType falls through and
            // returns null.
            switch (imageType)
            {
                case ImageType.Left:
                    return new WeldalioIcon("DrawingGroup.BigTradeLeft") { SizePattern = IconSizePattern.Fixed };
                case ImageType.Right:
                    return new WeldalioIcon("DrawingGroup.BigTradeRight") { SizePattern = IconSizePattern.Fixed };
                default:
                    break;
            }
            return null;
        }
        #endregion

        public void HandleThemeColorChanged()
        {
            // On a theme change, shared_image is re-tinted with the C2 brush key when it exists.
            // Any exception is swallowed, so a failure leaves the old colour in place.
            try
            {
                if (shared_image != null)
                {
                    SetImageColorChanged(shared_image, BrushKeys.C2);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Static, so every instance of this control shares this one lock. btn_cal_Click holds it
        /// while clearing dic_index_to_price_volume.
        /// </summary>
        private static readonly object lock_obj = new object();

        #region 事件触发

        private void slider_left_changed()
        {
            // Moving the left thumb marks the data as time-filtered and enables the reset button.
            // Both the table and the trade map are then redrawn.
            _is_filter_time = true;
            slider.is_filter = true;
            this.btn_reset_push.IsEnabled = true;
            out_put_data();
            out_put_trade_map();
        }

        private void slider_right_changed()
        {
            // Does the same as the left handler, so either thumb puts the view into filtered mode.
            _is_filter_time = true;
            slider.is_filter = true;
            this.btn_reset_push.IsEnabled = true;
            out_put_data();
            out_put_trade_map();
        }


        private void btn_reset_push_Click(object sender, RoutedEventArgs e)
        {
            // State is reset first, so the table and trade map are then drawn from the reset
            // state.
            reset_state();
            out_put_data();
            out_put_trade_map();


        }


        private void lb_right_image_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the distribution panel br_expand. The choice is saved in personal_center as
            // "false" (collapsed) or "true" (shown), and the parent window is resized to 646 when
            // collapsed and 847 when shown.
            if (this.br_expand.IsVisible)
            {
                WeldalioIcon shared_image = InitRightImage(ImageType.Right);
                this.lb_right_image.Content = shared_image;
                this.br_expand.Visibility = Visibility.Collapsed;
                personal_center.instance.SetValue("layout_set/layout_btn_state/bigtrade_collapsed_button", "false", true);
                lb_right_image.ToolTip = "显示分布图";
                // The parent window is looked up on first use and then cached in parent_window for
                // later toggles.
                if (parent_window == null)
                    parent_window = WeldalioWindow.GetParentWindow(this);
                parent_window.Width = 646;
                WeldalioBratenor.Current.SendActionInPage(24969, BratenorInputDevice.IDT_MOUSE, BratenorUserInput.UI_CLICK, BratenorBurying.BURY_NONE, new[] { "隐藏分布", "L2-超级资金" });
            }
            else
            {
                WeldalioIcon shared_image = InitRightImage(ImageType.Left);
                this.lb_right_image.Content = shared_image;
                this.br_expand.Visibility = Visibility.Visible;
                personal_center.instance.SetValue("layout_set/layout_btn_state/bigtrade_collapsed_button", "true", true);
                lb_right_image.ToolTip = "隐藏分布图";
                if (parent_window == null)
                    parent_window = WeldalioWindow.GetParentWindow(this);
                parent_window.Width = 847;
            }
        }
        private void picker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stores the picked date as yyyyMMdd text. SelectedDate.Value throws if the selection
            // is cleared to null.
            str_date = this.picker.SelectedDate.Value.ToString("yyyyMMdd");
        }


        private void btn_clear_Click(object sender, RoutedEventArgs e)
        {
            // Restores the defaults. That means no rows, today's date and an amount range from 30
            // to 99999. The slider spans 9:30 to 15:00 today with no time filter, and scroll
            // watching is off.
            list_data.Clear();

            this.lb.Content = "";
            this.picker.SelectedDate = DateTime.Today;
            this.tb1.Text = "30";
            this.tb2.Text = "99999";
            _is_filter_time = false;
            slider.is_filter = false;
            this.btn_reset_push.IsEnabled = false;
            slider.left_value_min = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 9, 30, 0);
            slider.left_value = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 9, 30, 0);
            slider.right_value_max = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 15, 0, 0);
            slider.right_value = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 15, 0, 0);
            slider.reset();
            _is_watch_scroll_change = false;
            // After the defaults are restored, a calculation runs again through btn_cal_click.
            btn_cal_click();
            WeldalioBratenor.Current.SendActionInPage(24942, BratenorInputDevice.IDT_MOUSE, BratenorUserInput.UI_CLICK, BratenorBurying.BURY_NONE, new[] { "重置", "L2-超级资金" });

        }


        private void tb1_TextChanged(object s1, TextChangedEventArgs e1)
        {
            // Any edit to the lower bound throws away the loaded rows and blanks every total and
            // bucket field. This keeps results for the old bounds from staying on screen. br_total
            // shows tb_state again.
            list_data.Clear();
            tb_buy.Text = "";
            tb_sell.Text = "";
            tb_jmr.Text = "";
            br_total.Child = tb_state;
            tb_state.Text = "";
            tb_0_10.Text = "";
            tb_10_30.Text = "";
            tb_30_100.Text = "";
            tb_100.Text = "";
            this.lb.Content = "";
            reset_state();
        }
        private void tb2_TextChanged(object s1, TextChangedEventArgs e1)
        {
            // Same clearing as tb1_TextChanged, so editing either bound leaves the view empty
            // until the next calculation.
            list_data.Clear();
            tb_buy.Text = "";
            tb_sell.Text = "";
            tb_jmr.Text = "";
            br_total.Child = tb_state;
            tb_state.Text = "";
            tb_0_10.Text = "";
            tb_10_30.Text = "";
            tb_30_100.Text = "";
            tb_100.Text = "";
            this.lb.Content = "";
            reset_state();
        }
        private void main_textbox_MouseDown(object sender1, MouseButtonEventArgs e1)
        {
            // If the box's Tag holds a WarnTag, clicking rewrites the text as the security code, a
            // space, and the name.
            WarnTag tag = this.main_textbox.Tag as WarnTag;
            if (tag != null)
            {
                this.main_textbox.Text = tag.WarnSecurity.Code + " " + tag.Name;
            }
        }
        private async void setting_button_Click(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
            });
        }
        private void NewBigTradeAnlysis_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter starts a calculation, including an Enter handled by an IME. An Enter that
            // comes from main_textbox is ignored here and left to that box.
            if (e.Key == Key.Enter || e.ImeProcessedKey == Key.Enter)
            {
                if (e.OriginalSource == main_textbox)
                    return;
                btn_cal_click();
            }

        }
        private async void NewBigTradeAnlysis_IsVisibleChanged(object s1, DependencyPropertyChangedEventArgs e1)
        {
            // Cleared on every visibility change, so the first calculation afterwards always goes
            // the full request path instead of the repeat shortcut.
            is_delay_request = false;
            if ((bool)e1.NewValue)
            {
                change_menu_title_name();
                m_timer_queset_ad.Stop();
                // Stopping and then starting restarts the timer's interval from zero.
                m_timer_queset_ad.Start();
                Security sec = new Security("USHI", "1A0001");
                // When no session is cached for the reference security, today's time info is
                // requested and saved first, so GetTradeDate has data to read. Otherwise the
                // cached trade date is used directly.
                if (string.IsNullOrEmpty(time_zone_market_info_service.instance.GetSession(sec)))
                {
                    string ss = (await NewProtocol.DataCenter.RequestTodayTimeInfoV2(sec)).AsString();
                    time_zone_market_info_service.instance.SaveData(sec, ss);
                    string str_date = time_zone_market_info_service.instance.GetTradeDate(sec);
                    try
                    {
                        // The trade date must be in yyyyMMdd format. In this branch a parse
                        // failure is reported and the method returns before any realtime request
                        // is made.
                        DateTime date = DateTime.ParseExact(str_date, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                        picker.SelectedDate = date;
                    }
                    catch (Exception ex)
                    {
                        Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(new Sdk.Apm.WidgetStatisticInfo() { WidgetName = "NewBigTradeAnlysis", Business = "IsVisibleChanged" }, ex);
                        return;
                    }
                    // Realtime fields for the current _security are requested and passed to
                    // InitAddDialogData, and then break_stocks starts its own requests if it
                    // exists.
                    RealtimeReplyDataWithCache result = new RealtimeReplyDataWithCache(await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security> { _security }, this.list_fields));
                    InitAddDialogData(result, _security);
                    if (break_stocks != null)
                    {
                        break_stocks.RequestDataAsync();
                    }

                }
                else
                {
                    string str_date = time_zone_market_info_service.instance.GetTradeDate(sec);
                    try
                    {
                        DateTime date = DateTime.ParseExact(str_date, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                        picker.SelectedDate = date;
                    }
                    catch (Exception ex)
                    {
                        // In this branch a parse failure is only reported. The realtime request
                        // below still runs, and the picker keeps its previous date.
                        Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(new Sdk.Apm.WidgetStatisticInfo() { WidgetName = "NewBigTradeAnlysis", Business = "IsVisibleChanged" }, ex);
                    }
                    RealtimeReplyDataWithCache result = new RealtimeReplyDataWithCache(await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security> { _security }, this.list_fields));
                    InitAddDialogData(result, _security);
                    if (break_stocks != null)
                    {
                        break_stocks.RequestDataAsync();
                    }

                }
            }
            else
            {
                // Hiding the control clears the cache, stops the periodic fetch timer and stops
                // break_stocks, so nothing keeps requesting while the control is unseen.
                ClearCache();
                m_timer_queset_ad.Stop();
                if (break_stocks != null)
                {
                    break_stocks.StopRequest();
                }
            }
        }
        private void M_timer_time_queset_ad_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Each tick fetches and parses the display text again.
            request_ad();
        }
        private void M_timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // m_timer marks a window after each full request. While it has not fired,
            // is_delay_request stays true and an identical calculation takes the shortcut. When it
            // fires, the flag clears and m_timer stops, so it fires only once per start.
            is_delay_request = false;
            m_timer.Stop();
        }
        private void M_timer_fresh_Elapsed(object sender, ElapsedEventArgs e)
        {
            // request_next runs on the UI thread through Dispatcher.Invoke, and the timer then
            // stops itself, so each start gives one refresh.
            this.Dispatcher.Invoke(() =>
            {
                request_next();
            });
            m_timer_fresh.Stop();
        }
        private void M_timer_time_out_Elapsed(object sender, ElapsedEventArgs e)
        {

            this.Dispatcher.Invoke(() =>
            {
                // On timeout, request_next is given the timeout message instead of the no-argument
                // call. The timer then stops so the message is shown only once.
                request_next("请求超时");
            });
            m_timer_time_out.Stop();
        }
        private void btn_cal_Click(object se1, RoutedEventArgs e1)
        {
            // The click is reported along with the current lower bound text.
            WeldalioBratenor.Current.SendActionInPage(24902, BratenorInputDevice.IDT_MOUSE, BratenorUserInput.UI_CLICK, BratenorBurying.BURY_NONE, new[] { "计算金额" + tb1.Text, "L2-超级资金" });
            _is_to_end_when_push = true;
            _is_watch_scroll_change = false;
            // Strips the ↑ and ↓ sort markers from text headers, so no column shows a sort
            // direction after a new query. Headers whose content is a Button are skipped.
            foreach (DataGridColumn column in data_grid.Columns)
            {
                if (column.Header is DataGridColumnHeader)
                {
                    object cc = ((column.Header as DataGridColumnHeader)!.Content);
                    if (cc is Button cc_cc)
                        continue;
                    else
                    {
                        string str_header = cc.ToString();
                        str_header = str_header.Replace("↑", "");
                        str_header = str_header.Replace("↓", "");
                        (column.Header as DataGridColumnHeader)!.Content = str_header;
                    }
                }

            }
            // The slider's outer bounds are reset to 9:30 and 15:00 today before the state is
            // reset.
            slider.left_value_min = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 9, 30, 0);
            slider.right_value_max = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 15, 0, 0);
            reset_state();
            // Repeat shortcut: inside the m_timer window, if the security, date and both checked
            // limits all equal the last query, the shown results are blanked and m_timer_fresh is
            // restarted. request_next then runs when that timer fires, and no new full request is
            // started.
            if (is_delay_request)
            {
                try
                {
                    // A lower limit outside 0 to 99999 becomes 0, and an upper limit outside that
                    // range becomes 30. For example, tb1 "-5" gives 0 and tb2 "100000" gives 30.
                    // Text that is not a number throws, is reported, and leaves that limit at its
                    // previous value.
                    limit_start = Convert.ToDouble(tb1.Text);
                    if (limit_start < 0 || limit_start > 99999)
                        limit_start = 0;
                    limit_end = Convert.ToDouble(tb2.Text);
                    if (limit_end < 0 || limit_end > 99999)
                        limit_end = 30;
                }
                catch (Exception ex)
                {
                    Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(new Sdk.Apm.WidgetStatisticInfo() { WidgetName = "NewBigTradeAnlysis", Business = "NewBigTradeAnlysis" }, ex);
                }
                if (last_security == security)
                {
                    if (last_datetime == picker.SelectedDate.Value)
                    {
                        if (limit_start == last_limit_start && limit_end == last_limit_end)
                        {
                            list_data.Clear();
                            tb_buy.Text = "";
                            tb_sell.Text = "";
                            tb_jmr.Text = "";
                            tb_0_10.Text = "";
                            tb_10_30.Text = "";
                            tb_30_100.Text = "";
                            tb_100.Text = "";
                            lb.Content = "";
                            m_timer_fresh.Stop();
                            m_timer_fresh.Start();
                            return;
                        }
                    }

                }
            }
            // Full request path. The security and date are recorded for the next repeat check, the
            // repeat window m_timer is restarted, and the timeout timer is started.
            newest_datetime = -1;
            is_delay_request = true;
            last_security = security;

            last_datetime = picker.SelectedDate.Value;
            m_timer.Stop();
            m_timer.Start();
            m_timer_time_out.Start();
            // The limit-up and limit-down prices are set to -1 so they are found again for the new
            // request.
            _uplimit_price = -1;//when push stocks, reset
            _lowerlimit_price = -1;
            // The dictionary is cleared under the shared static lock, so the clear does not
            // overlap with other code that takes lock_obj.
            lock (lock_obj)
            {
                dic_index_to_price_volume.Clear();
            }
            tb_buy.Text = "";
            tb_sell.Text = "";
            tb_jmr.Text = "";
            tb_0_10.Text = "";
            tb_10_30.Text = "";
            tb_30_100.Text = "";
            tb_100.Text = "";
            lb.Content = "";

            tb_state.Text = " ";
            br_total.Child = tb_state;
            // Every input that shapes the query is disabled, so its parameters cannot change while
            // the request is running.
            slider.IsEnabled = false;
            btn_cal.IsEnabled = false;
            btn_clear.IsEnabled = false;
            tb1.IsEnabled = false;
            tb2.IsEnabled = false;
            main_textbox.IsEnabled = false;
            picker.IsEnabled = false;
            try
            {


                // The same range checks as the repeat path are applied again, because the repeat
                // path is skipped whenever is_delay_request is false.
                limit_start = Convert.ToDouble(tb1.Text);
                if (limit_start < 0 || limit_start > 99999)
                {
                    limit_start = 0;
                }
                limit_end = Convert.ToDouble(tb2.Text);
                if (limit_end < 0 || limit_end > 99999)
                {
                    limit_end = 30;
                }
            }
            catch (Exception ex)
            {
                Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(new Sdk.Apm.WidgetStatisticInfo() { WidgetName = "NewBigTradeAnlysis", Business = "NewBigTradeAnlysis" }, ex);
            }
            // The limits are stored after checking, so the next repeat test compares the corrected
            // values and not the raw text.
            last_limit_start = limit_start;
            last_limit_end = limit_end;
            StartDoRequest();
        }


        private void do_query()
        {
            // Runs the next request step with no status message.
            request_next();
        }
        /// <summary>
        /// 一个额外信息
        /// </summary>
        public class expand_info
        {
            /// <summary>
            /// Remark data for one grid row. It holds flags for limit-up and limit-down, the amount
            /// and direction pairs, and is_sell, which is used when there are no pairs.
            /// </summary>
            public bool is_upper_limit;//是否涨停
            public bool is_lower_limit;//是否跌停
            /// <summary>
            /// SpecialConvert reads direction code 1 as passive buy and any other code as passive
            /// sell. For limit-down it checks whether the first code is 5.
            /// </summary>
            public List<KeyValuePair<double, int>> list_moneys_to_class = new List<KeyValuePair<double, int>>();//list_moneys_to_class{<成交金额，成交买卖方向>}
            public bool is_sell;
        }
        /// <summary>
        /// datagrid contenttemplate class
        /// </summary>
        public class BigTradeTableClass
        {
            /// <summary>
            /// Each Display name gives the caption for its column. info is not shown as text;
            /// SpecialConvert turns it into the remark cell.
            /// </summary>
            [System.ComponentModel.DataAnnotations.Display(Name = "时间")]
            public string time { get; set; }

            [System.ComponentModel.DataAnnotations.Display(Name = "方向")]
            public string fang_xiang { get; set; }

            [System.ComponentModel.DataAnnotations.Display(Name = "金额")]
            public string money { get; set; }

            [System.ComponentModel.DataAnnotations.Display(Name = "平均成本")]
            public string ave { get; set; }

            [System.ComponentModel.DataAnnotations.Display(Name = "备注")]
            public expand_info info { get; set; }

            public BigTradeTableClass(string ti, string fx, string mo, string av, expand_info inf)
            {
                time = ti;
                fang_xiang= fx;
                money = mo;
                ave = av;
                info = inf;
            }
        }
        /// <summary>
        /// 根据“成交方向”和“备注”，调整表格中“方向”列内容
        /// </summary>
        public class SpecialConvert : System.Windows.Data.IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // One-way converter: ConvertBack returns Binding.DoNothing. It builds an
                // expand_label from expand_info.
                expand_info info = value as expand_info;
                // && binds tighter than ||. An empty string is returned when info is null, or when
                // there are no pairs and neither limit flag is set.
                if (info == null || info.list_moneys_to_class.Count == 0 && !info.is_upper_limit && !info.is_lower_limit)
                {
                    return "";
                }
                expand_label expand = new expand_label();
                List<string> list = new List<string>();
                string opendirection = "";
                // With the DaBan option off, no limit or DaBan label is added. Pairs are still
                // listed according to the Buy and Sell options.
                if(check_menu_instance.get_instance().Option_DaBan)
                { 
                    // When there are pairs, the limit status is judged from the first pair.
                    // Limit-up with first code 1 puts "(涨停)" before each pair entry, and limit-up
                    // with another code adds "打板资金" first. Limit-down with first code 5 puts
                    // "(跌停)" before each entry.
                    if (info.list_moneys_to_class.Count > 0)//成交明细大于1  涨跌停在第一个明细前面
                    {
                        if (info.is_upper_limit)
                        {
                            if (info.list_moneys_to_class[0].Value == 1)
                            {
                                opendirection = "(涨停)";
                            }
                            else
                            {
                                list.Add("打板资金");
                            }
                        }
                        else if (info.is_lower_limit)
                        {
                            if (info.list_moneys_to_class[0].Value == 5)
                            {
                                opendirection = "(跌停)";
                            }
                        }
                    }
                    else//成交明细小于1  涨跌停显示
                    {
                        if (info.is_upper_limit)
                        {
                            if (info.is_sell)
                            {//涨停被封卖出算主力卖出
                                list.Add("(涨停)");
                            }
                            else
                            {
                                list.Add("打板资金");
                            }
                        }
                        else if (info.is_lower_limit)
                        {
                            if (info.is_sell)
                            {//跌停被封买入算主力买入
                            }
                            else
                            {
                                list.Add("(跌停)");
                            }
                        }
                    }
                }

                // Each pair shows its amount divided by 10000, rounded to a whole number and
                // left-padded to width 4. For example, 1234567 gives "被动买入 123万元". When the
                // matching option is off, only a non-empty prefix is added, once per pair.
                foreach (KeyValuePair<double, int> pair in info.list_moneys_to_class)
                {
                    if (pair.Value == 1)
                    {
                        if (check_menu_instance.get_instance().Option_Buy)
                        {
                            list.Add(opendirection + "被动买入" + (pair.Key / 10000).ToString("F0").PadLeft(4) + "万元");
                        }
                        else
                        {
                            if(!string.IsNullOrEmpty(opendirection))
                                list.Add(opendirection);
                        }

                    }
                    else
                    {
                        if (check_menu_instance.get_instance().Option_Sell)
                        {
                            list.Add(opendirection + "被动卖出" + (pair.Key / 10000).ToString("F0").PadLeft(4) + "万元");
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(opendirection))
                                list.Add(opendirection);
                        }
                    }
                }
                // With no entries the cell is blank. With one entry it shows that entry. With
                // more, it shows the first entry, makes the expander visible and hands over the
                // whole list through list_show_text.
                if (list.Count == 0)
                {
                    expand.Left_expand.Content = "";
                    expand.right_expand.Visibility = Visibility.Collapsed;
                }
                else if (list.Count == 1)
                {
                    expand.Left_expand.Content = "  " + list[0];
                    expand.right_expand.Visibility = Visibility.Collapsed;
                }
                else
                {
                    expand.Left_expand.Content = "  " + list[0];
                    expand.right_expand.Visibility = Visibility.Visible;
                    expand.list_show_text = list;
                }
                // The cell has a fixed size of 175 by 18 and is aligned to the top left, so a long
                // first entry does not resize the row.
                expand.Width = 175;
                expand.Height = 18;
                expand.Margin = ThickNessHelper.zero;
                expand.VerticalAlignment = VerticalAlignment.Top;
                expand.HorizontalAlignment = HorizontalAlignment.Left;
                return expand;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Editing never writes back to the row data.
                return Binding.DoNothing;
            }
        }
        #endregion

        private partial class every_trade_struct
        {
            public double buy_vol;
            public double buy_money;
            public double sell_vol;
            public double sell_money;
            /// <summary>
            /// Arguments go in this order: buy volume, buy money, sell volume, sell money. Swapping
            /// two of them silently mixes up the totals.
            /// </summary>
            public every_trade_struct(double bvo, double bmo, double svo, double smo)
            {
                this.buy_vol = bvo;
                this.buy_money = bmo;
                this.sell_vol = svo;
                this.sell_money = smo;
            }
        }
    }
}
