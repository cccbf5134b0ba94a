/*
 * A search box with a drop-down list over Blocks.jalsavan_zs and a shared history of picked
 * blocks. Typed text is normalized and assigned to Query, whose setter calls do_request.
 * do_request scores candidates through GetResult, where a lower score ranks higher, and lists at
 * most five under a disabled header row. Empty text shows HistoryData instead. Up and Down move
 * between the box and the list through DealOffset. Return or a left click on an entry calls
 * Location, which reorders the history and opens the market page for that block.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.UI;

namespace Module.SecurityGrid
{
    /// <summary>
    /// This is a drop-down search over Blocks.jalsavan_zs. Row 0 of the list is always a disabled
    /// header, and entries start at index 1.
    /// </summary>
    class SecuritySearch : UserControl
    {
        public static double default_width = 0;

        /// <summary>
        /// Width of both text boxes and of the grid's single column.
        /// </summary>
        public static double expand_width = 120;

        /// <summary>
        /// Opacity of the input box while it is empty and of the list; the TextChanged handler
        /// raises the box to 1 once text exists.
        /// </summary>
        public static double opacity = 0.7;

        private Border border_search = new Border();

        /// <summary>
        /// The real input box, placed in the same grid cell as the placeholder box so the two
        /// overlap.
        /// </summary>
        public CustomTextBox search_input_box = new CustomTextBox()
            .let(it => it.Width = SecuritySearch.expand_width)
            .let(it => it.Opacity = SecuritySearch.opacity);

        /// <summary>
        /// Placeholder box shown behind the empty input; the TextChanged handler hides it as soon
        /// as any text is typed.
        /// </summary>
        public CustomTextBox float_search_input_box = new CustomTextBox()
            .set(new { Width = SecuritySearch.expand_width })
            .set(new { Focusable = false, Text = "查询板块" });

        /// <summary>
        /// Filled by show_history_data and do_request; when either one adds a header, that header
        /// is index 0 and entries start at 1.
        /// </summary>
        public ListBox listBox = new ListBox();

        private StackPanel TipPanel = new StackPanel()
            .set(new
            {
                Orientation = Orientation.Vertical,
                Visibility = Visibility.Hidden,
                VerticalAlignment = VerticalAlignment.Center,
            });

        private static ListBoxItem current_item;

        /// <summary>
        /// do_request stops once the list holds max_result + 1 items, which is the header plus five
        /// entries.
        /// </summary>
        public static int max_result = 5;

        /// <summary>
        /// Static, so every instance shares it; Location keeps it most-recent-first and no longer
        /// than five.
        /// </summary>
        public static List<StockWithName> HistoryData = new List<StockWithName>();

        /// <summary>
        /// Makes regist_hide_input attach its click handler on the first Loaded event only, so
        /// reloading does not stack handlers.
        /// </summary>
        private bool is_first_init = true;

        /// <summary>
        /// Starts as "" so the Query setter can call Equals without a null check.
        /// </summary>
        private string query = "";

        /// <summary>
        /// Any character in this CJK range routes the query to name-only matching in
        /// GetMatchingType.
        /// </summary>
        private const string if_is_contains_chinese = "[\\u4e00-\\u9fa5]";

        private const string if_is_contains_num = "\\d";

        private const string if_is_contains_word = "[A-Za-z]";

        private List<StockWithName> all_chinese_list = new List<StockWithName>();

        private List<StockWithName> all_list = new List<StockWithName>();

        public SecuritySearch()
        {
            var list = new ListBoxItem()
                .let(it => it.Content = "")
                .let(it => it.Height = 22);

            new ListBoxItem()
                .set(new { Height = 22, Content = "" })
                .SetBackgroundKey("Brush.ExtraHighLight");
            // Turning off hit testing lets mouse input reach the overlapping input box instead of
            // the placeholder.
            float_search_input_box.IsHitTestVisible = false;
            search_input_box
                .set(new { ForegroundKey = BrushKeys.TextHighlight });
            float_search_input_box.Foreground = Brushes.Gray;
            Grid grid = new Grid();
            // Row 0 holds both text boxes, row 1 the splitter and row 2 the list.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(SecuritySearch.expand_width) });
            Helpers.LoopAction(3, () =>
            {
                grid.RowDefinitions.Add(new RowDefinition());
            });
            grid.AddElement(float_search_input_box);
            grid.AddElement(search_input_box);
            // Visibility values read by the box's template; show_input writes the same two keys on
            // search_input_box.
            float_search_input_box.Resources["bool_is_searche_parth_visibility"] = Visibility.Collapsed;
            float_search_input_box.Resources["bool_is_close_parth_visibility"] = Visibility.Visible;
            grid.AddElement(new GridSplitter(), 0, 1);
            listBox.Opacity = SecuritySearch.opacity;
            grid.AddElement(listBox, 0, 2);
            border_search.SetBorderBrushKey("pop_window_border");
            border_search.BorderThickness = new Thickness(1);
            border_search.Child = grid;
            this.GetParentWindow();
            listBox.SelectionChanged += delegate (object sender, SelectionChangedEventArgs e)
            {
                var index = listBox.SelectedIndex;
            };
            this.PreviewKeyDown += on_preview_key_down;
            search_input_box.TextChanged += delegate (object sender, TextChangedEventArgs e)
            {
                // The caret position is saved first because replacing Text would otherwise reset
                // it.
                int start = (e.Source as TextBox).SelectionStart;
                string normalized = (e.Source as TextBox).Text.ToDBC();
                // Writing the normalized text raises TextChanged again, so this pass returns and
                // the raised event does the search; no loop follows, because normalized text no
                // longer changes.
                if (normalized != (e.Source as TextBox).Text)
                {
                    (e.Source as TextBox).Text = normalized;
                    (e.Source as TextBox).SelectionStart = start;
                    return;
                }

                var value = (e.Source as TextBox).Text;
                // The list is cleared on every change; empty text rebuilds it from history, while
                // non-empty text is rebuilt by the Query setter.
                listBox.Items.Clear();
                if (value == "")
                {
                    float_search_input_box.Visibility = Visibility.Visible;
                    search_input_box.Opacity = SecuritySearch.opacity;
                    show_history_data();
                }
                else
                {
                    float_search_input_box.Visibility = Visibility.Hidden;
                    search_input_box.Opacity = 1;
                }
                // The setter ignores empty or unchanged values, so clearing the box shows only the
                // history.
                this.Query = value;
            };
            this.Content = border_search;
        }
        /// <summary>
        /// From the box, Down selects the next row, or row 1 when nothing is selected, and Up jumps
        /// to the last row. From the list, stepping past row 1 or past the last row hands focus
        /// back to the box. For example, with a header and three entries (Count 4), Down on index 3
        /// calls EdgeOffset.
        /// </summary>
        private void DealOffset(Key way)
        {
            if (search_input_box.IsFocused)
            {
                listBox.Focus();
                if (way == Key.Down)
                {
                    if (listBox.SelectedIndex == -1)
                    {
                        //首次打开页面触发，一律从最新记录开始
                        listBox.SelectedIndex = 1;
                    }
                    else
                    {
                        listBox.SelectedIndex = listBox.SelectedIndex + 1;
                    }
                }
                else if (way == Key.Up)
                {
                    listBox.SelectedIndex = listBox.Items.Count - 1;
                }
            }
            else
            {
                //边界位置才退回到search_input_box
                //列表到了第一项,且继续向上走
                //列表到了最后一项,且继续向下走

                if ((way == Key.Up && listBox.SelectedIndex == 1) || (way == Key.Down && listBox.SelectedIndex == listBox.Items.Count - 1))
                {
                    EdgeOffset();
                }
                else
                {
                    InnerOffset(way);
                }
            }
            listBox.UpdateLayout();
        }
        /// <summary>
        /// Clearing the selection to -1 makes the next Down from the box start again at row 1.
        /// </summary>
        private void EdgeOffset()
        {
            listBox.SelectedIndex = -1;
            search_input_box.Focus();
        }
        /// <summary>
        /// Moves the selection one row within the list; boundary rows are handled by EdgeOffset, so
        /// the index stays in range.
        /// </summary>
        private void InnerOffset(Key way)
        {
            if (way == Key.Down)
            {
                listBox.SelectedIndex = listBox.SelectedIndex + 1;
            }
            else
            {
                listBox.SelectedIndex = listBox.SelectedIndex - 1;
            }
            listBox.Focus();
        }

        /// <summary>
        /// 打开输入框
        /// </summary>
        public void show_input()
        {
            search_input_box.Resources["bool_is_searche_parth_visibility"] = Visibility.Collapsed;
            search_input_box.Resources["bool_is_close_parth_visibility"] = Visibility.Visible;
        }

        /// <summary>
        /// GetTemplateChild is protected, so it is called through reflection on custom_textbox to
        /// fetch the "markGrid" element of search_input_box's template. The template is only
        /// available once the control is loaded, which is why this runs in the Loaded handler. A
        /// left click on that grid then invokes the caller's action.
        /// </summary>
        public void regist_hide_input(Action action)
        {
            this.Loaded += (send, e) =>
            {
                if (is_first_init)
                {
                    var mark_grid_0 = typeof(custom_textbox);
                    var mark_grid = mark_grid_0.GetMethod("GetTemplateChild", BindingFlags.NonPublic | BindingFlags.Instance);
                    var method = mark_grid.Invoke(search_input_box, new object[] { "markGrid" }) as Grid;

                    method.MouseLeftButtonDown += delegate (object sende1, MouseButtonEventArgs e1)
                    {
                        action.Invoke();
                    };

                    is_first_init = false;
                }
            };
        }

        private void input_loaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// The header is added only when history exists; entries follow HistoryData's order, most
        /// recent first. The selection is then set to row 1.
        /// </summary>
        public void show_history_data()
        {
            clear_data();
            if (HistoryData.Count > 0)
            {
                var item = new ListBoxItem()
                    .let(it => it.Content = "查询历史：")
                    .let(it => it.IsEnabled = false);
                listBox.Items.Add(item);
            }
            int i = 0;
            foreach (var data_0 in HistoryData)
            {
                var itm = makeItem(data_0);
                listBox.Items.Add(itm);
                i++;
            }
            listBox.SelectedIndex = 1;
        }

        private void set_list_top(NofocusButHighLightListBoxItem item)
        {
            listBox.UpdateLayout();
            item.IsSelected = true;
            item.SetBackgroundKey(BrushKeys.HighLight);
        }
        /// <summary>
        /// The setter rebuilds the list only for a new, non-empty value; the same text twice does
        /// not search again.
        /// </summary>
        public string Query
        {
            get { return this.query; }
            set
            {
                if (query.Equals(value))
                {
                    return;
                }
                query = value;
                if (string.IsNullOrEmpty(query))
                {
                    return;
                }
                listBox.Items.Clear();
                do_request(query);
            }
        }
        private void clear_data()
        {
            listBox.Items.Clear();
        }
        private void on_window_mouse_down(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Tag carries the StockWithName; the Return and click handlers read it back to find the
        /// security.
        /// </summary>
        private NofocusButHighLightListBoxItem makeItem(StockWithName item)
        {
            var resultItem = new NofocusButHighLightListBoxItem();
            var label = new TextBlock()
                .set(new { Text = item.name })
                .set(new { ForegroundKey = BrushKeys.DataWhite });
            resultItem.Content = label;
            resultItem.Tag = item;
            resultItem.PreviewMouseDown += on_item_preview_mouse_down;
            return resultItem;
        }

        /// <summary>
        /// Clears the box, then updates the history by matching security.Code. A code already
        /// present is moved to the front; a new code evicts the last entry once five are stored.
        /// For example, with history [A,B,C,D,E], picking F gives [F,A,B,C,D], and picking C gives
        /// [C,A,B,D,E]. The passed stock is the one inserted. The page is then opened with the
        /// chosen security.
        /// </summary>
        private void Location(Security scurity, StockWithName stock)
        {
            search_input_box.Text = "";
            StockWithName _stock = HistoryData.FirstOrDefault(it => it.security.Code.Equals(scurity.Code));
            if (_stock == null)
            {
                if (HistoryData.Count >= 5)
                {
                    HistoryData.RemoveAt(HistoryData.Count - 1);
                }
            }
            else
            {
                int index = HistoryData.IndexOf(_stock);
                HistoryData.RemoveAt(index);
            }
            HistoryData.Insert(0, stock);
            var args = new KeyboardElfResultCastArgs()
            {
                block = Blocks.jalsavan_hs_bk,
                new_security = scurity,
                from_type = where_from_type.BLOCK_GOTO_KEYBOARD_WITH_NOT_HIDE
            };
            ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.ChineseMarketPage, args);
        }
        private enum MatchingType
        {
            JP, DN, CODE
        }
        /// <summary>
        /// Text containing any CJK character yields DN only. Otherwise, any ASCII letter or digit
        /// yields CODE, DN and JP. Anything else, such as punctuation alone, yields an empty list,
        /// and GetResult then returns nothing.
        /// </summary>
        private List<MatchingType> GetMatchingType(string value)
        {
            List<MatchingType> types = new List<MatchingType>();
            if (!string.IsNullOrEmpty(value))
            {
                bool if_is_code_or_jianpin = Regex.Matches(value, if_is_contains_chinese).Count == 0;

                if (!if_is_code_or_jianpin)
                {
                    types.Add(MatchingType.DN);
                    return types;
                }
                else
                {
                    var int_c_code = Regex.Matches(value, if_is_contains_num).Count;
                    var int_c_word = Regex.Matches(value, if_is_contains_word).Count;
                    if (int_c_code != 0 || int_c_word != 0)
                    {
                        types.Add(MatchingType.CODE);
                        types.Add(MatchingType.DN);
                        types.Add(MatchingType.JP);
                        return types;
                    }
                }
            }
            return types;
        }

        /// <summary>
        /// Keeps the lower score for keys present in both. When both are non-empty, second is
        /// changed in place and returned. When either is empty, a new dictionary is built by
        /// concatenation, which cannot hold duplicate keys. For example, first {X:3} with second
        /// {X:1.5, Y:0} returns {X:1.5, Y:0}.
        /// </summary>
        private Dictionary<StockWithName, double> Merge_Dic(Dictionary<StockWithName, double> first, Dictionary<StockWithName, double> second)
        {
            Dictionary<StockWithName, double> result = new Dictionary<StockWithName, double>();
            if (first.Count == 0 || second.Count == 0)
            {
                return second.Concat(first).ToDictionary(it => it.Key, it => it.Value);
            }
            foreach (var item in first)
            {
                var value = item.Value;
                if (second.ContainsKey(item.Key))
                {
                    if (second[item.Key] > value)
                    {
                        second[item.Key] = value;
                    }
                }
                else
                {
                    second.Add(item.Key, value);
                }
            }
            return second;
        }

        /// <summary>
        /// Each matching type adds its own top five, so the merged set can exceed five before the
        /// final cut keeps the five lowest scores.
        /// </summary>
        private Dictionary<StockWithName, double> GetResult(string value, List<StockWithName> source)
        {
            var result = new Dictionary<StockWithName, double>();
            var r = GetMatchingType(value);
            foreach (var item in r)
            {
                if (item == MatchingType.CODE)
                {
                        result = Merge_Dic(result, deal_code(value, source));
                }
                else if (item == MatchingType.DN)
                {
                    result = Merge_Dic(deal_name(value, source), result);
                }
                else if (item == MatchingType.JP)
                {
                    // 中文混合匹配
                    result = Merge_Dic(deal_name_pinyin(value, source), result);
                }
            }
            return result.OrderBy(it => it.Value).Take(5).ToDictionary(it => it.Key, it => it.Value);
        }
        /// <summary>
        /// Pinyin hits are ranked by name length alone: the shortest name scores 0, the next 2,
        /// then 4, and so on.
        /// </summary>
        private Dictionary<StockWithName, double> deal_name_pinyin(string value, List<StockWithName> source)
        {
            var result = new Dictionary<StockWithName, double>();
            var res = new List<StockWithName>();
            foreach (var item in source)
            {
                var resu_0 = Helpers.SearchBlockNameByPinyin(value, item.name);
                if (resu_0)
                {
                    res.Add(item);
                }
            }
            int i = 0;
            foreach (var data_0 in from it in res orderby it.name.Length select it)
            {
                result.Add(data_0, i * 2);
                i++;
            }
            return result.OrderBy(it => it.Value).Take(5).ToDictionary(it => it.Key, it => it.Value);
        }
        /// <summary>
        /// Scores 1.5 times the position of the match, so a name starting with the query scores 0,
        /// and a match at index 2 scores 3.
        /// </summary>
        private Dictionary<StockWithName, double> deal_name(string value, List<StockWithName> source)
        {
            var result = new Dictionary<StockWithName, double>();
            var res = source.Where(it => it.name.Contains(value));
            foreach (var item in res)
            {
                var index = item.name.IndexOf(value);
                result.Add(item, index * 1.5);
            }
            return result.OrderBy(it => it.Value).Take(5).ToDictionary(it => it.Key, it => it.Value);
        }
        /// <summary>
        /// Integer division rewards longer queries. For a query starting with "88", 8 / length is
        /// used, so "881" scores 2. For any other query, 15 / length is used, so "12" scores 7. The
        /// starting value of 100 is always overwritten. All hits for one query get the same score.
        /// </summary>
        private Dictionary<StockWithName, double> deal_code(string value, List<StockWithName> source)
        {
            var result = new Dictionary<StockWithName, double>();
            var res = source.Where(it => it.security.Code.ToString().Contains(value));
            foreach (var item in res)
            {
                int mul = 100;
                var code = item.security.Code.ToString();
                if (value.StartsWith("88"))
                {
                    mul = 8 / value.Length;
                }
                else
                {
                    mul = 15 / value.Length;
                }

                result.Add(item, (mul));
            }
            return result.OrderBy(it => it.Value).Take(5).ToDictionary(it => it.Key, it => it.Value);
        }


        /// <summary>
        /// The header row is added before searching; with no results, only its text changes. The
        /// loop stops at header plus max_result entries, and selection starts on the first entry.
        /// </summary>
        private void do_request(string query)
        {
            var value = new ListBoxItem()
                .set(new { Content = "匹配板块：", IsEnabled = false });
            listBox.Items.Add(value);
            int num_0 = 0;
            var il = GetResult(query, Blocks.jalsavan_zs);
            if (il.Count == 0)
            {
                value.Content = "未查询到匹配板块";
            }
            foreach (var item in il)
            {
                if (listBox.Items.Count >= max_result + 1)
                {
                    break;
                }
                var itm = makeItem(item.Key);
                itm.SetBackgroundKey("ListBoxItem.SelectedInactive.Background");
                listBox.Items.Add(itm);
                num_0 = num_0 + 1;
            }
            listBox.SelectedIndex = 1;
        }

        /// <summary>
        /// Letter and digit keys, including IME-processed ones, send focus back to the box with the
        /// caret at the end, so typing while the list has focus still edits the query.
        /// </summary>
        private void on_preview_key_down(object sender, KeyEventArgs e)
        {
            if (KeyExtension.IsLetter(e.Key) || KeyExtension.IsNumber(e.Key) || KeyExtension.IsNumPad(e.Key) || KeyExtension.IsLetter(e.ImeProcessedKey) || KeyExtension.IsNumber(e.ImeProcessedKey) || KeyExtension.IsNumPad(e.ImeProcessedKey))
            {
                search_input_box.Focus();
                search_input_box.SelectionStart = search_input_box.Text.Length; //设置光标的位置; 
            }
            else if (KeyExtension.IsArrow(e.Key) && listBox.Items.Count >= 2)
            {
                if (e.Key.Equals(Key.Up) || e.Key.Equals(Key.Down))
                {
                    DealOffset(e.Key);
                    e.Handled = true;
                }
                else if (e.Key.Equals(Key.Left) || e.Key.Equals(Key.Right))
                {
                    // Left and Right are swallowed while the list has focus, so only Up and Down
                    // change the selection.
                    if (listBox.IsFocused)
                    {
                        e.Handled = true;
                    }
                }
            }
            else if (e.Key.Equals(Key.Return) && listBox.SelectedItem != null)
            {
                // Header rows carry no Tag, so the type checks keep Return on a header from doing
                // anything.
                var li = listBox.SelectedItem as ListBoxItem;
                var security = (li.Tag as StockWithName)?.security;
                if (security != null && li.Tag != null && li.Tag is StockWithName)
                {
                    Location(security.Value, li.Tag as StockWithName);
                }
            }
            else if (e.Key.Equals(Key.Back))
            {
                // Backspace pressed outside the box removes the last character, then moves focus
                // and the caret to the box's end.
                if (!search_input_box.IsFocused)
                {
                    if (!string.IsNullOrEmpty(search_input_box.Text.ToString()))
                    {
                        search_input_box.Text = search_input_box.Text.Substring(0, search_input_box.Text.Length - 1);
                        e.Handled = true;
                    }
                    search_input_box.Focus();
                    search_input_box.SelectionStart = search_input_box.Text.Length; //设置光标的位置; 
                }
            }
        }
        private void on_item_preview_mouse_down(object sender, MouseButtonEventArgs e)
        {
            // Only a left-button press opens the block; other buttons fall through unhandled.
            if (e.ChangedButton.ToString().Equals("Left"))
            {
                var li = sender as ListBoxItem;
                var security = (li.Tag as StockWithName)?.security;
                if (security != null && li.Tag != null && li.Tag is StockWithName)
                {
                    Location(security.Value, li.Tag as StockWithName);
                }
            }
        }
    }
}
