/*
 * Provides a search box with a drop-down list for picking an entry from a block collection: typed
 * text is matched against the members of the collection chosen by the block property, and an empty
 * box shows that collection's recent picks. Typing runs the TextChanged handler, which updates
 * Query and calls DoRequest. DoRequest loads the member list once into a static cache through
 * DoRequestStockWithNames, ranks it with GetResult and fills the list under a disabled title row
 * at index 0. Keyboard navigation in search_preview_key_down and clicks in item_preview_mouse_down
 * both end in Location, which updates the static history list and raises SearchSecurity. History
 * lists and member caches are static, so all instances with the same block share them, and
 * LanguageChangedEvent rewrites their names in place.
 */
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using static Weldalio.DataModel.Business.Blocks;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.Widgets
{
    // The Sdk key tests (IsLetter, IsNumber...) before the UI controls' copies of them.
    using Weldalio.Sdk;
    class SecuritySearch : UserControl, IBlock
    {
        /// <summary>
        /// Outer frame whose child is the whole layout grid; the constructor makes it the control's
        /// Content at the end.
        /// </summary>
        Border border_search;
        public TextBox search_input_box;
        /// <summary>
        /// Placeholder drawn over search_input_box in the same grid cell. It is neither focusable
        /// nor hit-testable, so clicks and keys reach the real box beneath it, and it is shown only
        /// while that box is empty.
        /// </summary>
        public TextBox float_search_input_box;
        /// <summary>
        /// Index 0 always holds a disabled title item, so history or result rows start at index 1;
        /// DealOffset and the key handler rely on this layout.
        /// </summary>
        public ListBox listBox;
        public static double default_width = 0;
        /// <summary>
        /// Width of both text boxes and of the single grid column.
        /// </summary>
        public static double expand_width = 120;
        /// <summary>
        /// Used by GetMatchingType: any character in this CJK range limits matching to names only.
        /// </summary>
        private const string if_is_contains_chinese = "[\\u4e00-\\u9fa5]";
        /// <summary>
        /// A digit or ASCII letter anywhere in the query turns on code, name and pinyin matching
        /// together.
        /// </summary>
        private const string if_is_contains_num = "\\d";
        private const string if_is_contains_word = "[A-Za-z]";
        /// <summary>
        /// Opacity of the placeholder box.
        /// </summary>
        public static double opacity = 0.7;
        /// <summary>
        /// Caps the rows DoRequest adds below its title; with the title counted, the list is full
        /// at max_result + 1 items, which is 6 here.
        /// </summary>
        public static int max_result = 5;

        /// <summary>
        /// Recent picks per block kind, newest first, chosen by the same block tests in
        /// show_history_data and Location; Location holds each list to at most five entries.
        /// Because they are static, all instances share them.
        /// </summary>
        public static List<StockWithName> JalsavanIndexHistoryData = new List<StockWithName>();
        public static List<StockWithName> IndustryHistoryData = new List<StockWithName>();
        public static List<StockWithName> ConceptHistoryData = new List<StockWithName>();
        public static List<StockWithName> WindDirHistoryData = new List<StockWithName>();
        public static List<StockWithName> TerritoryHistoryData = new List<StockWithName>();

        /// <summary>
        /// Member lists, one per block kind, fetched by DoRequestStockWithNames and reused as
        /// GetResult's source. An empty list means the list has not been loaded yet or its last
        /// fetch timed out.
        /// </summary>
        public static List<StockWithName> BlocksIndustry = new List<StockWithName>();
        public static List<StockWithName> BlocksConcept = new List<StockWithName>();
        public static List<StockWithName> BlocksWindDir = new List<StockWithName>();
        public static List<StockWithName> BlocksTerritory = new List<StockWithName>();
        /// <summary>
        /// Guards the final fill in DoRequestStockWithNames so that two overlapping fetches for one
        /// list cannot both add entries.
        /// </summary>
        private static object _lock = new object();

        /// <summary>
        /// Latest search text. After its awaits, DoRequest compares its argument with this field to
        /// drop results for text that has since changed.
        /// </summary>
        private string query;

        private List<StockWithName> all_chinese_list;
        private List<StockWithName> all_list;
        /// <summary>
        /// Raised by Location with the picked entry. If it is null, a pick still updates history
        /// but notifies no one.
        /// </summary>
        public SelectedSecurity SearchSecurity;
        /// <summary>
        /// Match kinds chosen by GetMatchingType. GetResult runs CODE through deal_code, DN through
        /// deal_name and JP through deal_name_pinyin.
        /// </summary>
        private enum MatchingType
        {
            JP,
            DN,
            CODE
        }
        /// <summary>
        /// Selects which member list and history list this instance uses. It must be set before any
        /// text change or history display, because those paths call block.Equals on it.
        /// </summary>
        public Core.Block block { get; set; }
        /// <summary>
        /// Builds a three-row grid: both text boxes stacked in row 0, a splitter in row 1 and the
        /// result list in row 2. It then wires key handling for the whole control and text handling
        /// for the input box.
        /// </summary>
        public SecuritySearch()
        {
            this.border_search = new Border();

            this.search_input_box = new TextBox()
            {
                BorderThickness = new Thickness(1),
                Width = expand_width
            };

            this.float_search_input_box = new TextBox()
            {
                Width = expand_width,
                Focusable = false,
                Opacity = opacity,
                BorderThickness = new Thickness(0)
            };

            this.listBox = new ListBox()
            {
                BorderThickness = new Thickness(0)
            };

            this.query = string.Empty;

            this.all_chinese_list = new List<StockWithName>();
            this.all_list = new List<StockWithName>();


            var item1 = new ListBoxItem() { Content = "", Height = 22 };
            var item2 = new ListBoxItem() { Content = "", Height = 22 };

            item2.SetBackgroundKey(BrushKeys.T2);

            // The placeholder takes its text from a UI text key and is drawn grey so it reads as a
            // hint.
            float_search_input_box.SetTextKey("SecurityGrid.QueryBlock");
            float_search_input_box.IsHitTestVisible = false;
            float_search_input_box.Foreground = System.Windows.Media.Brushes.Gray;

            var grid = new Grid();

            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(expand_width) });

            Helpers.LoopAction(3, () =>
            {
                grid.RowDefinitions.Add(new RowDefinition());
            });
            grid.AddElement(search_input_box, 0, 0);
            grid.AddElement(float_search_input_box, 0, 0);
            grid.AddElement(new GridSplitter(), 0, 1, 1, 1);
            grid.AddElement(listBox, 0, 2);

            border_search.BorderThickness = new Thickness(1, 1, 1, 1);
            border_search.SetBorderBrushKey(BrushKeys.L4);
            border_search.Child = grid;

            WeldalioWindow.GetParentWindow(this);

            // Preview keys are handled at the control level so that arrows, Enter and Backspace
            // work whether the box or the list has focus.
            this.PreviewKeyDown += search_preview_key_down;

            this.search_input_box.TextChanged += new TextChangedEventHandler(async (s, e) =>
            {
                // The text is rewritten through ToDBC, and the caret index taken beforehand is put
                // back, because replacing Text would otherwise move the caret.
                int ind = (e.Source as TextBox).SelectionStart;
                (e.Source as TextBox).Text = (e.Source as TextBox).Text.ToDBC();
                (e.Source as TextBox).SelectionStart = ind;
                string text = (e.Source as TextBox).Text;

                // The list is rebuilt from scratch on each change: history for empty text, search
                // results otherwise.
                this.listBox.Items.Clear();

                // Empty text shows the placeholder and the stored recent picks for this block.
                if (text == "")
                {
                    this.float_search_input_box.Visibility = Visibility.Visible;
                    show_history_data();
                }
                else
                {
                    this.float_search_input_box.Visibility = Visibility.Collapsed;
                    this.search_input_box.Opacity = 1;
                }
                // Query is set before DoRequest so that DoRequest's later staleness check compares
                // against this text.
                Query = text;
                await this.DoRequest(query);
            });
            this.Content = border_search;
        }

        /// <summary>
        /// Moves the selection on Up or Down, treating index 1 as the first row and the input box
        /// as the position above it. From the box, Down selects row 1 if nothing is selected and
        /// the next row otherwise, while Up jumps to the last row. From the list, Up on row 1 or
        /// Down on the last row returns focus to the box. For example, with a title and three rows
        /// (Count 4), Down on index 3 goes back to the box.
        /// </summary>
        private void DealOffset(Key way)
        {
            if (search_input_box.IsFocused)
            {
                listBox.Focus();
                if (way == Key.Down)
                    listBox.SelectedIndex = listBox.SelectedIndex == -1 ? 1 : listBox.SelectedIndex + 1;
                else if (way == Key.Up)
                    listBox.SelectedIndex = listBox.Items.Count - 1;
            }
            else if ((way == Key.Up && listBox.SelectedIndex == 1) || (way == Key.Down && listBox.SelectedIndex == listBox.Items.Count - 1))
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
        /// Clears the selection so that the next Down from the box starts again at row 1.
        /// </summary>
        private void EdgeOffset()
        {
            listBox.SelectedIndex = -1;
            search_input_box.Focus();
        }

        /// <summary>
        /// Steps one row. DealOffset has already handled the edge cases, so the index stays between
        /// 1 and Count - 1.
        /// </summary>
        private void InnerOffset(Key way)
        {
            listBox.SelectedIndex = way == Key.Down ? listBox.SelectedIndex + 1 : listBox.SelectedIndex - 1;
            listBox.Focus();
        }

        /// <summary>
        /// Replaces the list with this block's recent picks under a disabled history title, if
        /// there are any, and preselects index 1 so that Enter picks the newest entry.
        /// </summary>
        public void show_history_data()
        {
            clear_data();

            List<StockWithName> history_data;
            // Same block-to-list mapping as in Location; any block other than the four named ones
            // uses JalsavanIndexHistoryData.
            if (block.Equals(hy_index_bk))
            {
                history_data = IndustryHistoryData;
            }
            else if (block.Equals(gn_index_bk))
            {
                history_data = ConceptHistoryData;
            }
            else if (block.Equals(dp_fx_bk))
            {
                history_data = WindDirHistoryData;
            }
            else if (block.Equals(dy_index_bk))
            {
                history_data = TerritoryHistoryData;
            }
            else
            {
                history_data = JalsavanIndexHistoryData;
            }
            if (history_data.Count > 0)
            {
                var title = new ListBoxItem() { IsEnabled = false };
                title.set_ui_text("SecurityGrid.QueryHistory");
                this.listBox.Items.Add(title);
            }
            int index = 0;
            foreach (var item in history_data)
            {
                var listbox_item = makeItem(item);
                this.listBox.Items.Add(listbox_item);
                index++;
            }
            this.listBox.SelectedIndex = 1;
        }

        /// <summary>
        /// The setter returns at once for an unchanged value, and a new non-empty value clears the
        /// list. An empty value leaves the list as the caller built it, which keeps the history
        /// shown for empty text.
        /// </summary>
        public string Query
        {
            get
            {
                return query;
            }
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

                this.listBox.Items.Clear();
            }
        }

        private void clear_data()
        {
            this.listBox.Items.Clear();
        }

        private void on_window_mouse_down(object sender, MouseButtonEventArgs e)
        {
        }


        /// <summary>
        /// Shows the entry's name and keeps the entry itself in Tag, which the Enter and click
        /// handlers read back to call Location.
        /// </summary>
        private ListBoxItem makeItem(StockWithName item)
        {
            ListBoxItem _item = new ListBoxItem();
            _item.Content = item.name;
            _item.Tag = item;
            _item.PreviewMouseDown += item_preview_mouse_down;
            return _item;
        }

        /// <summary>
        /// Records a pick and announces it. It resets the box, then moves the pick to the front of
        /// this block's history: an entry with the same Code is removed first, otherwise the last
        /// entry is dropped once five are held. For example, picking C in [A,B,C,D,E] gives
        /// [C,A,B,D,E], and picking a new F gives [F,A,B,C,D]. A null security does nothing.
        /// </summary>
        private void Location(Core.Security scurity, StockWithName stock)
        {
            if (scurity != null)
            {
                List<StockWithName> history_data;
                if (block.Equals(hy_index_bk))
                {
                    history_data = IndustryHistoryData;
                }
                else if (block.Equals(gn_index_bk))
                {
                    history_data = ConceptHistoryData;
                }
                else if (block.Equals(dp_fx_bk))
                {
                    history_data = WindDirHistoryData;
                }
                else if (block.Equals(dy_index_bk))
                {
                    history_data = TerritoryHistoryData;
                }
                else
                {
                    history_data = JalsavanIndexHistoryData;
                }
                search_input_box.Text = "";
                // Duplicates are found by Code. The stock object passed in is the one inserted, so
                // it takes the place of the stored one.
                var sameOne = history_data.FirstOrDefault(it => it.security.Code.Equals(scurity.Code));
                if (sameOne == null)
                {
                    if (history_data.Count >= 5)
                    {
                        history_data.RemoveAt(history_data.Count - 1);
                    }
                }
                else
                {
                    var index = history_data.IndexOf(sameOne);
                    history_data.RemoveAt(index);
                }
                history_data.Insert(0, stock);


                // The event args carry this instance's block and the picked security, with
                // from_type set to gs.
                var result_cast = new KeyboardElfResultCastArgs() { block = block, new_security = scurity };
                result_cast.from_type = where_from_type.gs;
                if (this.SearchSecurity != null)
                    this.SearchSecurity(result_cast);
            }


        }

        /// <summary>
        /// Chooses match kinds from the query's characters. Any CJK character gives DN only.
        /// Otherwise, any digit or ASCII letter gives CODE, DN and JP in that order. Empty input,
        /// or input with none of these characters such as only punctuation, gives no kinds and
        /// therefore no results.
        /// </summary>
        private List<MatchingType> GetMatchingType(string value)
        {
            List<MatchingType> types = new List<MatchingType>();
            if (string.IsNullOrEmpty(value))
            {
                return types;
            }
            if (System.Text.RegularExpressions.Regex.Matches(value, if_is_contains_chinese).Count != 0)
            {
                types.Add(MatchingType.DN);
                return types;
            }
            else
            {
                int num_match_count = System.Text.RegularExpressions.Regex.Matches(value, if_is_contains_num).Count;
                int word_match_count = System.Text.RegularExpressions.Regex.Matches(value, if_is_contains_word).Count;
                if (num_match_count != 0 || word_match_count != 0)
                {
                    types.Add(MatchingType.CODE);
                    types.Add(MatchingType.DN);
                    types.Add(MatchingType.JP);
                    return types;
                }
            }
            return types;
        }

        /// <summary>
        /// Combines two weight tables, keeping the lower weight for an entry found in both; a lower
        /// weight means a better rank. If either table is empty it builds a new dictionary from the
        /// two. Otherwise it adds into second and returns that same instance, so second is changed.
        /// For example, an entry weighted 5 in first and 2 in second keeps 2.
        /// </summary>
        private Dictionary<StockWithName, double> Merge_Dic(Dictionary<StockWithName, double> first, Dictionary<StockWithName, double> second)
        {
            Dictionary<StockWithName, double> dic = new Dictionary<StockWithName, double>();
            if (first.Count == 0 || second.Count == 0)
            {
                return second.Concat(first).ToDictionary(it => it.Key, it => it.Value);
            }
            foreach (var item in first)
            {
                var weight = item.Value;
                if (second.ContainsKey(item.Key))
                {
                    if (second[item.Key] > weight)
                        second[item.Key] = weight;
                }
                else
                {
                    second.Add(item.Key, weight);
                }
            }
            return second;
        }

        /// <summary>
        /// Runs each chosen matcher over source and merges their tables so each entry keeps its
        /// best weight. It returns the five lowest weights in ascending order. CODE passes the
        /// running table as first; DN and JP pass it as second, so the running table is the one
        /// that gets extended.
        /// </summary>
        private Dictionary<StockWithName, double> GetResult(string value, List<StockWithName> source)
        {
            Dictionary<StockWithName, double> dic = new Dictionary<StockWithName, double>();
            List<MatchingType> list = GetMatchingType(value);
            foreach (var item in list)
            {
                if (item == MatchingType.CODE)
                {
                    dic = Merge_Dic(dic, deal_code(value, source));
                }
                else if (item == MatchingType.DN)
                {
                    dic = Merge_Dic(deal_name(value, source), dic);
                }
                else if (item == MatchingType.JP)
                {
                    dic = Merge_Dic(deal_name_pinyin(value, source), dic);
                }
            }
            return dic.OrderBy(it => it.Value).Take(5).ToDictionary(it => it.Key, it => it.Value);
        }

        /// <summary>
        /// Weights pinyin matches by their rank in name length: the shortest matching name gets 0,
        /// the next gets 2, then 4. A top-ranked pinyin match therefore ties with a name match at
        /// index 0.
        /// </summary>
        private Dictionary<StockWithName, double> deal_name_pinyin(string value, List<StockWithName> source)
        {
            Dictionary<StockWithName, double> data = new Dictionary<StockWithName, double>();
            List<StockWithName> pinyin_matches = new List<StockWithName>();
            foreach (var item in source)
            {
                if (Helpers.SearchBlockNameByPinyin(value, item.name))
                {
                    pinyin_matches.Add(item);
                }
            }
            int index = 0;
            foreach (var item in pinyin_matches.OrderBy(it => it.name.Length))
            {
                data.Add(item, index * 2);
                index++;
            }
            return data.OrderBy(it => it.Value).Take(5).ToDictionary(it => it.Key, it => it.Value);
        }

        /// <summary>
        /// Weights each name containing the query by 1.5 times the position where the query first
        /// appears. A match at the start gives 0 and one at index 2 gives 3.0, so earlier matches
        /// rank higher.
        /// </summary>
        private Dictionary<StockWithName, double> deal_name(string value, List<StockWithName> source)
        {
            Dictionary<StockWithName, double> dic = new Dictionary<StockWithName, double>();
            var data = source.Where(it => it.name.Contains(value));
            foreach (var item in data)
            {
                var weight = item.name.IndexOf(value);
                dic.Add(item, weight * 1.5);
            }
            return dic.OrderBy(it => it.Value).Take(5).ToDictionary(it => it.Key, it => it.Value);
        }

        /// <summary>
        /// Gives every code containing the query the same weight, set only by the query, using
        /// integer division: 8 / length when the query starts with 88, otherwise 15 / length. For
        /// example, 881 gives 8 / 3 = 2 and 60 gives 15 / 2 = 7, so longer queries get lower
        /// weights and rank higher.
        /// </summary>
        private Dictionary<StockWithName, double> deal_code(string value, List<StockWithName> source)
        {
            Dictionary<StockWithName, double> dic = new Dictionary<StockWithName, double>();
            var data = source.Where(it => it.security.Code.ToString().Contains(value));
            foreach (var item in data)
            {
                double weight = 100;
                var code_text = item.security.Code.ToString();
                weight = value.StartsWith("88") ? 8 / value.Length : 15 / value.Length;
                dic.Add(item, weight);
            }
            return dic.OrderBy(it => it.Value).Take(5).ToDictionary(it => it.Key, it => it.Value);
        }

        /// <summary>
        /// Appends a disabled title, makes sure the member list for block is loaded, ranks that
        /// list against query with GetResult and adds up to max_result rows below the title, then
        /// preselects row 1. When nothing matches, the title switches to the no-match text.
        /// </summary>
        private async Task DoRequest(string query)
        {
            var title = new ListBoxItem() { IsEnabled = false };
            title.set_ui_text("SecurityGrid.MatchingBlock");
            this.listBox.Items.Add(title);

            int index = 0;
            List<StockWithName> source = new List<StockWithName>();
            // Each member list is fetched once per process and shared through static fields. The
            // else branch uses jalsavan_zs directly without fetching it.
            if (block.Equals(hy_index_bk))
            {
                if (!BlocksIndustry.Any()) await DoRequestStockWithNames(block, BlocksIndustry);
                source = BlocksIndustry;
            }
            else if (block.Equals(gn_index_bk))
            {
                if (!BlocksConcept.Any()) await DoRequestStockWithNames(block, BlocksConcept);
                source = BlocksConcept;
            }
            else if (block.Equals(dp_fx_bk))
            {
                if (!BlocksWindDir.Any()) await DoRequestStockWithNames(block, BlocksWindDir);
                source = BlocksWindDir;
            }
            else if (block.Equals(dy_index_bk))
            {
                if (!BlocksTerritory.Any()) await DoRequestStockWithNames(block, BlocksTerritory);
                source = BlocksTerritory;
            }
            else
            {
                source = jalsavan_zs;
            }
            // The fetch above can await. If the box changed in the meantime, this.query differs
            // and this call stops without adding rows, leaving the newer call to fill the list.
            if (query != this.query) return;
            var datas = GetResult(query, source);

            if (datas.Count == 0)
            {
                title.set_ui_text("SecurityGrid.NoMatchingBlock");
            }

            //最多显示5条
            foreach (var item in datas)
            {
                // With the title counted, the list is full at max_result + 1 items.
                if (this.listBox.Items.Count >= max_result + 1)
                {
                    break;
                }
                var listbox_item = makeItem(item.Key);
                this.listBox.Items.Add(listbox_item);
                index++;
            }
            this.listBox.SelectedIndex = 1;
        }

        /// <summary>
        /// Fills stockWithNames with the members of block bk. One request returns the sorted
        /// collection, a second fetches each member's security_name, and the names pass through
        /// GetCurrentLanguageText. On a timeout it records a trace entry and returns with the list
        /// still empty, so the next DoRequest tries again.
        /// </summary>
        private async Task DoRequestStockWithNames(Block bk, List<StockWithName> stockWithNames)
        {
            SortArgs args = new SortArgs(0, 0, SortOrder.Desc, QuoteFields.rise_percentage);
            DataResponseV2 resp = await NewProtocol.DataCenter.RequestSortedCollectionV2(bk.id, args);
            if (resp.IsTimeOutResponse)
            {
                TraceIDControl.Instance.AddTraceID(@"BlockSortedTimeOut", 10000538, "板块请求超时", "1011", TraceIDControl.Instance.GetV2Ip());
                return;
            }
            var data = new RealtimeReplyData(resp).data;
            List<QuoteField> quoteFields = new List<QuoteField>() { QuoteFields.security_name };
            var dic = new RealtimeReplyDataWithCache(await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new SortedCollectionReplyData(resp, args).securities, quoteFields)).Data;
            lock (_lock)
            {
                // Another fetch for the same list may have finished during the awaits above. If
                // the list already has entries, this call discards its data rather than appending
                // a second copy.
                if (stockWithNames.Any()) return;
                foreach (var d in data)
                {
                    stockWithNames.Add(new StockWithName() { security = d.Key, name = dic[d.Key][QuoteFields.security_name].ValueAsString().GetCurrentLanguageText() });
                }
            }

        }

        /// <summary>
        /// Rewrites the names in place in every static cache and history list, including
        /// jalsavan_zs, so all instances see the new language. It returns true in every case.
        /// </summary>
        public bool LanguageChangedEvent()
        {
            DataCollectionLanguageChanged(jalsavan_zs);
            DataCollectionLanguageChanged(BlocksIndustry);
            DataCollectionLanguageChanged(BlocksConcept);
            DataCollectionLanguageChanged(BlocksWindDir);
            DataCollectionLanguageChanged(BlocksTerritory);

            DataCollectionLanguageChanged(JalsavanIndexHistoryData);
            DataCollectionLanguageChanged(IndustryHistoryData);
            DataCollectionLanguageChanged(ConceptHistoryData);
            DataCollectionLanguageChanged(WindDirHistoryData);
            DataCollectionLanguageChanged(TerritoryHistoryData);
            return true;
        }

        /// <summary>
        /// A null list is skipped; otherwise each entry's name is replaced by its
        /// GetCurrentLanguageText value.
        /// </summary>
        public void DataCollectionLanguageChanged(List<StockWithName> stockWithNames)
        {
            if (stockWithNames != null)
                foreach (var d in stockWithNames)
                {
                    d.name = d.name.GetCurrentLanguageText();
                }
        }

        /// <summary>
        /// Routes keys for the whole control: typing keys go to the box, Up and Down move between
        /// the box and the rows, Enter picks the selected row, and Backspace outside the box
        /// deletes from the box's text.
        /// </summary>
        private void search_preview_key_down(object sender, KeyEventArgs e)
        {
            // Letter or digit keys, including those routed through the IME, redirect focus to the
            // input box so typing works even while the list is focused. The caret then moves to the
            // end so new characters are appended; in the focused box it stays where it is.
            if (e.Key.IsLetter() || e.Key.IsNumber() || e.Key.IsNumPad() || e.ImeProcessedKey.IsLetter() || e.ImeProcessedKey.IsNumber() || e.ImeProcessedKey.IsNumPad())
            {
                if (!search_input_box.IsFocused)
                {
                    search_input_box.Focus();
                    search_input_box.SelectionStart = search_input_box.Text.Length;
                }
            }
            else if (e.Key.IsArrow() && listBox.Items.Count >= 2)
            {
                // Arrows act only when the list holds the title and at least one row. Left and
                // Right are swallowed while the list itself has focus.
                if (e.Key.Equals(Key.Down) || e.Key.Equals(Key.Up))
                {
                    DealOffset(e.Key);
                    e.Handled = true;
                }
                else if (e.Key.Equals(Key.Left) || e.Key.Equals(Key.Right))
                {
                    if (this.listBox.IsFocused)
                    {
                        e.Handled = true;
                    }
                }

            }
            else if (e.Key.Equals(Key.Enter) && listBox.SelectedItem != null)
            {

                // Only rows built by makeItem carry a StockWithName in Tag, so Enter on the
                // disabled title row picks nothing.
                var listViewItem = listBox.SelectedItem as ListBoxItem;
                var security = (listViewItem.Tag as StockWithName)?.security;
                if (security != null && listViewItem.Tag != null && listViewItem.Tag is StockWithName)
                {

                    Location(security, listViewItem.Tag as StockWithName);
                }
            }
            else if (e.Key.Equals(Key.Back) && !search_input_box.IsFocused)
            {
                // Backspace pressed in the list removes the last character of the box text, which
                // reruns the search through the text handler, and marks the key handled. Focus
                // then returns to the box with the caret at the end; with an empty box only the
                // focus moves.
                if (!string.IsNullOrEmpty(search_input_box.Text.ToString()))
                {
                    search_input_box.Text = search_input_box.Text.Substring(0, search_input_box.Text.Length - 1);
                    e.Handled = true;
                }
                search_input_box.Focus();
                search_input_box.SelectionStart = search_input_box.Text.Length;
            }
        }
        private async void search_text_changed(object sender, TextChangedEventArgs e)
        {
            int ind = (e.Source as TextBox).SelectionStart;
            (e.Source as TextBox).Text = (e.Source as TextBox).Text.ToDBC();
            (e.Source as TextBox).SelectionStart = ind;
            string text = (e.Source as TextBox).Text;

            this.listBox.Items.Clear();

            if (text == "")
            {
                this.float_search_input_box.Visibility = Visibility.Visible;
                show_history_data();
            }
            else
            {
                this.float_search_input_box.Visibility = Visibility.Collapsed;
                this.search_input_box.Opacity = 1;
            }
            Query = text;
            await DoRequest(query);
        }

        private void item_preview_mouse_down(object sender, MouseButtonEventArgs e)
        {
            // Only the left button picks. The sender is the row itself, whose Tag holds the entry
            // that makeItem stored.
            if (e.ChangedButton.ToString().Equals("Left"))
            {
                var listViewItem = sender as ListBoxItem;
                var security = (listViewItem.Tag as StockWithName)?.security;
                if (security != null && listViewItem.Tag != null && listViewItem.Tag is StockWithName)
                {
                    Location(security, listViewItem.Tag as StockWithName);
                }
            }
        }
    }
}
