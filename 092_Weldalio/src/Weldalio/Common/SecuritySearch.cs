/*
 * Provides a security search box whose typed text is sent as a query to the data center; the
 * matches fill a list shown in a popup under the box. A match can be chosen with Enter in the box,
 * Enter in the list, an item's ClickHandler or the current_security setter, and each route calls
 * on_result_item_click. That method closes the popup, requests the security's name and writes the
 * code and name into the box, with a WarnTag in its Tag. The query_seq counter makes a reply that
 * arrives late for an older query get dropped. Key handling moves focus between the box and the
 * list, so arrow keys reach the list and typing goes back to the box.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.CompositeControl;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Interface;
using Jalsavan.Sdk;

namespace Weldalio.Common
{
    public class SecuritySearch : UserControl
    {
        TopMostPopup pop_up = new TopMostPopup(true)
        {
            Focusable = true,//这里要是true 否则下拉列表选中事件没法触发
            IsActiovePop = false,
            Topmost = false
        };

        ListBoxHotKeyControl option_listbox = new ListBoxHotKeyControl() { MaxHeight = 210, BorderThickness = new Thickness(1) };
        /// <summary>
        /// InitIputMainTextBox replaces this instance, and every handler is attached to the
        /// replacement, so the field must not be cached before the constructor finishes.
        /// </summary>
        public TextBoxHotKeyControl main_textbox = new TextBoxHotKeyControl();
        /// <summary>
        /// These fields are requested for the chosen security; InitAddDialogData reads
        /// security_name from the reply, so the array must keep that field.
        /// </summary>
        public QuoteField[] list_fields = { QuoteFields.security_name };
        Label no_resule_label = new Label() { Content = "没有匹配到合适的股票" };

        public SecuritySearch()
        {
            // Must run before Content is assigned, because it replaces main_textbox.
            InitIputMainTextBox();
            Content = main_textbox;// 控件容器本来就是border所以这里不在设置容易
        }
        private void InitIputMainTextBox()
        {

            main_textbox = new TextBoxHotKeyControl
            {
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };

            // Upper-cases the typed input, so the queries and the text compared with the
            // placeholder are upper-case.
            main_textbox.CharacterCasing = CharacterCasing.Upper;
            main_textbox.TextWrapping = TextWrapping.Wrap;

            main_textbox.PreviewKeyDownAction += Main_textbox_PreviewKeyDownAction;
            main_textbox.TextChanged += on_text_change;
            main_textbox.LostFocus += on_lose_focus;
            main_textbox.GotFocus += on_got_focus;

            pop_up.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            // StaysOpen false lets the popup close when the user clicks outside it.
            pop_up.StaysOpen = false;
            pop_up.Child = option_listbox;
            option_listbox.SetForegroundKey(BrushKeys.C2);
            pop_up.PlacementTarget = main_textbox;


            // The first match is painted red each time the popup opens; a refill while the popup
            // is already open keeps the T3 brush set in fill_options_from_code_list_items.
            pop_up.Opened += delegate
            {
                // The cast holds because fill_options_from_code_list_items adds only ListBoxItems.
                if (option_listbox.Items.Count > 0)
                    (option_listbox.Items[0] as ListBoxItem).Background = Brushes.Red;
            };


            option_listbox.SetBorderBrushKey(BrushKeys.L3);

            option_listbox.HorizontalAlignment = HorizontalAlignment.Left;
            // Selecting the first item on load gives Option_listbox_KeyDownAction a selection when
            // Enter is pressed.
            option_listbox.Loaded += delegate
            {
                if (option_listbox.Items.Count > 0)
                    option_listbox.SelectedIndex = 0;
            };
            option_listbox.KeyDownAction += Option_listbox_KeyDownAction; ;
        }

        /// <summary>
        /// Only Enter acts here: the selected item's code entry becomes a Security built from its
        /// market string and code.
        /// </summary>
        private void Option_listbox_KeyDownAction(HotkeyEnum hotkeyEnum, object o, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                var sel_item = option_listbox.SelectedItem;
                if (sel_item == null)
                {
                    return;
                }
                var code_item = (sel_item as ListBoxItem).Content as KeyboardElfItem;
                var item = code_item.code_item;
                on_result_item_click(new Security(item.market_str, item.code));
            }
        }

        /// <summary>
        /// Acts only while the box has focus: Down hands control to the list, Enter accepts the
        /// first match, and editing keys keep focus in the box.
        /// </summary>
        private void Main_textbox_PreviewKeyDownAction(HotkeyEnum hotkeyEnum, object o, KeyEventArgs e)
        {
            if (main_textbox.IsFocused) //按下后转交到下拉列表处理
            {
                if (e.Key == Key.Down)
                {
                    if (option_listbox.Items.Count > 0)
                    {
                        (option_listbox.Items[0] as ListBoxItem).Background = null;
                        option_listbox.Focus();
                        // A synthetic Down key with a zero timestamp is raised on the list, so the
                        // keypress that moved focus also moves the selection.
                        KeyEventArgs ee = new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, Key.Down);
                        ee.RoutedEvent = Keyboard.KeyDownEvent;
                        option_listbox.RaiseEvent(ee);
                    }
                    return;
                }
                else if (e.Key == Key.Return)//模拟点击下拉列表第一项
                {
                    // Enter accepts a match only while the popup shows a non-empty list; otherwise
                    // the key is just swallowed.
                    if (option_listbox.IsVisible && option_listbox.Items.Count > 0)
                    {
                        // Any exception while reading the first item is ignored, and Enter is
                        // still marked handled below.
                        try
                        {
                            if (option_listbox.Items[0] is ListBoxItem item)
                            {
                                if (item.Content is KeyboardElfItem code_item)
                                {
                                    var bp = code_item.code_item;
                                    on_result_item_click(new Security(bp.market_str, bp.code));
                                    // Focus moves to the item, away from the box.
                                    item.Focus();
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }

                    }
                    // Marking Enter handled keeps it out of the text box, whatever the list held.
                    e.Handled = true;
                    return;
                }
                else//按下后转交回到输入框处理
                {
                    // The Key enum puts D0–D9 before A–Z, so this range covers every digit and
                    // letter key.
                    if ((e.Key >= Key.D0 && e.Key <= Key.Z) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Back || e.Key == Key.Return || e.Key == Key.Delete)
                    {
                        //判断只有搜索关键行是已当前输入状态接收事件
                        main_textbox.Focus();
                        return;
                    }

                    //判断输入法状态
                    else if (e.Key == Key.ImeProcessed)
                    {
                        // When an input method consumes the key, the physical key is in
                        // ImeProcessedKey, so the same digit, letter and editing test is made on
                        // it.
                        if ((e.ImeProcessedKey >= Key.A && e.ImeProcessedKey <= Key.Z)
                                || (e.ImeProcessedKey >= Key.D0 && e.ImeProcessedKey <= Key.D9)
                                || Weldalio.UI.Controls.KeyExtension.IsNumPad(e.ImeProcessedKey)
                                || e.ImeProcessedKey == Key.Back
                                || e.ImeProcessedKey == Key.Return
                                || e.ImeProcessedKey == Key.Delete)
                        {
                            //判断只有搜索关键行是已当前输入状态接收事件
                            main_textbox.Focus();
                            return;
                        }
                    }
                }
            }
        }

        private void on_lose_focus(object obj, RoutedEventArgs e)
        {
        }
        private void on_got_focus(object obj, RoutedEventArgs e)
        {
            // Empties the box on focus; the resulting TextChanged starts no query, because
            // on_text_change skips blank text.
            main_textbox.Resources["bool_is_searche_parth_visibility"] = Visibility.Collapsed;
            main_textbox.Resources["bool_is_close_parth_visibility"] = Visibility.Visible;
            main_textbox.Text = "";
        }
        private void set_default_input_box()
        {
            // on_text_change compares the text with this placeholder and skips it.
            main_textbox.Text = "输入代码/名称/拼音";
            main_textbox.Resources["bool_is_searche_parth_visibility"] = Visibility.Visible;
            main_textbox.Resources["bool_is_close_parth_visibility"] = Visibility.Collapsed;
        }
        private void on_double_click(object sender, MouseButtonEventArgs e)
        {
            //自己处理每个文本的选定
            e.Handled = true;
        }
        /// <summary>
        /// Counts the queries sent; each reply is compared with it to drop outdated results.
        /// </summary>
        private int query_seq = 0;
        /// <summary>
        /// async void: the request cannot be awaited or cancelled by the caller. When replies for
        /// earlier keystrokes arrive late, only the reply for the latest query refills the list.
        /// </summary>
        private async void query_and_fill_options(string query_key)
        {
            // Typing "6" then "60" gives seq 1 and 2; if the reply for 1 arrives after 2 was
            // taken, 1 != 2 and it is discarded.
            int seq = ++query_seq;
            var items = new CodeListReplyData(await NewProtocol.DataCenter.RequestQuerySecuritiesV2(query_key));
            if (seq != query_seq)
                return;
            fill_options_from_code_list_items(items, query_key);
        }
        private void on_text_change(object obj, TextChangedEventArgs e)
        {

            // Text written while the box lacks focus or the control is hidden, such as the "code
            // name" text from InitAddDialogData, starts no query.
            if (!string.IsNullOrWhiteSpace(main_textbox.Text) && main_textbox.Text != "输入代码/名称/拼音" && IsVisible && main_textbox.IsFocused)
            {
                string txt = main_textbox.Text;
                query_and_fill_options(txt);
            }
        }
        private void on_text_input()
        {
        }
        private void fill_options_from_code_list_items(CodeListReplyData reply, string query_key)
        {
            // An empty reply leaves the list cleared but does not close the popup.
            option_listbox.Items.Clear();
            if (reply.data.Count == 0)
            {
                return;
            }
            int i = 0;
            foreach (var code in reply.data)
            {
                KeyboardElfItem child = new KeyboardElfItem { code_item = code };
                // Clicking an item takes the same path as pressing Enter on it.
                child.ClickHandler += on_result_item_click;

                var item = new ListBoxItem { Content = child };
                option_listbox.Items.Add(item);
                if (i == 0)
                {

                    item.SetBackgroundKey(BrushKeys.T3);

                }
                i++;
            }
            // Opening the popup only when it is closed is what makes the Opened handler repaint
            // the first item.
            if (!pop_up.IsOpen)
                pop_up.IsOpen = true;
        }

        Security _current_security = Security.BadSecurity;
        /// <summary>
        /// Assigning a new value runs the full selection path, including the name lookup and the
        /// text update; assigning an equal value does nothing.
        /// </summary>
        public Security current_security
        {
            get { return _current_security; }
            set
            {
                if (_current_security == value)
                {
                    return;
                }
                else
                {
                    _current_security = value;
                }

                on_result_item_click(_current_security);
            }
        }

        /// <summary>
        /// A null or bad value is still stored and the popup closed, but then nothing is requested.
        /// </summary>
        public async void on_result_item_click(Security value)
        {

            pop_up.IsOpen = false;

            _current_security = value;

            if (Security.IsNullOrBad(_current_security))
            {
                return;
            }

            // Only the fields in list_fields are requested.
            var response = await NewProtocol.DataCenter.RequestRealtimeV2(_current_security, list_fields);

            // The reply is built from the response before response.Reset() runs.
            var replay = new RealtimeReplyData(response);

            response.Reset();
            if (replay.data.Count == 0)
            {
                return;
            }

            // current_security is read after the await; if another pick replaced it meanwhile,
            // InitAddDialogData finds no entry for it unless the reply holds one.
            InitAddDialogData(replay, current_security);
        }



        /// <summary>
        /// Last name resolved by InitAddDialogData.
        /// </summary>
        private string security_name = string.Empty;

        /// <summary>
        /// For code 600000 with a reply naming it N, the box shows "600000 N", and the Tag gets a
        /// WarnTag with the same security and name.
        /// </summary>
        private void InitAddDialogData(RealtimeReplyData replay, Security sec)
        {
            if (replay.data.ContainsKey(sec))
            {
                var datas = replay.data[sec];

                security_name = datas[QuoteFields.security_name].ValueAsString();
                main_textbox.Text = sec.Code + " " + security_name;

                main_textbox.Tag = new WarnTag(sec, security_name);
            }
        }
    }
}
