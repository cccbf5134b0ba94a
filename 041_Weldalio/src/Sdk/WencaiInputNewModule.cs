/*
 * A WPF control for finding table column headers and adding them. Typing in the search box starts
 * a lookup that fills a suggestion list from three sources: local header definitions, day-count
 * shortcuts and an HTTP suggestion service. When these give nothing, it falls back to a Wencai
 * parse of the text. Pressing Enter, clicking a suggestion or clicking the search button builds a
 * result list from RequestQueryWencaiV2. Each result row's add button is wired to the caller's
 * handler. Four tabs of SubPanelTab are switched by index, and query_string, is_show_tip,
 * dash_index and thinking_request_seq keep lookups, keyboard navigation and placeholder text from
 * interfering with each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UGC.Service;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Table.BaseModel;
using Weldalio.Sdk.Controls;
using FieldValueColor = Weldalio.Table.BaseModel.FieldValueColor;
using FieldValueFormat = Weldalio.Table.BaseModel.FieldValueFormat;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Holds the search box and all result panels, and routes add-header clicks to a handler
    /// supplied by the caller.
    /// </summary>
    public class WencaiInputNewModule : UserControl
    {
        /// <summary>
        /// True while the box shows Input_tip instead of user text; on_text_change ignores every
        /// change while it is set, so writing the placeholder never starts a lookup.
        /// </summary>
        bool is_show_tip = false;

        /// <summary>
        /// Replaced in the constructor by search.input_box, so the TextBox created here is never
        /// shown.
        /// </summary>
        public TextBox input_box = new TextBox();

        /// <summary>
        /// Header definitions the caller already has selected; can be null, which is why the row
        /// builders check it before use.
        /// </summary>
        public IDDtos[] _selected_array;

        DockPanel tip_grid = new DockPanel();

        /// <summary>
        /// Attached to the Click of every result row's add button and also invoked from clicks on
        /// the row's name. The button is passed as sender, so the handler reads the item from the
        /// button's Tag.
        /// </summary>
        RoutedEventHandler add_head_handler;

        /// <summary>
        /// Placeholder text; on_text_change compares the box text against it so that showing it
        /// does not trigger a lookup.
        /// </summary>
        public string Input_tip
            = "输入问句搜索添加更多表头，例如“5日涨跌幅”";

        /// <summary>
        /// Items listed on the default tab, built with an empty key so no part is highlighted.
        /// </summary>
        private static string[] Iwencai_input_tips = new[]
        {
            "10日涨跌幅",
            "10日换手率",
            "10日成交额",
            "董事长姓名",
            "上市日期",
        };

        /// <summary>
        /// Items listed on the recommendation tab; each carries its text as a string Tag, so
        /// clicking one runs a Wencai parse.
        /// </summary>
        private static string[] Iwencai_recommand_tips = new[]
        {
            "净资产收益率",
            "市盈率(pe)",
            "主力净流入",
            "5日涨跌幅",
            "所属概念",
        };

        /// <summary>
        /// Suffixes joined to a typed day count: input "5" or "5日" yields "5日换手率%", "5日涨跌率%" and so
        /// on, one row per suffix.
        /// </summary>
        private static string[] days_tips = new[]
        {
            "换手率%",
            "涨跌率%",
            "成交额",
            "成交量",
            "振幅%",
        };

        /// <summary>
        /// PageTab only changes some left margins; the constructor defaults it to GridHeader.
        /// </summary>
        IwncaiType Type = IwncaiType.None;

        /// <summary>
        /// MaxWidth of the name text in result rows built by add_def and
        /// request_Iwencai_parse_expression.
        /// </summary>
        double result_width = 300;

        /// <summary>
        /// Width of the value text in every suggestion row; it is read when a row is built, so
        /// changing it affects only rows created afterwards.
        /// </summary>
        double think_width = 310;

        Thickness Inputbox_thickness = new Thickness(8, 10, 8, 0);

        Thickness add_delete_thinkness = new Thickness(0, 0, 10, 0);

        private static readonly Thickness margin_thickness = new Thickness(0, 0, 70, 0);

        /// <summary>
        /// Tab indexes used throughout: 0 shows the suggestion list, 1 the parse results, 2 the
        /// recommendations, and 3 is the default tab, which has no content set here.
        /// </summary>
        public NoHeaderTabControl SubPanelTab = new NoHeaderTabControl();

        DockPanel thinking_panel = new DockPanel() { Height = 180 };

        /// <summary>
        /// Suggestion list, refilled on each text change; arrow keys move its selection while it is
        /// visible.
        /// </summary>
        ListBox thinking_list_box = new ListBox()
        {
            Margin = WencaiInputNewModule.margin_thickness,
        };

        ListBox recommand_list_box = new ListBox()
        {
            Margin = new Thickness(1, 0, 8, 0)
        };

        ListBox default_list_box = new ListBox()
        {
            Margin = new Thickness(2, 0, 8, 0)
        };

        /// <summary>
        /// Holds the "您可以输入:" label above default_list_box; set_page_tab_default collapses it.
        /// </summary>
        DockPanel defulat_list_panel = new DockPanel()
        {
            Margin = margin_thickness,
            MinHeight = 180,
            LastChildFill = false,
        };

        DockPanel recommand_panel = new DockPanel() { MinHeight = 180 };

        /// <summary>
        /// Composite box supplying input_box, the delete and search buttons, and ShowIcon/HideIcon,
        /// which the code calls when results appear or the box is reset.
        /// </summary>
        WencaiSearchInputTextbox search;

        /// <summary>
        /// Shown on the recommendation tab when the fallback Wencai parse returns no fields.
        /// </summary>
        private readonly string recommand_tip_string = "对不起，暂无相关数据项:";

        /// <summary>
        /// Shown on the recommendation tab when an explicit search finds no fields and no header
        /// references.
        /// </summary>
        private readonly string no_result_string = "共0项符合搜索条件:";

        Label recommand_tip = new Label()
        {
            Padding = new Thickness(8, 2, 0, 0),
        };

        Label recommand_tip2 = new Label()
        {
            Content = "猜您想要:",
            Padding = new Thickness(8, 2, 0, 0),
        };

        /// <summary>
        /// Text last written into the box from a picked item. on_text_change skips a lookup when
        /// the box text equals it, so writing the pick into the box does not search again.
        /// </summary>
        string query_string = string.Empty;

        /// <summary>
        /// Index of the dashed separator row in thinking_list_box, or -1 if there is none; arrow
        /// navigation steps over it.
        /// </summary>
        int dash_index = -1;

        /// <summary>
        /// Incremented for each thinking lookup so that replies to earlier lookups are dropped.
        /// </summary>
        int thinking_request_seq = 0;

        /// <summary>
        /// Read only by on_got_focus; when it is false, focusing marks the box as showing the
        /// placeholder.
        /// </summary>
        bool is_default_visible = true;

        /// <summary>
        /// Builds the layout and wires events in a set order. search must exist before
        /// init_input_box, because input_box comes from it. set_default runs after the panels are
        /// built. selected_array and handler may be null.
        /// </summary>
        public WencaiInputNewModule(IDDtos[] selected_array, RoutedEventHandler handler, IwncaiType type = IwncaiType.GridHeader)
        {
            default_list_box.SetBackgroundKey(BrushKeys.F2);
            if (type == IwncaiType.PageTab)
            {
                default_list_box.Margin = new Thickness(0, 0, 8, 0);
            }

            thinking_list_box.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
            thinking_list_box.SetBackgroundKey(BrushKeys.F2);
            recommand_list_box.SetBackgroundKey(BrushKeys.F2);

            Type = type;
            add_head_handler = handler;
            _selected_array = selected_array;

            DockPanel dp = new DockPanel();

            Border add_panel = new Border() { Width = 448 };
            add_panel.BorderThickness = ThickNessHelper.zero;
            add_panel.SetBorderBrushKey(BrushKeys.L2);
            DockPanel sub_search_panel = new DockPanel();
            add_panel.Child = sub_search_panel;

            search = new WencaiSearchInputTextbox();
            // Must happen before init_input_box so the key and text handlers attach to the box
            // that is actually displayed.
            input_box = search.input_box;

            sub_search_panel.Children.Add(search);
            sub_search_panel.LastChildFill = false;
            DockPanel.SetDock(search, Dock.Top);

            // Clicking the delete button returns to the placeholder and the default tab.
            search.del_button.MouseDown += (sender, e) =>
            {
                set_default();
            };

            init_input_box();

            init_input_thinking_module();

            init_default_panel(Type);
            // When the box is not focused, is_show_tip is set before the placeholder is written,
            // so the already-wired TextChanged handler ignores the change.
            set_default();

            tip_grid.MinHeight = 180;

            //推荐行
            var recommand_container = new Border() { BorderThickness = new Thickness(1) };
            // Same right margin as margin_thickness, so the tab bodies line up with the suggestion
            // list.
            recommand_container.Margin = new Thickness(0, 0, 70, 0);
            recommand_container.SetBorderBrushKey(BrushKeys.L3);
            recommand_container.Child = recommand_panel;
            recommand_container.SetBackgroundKey(BrushKeys.F3);

            //解析panel
            var analysis_container = new Border() { BorderThickness = new Thickness(1) };
            analysis_container.Margin = new Thickness(0, 0, 70, 0);
            analysis_container.SetBorderBrushKey(BrushKeys.L2);
            analysis_container.Child = tip_grid;
            //联想
            SubPanelTab.Items.Add(new TabItem()
            {
                Header = "联想",
                Content = thinking_panel
            });
            SubPanelTab.Items.Add(new TabItem()
            {
                Header = "解析",
                Content = analysis_container
            });

            SubPanelTab.Items.Add(new TabItem()
            {
                Header = "推荐",
                Content = recommand_container
            });
            SubPanelTab.Items.Add(new TabItem()
            {
                Header = "默认"
            });

            // Start on the default tab; set_default and set_page_tab_default return here too.
            SubPanelTab.SelectedIndex = 3;

            sub_search_panel.Children.Add(SubPanelTab);
            DockPanel.SetDock(SubPanelTab, Dock.Top);

            dp.Children.Add(add_panel);
            DockPanel.SetDock(add_panel, Dock.Top);

            Content = dp;
        }

        /// <summary>
        /// Narrows text widths and moves the margin from the panel to the list. Rows built before
        /// this call keep their old widths.
        /// </summary>
        private void Init_Diy_page()
        {
            result_width = 190;
            think_width = 200;

            default_list_box.SetBorderBrushKey(BrushKeys.L3);
            default_list_box.Margin = WencaiInputNewModule.margin_thickness;
            defulat_list_panel.Margin = ThickNessHelper.zero;
        }

        /// <summary>
        /// Resets the box and tabs exactly as the delete button does.
        /// </summary>
        private void bie(object sender, MouseButtonEventArgs e)
        {
            set_default();
        }

        /// <summary>
        /// PreviewKeyDown handles arrows and Backspace before the TextBox acts on them; KeyDown
        /// handles Enter afterwards.
        /// </summary>
        private void init_input_box()
        {
            search.MinHeight = 26;
            search.VerticalContentAlignment = VerticalAlignment.Center;
            input_box.CharacterCasing = CharacterCasing.Normal;
            input_box.TextWrapping = TextWrapping.Wrap;
            input_box.KeyDown += on_key_down;
            input_box.PreviewKeyDown += on_preview_key_down;
            input_box.TextChanged += on_text_change;
            input_box.LostFocus += on_lose_focus;
            input_box.GotFocus += on_got_focus;
            search.button.Click += on_search_click_down;
            input_box.BorderThickness = new Thickness(1);
        }

        /// <summary>
        /// Puts the suggestion list on tab 0 and builds the recommendation tab: two captions
        /// stacked above the fixed recommendation items.
        /// </summary>
        void init_input_thinking_module()
        {
            thinking_list_box.SetBorderBrushKey(BrushKeys.L3);
            thinking_list_box.BorderThickness = new Thickness(1, 0, 1, 1);
            thinking_panel.Children.Add(thinking_list_box);
            DockPanel.SetDock(thinking_list_box, Dock.Top);
            recommand_tip.SetForegroundKey(BrushKeys.C4);
            recommand_panel.Children.Add(recommand_tip);

            recommand_tip2.SetForegroundKey(BrushKeys.C4);
            recommand_panel.Children.Add(recommand_tip2);

            DockPanel.SetDock(recommand_tip, Dock.Top);
            DockPanel.SetDock(recommand_tip2, Dock.Top);

            recommand_panel.Children.Add(recommand_list_box);
            DockPanel.SetDock(recommand_list_box, Dock.Top);

            foreach (string item in Iwencai_recommand_tips)
            {
                recommand_list_box.Items.Add(get_thinking_text_item(item, string.Empty));
            }
        }

        /// <summary>
        /// Builds the default panel: a caption over default_list_box, with a wider left margin for
        /// PageTab.
        /// </summary>
        void init_default_panel(IwncaiType type)
        {
            Label default_label = new Label();
            default_label.VerticalAlignment = VerticalAlignment.Center;
            default_label.Content = "您可以输入:";

            default_label.Margin = new Thickness(7, 0, 8, 0);
            if (type == IwncaiType.PageTab)
            {
                default_label.Margin = new Thickness(14, 0, 8, 0);
            }

            default_label.SetForegroundKey(BrushKeys.C4);

            defulat_list_panel.Children.Add(default_label);

            DockPanel.SetDock(default_label, Dock.Top);

            foreach (string item in Iwencai_input_tips)
            {
                default_list_box.Items.Add(get_thinking_text_item(item, string.Empty));
            }

            defulat_list_panel.Children.Add(default_list_box);
            DockPanel.SetDock(default_list_box, Dock.Top);
        }

        /// <summary>
        /// Arrow keys move the selection of whichever list is visible; if both are visible, the
        /// recommendation list wins. The picked text is written into the box. query_string is
        /// assigned first and the box is cleared and then appended to, so neither text change
        /// starts a lookup. e.Handled stops the caret from moving.
        /// </summary>
        void on_preview_key_down(object sender, KeyEventArgs e)
        {
            ListBox list_box = null;
            if (thinking_list_box.IsVisible)
            {
                list_box = thinking_list_box;
            }
            if (recommand_list_box.IsVisible)
            {
                list_box = recommand_list_box;
            }

            if (list_box == null)
            {
                return;
            }

            if (e.Key == Key.Up)
            {
                // No selection, or the first item is selected: nothing is done and the key passes
                // to the TextBox.
                if (list_box.SelectedIndex <= 0)
                {
                    return;
                }

                list_box.SelectedIndex--;

                // Steps over the separator. For example, with hq rows at 0 and 1, the separator at
                // 2 and day rows from 3, Up from 3 lands on 2 and then on 1.
                if (list_box.SelectedIndex == dash_index)
                {
                    list_box.SelectedIndex--;
                }

                // The first child of a row's StackPanel is the value TextBlock, whose Tag is
                // either an IDDtos or the row text as a string; the separator row has no
                // StackPanel, so viz is null.
                object viz = ((list_box.SelectedItem as ListBoxItem)?.Content as StackPanel)?.Children[0];
                if (viz is TextBlock)
                {
                    var tb = viz as TextBlock;

                    if (tb.Tag is IDDtos)
                    {
                        string _ = (tb.Tag as IDDtos).FieldName;
                        query_string = _;
                    }
                    else
                    {
                        string __ = tb.Tag as string;
                        query_string = __;
                    }

                    input_box.Text = string.Empty;

                    input_box.AppendText(query_string);

                    e.Handled = true;
                }
                return;
            }

            if (e.Key == Key.Down)
            {
                if (list_box.SelectedIndex > list_box.Items.Count - 1)
                {
                    return;
                }

                // Down from 1 with the separator at 2 jumps to 3. When the separator is the last
                // item, the selection stays where it is. With no selection (-1), the first row is
                // selected.
                if (list_box.SelectedIndex + 1 == dash_index)
                {
                    if (dash_index != list_box.Items.Count - 1)
                    {
                        list_box.SelectedIndex += 2;
                    }
                }
                else
                {
                    list_box.SelectedIndex++;
                }

                object viz = ((list_box.SelectedItem as ListBoxItem)?.Content as StackPanel)?.Children[0];
                if (viz is TextBlock)
                {
                    var tb = viz as TextBlock;

                    if (tb.Tag is IDDtos)
                    {
                        string _ = (tb.Tag as IDDtos).FieldName;
                        query_string = _;
                    }
                    else
                    {
                        string __ = tb.Tag as string;
                        query_string = __;
                    }

                    input_box.Text = string.Empty;

                    input_box.AppendText(query_string);

                    e.Handled = true;
                }
                return;
            }

            // With a single character left, Backspace resets to the default state instead of
            // deleting it, and the key is consumed.
            if (e.Key == Key.Back)
            {
                //是空的
                if (input_box.Text.Length == 1)
                {
                    set_default();
                    e.Handled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Enter acts on the highlighted suggestion when there is one. An hq row goes to
        /// set_hq_def, which shows just that definition. A text row is parsed through Wencai.
        /// Otherwise the typed text is parsed, together with the visible hq rows. Each path reports
        /// the search with the originally typed text.
        /// </summary>
        void on_key_down(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                string text = input_box.Text;
                if (thinking_list_box.IsVisible)
                {
                    if (thinking_list_box.SelectedIndex >= 0)
                    {
                        var viz = thinking_list_box.SelectedItem as ListBoxItem;
                        // hq rows carry their IDDtos on the ListBoxItem Tag, set in
                        // request_thinking_parse; text rows leave it null and fall through to the
                        // TextBlock below.
                        if (viz.Tag != null)
                        {
                            if (viz.Tag is IDDtos)
                            {
                                string dText = (viz.Tag as IDDtos).FieldName;
                                query_string = dText;

                                set_hq_def(viz.Tag as IDDtos);

                                input_box.Text = query_string;
                                input_box.SelectionLength = 0;
                                // Clearing the selection and setting a start beyond the text
                                // length puts the caret after the last character.
                                input_box.SelectionStart = int.MaxValue;

                                WeldalioBratenor.Current.SendActionInPage(24839, BratenorInputDevice.keyborad, BratenorUserInput.extra, BratenorBurying.action, new string[] { "搜索", text, "表头项" });

                                return;
                            }
                        }

                        if (viz.Content is StackPanel dStack)
                        {
                            TextBlock listTb = Helpers.get_first_visual_child<TextBlock>(dStack);
                            if (listTb is object)
                            {
                                // Rows reaching this point have no ListBoxItem Tag, so their
                                // TextBlock Tag is the row's string.
                                text = listTb.Tag.ToString();
                                query_string = text;
                                input_box.Text = text;
                                input_box.SelectionLength = 0;
                                input_box.SelectionStart = int.MaxValue;
                                request_Iwencai_parse_expression(text);
                                WeldalioBratenor.Current.SendActionInPage(24839, BratenorInputDevice.keyborad, BratenorUserInput.extra, BratenorBurying.action, new string[] { "搜索", text, "表头项" });
                                return;
                            }
                        }
                    }
                }

                // Collects the IDDtos of hq suggestions still visible;
                // request_Iwencai_parse_expression uses them only to raise the result count.
                var olists = new List<IDDtos>();
                foreach (ListBoxItem item in thinking_list_box.Items)
                {
                    if (item != null && item.IsVisible)
                    {
                        if (item.Tag is IDDtos)
                        {
                            olists.Add(item.Tag as IDDtos);
                        }
                    }
                }

                if (!string.IsNullOrWhiteSpace(text))
                {
                    request_Iwencai_parse_expression(text, olists);
                }

                WeldalioBratenor.Current.SendActionInPage(24839, BratenorInputDevice.keyborad, BratenorUserInput.extra, BratenorBurying.action, new string[] { "搜索", text, "表头项" });
            }
        }

        /// <summary>
        /// Replaces the selected headers and resets the box, so rows built later see the new array.
        /// </summary>
        public void set_selected_array(IDDtos[] selected_array)
        {
            _selected_array = selected_array;
            set_default();
        }

        /// <summary>
        /// When the box is focused it is simply cleared, leaving is_show_tip unchanged; empty text
        /// starts no lookup. Otherwise the placeholder is shown under the flag. Clearing
        /// query_string lets the next typed text search even if it matches the last pick.
        /// </summary>
        public void set_default()
        {
            if (!input_box.IsFocused)
            {
                is_show_tip = true;
            }
            input_box.Text = input_box.IsFocused ? "" : Input_tip;
            search.HideIcon();

            SubPanelTab.SelectedIndex = 3;

            query_string = string.Empty;
        }

        /// <summary>
        /// Writes the placeholder without setting is_show_tip; the change is still ignored, because
        /// on_text_change returns on text equal to Input_tip. Also hides the default panel and
        /// focuses the control.
        /// </summary>
        public void set_page_tab_default()
        {
            input_box.Text = this.Input_tip;
            search.HideIcon();
            SubPanelTab.SelectedIndex = 3;
            defulat_list_panel.Visibility = Visibility.Collapsed;
            query_string = string.Empty;
            Focus();
        }

        /// <summary>
        /// Builds one suggestion row: the value text, then a source label ("问财" when hq is null,
        /// "行情" otherwise). The first occurrence of key is highlighted in red. The value
        /// TextBlock's Tag holds hq or the value string, and clicking it either shows that
        /// definition or parses the text.
        /// </summary>
        ListBoxItem get_thinking_text_item(string value, string key, IDDtos hq = null)
        {
            TextBlock vallable_text_block = new TextBlock()
            {
                Width = think_width,
                Padding = new Thickness(3, 2, 0, 0),
            };
            TextBlock vest = new TextBlock()
            {
                Width = 55,
                Padding = new Thickness(3, 2, 0, 0),
            };

            ListBoxItem lbi = new ListBoxItem();

            if (hq is null)
            {
                vest.SetForegroundKey(BrushKeys.SecurityName);
                vest.Text = "问财";
            }
            else
            {
                vest.SetForegroundKey(BrushKeys.DataFieldValue);
                vest.Text = "行情";
            }

            StackPanel stackPanel = new StackPanel()
            {
                Orientation = Orientation.Horizontal
            };
            stackPanel.Children.Add(vallable_text_block);
            stackPanel.Children.Add(vest);

            lbi.Content = stackPanel;

            // An IDDtos row shows the single-definition result. A string row is written into the
            // box under query_string, so no lookup runs, and is then parsed through Wencai.
            vallable_text_block.PreviewMouseDown += (sender, e) =>
            {
                var tb = sender as TextBlock;

                if (tb.Tag is IDDtos)
                {
                    string _ = (tb.Tag as IDDtos).FieldName;
                    query_string = _;

                    set_hq_def(tb.Tag as IDDtos);
                    return;
                }

                var __ = tb.Tag as string;
                query_string = __;
                input_box.Text = string.Empty;
                input_box.AppendText(query_string);
                request_Iwencai_parse_expression(query_string);
                e.Handled = true;

                WeldalioBratenor.Current.SendActionInPage(24860, BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.action, new string[] { "搜索", query_string, "表头项" });
            };

            // Empty key: plain text in one colour. This is also the fallback when key is not found
            // in value.
            if (string.IsNullOrEmpty(key))
            {
                vallable_text_block.SetForegroundKey(BrushKeys.C2);
                if (hq is null)
                {
                    vallable_text_block.Tag = value;
                }
                else
                {
                    vallable_text_block.Tag = hq;
                }
                vallable_text_block.Text = value;
                return lbi;
            }

            // The search is case-sensitive, while request_thinking_parse filters
            // case-insensitively. Typing "pe" against "市盈率(PE)" therefore matches the filter but
            // finds no index here, and the row is drawn plain through the recursive call.
            int index = value.IndexOf(key);

            if (index == -1)
            {
                return get_thinking_text_item(value, string.Empty, hq);
            }

            // Splits the value around the key. For value "10日换手率%" and key "10日": before is empty,
            // key_text is "10日" and after is "换手率%", so two runs are added. Text stays unset,
            // because the runs carry the content.
            string before_key_text = index == 0 ? string.Empty : value.Substring(0, index);

            string key_text = value.Substring(index, key.Length);

            string after_key_text = value.Substring(index + key.Length);

            if (!string.IsNullOrWhiteSpace(before_key_text))
            {
                var run = new Run(before_key_text);
                run.SetForegroundKey(BrushKeys.C2);
                vallable_text_block.Inlines.Add(run);
            }
            if (hq is null)
            {
                vallable_text_block.Tag = value;
            }
            else
            {
                vallable_text_block.Tag = hq;
            }

            if (!string.IsNullOrWhiteSpace(key_text))
            {
                var run = new Run(key_text) { Foreground = Brushes.Red };
                vallable_text_block.Inlines.Add(run);
            }

            if (!string.IsNullOrWhiteSpace(after_key_text))
            {
                var run = new Run(after_key_text);
                run.SetForegroundKey(BrushKeys.C2);
                vallable_text_block.Inlines.Add(run);
            }
            return lbi;
        }

        /// <summary>
        /// Refills the suggestion list for the typed text. It adds matching local definitions
        /// (hq_can_add, then cw_can_add, by case-insensitive substring), then a dashed separator if
        /// any were added. A day-count input gets shortcut rows and returns without any request.
        /// Otherwise the HTTP suggestion service adds up to six names. When the list ends up empty,
        /// add_iwencai_parse_to_thinking takes over.
        /// </summary>
        private async void request_thinking_parse(string text)
        {
            // Taken before any await; a later call increments the counter, so this call's reply is
            // dropped at the checks after the await.
            int seq = ++thinking_request_seq;
            dash_index = -1;

            search.ShowIcon();

            thinking_list_box.Items.Clear();

            var schemes = list_head_scheme_manager.instance.GetSystemItemsDefs(GridBoardTypes.hq_can_add).Where(item => item.FieldName.ToUpper().Contains(text.ToUpper()));

            ListBoxItem lbi = null;

            foreach (IDDtos item in schemes)
            {
                lbi = get_thinking_text_item(item.FieldName, text, item);
                lbi.Tag = item;
                thinking_list_box.Items.Add(lbi);
            }

            schemes = list_head_scheme_manager.instance.GetSystemItemsDefs(GridBoardTypes.cw_can_add).Where(item => item.FieldName.ToUpper().Contains(text.ToUpper()));

            foreach (IDDtos item in schemes)
            {
                lbi = get_thinking_text_item(item.FieldName, text, item);
                lbi.Tag = item;
                thinking_list_box.Items.Add(lbi);
            }

            // lbi stays null unless at least one local definition matched in either list.
            if (lbi is object)
            {
                Line left_to_right_line = new Line()
                {
                    Stroke = Theme.Brushes[BrushKeys.L2],
                    X1 = 0,
                    X2 = 350,
                    StrokeDashArray = new DoubleCollection { 4, 2, 4, 2 },
                    StrokeThickness = 1,
                    Margin = new Thickness(8, 0, 8, 0),
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };

                ListBoxItem linelbi = new ListBoxItem() { Content = left_to_right_line };
                linelbi.IsEnabled = false;
                thinking_list_box.Items.Add(linelbi);

                // The separator is the last item added so far, so its index is Count - 1.
                dash_index = (thinking_list_box.Items as CollectionView).Count - 1;
            }

            bool islyday = false;
            // A trailing "日" is removed so "5日" parses as 5. islyday restores it later if the text
            // is not a day count.
            int index = text.IndexOf("日");

            if (index == text.Length - 1)
            {
                text = text.Remove(index);
                islyday = true;
            }

            // Parse failure leaves num at 0, which the range check rejects. Counts from 1 to 120
            // inclusive produce the day rows; "0日" or "200" go on to the HTTP request.
            double.TryParse(text, out double num);
            if (num > 0 && num <= 120)
            {
                foreach (string days_tip in days_tips)
                {
                    string param = num.ToString() + "日" + days_tip;
                    thinking_list_box.Items.Add(get_thinking_text_item(param, num.ToString() + "日"));
                }
                SubPanelTab.SelectedIndex = 0;
                return;
            }

            if (islyday)
            {
                text = text + "日";
            }

            // The reply must be checked against thinking_request_seq. Otherwise a slow reply for
            // earlier text would append its names to the list built for newer text.
            string res = await Globals.HttpGetStringAsync($"http://zx.quotes.example/i/index/index/app/13/q/{Uri.EscapeDataString(text)}/c/7", false);

            if (seq != thinking_request_seq)
            {
                return;
            }

            try
            {
                using JsonDocument document = JsonDocument.Parse(res);
                JsonElement root = document.RootElement;
                JsonElement prop = root.GetProperty("result");
                JsonElement docs_ele = prop.GetProperty("docs");

                int show_count = 0;

                // docs is read as an object whose property values each carry a Name. A missing
                // property throws, and the catch then shows tab 0 with whatever rows are already
                // listed. The loop walks all properties but adds only the first six.
                foreach (JsonProperty item in docs_ele.EnumerateObject())
                {
                    if (show_count < 6)
                    {
                        prop = item.Value;

                        JsonElement name_element = prop.GetProperty("Name");

                        thinking_list_box.Items.Add(get_thinking_text_item(name_element.ToString(), text));

                        show_count++;
                    }
                }

                // Count includes any local rows and the separator, so the fallback runs only when
                // nothing at all was listed.
                if ((thinking_list_box.Items as CollectionView).Count > 0)
                {
                    SubPanelTab.SelectedIndex = 0;
                    return;
                }

                add_iwencai_parse_to_thinking(text);
            }
            catch (Exception)
            {
                SubPanelTab.SelectedIndex = 0;
                return;
            }
        }

        /// <summary>
        /// Fallback when no suggestions were found. It reads the sequence without incrementing it,
        /// so any newer lookup makes this reply stale. An empty parse switches to the
        /// recommendation tab with its apology text. Otherwise the list is cleared, along with
        /// dash_index, since the separator goes too. At most eight ui_text rows are then added: the
        /// loop returns once the count exceeds 7.
        /// </summary>
        private async void add_iwencai_parse_to_thinking(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }

            int seq = thinking_request_seq;
            string reply = await NewProtocol.DataCenter.RequestQueryWencaiV2(text);

            if (reply is null || seq != thinking_request_seq)
            {
                return;
            }

            var parse_reply = new WencaiNewParseExpressionReplyData(reply);

            if (parse_reply.data.Count <= 0)
            {
                recommand_tip.Content = this.recommand_tip_string;
                SubPanelTab.SelectedIndex = 2;
                return;
            }

            dash_index = -1;
            this.thinking_list_box.Items.Clear();
            foreach (var item in parse_reply.data)
            {
                if ((thinking_list_box.Items as CollectionView).Count > 7)
                {
                    SubPanelTab.SelectedIndex = 0;
                    return;
                }

                thinking_list_box.Items.Add(get_thinking_text_item(item.ui_text, text));
            }
            SubPanelTab.SelectedIndex = 0;
        }

        /// <summary>
        /// Replaces the results tab content with one row for the given definition, under a fixed
        /// count of 1, and switches to that tab.
        /// </summary>
        void set_hq_def(IDDtos def)
        {
            tip_grid.Children.Clear();
            TextBlock count_label = new TextBlock()
            {
                Padding = new Thickness(0, 2, 0, 0),
            };

            search.ShowIcon();


            count_label.VerticalAlignment = VerticalAlignment.Center;
            string result_count = $"共{1}项符合搜索条件:";
            count_label.Text = result_count;
            count_label.Margin = new Thickness(18, 0, 0, 0);
            count_label.SetForegroundKey(BrushKeys.C4);

            tip_grid.Children.Add(count_label);
            DockPanel.SetDock(count_label, Dock.Top);

            ScrollViewer scroll = new ScrollViewer();

            tip_grid.Children.Add(scroll);
            scroll.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            scroll.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            DockPanel.SetDock(scroll, Dock.Top);

            DockPanel sp = new DockPanel()
            {
                LastChildFill = false,
            };

            scroll.Content = sp;

            DockPanel def_item = add_def(def);
            sp.Children.Add(def_item);
            DockPanel.SetDock(def_item, Dock.Top);

            SubPanelTab.SelectedIndex = 1;
        }

        /// <summary>
        /// Builds a result row for a local definition: the name on the left, the add button and a
        /// "行情" label docked right. The button's Tag is the IDDtos.
        /// </summary>
        DockPanel add_def(IDDtos def)
        {
            DockPanel item_panel = new DockPanel()
            {
                Margin = new Thickness(13, 0, 0, 0),
                LastChildFill = false
            };

            Button add_btn = new Button()
            {
                Content = new WeldalioIcon("DrawingGroup.WhiteCircleAdd"),
                Margin = add_delete_thinkness,
            };
            DockPanel.SetDock(add_btn, Dock.Right);

            if (_selected_array is object)
            {
                var i = Array.IndexOf(_selected_array, def);
            }
            add_btn.Height = 16;
            add_btn.Width = 16;
            add_btn.Tag = def;

            add_btn.HorizontalAlignment = HorizontalAlignment.Right;

            add_btn.VerticalContentAlignment = VerticalAlignment.Center;

            // The handler is added once per row; rows are rebuilt each time the results tab is
            // refilled.
            if (add_head_handler is object)
            {
                add_btn.Click += add_head_handler;
            }

            TextBlock name_text = new TextBlock()
            {
                MaxWidth = result_width,
            };
            name_text.VerticalAlignment = VerticalAlignment.Center;

            name_text.Padding = new Thickness(5, 2.5, 0, 2.5);

            name_text.Text = def.FieldName;

            name_text.SetForegroundKey(BrushKeys.C2);

            // Clicking the name acts like the add button, passing the button as sender so the
            // handler reads the same Tag.
            name_text.PreviewMouseDown += (sender, e) =>
            {
                add_head_handler?.Invoke(add_btn, e);
            };

            item_panel.MouseEnter += (sneder, e) =>
            {
                item_panel.SetBackgroundKey(BrushKeys.T2);
            };
            item_panel.MouseLeave += (sneder, e) =>
            {
                item_panel.Background = Brushes.Transparent;
            };
            item_panel.Children.Add(name_text);

            TextBlock type_text = new TextBlock()
            {
                Width = 40,
                Padding = new Thickness(3, 2, 0, 0)
            };
            type_text.SetForegroundKey(BrushKeys.DataFieldValue);
            type_text.Text = "行情";
            DockPanel.SetDock(type_text, Dock.Right);




            // Among Right-docked children, the first added takes the outermost place, so the add
            // button ends up rightmost with the type label to its left.
            item_panel.Children.Add(add_btn);
            item_panel.Children.Add(type_text);

            return item_panel;
        }

        /// <summary>
        /// Parses text through RequestQueryWencaiV2 and fills the results tab with one row per
        /// returned field. The shown count adds refs.Count to the field count. For example, 3
        /// fields and 2 visible hq suggestions show "共5项", while only the 3 field rows are listed.
        /// A zero total switches to the recommendation tab instead.
        /// </summary>
        private async void request_Iwencai_parse_expression(string text, List<IDDtos> refs = null)
        {
            // Blank text sends no request and leaves the current tab unchanged.
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }

            string reply = await NewProtocol.DataCenter.RequestQueryWencaiV2(text);

            // A null reply leaves the previous results and tab in place.
            if (reply is null)
            {
                return;
            }

            var parse_reply = new WencaiNewParseExpressionReplyData(reply);

            tip_grid.Children.Clear();
            TextBlock count_label = new TextBlock()
            {
                Padding = new Thickness(0, 2, 0, 0),
            };

            search.ShowIcon();

            int count = parse_reply.data.Count;

            if (refs is object)
            {
                count = count + refs.Count;
            }

            if (count <= 0)
            {
                recommand_tip.Content = this.no_result_string;
                SubPanelTab.SelectedIndex = 2;
                return;
            }

            count_label.VerticalAlignment = VerticalAlignment.Center;
            string result_count = $"共{count}项符合搜索条件:";
            count_label.Text = result_count;
            count_label.Margin = new Thickness(18, 0, 0, 0);
            count_label.SetForegroundKey(BrushKeys.C4);

            tip_grid.Children.Add(count_label);
            DockPanel.SetDock(count_label, Dock.Top);

            ScrollViewer scroll = new ScrollViewer();

            tip_grid.Children.Add(scroll);

            scroll.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            scroll.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            DockPanel.SetDock(scroll, Dock.Top);

            DockPanel sp = new DockPanel()
            {
                LastChildFill = false,
            };

            scroll.Content = sp;

            foreach (IwencaiField item in parse_reply.data)
            {
                DockPanel item_panel = new DockPanel()
                {
                    Margin = new Thickness(13, 0, 0, 0),
                    LastChildFill = false,
                };

                Button add_btn = new Button()
                {
                    Content = new WeldalioIcon("DrawingGroup.WhiteCircleAdd"),
                    Margin = add_delete_thinkness,
                };

                DockPanel.SetDock(add_btn, Dock.Right);

                // Wraps the field as an IWencai-type IDDtos with fixed colour, format and width
                // settings.
                IDDtos i_item = new IDDtos(item.DisplayName, 0, FieldValueColor.cwTip, FieldValueFormat.cw_100, 80) { RelatedObj = item, IWenCaiData = item.ToIWenCaiData(), Type = IDDtosTypes.IWencai };



                if (_selected_array is object)
                {
                    var i1 = Array.IndexOf(_selected_array, i_item);
                }
                add_btn.Height = 16;
                add_btn.Width = 16;
                // Here the Tag is the IwencaiField itself, while add_def tags an IDDtos; the
                // shared handler receives both kinds of sender Tag.
                add_btn.Tag = item;

                add_btn.HorizontalAlignment = HorizontalAlignment.Right;

                add_btn.VerticalContentAlignment = VerticalAlignment.Center;

                if (add_head_handler is object)
                {
                    add_btn.Click += add_head_handler;
                }

                TextBlock name_text = new TextBlock()
                {
                    MaxWidth = result_width,
                };
                name_text.VerticalAlignment = VerticalAlignment.Center;

                name_text.Padding = new Thickness(5, 2.5, 0, 2.5);

                name_text.Text = item.DisplayName;

                name_text.SetForegroundKey(BrushKeys.C2);

                name_text.PreviewMouseDown += (sender, e) =>
                {
                    add_head_handler?.Invoke(add_btn, e);
                };

                item_panel.MouseEnter += (sneder, e) =>
                {
                    item_panel.SetBackgroundKey(BrushKeys.T2);
                };
                item_panel.MouseLeave += (sneder, e) =>
                {
                    item_panel.Background = Brushes.Transparent;
                };
                item_panel.Children.Add(name_text);

                TextBlock type_text = new TextBlock()
                {
                    Width = 40,
                    Padding = new Thickness(3, 2, 0, 0)
                };
                // Labels these rows "问财", as get_thinking_text_item does for rows without a
                // definition.
                type_text.SetForegroundKey(BrushKeys.SecurityName);
                type_text.Text = "问财";
                DockPanel.SetDock(type_text, Dock.Right);


                item_panel.Children.Add(add_btn);
                item_panel.Children.Add(type_text);

                sp.Children.Add(item_panel);
                DockPanel.SetDock(item_panel, Dock.Top);
            }
            SubPanelTab.SelectedIndex = 1;
        }

        /// <summary>
        /// Starts a suggestion lookup only for real user input. It skips while the placeholder flag
        /// is set, and for blank text, text equal to the last pick, or text equal to the
        /// placeholder. query_string is cleared so later picks compare against fresh state.
        /// </summary>
        void on_text_change(object obj, TextChangedEventArgs e)
        {
            if (!is_show_tip)
            {
                if (!string.IsNullOrWhiteSpace(input_box.Text) && input_box.Text != query_string)
                {
                    if (input_box.Text.Equals(Input_tip))
                    {
                        return;
                    }

                    query_string = string.Empty;
                    string text = input_box.Text;

                    request_thinking_parse(text);
                }
            }
        }

        /// <summary>
        /// Restores the placeholder only when the box is empty and query_string is empty too; the
        /// flag is set first so the change is ignored.
        /// </summary>
        void on_lose_focus(object obj, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(input_box.Text))
            {
                if (input_box.Text == query_string)
                {
                    is_show_tip = true;
                    input_box.Text = Input_tip;
                }
            }
        }

        /// <summary>
        /// Clears the placeholder when focus arrives, so typing starts on an empty box and the flag
        /// no longer blocks lookups.
        /// </summary>
        void on_got_focus(object obj, RoutedEventArgs e)
        {
            if (is_show_tip)
            {
                input_box.Text = "";
                is_show_tip = false;
            }

            if (!is_default_visible)
            {
                is_show_tip = true;
            }
            is_default_visible = true;
        }

        /// <summary>
        /// The search button parses the current text directly, skipping the suggestion step; blank
        /// text does nothing.
        /// </summary>
        private void on_search_click_down(object sender, RoutedEventArgs e)
        {
            string text = input_box.Text;
            if (!string.IsNullOrWhiteSpace(text))
            {
                request_Iwencai_parse_expression(text);
            }
        }
    }
}
