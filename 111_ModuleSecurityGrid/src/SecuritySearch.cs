/*
 * Provides a search box for blocks. An input box sits over a grey placeholder box, with a result
 * list below them. Each text change converts full-width characters to half-width and feeds the
 * Query property, whose setter rebuilds the list from up to five scored matches; empty text shows
 * the shared history instead. Code, name and pinyin-initial scores are merged so that the lowest
 * score per block wins, and lower scores rank first. Arrow keys move between the input and the
 * list, and Enter or a left click moves a result to the front of the history and navigates to the
 * market page.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Weldalio.Sdk.Blocks;
using Weldalio.Sdk.Controls;
using System;
using System.ComponentModel.Composition;
using System.Reflection;
using Weldalio.Sdk;
using Weldalio.Sdk.Request;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core;
namespace Module.SecurityGrid {
    /// <summary>
    /// A user control whose Content is a bordered grid holding two overlaid text boxes, a splitter
    /// and the result list.
    /// </summary>
    class SecuritySearch: UserControl
    {
        //定义变量
        Border border_search;
        public CustomTextBox search_input_box;
        public CustomTextBox float_search_input_box;
        public ListBox listBox;
        static ListBoxItem current_item = null;
        StackPanel TipPanel;
        /// <summary>
        /// Used as the width of both text boxes and of the grid's single column.
        /// </summary>
        public static double default_width = 0;
        public static double expand_width = 120;
        /// <summary>
        /// Applied to the list and to the input while it is empty; a non-empty input is set back to
        /// full opacity.
        /// </summary>
        public static double opacity = 0.7;
        /// <summary>
        /// do_request stops adding results once the list holds this many items plus its header row.
        /// </summary>
        public static int max_result = 5;
        bool is_first_init;
        /// <summary>
        /// Static, so every instance shares one history. The most recent entry is at index 0, and
        /// Location caps the list at MAX_HISTORY entries.
        /// </summary>
        public static List<StockWithName> HistoryData = new List<StockWithName>();
        /// <summary>
        /// Starts as an empty string, so the first Equals call in the Query setter runs on a
        /// non-null value.
        /// </summary>
        string query;
        /// <summary>
        /// Each value chooses one scorer in GetResult: CODE uses deal_code, DN uses deal_name and
        /// JP uses deal_name_pinyin.
        /// </summary>
        enum MatchingType
        {
            JP,
            DN,
            CODE
        }
        /// <summary>
        /// Matches one character in the CJK Unified Ideographs range from U+4E00 to U+9FA5;
        /// GetMatchingType uses it to tell Chinese names from codes and letters.
        /// </summary>
        const string if_is_contains_chinese = "[\\u4e00-\\u9fa5]";
        const string if_is_contains_num = "\\d";
        const string if_is_contains_word = "[A-Za-z]";
        List<StockWithName> all_chinese_list = new List<StockWithName>();
        List<StockWithName> all_list = new List<StockWithName>();
        #region 初始化设置
        public SecuritySearch()
        {
            //初始化变量
            border_search = new Border();
            search_input_box = new CustomTextBox()
            {
                Width = expand_width,
                Opacity = opacity
            };
            // Not focusable and placed in the same cell as the real input, so its placeholder text
            // shows only while the input is empty.
            float_search_input_box = new CustomTextBox()
            {
                Width = expand_width,
                Focusable = false,
                Text = "查询板块"
            };
            listBox = new ListBox();
            //用于放置提示的块
            TipPanel = new StackPanel()
            {
                Orientation = Orientation.Vertical,
                Visibility = System.Windows.Visibility.Collapsed,
                VerticalAlignment = VerticalAlignment.Center
            };
            //是否是第一次初始化
            is_first_init = true;
            query = string.Empty;
            all_chinese_list = new List<StockWithName>();
            all_list = new List<StockWithName>();
            //添加起始控件，只为了占位
            ListBoxItem fek = new ListBoxItem();
            fek.Content = "";
            fek.Height = 22;
            ListBoxItem item = new ListBoxItem()
            {
                Content = "",
                Height = 22
            };
            ListBoxItemExtension.SetBackgroundKey(item, "Brush.ExtraHighLight");
            #region init
            //自定义输入框和label叠加时，label不as响应所有事件
            float_search_input_box.IsHitTestVisible = false;
            // The two boxes use different foregrounds, so the typed text and the grey placeholder
            // look different.
            TextBoxExtension.SetForegroundKey(search_input_box, "Brush.TextHighlight");
            float_search_input_box.Foreground = Brushes.Gray;
            //创建遮罩层，包含一个input输入框和一个label，用于产生显示的文字
            Grid grid = new Grid();
            // Three rows hold, in order, the overlaid input boxes, a splitter and the result list.
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(expand_width) });
            Helpers.LoopAction(3, () =>
            {
                grid.RowDefinitions.Add(new RowDefinition());
            });
            grid.AddElement(float_search_input_box, 0, 0, 1, 1);
            grid.AddElement(search_input_box, 0, 0, 1, 1);
            // Sets the same two resource entries that show_input later sets on the real input.
            float_search_input_box.Resources["bool_is_searche_parth_visibility"] = Visibility.Collapsed;
            float_search_input_box.Resources["bool_is_close_parth_visibility"] = Visibility.Visible;
            grid.AddElement(new GridSplitter(), 0, 1, 1, 1);
            listBox.Opacity = opacity;
            grid.AddElement(listBox, 0, 2, 1, 1);
            border_search.SetBorderBrushKey("pop_window_border");
            border_search.BorderThickness = new Thickness(1);
            border_search.Child = grid;
            var window = this.get_nearest_parent_with_type<WeldalioWindow>();
            //添加处理联想列表栏选中项改变的函数的回调
            listBox.SelectionChanged += (object sender, SelectionChangedEventArgs e) =>
            {
                var int_index = (sender as ListBox).SelectedIndex;
            };
            //输入框键盘按下的封装函数
            this.PreviewKeyDown += this.input_key_down;
            //输入框文本改变, 找出相似度大的
            search_input_box.TextChanged += (object sender, TextChangedEventArgs e) =>
            {
                // The caret position is saved first, because assigning Text moves the caret.
                int int_index = (e.Source as TextBox).SelectionStart;
                //将其输入转化为半角
                string dbc_text = SBC_DBC.ToDBC((e.Source as TextBox).Text);
                // When the conversion changes the text, the assignment raises TextChanged again.
                // This pass then returns, and the nested pass handles the converted text.
                if (dbc_text != (e.Source as TextBox).Text)
                {
                    (e.Source as TextBox).Text = dbc_text;
                    (e.Source as TextBox).SelectionStart = int_index;
                    return;
                }
                string text = (e.Source as TextBox).Text;
                listBox.Items.Clear();
                // Empty text shows the placeholder and the history. Assigning an empty Query
                // afterwards only stores it, so the history list stays.
                if (text == "")
                {
                    float_search_input_box.Visibility = System.Windows.Visibility.Visible;
                    search_input_box.Opacity = opacity;
                    show_history_data();
                }
                else
                {
                    float_search_input_box.Visibility = System.Windows.Visibility.Collapsed;
                    search_input_box.Opacity = 1;
                }
                this.Query = text;
            };
            #endregion
            #endregion
            this.Content = border_search;
        }

        /// <summary>
        /// Index 0 is always the disabled header, so 1 is the first real row. With three items and
        /// focus in the input, Down moves from 1 to 2 (do_request and show_history_data already
        /// select 1). A further Down on the last row hands focus back to the input.
        /// </summary>
        void DealOffset(Key way)
        {
            if (search_input_box.IsFocused)
            {
                listBox.Focus();
                // 往后退
                if (way == Key.Down)
                {
                    if (listBox.SelectedIndex == -1)
                    {
                        // With nothing selected, Down starts at the first real row and skips the
                        // header.
                        listBox.SelectedIndex = 1;
                    }
                    else
                    {
                        listBox.SelectedIndex = listBox.SelectedIndex + 1;
                    }
                }
                else if (way == Key.Up)
                {
                    // From the input, Up wraps to the last row of the list.
                    listBox.SelectedIndex = listBox.Items.Count - 1;
                }
            }
            else if (way == Key.Up && listBox.SelectedIndex==1 || way == Key.Down && listBox.SelectedIndex == listBox.Items.Count - 1)
            {
                EdgeOffset();
            }
            else
            {
                InnerOffset(way);
            }
            listBox.UpdateLayout();
        }

        /// <summary>
        /// Clears the selection so that the next Down from the input starts again at row 1.
        /// </summary>
        void EdgeOffset() {
            listBox.SelectedIndex = -1;
            search_input_box.Focus();
        }

        void InnerOffset(Key way) {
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
        /// Sets the same resource entries on the real input that the constructor set on the
        /// placeholder box.
        /// </summary>
        public void show_input() {
            search_input_box.Resources["bool_is_searche_parth_visibility"] = Visibility.Collapsed;
            search_input_box.Resources["bool_is_close_parth_visibility"] = Visibility.Visible;
        }

        /// <summary>
        /// Loaded can fire more than once, so is_first_init makes sure the action is attached only
        /// once. The template part is fetched through reflection because GetTemplateChild is not
        /// public. The template must already be applied when Loaded runs; if the part is missing,
        /// the cast yields null and the subscription throws.
        /// </summary>
        public void regist_hide_input(Action action) { 
            this.Loaded += (object send, RoutedEventArgs e) => {
                if (is_first_init) {
                    (typeof(custom_textbox).GetMethod("GetTemplateChild", BindingFlags.NonPublic | BindingFlags.Instance).Invoke( this.search_input_box, new object[]{ "markGrid" }) as Grid).MouseLeftButtonDown += (object sende1, MouseButtonEventArgs e1) => {
                        action.Invoke();
                    };
                    is_first_init = false;
                }
            };
        }

        private void input_loaded(object sender, RoutedEventArgs e) {
        }
        /// <summary>
        /// The header row is added only when history exists. The entries follow in history order,
        /// newest first, and row 1 is preselected.
        /// </summary>
        public void show_history_data()
        {
            clear_data();
            //只为了放第一个展示字样，美观，没任何用     
            if (HistoryData.Count>0)
            {
                ListBoxItem item = new ListBoxItem() { 
                    Content="查询历史：",
                    IsEnabled=false
                };
                listBox.Items.Add(item);
            }
            int index = 0;
            foreach (var fe in HistoryData)
            {
                var item = makeItem(fe);
                listBox.Items.Add(item);
                index++;
            }
            listBox.SelectedIndex = 1;
        }
        /// <summary>
        /// Runs a layout pass, then selects the item and switches its background key to the
        /// highlight brush.
        /// </summary>
        void set_list_top(NofocusButHighLightListBoxItem item)
        {
            listBox.UpdateLayout();
            item.IsSelected = true;
            ListBoxItemExtension.SetBackgroundKey(item, "Brush.HighLight");
        }
        /// <summary>
        /// 一个属性情节，每次改变这个属性都会触发后面联想列表的更新
        /// </summary>
        public string Query
        {
            get { return query; }
            // Repeated values and empty values never reach do_request; an empty value is still
            // stored, so a later non-empty query counts as a change.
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
        void clear_data()
        {
            listBox.Items.Clear();
        }
        void on_window_mouse_down(object sender, MouseButtonEventArgs e)
        {
            return;
        }
        /// <summary>
        /// Shows the block's name, and stores the whole record in Tag so that the Enter and click
        /// handlers can recover its security.
        /// </summary>
        NofocusButHighLightListBoxItem makeItem(StockWithName item)
        {
            var listItem = new NofocusButHighLightListBoxItem();
            var code = new TextBlock()
            {
                Text = item.name
            };
            TextBlockExtension.SetForegroundKey(code, "Brush.TextHighlight");
            listItem.Content = code;
            //存储代码便于后期跳转
            listItem.Tag = item;
            listItem.PreviewMouseDown += item_preview_mouse_down;
            return listItem;
        }

        /// <summary>
        /// 跳转到对应的页面
        /// </summary>
        /// <param name="scurity"> 代码</param>
        /// <param name="stock"> 对应的板块 </param>
        private void Location(Security scurity, StockWithName stock)
        {
            search_input_box.Text = "";
            var T_stock = HistoryData.FirstOrDefault((it) => it.security.code.Equals(scurity.code));
            if (T_stock != null)
            {
                int index = HistoryData.IndexOf(T_stock);
                HistoryData.RemoveAt(index);
            }
            else
            {
                // Only a new entry can grow the list, so the oldest entry, at the end, is dropped
                // just when the list is full.
                if (HistoryData.Count >= MAX_HISTORY)
                {
                    HistoryData.RemoveAt(HistoryData.Count - 1);
                }
            }
            HistoryData.Insert(0, stock);
            KeyboardElfResultCastArgs package = new KeyboardElfResultCastArgs()
            {
                block = Blocks.jalsavan_hs_bk,
                new_security = scurity,
                from_type = where_from_type.板块查询
            };
            ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.ChineseMarketPage, package);
        }
        /// <summary>
        /// 匹配结果，匹配的类型
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        List<MatchingType> GetMatchingType(string value)
        {
            List<MatchingType> list = new List<MatchingType>();
            if (!string.IsNullOrEmpty(value))
            {
                if (Regex.Matches(value, if_is_contains_chinese).Count != 0)
                {
                    list.Add(MatchingType.DN);
                    return list;
                }
                else
                {
                    int num_count = Regex.Matches(value, if_is_contains_num).Count;
                    int word_count = Regex.Matches(value, if_is_contains_word).Count;
                    if (num_count != 0 || word_count != 0)
                    {
                        list.Add(MatchingType.CODE);
                        list.Add(MatchingType.DN);
                        list.Add(MatchingType.JP);
                        return list;
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Keeps the lower score for each block. For example, first {X:3} and second {X:1.5, Y:0}
        /// give {X:1.5, Y:0}. When both have entries, second is changed in place and returned.
        /// </summary>
        Dictionary<StockWithName, double> Merge_Dic(Dictionary<StockWithName, double> first, Dictionary<StockWithName, double> second)
        {
            var one = new Dictionary<StockWithName, double>();
            if (first.Count() == 0 || second.Count() == 0)
            {
                // When one side is empty, the keys cannot collide, so concatenating both is a
                // plain union.
                return (second.Concat(first)).ToDictionary(it => it.Key, it => it.Value);
            }
            foreach (var it in first)
            {
                var val = it.Value;
                if (second.ContainsKey(it.Key))
                {
                    if (second[it.Key] > val)
                    {
                        second[it.Key] = val;
                    }
                }
                else
                {
                    second.Add(it.Key, val);
                }
            }
            return second;
        }

        /// <summary>
        /// Each scorer returns at most five blocks. Merging keeps each block's best score, and the
        /// five lowest overall are returned.
        /// </summary>
        Dictionary<StockWithName, double> GetResult(string value, List<StockWithName> source)
        {
            var dict = new Dictionary<StockWithName, double>();
            foreach (var match in GetMatchingType(value))
            {
                if (match == MatchingType.CODE)
                {
                    dict = Merge_Dic(dict, deal_code(value, source));
                }
                else if (match == MatchingType.DN)
                {
                    dict = Merge_Dic(deal_name(value, source), dict);

                }
                else if (match == MatchingType.JP)
                {
                    dict = Merge_Dic(deal_name_pinyin(value, source), dict);
                }
            }
            return dict.OrderBy(it => it.Value).Take(5).ToDictionary(it => it.Key, it => it.Value);
        }

        /// <summary>
        /// 搜索对应的东西匹配项
        /// </summary>
        /// <param name="value"></param>
        /// <returns>返回一个字典，关于拼音首字母匹配的， key对应的是匹配的结果，value对应的是需要加的权重</returns>
        Dictionary<StockWithName, double> deal_name_pinyin(string value, List<StockWithName> source)
        {
            var dict = new Dictionary<StockWithName, double>();
            List<StockWithName> temp = new List<StockWithName>();
            foreach (var it in source)
            {
                if (Helpers.SearchBlockNameByPinyin(value, it.name))
                {
                    temp.Add(it);
                }
            }
            var tindex = 0;
            foreach (var it in temp.OrderBy((it)=>it.name.Count()))
            {
                dict.Add(it, tindex * 2);
                tindex++;
            }

            return dict.OrderBy(it => it.Value).Take(5).ToDictionary(it => it.Key, it => it.Value);

        }

        /// <summary>
        /// 搜索对应的东西匹配项
        /// </summary>
        /// <param name="value"></param>
        /// <returns>返回一个字典，关于名称匹配的， key对应的是匹配的结果，value对应的是需要加的权重</returns>
        Dictionary<StockWithName, double> deal_name(string value, List<StockWithName> source)
        {
            var dict = new Dictionary<StockWithName, double>();
            // The Contains filter makes sure IndexOf finds the value, so a prefix match scores 0
            // and a match starting at index 2 scores 3.
            foreach (var it in source.Where(it => it.name.Contains(value)))
            {

                //-1,参数传错了，会导致前面的字符作为匹配内容搜索出来
                int index = it.name.IndexOf(value);
                dict.Add(it, index * 1.5);
            }
            return dict.OrderBy(it => it.Value).Take(5).ToDictionary(it => it.Key, it => it.Value);
        }

        /// <summary>
        /// 搜索对应的东西匹配项
        /// </summary>
        /// <param name="value"></param>
        /// <returns>返回一个字典，关于code匹配的， key对应的是匹配的结果，value对应的是需要加的权重</returns>
        Dictionary<StockWithName, double> deal_code(string value, List<StockWithName> source)
        {
            var dict = new Dictionary<StockWithName, double>();
            foreach (var it in source.Where(it => it.security.code.ToString().Contains(value)))
            {
                int count = 100;
                //-1,参数传错了，会导致前面的字符作为匹配内容搜索出来
                var v1 = it.security.code.ToString();
                // A query starting with 88 uses 8 as the numerator, so "880" scores 8/3 = 2; any
                // other query uses 15, so "60" scores 7 and "6" scores 15.
                if (value.StartsWith("88"))
                {
                    count = 8 / value.Count();
                }
                else
                {
                    count = 15 / value.Count();
                }
                dict.Add(it, count);
            }
            return dict.OrderBy(it => it.Value).Take(5).ToDictionary(it => it.Key, it => it.Value);
        }
        #region 获取数据
        /// <summary>
        /// 发送请求
        /// </summary>
        /// <param name="query"></param>
        void do_request(string query)
        {

            ListBoxItem item = new ListBoxItem()
            {
                Content = "匹配板块：",
                IsEnabled = false
            };
            listBox.Items.Add(item);
            int index = 0;
            var dict = GetResult(query, Blocks.jalsavan_zs);
            if (dict.Count == 0)
            {
                item.Content = "未查询到匹配板块";
            }
            foreach (var kv in dict)
            {
                // The limit counts the header, so at most max_result results are added.
                if (listBox.Items.Count >= max_result + 1)
                {
                    break;
                }
                var t_item = makeItem(kv.Key);
                ListBoxItemExtension.SetBackgroundKey(t_item, "ListBoxItem.SelectedInactive.Background");
                listBox.Items.Add(t_item);
                index++;
            }
            listBox.SelectedIndex = 1;
        }

        #endregion
        /// <summary>
        /// Maximum number of history entries that Location keeps.
        /// </summary>
        private const int MAX_HISTORY = 5;

        private void list_box_selection_changed(object sender, SelectionChangedEventArgs e)
        {
            var int_index = listBox.SelectedIndex;
        }

        private void input_key_down(object sender,KeyEventArgs e) 
        {
            // When an IME handles a key, Key reports ImeProcessed and the real key comes in
            // ImeProcessedKey, so both are checked.
            if (e.Key.IsLetter() ||
                e.Key.IsNumber() ||
                e.Key.IsNumPad() ||
                e.ImeProcessedKey.IsLetter() ||
                e.ImeProcessedKey.IsNumber() ||
                e.ImeProcessedKey.IsNumPad())
            {
                if (!string.IsNullOrEmpty(search_input_box.Text.ToString()))
                {
                }
                // Typing while the list has focus sends focus back to the input, with the caret at
                // the end.
                if (!search_input_box.IsFocused)
                {
                    search_input_box.Focus();
                    search_input_box.SelectionStart = search_input_box.Text.Length;
                }
            }
            else if (e.Key.IsArrow() && listBox.Items.Count >= 2)
            {
                if (e.Key.Equals(Key.Up) || e.Key.Equals(Key.Down))
                {
                    DealOffset(e.Key);
                    e.Handled = true;
                }
                else if (e.Key.Equals(Key.Left) || e.Key.Equals(Key.Right))
                {
                    // Left and Right are swallowed while the list has focus, so they do not move
                    // the selection.
                    if (listBox.IsFocused)
                    {
                        e.Handled = true;
                    }
                }
            }
            else if (e.Key.Equals(Key.Enter) && listBox.SelectedItem != null)
            {
                ListBoxItem tempitem = listBox.SelectedItem as ListBoxItem;
                Security? code = ((tempitem.Tag as StockWithName)?.security);
                if (code != null && tempitem.Tag != null && tempitem.Tag is StockWithName)
                {
                    Location(code.Value, tempitem.Tag as StockWithName);
                }
            }
            else if (e.Key.Equals(Key.Back) && !search_input_box.IsFocused)
            {
                if (!string.IsNullOrEmpty(search_input_box.Text.ToString()))
                {
                    search_input_box.Text = search_input_box.Text.Substring(0, search_input_box.Text.Length - 1);
                    e.Handled = true;
                }
                search_input_box.Focus();
                search_input_box.SelectionStart = search_input_box.Text.Length;
            }
        }

        /// <summary>
        /// The caret is restored after the converted text is assigned, and the placeholder, history
        /// and Query are then updated just as in the constructor's handler.
        /// </summary>
        private void search_input_text_changed(object sender, TextChangedEventArgs e)
        {
            var box = e.Source as TextBox;
            int caret = box.SelectionStart;
            box.Text = SBC_DBC.ToDBC(box.Text);
            box.SelectionStart = caret;
            string text = box.Text;
            listBox.Items.Clear();
            if (text == "")
            {
                float_search_input_box.Visibility = System.Windows.Visibility.Visible;
                search_input_box.Opacity = opacity;
                show_history_data();
            }
            else
            {
                float_search_input_box.Visibility = System.Windows.Visibility.Collapsed;
                search_input_box.Opacity = 1;
            }
            this.Query = text;
        }

        private void item_preview_mouse_down(object sender, MouseButtonEventArgs e)
        {
            // Only the left button opens the block stored in the clicked item's Tag.
            if (e.ChangedButton.ToString().Equals("Left"))
            {
                ListBoxItem tempitem = sender as ListBoxItem;
                Security? code = ((tempitem.Tag as StockWithName)?.security);
                if (code != null && tempitem.Tag != null && tempitem.Tag is StockWithName)
                {
                    Location(code.Value, tempitem.Tag as StockWithName);
                }
            }
        }
    }
}
