/*
 * A search box for securities. Typing into the upper-cased text box sends the text as a query, and
 * the reply fills a list in a popup below the box; a sequence counter makes sure only the latest
 * query's reply is used. Enter in the box takes the first suggestion, Down moves focus into the
 * list, and Enter there takes the selected item. Every selection goes through
 * on_result_item_click, which closes the popup, requests the security's realtime name and writes
 * code and name back into the box, storing a WarnTag in its Tag.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Input;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Sdk;
using Weldalio.Util;
using NewProtocol = Weldalio.Sdk.NewProtocol;
using Weldalio.Core.Protocols;
using Weldalio.Api.Quotes;
using Weldalio.Core.DataModel;
using Weldalio.Interface;

namespace Weldalio.CompositeControl
{
    using Weldalio.UI.Controls;
    /// <summary>
    /// 联想框控件
    /// </summary>
    public class SecuritySearch : UserControl
    {
        /// <summary>
        /// This popup holds the suggestion list. Because StaysOpen is set to false later, it closes
        /// when the user clicks elsewhere.
        /// </summary>
        TopMostPopup pop_up = new TopMostPopup(true)
        {
            Focusable = true,
            IsActiovePop = false,
            Topmost = false,
        };
        ListBoxHotKeyControl option_listbox = new ListBoxHotKeyControl { MaxHeight = 210, BorderThickness = new Thickness(1) };
        /// <summary>
        /// InitIputMainTextBox replaces this instance with a new one, so the one created here is
        /// never shown. Outside handlers must be wired after construction.
        /// </summary>
        public TextBoxHotKeyControl main_textbox = new TextBoxHotKeyControl();
        Label no_resule_label = new Label { Content = "没有匹配到合适的股票" };


        /// <summary>
        /// 输出字段
        /// </summary>
        public QuoteField[] list_fields = new QuoteField[] 
        {  
            QuoteFields.security_name,
        };

        /// <summary>
        /// The text box must be built before it becomes Content, because InitIputMainTextBox
        /// replaces the field.
        /// </summary>
        public SecuritySearch()
        {
            InitIputMainTextBox();
            this.Content = main_textbox;
        }

        /// <summary>
        /// 初始化主文本框对象
        /// </summary>
        private void InitIputMainTextBox()
        {
            //输入框
            main_textbox = new TextBoxHotKeyControl
            {
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
            };

            //设置大写
            main_textbox.CharacterCasing = CharacterCasing.Upper;
            //设置换行
            main_textbox.TextWrapping = TextWrapping.Wrap;
            //设置键盘监听
            main_textbox.PreviewKeyDownAction += Main_textbox_PreviewKeyDownAction;
            //文字改变
            main_textbox.TextChanged += on_text_change;
            main_textbox.LostFocus += on_lose_focus;
            main_textbox.GotFocus += on_got_focus;

            //设置弹出框位置
            pop_up.Placement = PlacementMode.Bottom;
            pop_up.StaysOpen = false;
            pop_up.Child = option_listbox;
            option_listbox.SetForegroundKey(BrushKeys.C2);
            pop_up.PlacementTarget = main_textbox;
            // Each time the popup opens, the first suggestion is painted red to mark the item that
            // Enter in the box will pick. The Down key clears this mark.
            pop_up.Opened += (sender, e) =>
            {
                if (option_listbox.Items.Count > 0)
                {
                    //锁定框给第一项换色
                    ((ListBoxItem)option_listbox.Items[0]).Background = Brushes.Red;
                }
            };
            option_listbox.SetBorderBrushKey(BrushKeys.L3);

            // The first item is preselected when the list loads, so Down and Enter inside the list
            // start from it.
            option_listbox.Loaded += (sender, e) =>
            {
                if (option_listbox.Items.Count > 0)
                {
                    option_listbox.SelectedIndex = 0;
                }
            };

            option_listbox.KeyDownAction += Option_listbox_KeyDownAction;

        }

        /// <summary>
        /// Enter inside the list takes the selected item, and nothing happens when there is no
        /// selection. The item's content is expected to be a KeyboardElfItem carrying the code.
        /// </summary>
        private void Option_listbox_KeyDownAction(HotkeyEnum hotkeyEnum, object o, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                var selectItem = option_listbox.SelectedItem;
                if (selectItem == null)
                {
                    return;
                }
                var code_item = ((selectItem as ListBoxItem).Content as KeyboardElfItem).code_item;
                on_result_item_click(new Security(code_item.market_str, code_item.code));
            }
        }

        /// <summary>
        /// 处理主框按键
        /// </summary>
        /// <param name="hotkeyEnum"></param>
        /// <param name="o"></param>
        /// <param name="e"></param>
        private void Main_textbox_PreviewKeyDownAction(HotkeyEnum hotkeyEnum, object o, KeyEventArgs e)
        {
            // Keys are handled here only while the text box itself has focus. Once focus is in the
            // list, Option_listbox_KeyDownAction takes over.
            if (main_textbox.IsFocused)
            {
                if (e.Key == Key.Down)//框里键盘按下方向键
                {
                    if (option_listbox.Items.Count > 0)
                    {
                        ((ListBoxItem)option_listbox.Items[0]).Background = null;
                        // Focus moves to the list first, and then a synthetic Down key event is
                        // raised on it. The list handles that key itself and advances its
                        // selection.
                        option_listbox.Focus();
                        var keyargs = new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, Key.Down)
                        {
                            RoutedEvent = KeyDownEvent
                        };
                        option_listbox.RaiseEvent(keyargs);
                    }
                }
                else if (e.Key == Key.Return) //框里键盘回车按键
                {
                    // Enter takes the first suggestion, not a highlighted one, and any exception
                    // while reading it is swallowed. Enter is marked handled in every case, so the
                    // text box never receives it.
                    if (option_listbox.IsVisible && option_listbox.Items.Count > 0)
                    {
                        try
                        {
                            ListBoxItem item = option_listbox.Items[0] as ListBoxItem;
                            if (item != null && item.Content is KeyboardElfItem)
                            {
                                var code_item = ((item).Content as KeyboardElfItem).code_item;
                                on_result_item_click(new Security(code_item.market_str, code_item.code));
                                item.Focus();
                            }
                        }
                        catch (Exception)
                        {


                        }
                    }

                    e.Handled = true;
                }
                else //牵制其选中框架
                {
                    // While an IME is composing, e.Key reads ImeProcessed and the real key is in
                    // ImeProcessedKey, so the same set of editing keys is checked there.
                    if (e.Key == Key.ImeProcessed)//输入中文时
                    {
                        if ((e.ImeProcessedKey >= Key.A && e.ImeProcessedKey <= Key.Z) || (e.ImeProcessedKey >= Key.D0 && e.ImeProcessedKey <= Key.D9) || e.ImeProcessedKey.IsNumPad()
                            || e.ImeProcessedKey == Key.Back || e.ImeProcessedKey == Key.Return || e.ImeProcessedKey == Key.Delete)
                        {
                            main_textbox.Focus();
                        }
                    }
                    else if ((e.Key >= Key.A && e.Key <= Key.Z) || (e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
                        || e.Key == Key.Back || e.Key == Key.Return || e.Key == Key.Delete)
                    {
                        main_textbox.Focus();
                    }
                }
            }
        }


        /// <summary>
        /// 处理失去焦点事件
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private void on_lose_focus(object obj, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 设置输入框获取焦点的时候改变图片资源和清空文字
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private void on_got_focus(object obj, RoutedEventArgs e)
        {
            // This swaps the two visibility resources and empties the box. The empty text makes
            // on_text_change skip the query.
            main_textbox.Resources["bool_is_searche_parth_visibility"] = Visibility.Collapsed;
            main_textbox.Resources["bool_is_close_parth_visibility"] = Visibility.Visible;
            main_textbox.Text = "";
        }

        /// <summary>
        /// 设置输入框默认方法
        /// </summary>
        private void set_default_input_box()
        {
            // on_text_change excludes the placeholder text explicitly, so writing it here starts
            // no query.
            main_textbox.Text = "输入代码/名称/拼音";
            main_textbox.Resources["bool_is_searche_parth_visibility"] = Visibility.Visible;
            main_textbox.Resources["bool_is_close_parth_visibility"] = Visibility.Collapsed;
        }

        /// <summary>
        /// 处理主框双击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void on_double_click(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private int query_seq = 0;
        /// <summary>
        /// async void: a slower reply for an older query can arrive after a newer one; only the
        /// reply for the latest query fills the list.
        /// </summary>
        private async void query_and_fill_options(string query_key)
        {
            // Example: typing 6 and then 60 gives seq 1 and 2. If the reply for 6 comes back last,
            // query_seq is already 2, so that reply is dropped.
            int seq = ++query_seq;
            var response = await NewProtocol.DataCenter.RequestQuerySecuritiesV2(query_key);
            if (seq != query_seq)
                return;
            var reply = new CodeListReplyData(response);
            fill_options_from_code_list_items(reply, query_key);
        }

        /// <summary>
        /// 处理输入框文本改变事件
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private void on_text_change(object obj, TextChangedEventArgs e)
        {
            // Blank text and the placeholder never trigger a query. The control must also be
            // visible and the box focused, so text written from code while focus is elsewhere does
            // not start a search.
            if (!string.IsNullOrWhiteSpace(main_textbox.Text) && main_textbox.Text != "" && main_textbox.Text!="输入代码/名称/拼音")
            {
                if (!IsVisible)
                {
                    return;
                }
                if (!main_textbox.IsFocused)
                {
                    return;
                }
                var query_key = main_textbox.Text;

                query_and_fill_options(query_key);
            }
        }

        /// <summary>
        ///  处理文本输入
        /// </summary>
        private void on_text_input()
        {
        }

        private void fill_options_from_code_list_items(CodeListReplyData reply, string query_key)
        {
            // The old suggestions are cleared before the empty check. An empty reply therefore
            // leaves an empty list, and the popup is not opened for it.
            option_listbox.Items.Clear();
            if (reply.data.Count == 0)
            {
                return;
            }
            int topNumber = 0;
            foreach (var item in reply.data)
            {
                KeyboardElfItem value = new KeyboardElfItem();
                value.code_item = item;
                value.ClickHandler += on_result_item_click;

                ListBoxItem option = new ListBoxItem
                {
                    Content = value
                };
                // Inserting at Items.Count appends, which keeps the reply's order. The first item
                // also gets the T3 background.
                option_listbox.Items.Insert(option_listbox.Items.Count, option);
                if (topNumber == 0)
                {
                    option.SetBackgroundKey(BrushKeys.T3);
                }
                topNumber++;
            }

            if (!pop_up.IsOpen)
            {
                pop_up.IsOpen = true;
            }
        }

        /// <summary>
        /// The field starts as BadSecurity, which on_result_item_click treats as nothing to look
        /// up.
        /// </summary>
        private Security _current_security = Security.BadSecurity;
        private string security_name=string.Empty;
        public Security current_security
        {
            get
            {
                return _current_security;
            }
            set
            {
                // Assigning the current value again does nothing. A new value runs the whole
                // selection path, including the realtime name request.
                if (_current_security == value)
                {
                    return;
                }
                _current_security = value;
                on_result_item_click(_current_security);
            }
        }
        //-------------------事件-----------------------------------
        /// <summary>
        /// 联想框点击事件
        /// </summary>
        /// <param name="value"></param>
        public async void on_result_item_click(Security value)
        {
            // The popup is closed before the await, so the list disappears even when the security
            // is bad or the reply is empty.
            pop_up.IsOpen = false;
            this._current_security = value;
            if (Security.IsNullOrBad(this._current_security))
            {
                return;
            }
            var db_response = await NewProtocol.DataCenter.RequestRealtimeV2(this._current_security, list_fields);

            var replay = new RealtimeReplyData(db_response);

            // The reply is built from the response before the response is reset.
            db_response.Reset();

            if (replay.data.Count == 0)
            {
                return;
            }
            InitAddDialogData(replay,current_security);

        }

        private void InitAddDialogData(RealtimeReplyData replay, Security sec)
        {
            // The box is updated only when the reply contains this security. The text becomes the
            // code, a space and the name, so code 000001 with name ABC gives "000001 ABC"; the Tag
            // carries a WarnTag holding both.
            if (replay.data.ContainsKey(sec))
            {
                var dic = replay.data[sec];                
                this.security_name = dic[QuoteFields.security_name].ValueAsString();
                this.main_textbox.Text = sec.Code + " " + this.security_name;
                this.main_textbox.Tag = new WarnTag(sec, this.security_name);
            }
        }
    }
}
