/*
 * Scans a list of securities read from a text file and builds per-code summaries or per-trade
 * export files from their intraday transaction details. It also runs a code search box whose popup
 * picks one security and triggers the calculation, a context menu that toggles three shared
 * display options, and a one-off fetch of promotional text for a hyperlink. The batch paths are
 * request chains: a request for list_all_code[cur_index] is answered by a handler that loads
 * dic_index_to_price_volume under lock_obj and calls deal_data_to_every_trade to fill
 * list_all_trade_data. The handler then aggregates or writes those trades and, on the UI thread,
 * increments cur_index and requests the next code. Because cur_index, the dictionaries and the
 * totals are shared fields, only one chain should run at a time.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Quotes;
using CodeListReplyData = Weldalio.Sdk.Quotes.CodeListReplyData;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.UI.Controls;
using ReplyData = Weldalio.Sdk.ReplyData;
using WarnTag = Weldalio.Sdk.Warn.WarnTag;

namespace Module.TransactionDetails
{
	public partial class BigTradeAnlysis : UserControl,IWeakEventListener
    {
        /// <summary>
        /// Reply handler for the summary scan. It checks that the reply belongs to
        /// list_all_code[cur_index], rebuilds the price/volume dictionary, and lets
        /// deal_data_to_every_trade turn it into list_all_trade_data. It then sums big trades into
        /// total_buy and total_Sel and appends signed entries to dic_time_to_money, then hands over
        /// to request_all_code_next on the UI thread.
        /// </summary>
        public void OnHandleAllCodeHistoryReply(Requestor requestor, ReplyData data)
        {
            var reply_temp = data as transaction_detail_ReplyData;
            // Totals are per code, so they are zeroed on every reply before any early exit.
            total_Sel = total_buy = 0;
            // A reply for a code other than the current one, missing request args or an empty data
            // set does not aggregate anything; each case calls request_next instead of continuing
            // the summary chain.
            if (reply_temp.code != list_all_code[cur_index])
            {
                Dispatcher.Invoke(new Action(() => {
                    request_next("");
                }));
                return;
            }
            RequestArgs rt_args = requestor.request_args;
            if (rt_args == null)
            {
                Dispatcher.Invoke(new Action(() => {
                    request_next("");
                }));
                return;
            }

            if (reply_temp.data.Count <= 0)
            {
                Dispatcher.Invoke(new Action(() => {
                    request_next("");
                }));
                return;
            }

            // The dictionary is cleared and refilled under lock_obj, the same lock down_all_data
            // and req_5day_data take when clearing it.
            lock (lock_obj)
            {
                dic_index_to_price_volume.Clear();
                foreach (var p in reply_temp.data)
                {
                    double time = p.Item2[QuoteField.date_time].ValueAs<double>();
                    double price = p.Item2[QuoteField.latest].ValueAs<double>();
                    double volume = p.Item2[QuoteField.transaction_volume].ValueAs<double>();
                    double volclass = p.Item2[QuoteField.volclass].ValueAs<double>();
                    int index = p.Item1;
                    // Keyed by the trade's date_time value, so two records with the same timestamp
                    // leave only the later one in the dictionary.
                    dic_index_to_price_volume[time] = new data_struct(price, volume, volclass, index);
                }
            }

            // Must run after the dictionary is filled, because list_all_trade_data is read right
            // after this call.
            deal_data_to_every_trade();

            foreach (var t in list_all_trade_data)
            {
                // limit is scaled by 10000 before comparing with money, e.g. limit 100 keeps only
                // trades of at least 1,000,000.
                if (t.money < limit * 10000) continue;
                // The same conversion and the same two time filters are used when exporting trades
                // in OnDownLoadAllCodeReply.
                DateTime time_temp = converter.to_datetime((long)t.time, -28800, false);
                // The request window is 9:25 to 15:00, so these checks drop trades stamped in the
                // 15:00 minute and any before 9:30.
                if (time_temp.Hour == 15 && time_temp.Minute == 0) continue;
                if (time_temp.Hour == 9 && time_temp.Minute < 30) continue;
                // volclass 1 counts as a sell: its money goes into total_Sel and is stored
                // negated; every other volclass counts as a buy.
                if (t.volclass == 1)
                {
                    total_Sel += t.money;
                    dic_time_to_money.Add(
                new struct_time_to_value(time_temp, -t.money, t.price));
                }
                else
                {
                    total_buy += t.money;
                    dic_time_to_money.Add(
                new struct_time_to_value(time_temp, t.money, t.price));
                }
            }

            // Invoke blocks until the UI thread has run request_all_code_next, which touches
            // list_data and tb_total.
            Dispatcher.Invoke(new Action(() => {
                request_all_code_next();
            }));

        }
        /// <summary>
        /// Records the current code if its net buying passed the threshold, then advances cur_index
        /// and requests the next code with OnHandleAllCodeHistoryReply as the handler, continuing
        /// the chain until the list is exhausted.
        /// </summary>
        public void request_all_code_next()
        {
            // Threshold is 5*1000*10000 = 50,000,000. Example: buys 80,000,000 and sells
            // 20,000,000 give a net of 60,000,000, shown as "  6000万元" after dividing by 10000,
            // formatting with no decimals and left-padding to six characters.
            if (total_buy - total_Sel >= 5 * 1000 * 10000)//5000万
            {
                list_data.Add(new BigTradeTableClass
                    (
                     list_all_code[cur_index].ToString(),
                ((total_buy - total_Sel) / 10000).ToString("F0").PadLeft(6) + "万元", "", "", null
                    ));
            }

            // cur_index moves past the last code when the list ends, so no further request is sent
            // and the chain stops.
            cur_index++;
            if (cur_index < list_all_code.Count)
            {
                // dic_time_to_money collects entries for one code only, so it is emptied before
                // the next request.
                dic_time_to_money.Clear();
                tb_total.Text = "正在请求" + list_all_code[cur_index].Code.ToString() + "  第" + cur_index.ToString() + "个";
                var args = new transaction_detail_RequestArgs(list_all_code[cur_index], end_time, start_time, request_fileds);
                // Passing end_time before start_time matches the order used by every other
                // transaction_detail_RequestArgs call here.
                DataService.Current.Provider.SendRequest(args).RequestReplied(OnHandleAllCodeHistoryReply);
            }
        }
        /// <summary>
        /// 主输入框
        /// </summary>
        private void InitIputMainTextBox()
        {
            // Builds the code search box and wires its popup list. Typing queries the code list,
            // Down moves into the list, and Return picks either the list's selection or the first
            // entry.
            main_textbox = new TextBox() { VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Center, Width = 150, VerticalAlignment = VerticalAlignment.Center };
            // Input is forced to upper case before on_text_change sends it as the query key.
            main_textbox.CharacterCasing = CharacterCasing.Upper;
            main_textbox.TextWrapping = TextWrapping.Wrap;
            // Two PreviewKeyDown handlers are attached: on_key_down here and the lambda further
            // down; both run for each key.
            main_textbox.PreviewKeyDown += on_key_down;
            main_textbox.TextChanged += on_text_change;
            main_textbox.LostFocus += on_lose_focus;
            main_textbox.GotFocus += on_got_focus;

            pop_up.Placement = PlacementMode.Bottom;
            pop_up.StaysOpen = false;
            pop_up.Child= option_listbox;
            option_listbox.SetForegroundKey("Brush.Text");
            pop_up.PlacementTarget=main_textbox;
            // When the popup opens, the first entry is painted red if there is one; on_key_down
            // clears this once focus moves into the list.
            pop_up.Opened += (object sender, EventArgs e) => {
                if (option_listbox.Items.Count > 0)
                {
                    (option_listbox.Items[0] as ListBoxItem).Background = Brushes.Red;
                }
            };
            option_listbox.SetBorderBrushKey("Brush.Notify");
            // Preselects the first entry so Return inside the list has a SelectedItem to act on.
            option_listbox.Loaded += (object sender, RoutedEventArgs e) =>
            {
                if (option_listbox.Items.Count > 0)
                {
                    option_listbox.SelectedIndex = 0;//默认列表第一个
                }
            };



            // Return inside the list opens the selected entry; with no selection nothing happens.
            option_listbox.KeyDown += (object sender, KeyEventArgs e) =>
            {
                if (e.Key == Key.Return)
                {
                    var item = option_listbox.SelectedItem;
                    if (item == null)
                    {
                        return;
                    }
                    var listbox_item = item as ListBoxItem;
                    this.on_result_item_click(listbox_item.Content as WarnKeyboardElfItem);
                }
            };



            // Return in the text box picks the first list entry rather than the selected one.
            // IME-processed and plain letter, digit, Back and Delete keys pull focus back to the
            // text box.
            main_textbox.PreviewKeyDown += (object sender, KeyEventArgs e) =>
            {
                if (e.Key == Key.Return)
                {
                    // Only acts when the list is showing and non-empty; the try swallows
                    // exceptions raised if the items change while this runs.
                    if (this.option_listbox.IsVisible && this.option_listbox.Items.Count > 0)
                    {
                        try
                        {
                            var listbox_item = this.option_listbox.Items[0] as ListBoxItem;
                            if (listbox_item != null && listbox_item.Content is WarnKeyboardElfItem)
                            {
                                this.on_result_item_click(listbox_item.Content as WarnKeyboardElfItem);
                                listbox_item.Focus();
                            }
                        }
                        catch (Exception)
                        {
                            //避免因列表项变更造成异常
                        }
                    }
                    // Return is marked handled whether or not an entry was picked.
                    e.Handled = true;
                }
                else if (e.Key == Key.ImeProcessed)
                {
                    //这里代表输入法状态下的按键，过滤方向键和功能键
                    if ((e.ImeProcessedKey >= Key.A && e.ImeProcessedKey <= Key.Z)
                        || (e.ImeProcessedKey >= Key.D0) && e.ImeProcessedKey <= Key.D9
                        || Weldalio.UI.Controls.KeyExtension.IsNumPad(e.ImeProcessedKey)
                        || e.ImeProcessedKey == Key.Back
                        || e.ImeProcessedKey == Key.Return
                        || e.ImeProcessedKey == Key.Delete)
                    {
                        // Under an input method the real key is in ImeProcessedKey, so the same
                        // key classes are tested on that value; arrow and function keys leave
                        // focus where it is.
                        main_textbox.Focus();
                    }
                }
                else if ((e.Key >= Key.A && e.Key <= Key.Z)
                    || (e.Key >= Key.D0) && e.Key <= Key.D9
                    || ((e.Key >= Key.NumPad0) && (e.Key <= Key.NumPad9))
                    || (e.Key == Key.Back)
                    || (e.Key == Key.Return)
                    || (e.Key == Key.Delete))
                {
                    // Typing keys return focus to the text box so input continues there even when
                    // focus is in the list.
                    main_textbox.Focus();
                }
            };
        }
        /// <summary>
        /// Down in the focused text box clears the first item's highlight, focuses the list and
        /// raises a synthetic KeyDown Down on it, so the list's own navigation moves the selection
        /// on the same key press.
        /// </summary>
        private void on_key_down(object sender, KeyEventArgs e)
        {
            if (main_textbox.IsFocused && e.Key == Key.Down)
            {
                if (option_listbox.Items.Count > 0)
                {
                    (option_listbox.Items[0] as ListBoxItem).Background = null;
                    option_listbox.Focus();
                    KeyEventArgs key_arg = new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, Key.Down);
                    key_arg.RoutedEvent = Keyboard.KeyDownEvent;
                    option_listbox.RaiseEvent(key_arg);
                }
            }
        }
        private void on_lose_focus(object obj, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Entering the box swaps the search icon for the close icon through resource keys and
        /// empties the text; the resulting TextChanged is ignored by on_text_change because the
        /// text is blank.
        /// </summary>
        private void on_got_focus(object obj, RoutedEventArgs e)
        {
            main_textbox.Resources["bool_is_searche_parth_visibility"] = Visibility.Collapsed;
            main_textbox.Resources["bool_is_close_parth_visibility"] = Visibility.Visible;
            main_textbox.Text = "";
        }

        /// <summary>
        /// Restores the placeholder text and the search icon; on_text_change skips this exact
        /// placeholder, so no query is sent for it.
        /// </summary>
        private void set_default_input_box()
        {
            main_textbox.Text = "输入代码/名称/拼音";
            main_textbox.Resources["bool_is_searche_parth_visibility"] = Visibility.Visible;
            main_textbox.Resources["bool_is_close_parth_visibility"] = Visibility.Collapsed;
        }
        /// <summary>
        /// Marks double clicks handled so they do not route further.
        /// </summary>
        private void on_double_click(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
	/// <summary>
	/// 如输入文字发生变化则事件
	/// </summary>
	/// <param name="obj"></param>
	/// <param name="e"></param>
	private void on_text_change(object obj, TextChangedEventArgs e)
        {
            // Blank text and the placeholder text are the two values that never trigger a code
            // list request.
            if (string.IsNullOrWhiteSpace(main_textbox.Text) || main_textbox.Text == "输入代码/名称/拼音")
            {
                return;
            }
            string query_key = this.main_textbox.Text;
            query_and_fill_options(query_key);
        }
        private void on_text_input()
        {

        }
        /// <summary>
        /// Sends one code list request per text change. On success it puts the list back as the
        /// popup content and fills it; on failure the popup shows no_resule_label instead.
        /// </summary>
        private void query_and_fill_options(string query_key)
        {
            DataService.Current.Provider.SendRequest(new CodeListRequestArgs(query_key, "")).DoneUI(//DoneUI：请求数据成功，
                (Requestor requestor, ReplyData data) => {
                    pop_up.Child = option_listbox;
                    fill_options_from_code_list_items(data as CodeListReplyData, query_key);
                    // The finished requestor is handed to GC_Timer_Instance after the list is
                    // filled.
                    GC_Timer_Instance.GetInstance().AddNewRequest(requestor);
                }).FailUI((Requestor _, FailData data) => {
                    pop_up.Child = no_resule_label;
                });


        }
        /// <summary>
        /// Raises Button.ClickEvent on btn_cal directly, so its Click handlers run as if the user
        /// had clicked it.
        /// </summary>
        private void btn_cal_click()
        {
            RoutedEventArgs btn_event_args = new RoutedEventArgs(Button.ClickEvent);
            this.btn_cal.RaiseEvent(btn_event_args);
        }
        /// <summary>
        /// 填充代码列表数据
        /// </summary>
        /// <param name="reply"></param>
        private void fill_options_from_code_list_items(CodeListReplyData reply, string query_key)
        {
            // Rebuilds the list from scratch on every reply; an empty reply leaves it empty and
            // does not open the popup.
            option_listbox.Items.Clear();
            if (reply.data.Count == 0)
            {
                return;
            }
            int n = 0;
            foreach (var one_code in reply.data)
            {
                var keyboard_elf_item = new WarnKeyboardElfItem(this) { code_item = one_code };

                ListBoxItem add_item = new ListBoxItem() { Content = keyboard_elf_item };
                option_listbox.Items.Add(add_item);
                if (n == 0)
                {
                    // Uses a resource reference, so the first row's background follows the theme's
                    // Brush.HighLight key.
                    add_item.SetResourceReference(ListBoxItem.BackgroundProperty, "Brush.HighLight");
                }
                n++;
            }
            // Opens the popup only when closed, so repeated replies while typing reuse the open
            // popup.
            if (pop_up.IsOpen == false)
            {
                pop_up.IsOpen = true;
            }
        }
        /// <summary>
        /// Closes the popup, builds a Security from the chosen entry's market and code, and
        /// requests its realtime fields; InitAddDialogData applies the reply on the UI thread.
        /// </summary>
        public void on_result_item_click(WarnKeyboardElfItem option_item)
        {
            pop_up.IsOpen = false;
            var option_sec = new Security((Market)option_item.code_item.market, new Code(option_item.code_item.code));

            var request_args = new RealtimeRequestArgs(new List<Security> { option_sec }, list_fields);
            DataService.Current.Provider.SendRequest(request_args).DoneUI((requestor, data) =>
            {
                RealtimeReplyData reply = data as RealtimeReplyData;
                InitAddDialogData(reply, option_sec);
                GC_Timer_Instance.GetInstance().AddNewRequest(requestor);
            });

        }
        /// <summary>
        /// Applies the realtime reply only if it contains the requested security. It shows "code
        /// name" in the box, stores the security in _security, the box Tag and the slider, clears
        /// previous results and then clicks btn_cal.
        /// </summary>
        private void InitAddDialogData(RealtimeReplyData replay, Security sec)
        {
            if (replay.data.ContainsKey(sec))
            {
                Dictionary<Field, FieldValue> data = replay.data[sec];
                security_name = data[QuoteField.security_name].ValueAs<string>();
                main_textbox.Text = sec.Code.ToString() + " " + security_name;
                main_textbox.Tag = new WarnTag(sec, security_name);
                _security = sec;
                slider.security = sec;
                // Old table rows and the status text are cleared before the calculation so results
                // for the previous security do not remain.
                list_data.Clear();
                list_show_data.Clear();
                tb_total.Text = "";
                btn_cal.Focus();
                btn_cal_click();
            }
        }
        /// <summary>
        /// Builds the menu button title from the three shared options in the fixed order 打板资金,
        /// 被动卖出, 被动买入. Example: only Sell and Buy on gives "被动卖出&amp;被动买入", while none or all three
        /// on gives "备注".
        /// </summary>
        private void change_menu_title_name()
        {
            List<string> data = new List<string>();
            if (check_menu_instance.get_instance().Option_DaBan)
            {
                data.Add("打板资金");
            }
            if (check_menu_instance.get_instance().Option_Sell)
            {
                data.Add("被动卖出");
            }
            if (check_menu_instance.get_instance().Option_Buy)
            {
                data.Add("被动买入");
            }
            string str = "";
            if (data.Count == 0 || data.Count == 3)
            {
                str = "备注";
            }
            else
            {
                for (int i = 0; i < data.Count; i++)
                {
                    if (i > 0) str = str + "&";
                    str = str + data[i];
                }
            }
            // The dock panel holding tb_btn and tb_title is created once and reused; later calls
            // only change the text and tooltip.
            if (null == panel_beizhu)
            {
                panel_beizhu = new DockPanel();
                panel_beizhu.Children.Add(tb_btn);
                panel_beizhu.Children.Add(tb_title);
                DockPanel.SetDock(tb_title, Dock.Left);
                DockPanel.SetDock(tb_btn, Dock.Right);
                menu_button.Content = panel_beizhu;
            }
            tb_title.Text = str;
            menu_button.ToolTip = str;
        }
        /// <summary>
        /// 创建菜单弹出窗口
        /// </summary>
        private ContextMenu MakeDisplayMenu()
        {
            // Creates a new menu each call with a select-all entry and three toggles bound to
            // check_menu_instance. Each click updates the shared option, refreshes the output with
            // out_put_data(false) and retitles the menu button.
            ContextMenu display_menu = new ContextMenu();
            if (display_menu.Items.Count > 0)
            {
                display_menu.Items.Clear();
            }
            MenuItem all_column = new MenuItem();
            display_menu.Items.Add(all_column);
            all_column.Header = "全选";
            // Select-all turns all three options on if any one is off; only when all three are
            // already on does it turn them all off.
            all_column.Click += delegate (object sender, RoutedEventArgs e)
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
                change_menu_title_name();
                out_put_data(false);
            };

            MenuItem daBan = new MenuItem();
            display_menu.Items.Add(daBan);
            daBan.Header = "打板资金";
            // Each single entry flips just its own option; the title and output are refreshed
            // right after.
            daBan.Click += delegate (object sender, RoutedEventArgs e)
            {
                check_menu_instance.get_instance().Option_DaBan = !check_menu_instance.get_instance().Option_DaBan;
                out_put_data(false);
                change_menu_title_name();
            };

            MenuItem chengjie = new MenuItem();
            display_menu.Items.Add(chengjie);
            chengjie.Header = "被动卖出";
            chengjie.Click += delegate (object sender, RoutedEventArgs e)
            {
                check_menu_instance.get_instance().Option_Sell = !check_menu_instance.get_instance().Option_Sell;
                out_put_data(false);
                change_menu_title_name();
            };

            MenuItem buy = new MenuItem();
            display_menu.Items.Add(buy);
            buy.Header = "被动买入";
            buy.Click += delegate (object sender, RoutedEventArgs e)
            {
                check_menu_instance.get_instance().Option_Buy = !check_menu_instance.get_instance().Option_Buy;
                out_put_data(false);
                change_menu_title_name();
            };

            // Each time the menu becomes visible, check marks are rebuilt from the shared options,
            // so changes made elsewhere show up on the next opening.
            display_menu.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue){
                    foreach (object item in display_menu.Items)
                    {
                        MenuItem mItem = item as MenuItem;
                        if (null != mItem)
                        {
                            // Items are matched by header text, so these string literals must stay
                            // equal to the headers set above.
                            if (mItem.Header.ToString() == "全选")
                            {
                                if (check_menu_instance.get_instance().Option_Buy == false ||
                                check_menu_instance.get_instance().Option_DaBan == false ||
                                check_menu_instance.get_instance().Option_Sell == false)
                                {
                                    mItem.IsChecked = false;
                                }
                                else
                                {
                                    mItem.IsChecked = true;
                                }
                            }
                            else if (mItem.Header.ToString() == "打板资金")
                            {
                                if (check_menu_instance.get_instance().Option_DaBan == true)
                                {
                                    mItem.IsChecked = true;
                                }
                                else
                                {
                                    mItem.IsChecked = false;
                                }
                            }
                            else if (mItem.Header.ToString() == "被动卖出")
                            {
                                if (check_menu_instance.get_instance().Option_Sell == true)
                                {
                                    mItem.IsChecked = true;
                                }
                                else
                                {
                                    mItem.IsChecked = false;
                                }
                            }
                            else if (mItem.Header.ToString() == "被动买入")
                            {
                                if (check_menu_instance.get_instance().Option_Buy == true)
                                {
                                    mItem.IsChecked = true;
                                }
                                else
                                {
                                    mItem.IsChecked = false;
                                }
                            }
                        }
                    }
                }
            };
            return display_menu;
        }
        /// <summary>
        /// 掌中订阅
        /// 请求http数据
        /// </summary>
        private void request_ad()
        {
            // Does nothing when _ParentModule is null; otherwise requests the promotional JSON and
            // parses every reply with par_text.
            if (_ParentModule == null)
            {
                return;
            }
            var request_args = new http_RequestArgs("http://ads.example/ads/api/get/adinfo/167-1303/");
            // RequestReplied can deliver more than one reply for this request, and each one is
            // parsed.
            DataService.Current.Provider.SendRequest(request_args).RequestReplied(//这里RequestReplied，单次请求持续返回
               (Requestor _, ReplyData e) =>
               {
                   var data = e as http_ReplyData;
                   par_text(data.data);
               });
        }
        /// <summary>
        /// 解析JSON对象
        /// </summary>
        /// <param name="str_text"></param>
        private void par_text(string str_text)
        {
            // Parses the promotional reply and, when both a text and a link are found, shows them
            // in run and hyper_link on the UI thread. Any parse error or missing field is
            // swallowed and leaves the current text unchanged.
            try
            {
                JObject juser = JObject.Parse(str_text);
                // Only errorcode "0" is accepted; a missing errorcode throws here and is caught by
                // the outer handler.
                if (juser["errorcode"].ToString() == "0")
                {
                    JToken result = null;
                    // The nested lookup throws when an intermediate key is missing, which leaves
                    // result null and skips the rest.
                    try
                    {
                        result = juser["result"]["167-1303"]["data"];
                    }
                    catch (Exception) { }
                    if (result != null)
                    {
                        string  str_utf8text = "";
                        string str_url = "";
                        foreach (JToken datasub in result.Children())
                        {
                            // A child whose path ends in "ad" triggers reading the "ad" node of
                            // result; a path shorter than two characters would throw and be caught
                            // by the outer handler.
                            if (datasub.Path.Substring(datasub.Path.Length - 2, 2) == "ad")
                            {
                                JToken ad = result["ad"];
                                // When several entries carry text or ad_url, the last one found
                                // for each field wins.
                                foreach (JToken ad_one in ad.Children())
                                {
                                    if (ad_one["text"] != null)
                                    {
                                        string text = ad_one["text"].ToString();
                                        str_utf8text = text;
                                    }
                                    if (ad_one["ad_url"] != null)
                                    {
                                        string url = ad_one["ad_url"].ToString();
                                        str_url = url;
                                    }
                                }
                            }

                        }
                        // Both text and link must be non-empty; otherwise nothing on screen
                        // changes.
                        if (!string.IsNullOrEmpty(str_utf8text) && !string.IsNullOrEmpty(str_url))
                        {
                            // BeginInvoke queues the UI update without blocking the thread that
                            // delivered the reply.
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                run.Text = str_utf8text;
                                try
                                {
                                    if (str_url.IndexOf("http://") >= 0 || str_url.IndexOf("https://") >= 0)
                                    {
                                        hyper_link.NavigateUri = new Uri(str_url);
                                    }
                                    else
                                    {
                                        hyper_link.NavigateUri = new Uri("http://" + str_url);
                                    }
                                }
                                catch (Exception)
                                {

                                }
                            }));
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// 在button添加小图片作为button返回值
        /// </summary>
        /// <returns></returns>
        private WeldalioIcon InitRightImage(ImageType imageType)
        {
            // Returns a 12 by 7 icon for Right or Left and null for any other ImageType value.
            switch (imageType)
            {
                case ImageType.Right:
                    return new WeldalioIcon("DrawingGroup.BigTradeRight") { Height = 12, Width = 7 };
                case ImageType.Left:
                    return new WeldalioIcon("DrawingGroup.BigTradeLeft") { Height = 12, Width = 7 };
            }
            return null;
        }
        /// <summary>
        /// 请求数据
        /// </summary>
        private void down_all_data()
        {
            // Starts the batch export: resets state, builds the 9:25 to 15:00 window for the
            // picked date, reads codes from a user-chosen text file and requests the first one
            // with OnDownLoadAllCodeReply as the handler.
            cur_index = 0;

            //清理数据
            if (data_subscriptor != null)
            {
                // Cancels any running subscription before the shared dictionary and lists are
                // cleared.
                data_subscriptor.Cancel();
            }

            lock (lock_obj)
            {
                dic_index_to_price_volume.Clear();
            }

            dic_time_to_money.Clear();
            list_data.Clear();
            tb_total.Text = "";

            //正常请求
            DateTime date_time = picker.SelectedDate.Value;
            // The window is the picked calendar day from 9:25 to 15:00; picker.SelectedDate must
            // have a value or .Value throws.
            end_time = new DateTime(date_time.Year, date_time.Month, date_time.Day, 15, 0, 0);
            start_time = new DateTime(date_time.Year, date_time.Month, date_time.Day, 9, 25, 0);


            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Title = "open text Files";
            dialog.DefaultExt = "txt";
            dialog.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
            dialog.RestoreDirectory = true;
            // list_all_code is rebuilt only when the user confirms a file; an empty file returns
            // right after the list is replaced by an empty one.
            if (dialog.ShowDialog().Value)
            {
                list_all_code = new List<Security>();
                using (FileStream stream = new FileStream(dialog.FileName, FileMode.Open))
                {
                    // Decodes with the system default encoding, so the file should be saved in
                    // that encoding.
                    using (StreamReader reader = new StreamReader(stream, System.Text.Encoding.Default))//读取字符串
                    {
                        var file_all = reader.ReadToEnd();
                        if (string.IsNullOrEmpty(file_all)) return;
                        // Only CRLF is treated as a line break: each pair becomes '@' before
                        // splitting, so files that use bare LF line endings are not split into
                        // lines here.
                        file_all = file_all.Replace("\r\n", "@");
                        string[] codes = file_all.Split('@');
                        foreach (string t1 in codes)
                        {
                            // Each line is "code.market"; lines without a dot are skipped.
                            // Example: "600000.SH" becomes Security("USHA", "600000") and any
                            // other suffix maps to USZA.
                            string[] codes_1 = t1.Split('.');
                            if (codes_1.Length >= 2)
                            {
                                if (codes_1[1] == "SH")
                                {
                                    list_all_code.Add(new Security("USHA", codes_1[0]));
                                }
                                else
                                {
                                    list_all_code.Add(new Security("USZA", codes_1[0]));
                                }
                            }
                        }
                    }
                }
            }

            // An empty list leaves the status cleared and sends no request.
            if (list_all_code.Count <= 0)
                return;

            tb_total.Text = "正在请求" + list_all_code[cur_index].Code.ToString();
            var args = new transaction_detail_RequestArgs(list_all_code[cur_index], end_time, start_time, request_fileds);
            DataService.Current.Provider.SendRequest(args).RequestReplied(OnDownLoadAllCodeReply);
        }
        /// <summary>
        /// 批量下载数据
        /// </summary>
        /// <param name="requestor"></param>
        /// <param name="data"></param>
        public void OnDownLoadAllCodeReply(Requestor requestor, ReplyData data)
        {
            // Reply handler for the export chain. It loads the dictionary, lets
            // deal_data_to_every_trade build list_all_trade_data, then on the UI thread writes one
            // text file per code and requests the next code.
            var reply_temp = data as transaction_detail_ReplyData;
            RequestArgs rt_args = requestor.request_args;
            // A reply for another code, missing args or empty data writes no file and just
            // advances to the next code, so one bad code does not stop the chain.
            if (reply_temp.code != list_all_code[cur_index] || rt_args == null || reply_temp.data.Count <= 0)
            {
                Dispatcher.Invoke(new Action(() => { 
                    cur_index++;
                    if (cur_index < list_all_code.Count)
                    {
                        dic_time_to_money.Clear();
                        tb_total.Text = "正在请求" + list_all_code[cur_index].Code.ToString() + "  第" + cur_index.ToString() + "个";
                        var args = new transaction_detail_RequestArgs(list_all_code[cur_index], end_time, start_time, request_fileds);
                        DataService.Current.Provider.SendRequest(args).RequestReplied(OnDownLoadAllCodeReply);
                    }
                 }));
                return;
            }

            lock (lock_obj)
            {
                dic_index_to_price_volume.Clear();
                foreach (var p in reply_temp.data)
                {
                    double time = p.Item2[QuoteField.date_time].ValueAs<double>();
                    double price = p.Item2[QuoteField.latest].ValueAs<double>();
                    double volume = p.Item2[QuoteField.transaction_volume].ValueAs<double>();
                    double volclass = p.Item2[QuoteField.volclass].ValueAs<double>();
                    int index = p.Item1;
                    dic_index_to_price_volume[time] = new data_struct(price, volume, volclass, index);
                }
            }

            deal_data_to_every_trade();

            Dispatcher.Invoke(new Action(
                () =>
                {
                    // Files go into a folder named after the picked date in yyyyMMdd form under
                    // the application base directory, created on first use.
                    string dir_str = System.AppDomain.CurrentDomain.BaseDirectory + picker.SelectedDate.Value.ToString("yyyyMMdd");
                    if (!Directory.Exists(dir_str))
                    {
                        Directory.CreateDirectory(dir_str);
                    }

                    // The file name is the current security's string form plus ".txt";
                    // FileMode.Create overwrites a file from an earlier run.
                    using (FileStream stream = new FileStream(dir_str + @"//" + list_all_code[cur_index] + ".txt", FileMode.Create))
                    {
                        using (StreamWriter writer = new StreamWriter(stream, Encoding.Default))//用于写入字符串
                        {
                            foreach (var t in list_all_trade_data)
                            {
                                // Same time filters as the summary scan, but no money limit
                                // applies, so every trade in the window is written.
                                DateTime time_temp = converter.to_datetime((long)t.time, -28800, false);
                                if (time_temp.Hour == 15 && time_temp.Minute == 0) continue;
                                if (time_temp.Hour == 9 && time_temp.Minute < 30) continue;
                                // Example line: a sell at 10:15:30 worth 1,234,567 at price 12.5
                                // is written as "yyyyMMdd 10:15:30|卖出|123|12.5", with the money in
                                // units of 10000 rounded to no decimals.
                                writer.WriteLine(time_temp.ToString("yyyyMMdd HH:mm:ss") + "|" + (t.volclass == 1 ? "卖出" : "买入") + "|" + (t.money / 10000).ToString("F0") + "|" + t.price.ToString());
                            }
                        }
                    }

                    // The next request is sent only after the file is closed, so each code is
                    // fully written before the next one is fetched.
                    cur_index++;
                    if (cur_index < list_all_code.Count)
                    {
                        dic_time_to_money.Clear();
                        tb_total.Text = "正在请求" + list_all_code[cur_index].Code.ToString() + "  第" + cur_index.ToString() + "个";
                        var args = new transaction_detail_RequestArgs(list_all_code[cur_index], end_time, start_time, request_fileds);
                        DataService.Current.Provider.SendRequest(args).RequestReplied(OnDownLoadAllCodeReply);
                    }
                }));

        }
        /// <summary>
        /// 下载
        /// </summary>
        private void req_5day_data()
        {
            //清理数据
            if (data_subscriptor != null)
            {
                // Resets state and the 9:25 to 15:00 window like down_all_data, but reads no file
                // and does not reset cur_index, so the export chain restarts at the current code
                // of the existing list_all_code.
                data_subscriptor.Cancel();
            }

            lock (lock_obj)
            {
                dic_index_to_price_volume.Clear();
            }

            dic_time_to_money.Clear();
            list_data.Clear();
            tb_total.Text = "";

            //正常请求
            DateTime date_time = picker.SelectedDate.Value;
            end_time = new DateTime(date_time.Year, date_time.Month, date_time.Day, 15, 0, 0);
            start_time = new DateTime(date_time.Year, date_time.Month, date_time.Day, 9, 25, 0);

            // list_all_code must already hold an entry at cur_index from an earlier file load, or
            // this indexer throws.
            var args = new transaction_detail_RequestArgs(list_all_code[cur_index], end_time, start_time, request_fileds);
            DataService.Current.Provider.SendRequest(args).RequestReplied(OnDownLoadAllCodeReply);
        }
    }
}
