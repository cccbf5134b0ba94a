/*
 * Builds a WPF picker that lets the user pick up to three securities to overlay on the current
 * security's trend or candle chart. The user can type into a search box, whose server query fills
 * a popup of KeyboardElfItem rows, or click rows in six expandable HeaderPanel groups. Both paths
 * end in on_result_item_click, which notifies command_delegate_class.add_over_lap_delegate and
 * appends a ResultListBoxItem to the right-hand list. The chosen list is stored per account in an
 * over_lap.ini file, with one key per current security under a Trend or Candle section, and is
 * reloaded whenever cur_security is set. After each change _overlappedSecList is rebuilt and
 * passed to every panel's SetImage. Static helpers read and edit the same ini file for callers
 * that have no instance.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using Weldalio.Sdk.Controls;
using System.Windows.Shapes;
using System.Windows.Input;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Tip;
using static Weldalio.UI.Theme;
using Weldalio.Core.Protocols;
using Weldalio.UI.Theming;
using System;
using System.Threading.Tasks;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Linq;
using Weldalio.Api.Quotes.Cache;

namespace Weldalio.DataVisualization.Component
{
    public partial class OverlappedControl : UserControl
    {
        public partial class ResultListBoxItem : ListBoxItem
        {
            /// <summary>
            /// Security this row overlays. KeyboardElfItem.code_item compares its Code, and
            /// save_cur_security_over_lap writes it as the first ini field.
            /// </summary>
            public Security security;
            /// <summary>
            /// Name stored as the second ini field. A name that contains the related-market or
            /// related-industry prefix built in AddOrMinusMinusData makes the overlay list also
            /// carry a DYDPZZ or DYHYZZ entry.
            /// </summary>
            public string _name;
            /// <summary>
            /// Position stored as the third ini field. It is -1 when none was stored or parsing
            /// failed; for rows loaded from the file it is renumbered from 0 after a delete.
            /// </summary>
            public int index;

            /// <summary>
            /// The setter raises IsCurrentStockChanged only when the value actually changes, so
            /// assigning the same value twice notifies once.
            /// </summary>
            public bool IsCurrentStock
            {
                get
                {
                    return _isCurrentStock;
                }
                set
                {
                    if (_isCurrentStock != value)
                    {
                        _isCurrentStock = value;
                        IsCurrentStockChanged?.Invoke(this, value);
                    }
                }
            }
            public string DisplayName { get; set; }

            /// <summary>
            /// Public so OverlappedControl can attach the handler that removes this row, saves the
            /// ini entry and tells the chart to drop the overlay.
            /// </summary>
            public readonly Label btn_delete;
            private readonly TextBlock _nameTextBlock;
            private readonly RadioButton currentStockRadioButton;
            private readonly RadioButton sameMarketSecuritiesRadioButton;
            private bool _isCurrentStock;

            /// <summary>
            /// Receives the new flag value each time IsCurrentStock changes.
            /// </summary>
            public event EventHandler<bool> IsCurrentStockChanged;

            /// <summary>
            /// Text and tooltip both come from the current-language lookup of DisplayName. This
            /// happens on Loaded, not when DisplayName is assigned.
            /// </summary>
            private void ResultListBoxItem_Loaded(object sender, RoutedEventArgs e)
            {
                _nameTextBlock.Text = Weldalio.UI.Theme.Languages.GetCurrentLanguageText(DisplayName,false,false);
                _nameTextBlock.ToolTip = Weldalio.UI.Theme.Languages.GetCurrentLanguageText(DisplayName, false, false);
            }

            /// <summary>
            /// Whichever radio button raised Checked, IsCurrentStock takes the IsChecked value of
            /// the current-stock button.
            /// </summary>
            private void RadioButton_Checked(object sender, RoutedEventArgs e)
            {
                IsCurrentStock = currentStockRadioButton.IsChecked.Value;
            }
        }
        /// <summary>
        /// Row used in the search popup and the recent-history popup, and built by
        /// AddOrMinusMinusData for panel clicks. A click on it hands the row to the owning
        /// control's on_result_item_click.
        /// </summary>
        internal class KeyboardElfItem :UserControl
        {
            /// <summary>
            /// listbox is the result list used to detect whether this row's security is already
            /// overlaid. Code and name dock left; the add icon, market label and an empty filler
            /// dock right. Because LastChildFill is true, empty_text, the last child added, takes
            /// the remaining width.
            /// </summary>
            internal KeyboardElfItem(ListBox listbox, OverlappedControl parent_control)
            {
                this._listbox = listbox;
                code_text.SetForegroundKey(BrushKeys.C2);
                format_panel.AddChild(code_text, Dock.Left);
                name_text.SetForegroundKey(BrushKeys.C2);
                format_panel.AddChild(name_text, Dock.Left);
                format_panel.AddChild(add_over_lap, Dock.Right);
                format_panel.AddChild(market_text, Dock.Right);
                format_panel.AddChild(empty_text, Dock.Right);
                UserControlExtension.SetBackgroundKey(this, BrushKeys.Transparent);
                this.Content = this.format_panel;
                // A left click anywhere on the row adds its security through the parent. The bool
                // returned by on_result_item_click is not used here.
                this.MouseLeftButtonDown += delegate (object sender, MouseButtonEventArgs e)
                {
                   
                    parent_control.on_result_item_click(this);
                };
                this.add_over_lap.Content = this.addimage;
            }

            private ListBox _listbox;
            private TextBlock code_text = new TextBlock
            {
                Width = 55,
            };
            private TextBlock empty_text = new TextBlock();
            private ShowTipTextBlock name_text = new ShowTipTextBlock
            {
                Width = 61,
            };
            /// <summary>
            /// Shows the market name, or the already-added marker text when the row's security is
            /// in the result list. The MouseEnter handler reads this text back to decide whether to
            /// show the add icon.
            /// </summary>
            public TextBlock market_text = new TextBlock
            {
                Foreground = market_brush,
                 HorizontalAlignment = HorizontalAlignment.Right
            };

            /// <summary>
            /// Frozen so that one brush instance can be shared by every row.
            /// </summary>
            internal static Brush market_brush = Factory.CreateFrozenSolidColorBrush(Color.FromRgb(0, 150, 255));
            private WeldalioIcon addimage = new WeldalioIcon("DrawingGroup.WhiteCircleAdd");

            /// <summary>
            /// Add icon. It stays hidden until the pointer enters a row whose security is not yet
            /// in the result list.
            /// </summary>
            public Label add_over_lap = new Label
            {
                Width = 16,
                Height = 15,
                HorizontalAlignment = HorizontalAlignment.Right

            };
            private DockPanel format_panel = new DockPanel
            {
                Width = 186,
                LastChildFill = true,

            };

            private CodeListItem _code_item;

            /// <summary>
            /// Setting a code item fills the labels, then scans the result list for a
            /// ResultListBoxItem with the same _name and the same security code. Example: a row for
            /// code C named N counts as found only if some item has _name N and code C. Code alone
            /// or name alone does not match.
            /// </summary>
            public CodeListItem code_item
            {
                get
                {
                    return _code_item;
                }
                set
                {
                    // Built only to turn market_display into a market name.
                    Security tmp = new Security(value.market_str, value.code);
                    _code_item = value;
                    code_text.Text = value.code_display;
                    name_text.Text = value.name;
                    name_text.ToolTip = value.name;
                    market_text.Text = tmp.GetMarketName(value.market_display);

                     // With no list, no duplicate check is done and no hover handlers are
                     // attached, so the add icon keeps its default visibility.
                     if (_listbox != null)
                    {

                        // Each item is cast to ResultListBoxItem, and the loop stops at the first
                        // match.
                        foreach (var item in _listbox.Items)
                        {
                            ResultListBoxItem tmp_item = item as ResultListBoxItem;
                            if (tmp_item._name == name_text.Text &&  tmp_item.security.Code.ToString().Equals(value.code))
                            {
                                is_find = true;
                                break;
                            }
                        }
                        // A found row shows the added marker in place of the market name, and its
                        // add icon stays hidden even on hover.
                        if (is_find)
                        {
                            market_text.Text = "已添加";
                            add_over_lap.Visibility = Visibility.Hidden;
                        }

                        else
                        {
                            add_over_lap.Visibility = Visibility.Hidden;
                        }
                        // These handlers are attached inside the setter, so each assignment of
                        // code_item adds another pair.
                        this.MouseEnter += (sender, e) =>
                        {
                            if (market_text.Text != "已添加")
                                add_over_lap.Visibility = Visibility.Visible;
                        };
                        this.MouseLeave += (sender, e) =>
                        {
                            add_over_lap.Visibility = Visibility.Hidden;

                        };
                    }

                   
                }
            }

            /// <summary>
            /// Set when code_item finds the security already in the result list.
            /// on_result_item_click returns false for such a row without adding it.
            /// </summary>
            public bool is_find = false;
        }
        /// <summary>
        /// Shows tip_string in one shared popup for two seconds. The popup, border and timer are
        /// static and created on the first call, so every OverlappedControl shares them. A second
        /// call replaces the text and restarts the countdown. When control is null, the popup keeps
        /// its previous placement target.
        /// </summary>
        public static void show_tip(string tip_string,  FrameworkElement control = null)
        {
            if (popup == null)
            {
                popup = new Popup();
                var border = new Border
                {
                    CornerRadius = new CornerRadius(2),
                    Child = tip_text_block
                };

                border.SetBackgroundKey(BrushKeys.F3);
                border.SetBorderBrushKey(BrushKeys.L3);
                border.Height = 32;
                popup.Child = border;
            }
           
            if (control != null)
            {
                popup.PlacementTarget = control;
                popup.Placement = PlacementMode.Center;
            }
           
            // The tick stops the timer and closes the popup, so it fires once per display.
            if (m_tooltip_timer == null)
            {
                m_tooltip_timer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 2) };
                m_tooltip_timer.Tick += (s1, e1) =>
                {
                    m_tooltip_timer.Stop();
                    popup.IsOpen = false;
                };
            }
            tip_text_block.Text = tip_string;
            // Stopping before starting restarts the full two seconds even while an earlier tip is
            // still open.
            m_tooltip_timer.Stop();
            m_tooltip_timer.Start();
            popup.IsOpen = true;
        }
        /// <summary>
        /// Static text shared by every show_tip call. Its initial text is replaced before each
        /// display.
        /// </summary>
        static TextBlock tip_text_block = new TextBlock
        {
            Text = "叠加已达上限",
            Margin = new Thickness(10, 0, 10, 0),
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        static DispatcherTimer m_tooltip_timer = null;
        private static Popup popup = null;
        /// <summary>
        /// Stays BadSecurity until a valid security is assigned through cur_security.
        /// </summary>
        private Security _security = Security.BadSecurity;
        /// <summary>
        /// Selects the Trend or Candle ini section used for loading and saving.
        /// </summary>
        public bool _is_trend = true;
        /// <summary>
        /// Makes sure expand2's ClickHandler is subscribed only once, although InitExpandData runs
        /// each time the control is shown.
        /// </summary>
        private bool is_first_show = true;
        /// <summary>
        /// Shows the count of overlaid items against the limit of three; set_tb_none_state writes
        /// it.
        /// </summary>
        private TextBlock tb_count = new TextBlock { FontSize = Weldalio.UI.Theme.Fonts.Smaller };
        private TextBlock tb_tip = new TextBlock
        {

        };

        /// <summary>
        /// A null or bad security is ignored, which keeps the previous security and list. A valid
        /// one shows only the index and self-stock panels, collapses the other four, and reloads
        /// that security's saved overlays.
        /// </summary>
        public Security cur_security
        {
            get
            {
                return _security;
            }
            set
            {
                if (value == null || Security.IsNullOrBad(value )) return;
               
                    _security = value;
                expand1.Visibility = Visibility.Visible;
                expand2.Visibility = Visibility.Visible;
                expand3.Visibility = Visibility.Collapsed;
                expand4.Visibility = Visibility.Collapsed;
                expand5.Visibility = Visibility.Collapsed;
                expand6.Visibility = Visibility.Collapsed;
                load_cur_security_over_lap();
            }
        }

        /// <summary>
        /// Entries for expand1. The DYDPZZ and DYHYZZ entries are not overlaid as they stand.
        /// AddOrMinusMinusData replaces them with the related market security, or with the industry
        /// index looked up for _security.
        /// </summary>
        Dictionary<string, Security> dic_index_to_sec = new Dictionary<string, Security>
        {
            { "上证指数", RelatedSecurities.ShIndex },
            { "深证成指", RelatedSecurities.SZIndex },
            { "创业板指", RelatedSecurities.SzCybMarket },
            { "对应大盘指数", new Security("DYDPZZ", "399006")},
            { "对应行业指数", new Security("DYHYZZ", "399006") },
            { "恒生指数", RelatedSecurities.HongkongIndex },
            { "道琼斯指数", RelatedSecurities.UsaIndex }
        };

        /// <summary>
        /// expand3 through expand6 are collapsed whenever cur_security is set, but they still
        /// receive every SetImage update.
        /// </summary>
        private HeaderPanel expand1 = new HeaderPanel("常用指数");
        private HeaderPanel expand2 = new HeaderPanel("自选股");
        private HeaderPanel expand3 = new HeaderPanel("中金所");
        private HeaderPanel expand4 = new HeaderPanel("上期所");
        private HeaderPanel expand5 = new HeaderPanel("大商所");
        private HeaderPanel expand6 = new HeaderPanel("郑商所");

        /// <summary>
        /// Holds the empty-list text. set_tb_none_state shows it in place of result_listbox when
        /// nothing is overlaid.
        /// </summary>
        private Border br_tb = new Border { Height = 200 };

        private Border br_listbox = new Border
        {
            Width = 210,
            Height = 226,
            Margin = new Thickness(2, 0, 0, 0),
        };

        /// <summary>
        /// Securities currently overlaid, plus DYDPZZ or DYHYZZ entries for items that match those
        /// panel rows. It is replaced as a whole after each add, load or save and passed to every
        /// panel's SetImage.
        /// </summary>
        List<Security> _overlappedSecList = new List<Security>();
        /// <summary>
        /// Options already shown for the current query, used to skip duplicates by code and market.
        /// Cleared before each fill.
        /// </summary>
        List<CodeListItem> _optionItems = new List<CodeListItem>();

        Rectangle sep_internal = new Rectangle
        {
            Width = 1,
            Height = 270,
            Margin = ThickNessHelper.zero,
        };
        TextBox input_box = new TextBox
        {
            Width = 210,
            Height = 26,
            Margin = new Thickness(6, 5, 6, 2),
            VerticalContentAlignment = VerticalAlignment.Center,

        };
        /// <summary>
        /// Zero-size box that set_default_input_box focuses. This takes focus off input_box, so the
        /// next focus on input_box raises GotFocus and clears the hint.
        /// </summary>
        TextBox input_box1 = new TextBox
        {
            Width = 0,
            Height = 0,
        };
        ListBox option_listbox = new ListBox
        {
            MaxHeight = 160,
            BorderThickness = new Thickness(1),
            Width = 210,
        };
        ListBox result_listbox = new ListBox
        {
           Width = 205,
            Height = 200
        };
        /// <summary>
        /// The single popup below input_box. Its Child switches between option_listbox,
        /// no_resule_label and br_recent.
        /// </summary>
        TopMostPopup pop_up = new TopMostPopup
        {
            Focusable = true,
            IsActiovePop = false,
            Topmost = false,
        };
        Label no_resule_label = new Label
        {
            Content = "没有匹配到合适的股票",
            Width = 206
        };

        /// <summary>
        /// Caches the industry index found for a current security. get_releated_hangye fills it,
        /// and it decides whether an item also marks the DYHYZZ row.
        /// </summary>
        Dictionary<Security, Security> dic_sec_to_hangye = new Dictionary<Security, Security>();

        /// <summary>
        /// True while input_box shows the hint text instead of user input.
        /// </summary>
        Boolean is_show_tip_text = true;

        /// <summary>
        /// Each security added through on_result_item_click, with its name. on_mouse_down lists the
        /// last three as recent history. Adding the same security again overwrites the name and
        /// adds no new key.
        /// </summary>
        Dictionary<Security, string> dic_sec_to_name = new Dictionary<Security, string>();

        Border br_recent = new Border { BorderThickness = new Thickness(1) };
        TextBlock tb_recent = new TextBlock {
            Text = "近期叠加历史：",
            Width = 210,
            Margin = new Thickness(9,0,0,0)
        };

        ListBox listbox_recent = new ListBox { Width = 210 };

        StackPanel panel_recent = new StackPanel { Orientation = Orientation.Vertical };

        /// <summary>
        /// Keeps the recent-history popup open against outside clicks for one second after it
        /// opens.
        /// </summary>
        DispatcherTimer m_tip_timer = new DispatcherTimer();

        /// <summary>
        /// Builds the left side (hidden focus box, search box, scrolling panel list) and the right
        /// side (count line, result list or empty text, delete-all icon). The ini load runs at the
        /// end through cur_security, after the popup and key handlers are wired. A null or bad se
        /// leaves the lists empty.
        /// </summary>
        public OverlappedControl(bool is_trend,Security se)
        {
            _is_trend = is_trend;
            DockPanel doc = new DockPanel { LastChildFill = false };
            this.Content = doc;
            StackPanel sp = new StackPanel
            {
                Width = 230,
                Orientation = Orientation.Vertical,
                Margin = new Thickness(0, 5, 0, 0)
            };
            doc.AddChild(sp);
            Border br = new Border
            {
                Width = 210,
                Height = 210,
                Margin = new Thickness(0, 7, 0, 0),
                BorderThickness = new Thickness(1),
                Child = new ScrollViewer
                {
                    VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                    HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden
                }
            };
            br.SetBorderBrushKey(BrushKeys.L2);

            var panel = new StackPanel() { Orientation = Orientation.Vertical };
            (br.Child as ScrollViewer).Content = panel;

            no_resule_label.SetBackgroundKey(BrushKeys.F3);

            panel.Children.Add(expand1);
            panel.Children.Add(expand2);
            panel.Children.Add(expand3);
            panel.Children.Add(expand4);
            panel.Children.Add(expand5);
            panel.Children.Add(expand6);

             // expand1 is filled before se is assigned, so it receives the initial _security
             // value.
             expand1.InitDataItems(dic_index_to_sec, result_listbox, _security);

            expand1.expand();
            expand1.ClickHandler += AddOrMinusMinusData;
            init_input_box();
            set_default_input_box();
            sp.Children.Add(input_box1);
            sp.Children.Add(input_box);
            sp.Children.Add(br);

            StackPanel sp1 = new StackPanel
            {
                Width = 226,
                Orientation = Orientation.Vertical
            };
            DockPanel doc1 = new DockPanel { Margin = new Thickness(11, 10, 0, 2) };

            var tb_add = new TextBlock { FontSize = Weldalio.UI.Theme.Fonts.Smaller, Text = "已叠加品种:", };
            // Overwritten straight away by set_tb_none_state, which writes the real count.
            tb_count.Text = "0/3";
            set_tb_none_state();
            doc1.AddChild(tb_add);
            doc1.AddChild(tb_count);

            StackPanel sp_tb = new StackPanel
            {
                Orientation = Orientation.Vertical,
            };
            sp_tb.Children.Add(result_listbox);
            sp_tb.Children.Add(br_tb);

            var tb = new TextBlock
            {
                 Text="暂无叠加品种", 
                VerticalAlignment= VerticalAlignment.Center, 
                HorizontalAlignment= HorizontalAlignment.Center
            };
            br_tb.Child = tb;
            br_tb.Visibility = Visibility.Visible;

            br_listbox.Child = sp_tb;
            br_listbox.SetBackgroundKey(BrushKeys.F2);
            br_listbox.SetBorderBrushKey(BrushKeys.L2);
            br_listbox.BorderThickness = new Thickness(1);
            sp1.Children.Add(doc1);
            sp1.Children.Add(br_listbox);

            doc.AddChild(sep_internal);
            doc.AddChild(sp1);

            sep_internal.SetResourceReference(Shape.StrokeProperty, BrushKeys.L2);

            WeldalioIcon delete = new WeldalioIcon("DrawingGroup.Delete")
            {
                Margin = new Thickness(2,0,0,0),
                HorizontalAlignment= HorizontalAlignment.Left,
            };
            sp_tb.Children.Add(delete);
            delete.ToolTip = "删除所有叠加";
            // Delete-all: clears the list and saves the now empty entry. It then tells the chart
            // to change axis type, and makes a remove call with one constant security rather than
            // one call per removed item.
            delete.MouseLeftButtonDown += (sender, e) =>
            {
                result_listbox.Items.Clear();
                set_tb_none_state();
                save_cur_security_over_lap();
                if (result_listbox.Items.Count == 0)
                {
                    command_delegate_class.add_over_lap_delegate?.Invoke(null, "change_axis_type", false);
                }
                command_delegate_class.add_over_lap_delegate?.Invoke(new Security("USHA", "600000"), "", true);

            };
            result_listbox.SelectionChanged += new SelectionChangedEventHandler(on_result_listbox_selection_changed);

            // The popup starts with the options list as content; later code swaps Child as needed.
            pop_up.Child = option_listbox;
            option_listbox.SetBorderBrushKey(BrushKeys.L3);
            m_tip_timer.Tick += new EventHandler(on_tip_timer_tick);
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(on_visible_changed);
            this.PreviewKeyDown += new KeyEventHandler(on_preview_key_down);
            option_listbox.KeyDown += new KeyEventHandler(on_option_listbox_key_down);
            listbox_recent.KeyDown += new KeyEventHandler(on_recent_listbox_key_down);

            // StaysOpen false closes the popup on clicks outside it, except during the one-second
            // hold that on_mouse_down sets.
            pop_up.Placement = PlacementMode.Bottom;
            pop_up.StaysOpen = false;
            pop_up.PlacementTarget = input_box;

            // Runs the setter, which loads the saved overlays. se is ignored when null or bad.
            this.cur_security = se;


            tb_recent.SetBackgroundKey(BrushKeys.F1);
            panel_recent.SetBackgroundKey(BrushKeys.F1);
            sep_internal.SetResourceReference(Rectangle.StrokeProperty, BrushKeys.L2);
            br_listbox.SetBackgroundKey(BrushKeys.F2);
            input_box.SetBorderBrushKey(BrushKeys.L3);
            br_recent.SetBorderBrushKey(BrushKeys.L3);
            option_listbox.SetBorderBrushKey(BrushKeys.L3);

            input_box.SetForegroundKey(BrushKeys.C2);

        }

        /// <summary>
        /// Click handler for expand1 and expand2 rows. It acts only on adds (IsMins false) from a
        /// row whose Tag is a Security. Below three items, a DYDPZZ row is replaced by the related
        /// security from releted_security_manager, and a DYHYZZ row triggers an industry request
        /// for _security. Any other row is compared with the related security. The resulting
        /// KeyboardElfItem goes through on_result_item_click, and the row's minus image is set only
        /// when that call adds it. At three or more items the row is passed unchanged, and
        /// on_result_item_click shows the limit tip.
        /// </summary>
        private async void AddOrMinusMinusData(object sender, bool IsMins, DataItemPanel dyhyzs, 
            DataItemPanel dydpzs)
        {
            DataItemPanel d;
           
            d = sender as DataItemPanel;
            if (d != null && !IsMins)
            {
                if (d.Tag !=null && d.Tag is Security)
                {
                    Security item = (Security)d.Tag;
                    string str = d.name;
                    bool add_dydp = false, add_hyzs = false;
                    if (result_listbox.Items.Count < 3)
                    {
                        if (item.Market == (Market)"DYDPZZ")
                        {
                            // The chosen related security is also recorded for _security in
                            // trader_instance's m_sec_to_relate_sec.
                            item = releted_security_manager.get_releated_security(_security);
                            str = "对应大盘(" + releted_security_manager.get_releated_security_name(_security) +")";
                            trader_instance.instance.m_sec_to_relate_sec[_security] = item;
                        }
                        else if(item.Market == (Market)"DYHYZZ")
                        {
                            // The reply is one comma-separated line with newlines removed. Field 1
                            // is the industry name and field 2 the index security that gets
                            // overlaid.
                            string[] hangye = (await Weldalio.Sdk.NewProtocol.DataCenter.RequestIndustryNameV2(new Security[] { _security })).AsString().Replace("\n", "").Split(',');
                            // With fewer than three fields the method returns without adding
                            // anything and without a tip.
                            if (hangye.Length > 2)
                            {
                                Security hangye_index_secirty = Security.FromString(hangye[0]);
                                string industry = hangye[1];
                                Security realate_index = Security.FromString(hangye[2]);

                                if (Security.IsNullOrBad(realate_index))
                                {
                                    show_tip("该股无对应行业指数", this);
                                    return;
                                }
                                item = realate_index;
                                str = "对应行业("+industry+")";

                                // This branch adds through on_result_item_click itself and
                                // returns. It sets the minus image whatever that call returns.
                                var opt = new KeyboardElfItem(result_listbox, this)
                                {
                                    code_item = new CodeListItem(item.Market.ToString(), item.Code.ToString(), str, item.Code.ToString())
                                };
                                
                                trader_instance.instance.m_sec_to_relate_sec[_security] = item;
                                this.on_result_item_click(opt);

                                d.IsMinsImge = true;
                            }
                            return;
                        }
                        else
                        {
                            // A row equal to the related market security sets add_dydp, so the
                            // panel passed as dyhyzs is marked as well.
                            Security gn = releted_security_manager.get_releated_security(_security);
                            if (item.CompareTo(gn) == 0)
                                add_dydp = true;
                           
                        }
                    }

                    var kb = new KeyboardElfItem(result_listbox, this)
                    {
                       code_item = new CodeListItem(item.Market.ToString(), item.Code.ToString(), str, item.Code.ToString())
                    };
                    if (on_result_item_click(kb))
                    {
                        d.IsMinsImge = true;
                    }

                    if (add_hyzs && dydpzs != null)
                        dydpzs.IsMinsImge = true;

                    if (add_dydp && dyhyzs != null)
                        dyhyzs.IsMinsImge = true;
                }
            }
        }
          
        /// <summary>
        /// The hint clears on focus through on_got_focus, typing drives on_text_change, and closing
        /// the popup with an empty box restores the hint.
        /// </summary>
        private void init_input_box() 
        {
            // Typed letters are converted to upper case before on_text_change sees the text.
            input_box.CharacterCasing = CharacterCasing.Upper;
            input_box.SetResourceReference(TextBox.StyleProperty, typeof(TextBox));
            input_box.TextWrapping = TextWrapping.Wrap;
            input_box.TextChanged += new TextChangedEventHandler(on_text_change);
            input_box.GotFocus += new RoutedEventHandler(on_got_focus);
            input_box.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(on_mouse_down);
            input_box.BorderThickness = new Thickness(1);
            input_box.SetBorderBrushKey(BrushKeys.L3);
            input_box.SetBackgroundKey(BrushKeys.F1);
            // Typed text survives the popup closing; only an empty box gets the hint back.
            pop_up.Closed += (sender, e) => {
                if (string.IsNullOrEmpty(input_box.Text))
                {
                    set_default_input_box();
                }
            };
        }

        /// <summary>
        /// Opens the popup if needed and starts a server query for each non-blank edit, except when
        /// the text is the hint itself.
        /// </summary>
        private void on_text_change(Object obj, TextChangedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(input_box.Text) || input_box.Text == "输入代码/名称加入叠加品种")
                return;

            string query_key = input_box.Text;
            
            if (!pop_up.IsOpen)
                pop_up.IsOpen = true;
            query_and_fill_options(query_key);
        }

        /// <summary>
        /// Queries the server with the simplified-script form of the key, then refills
        /// option_listbox. If no options result, the popup shows no_resule_label instead. Otherwise
        /// the first row is highlighted, matching the row that Enter picks when nothing is
        /// selected.
        /// </summary>
        private async void query_and_fill_options(String query_key)
        {
            // Puts the list back as popup content, in case an earlier query left the no-result
            // label there.
            pop_up.Child = option_listbox;

            DataResponseV2 quoteReply = await NewProtocol.DataCenter.RequestQuerySecuritiesV2(Languages.GetSimplifiedStr(query_key));

            // A reply for text that is no longer in the box is dropped.
            if (query_key != input_box.Text)
                return;

            // The old options are cleared only after the stale-reply check, so an outdated reply
            // leaves the current list intact.
            option_listbox.Items.Clear();
            _optionItems.Clear();
            CodeListReplyData reply = new CodeListReplyData(quoteReply);
            fill_options_from_code_list_items(reply, query_key);

            if (option_listbox.Items.Count == 0)
            {
                pop_up.Child = no_resule_label;
                return;
            }

            (option_listbox.Items[0] as ListBoxItem).SetBackgroundKey(BrushKeys.T2);
        }

        /// <summary>
        /// Skips any option whose code and market_str match one already added for this query, so a
        /// repeated entry in a reply appears once.
        /// </summary>
        private void fill_options_from_code_list_items(CodeListReplyData reply,string query_key)
        {
            if (reply.data.Count == 0)
                return;
            foreach (var option in reply.data)
            {
                //排除掉重复的select option
                if (_optionItems.Find(x => x.code.Equals(option.code) && x.market_str.Equals(option.market_str)) != null)
                    continue;

                _optionItems.Add(option);

                KeyboardElfItem opt = new KeyboardElfItem(result_listbox, this)
                {
                    code_item = option
                };

                // The KeyboardElfItem is wrapped in a ListBoxItem; the Enter handlers read it back
                // from Content.
                var item = new ListBoxItem()
                {
                    Content = opt
                };
   
                option_listbox.Items.Add(item);
            }
        }

        /// <summary>
        /// 从服务器取标的的名称,并保存成 name - security的字典
        /// </summary>
        /// <param name="securities"></param>
        /// <returns></returns>
        private async Task<Dictionary<string, Security>> GetStringSecurityMap(List<Security> securities)
        {
            // Maps each returned name to its security. Only securities present in reply.Data
            // appear, and when two share a name the last one wins.
            Dictionary<string, Security> map = new Dictionary<string, Security>();

            DataResponseV2WithCacheInfo _overlapp_data = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(securities, new List<QuoteField> { QuoteFields.security_name });
            List<QuoteField> query_field = new List<QuoteField>();
            query_field.Add(QuoteFields.security_name);
            RealtimeReplyDataWithCache reply = new RealtimeReplyDataWithCache(_overlapp_data, query_field);

            foreach (KeyValuePair<Security, Dictionary<Field, object>> kv in reply.Data)
            {
                string str = kv.Value[QuoteFields.security_name].ToString();
                map[str] = kv.Key;
            }
            return map;
        }

        //刷新expandItem和已叠加证券展示区域
        private async Task InitExpandData()
        {
            // Reads the user's self-selected securities, resolves their names, fills expand2 and
            // marks the entries already overlaid.
            List<Security> securities = await NewProtocol.SelfStock.Query();
            Dictionary<string, Security> map = await GetStringSecurityMap(securities);
            expand2.InitDataItems(map, result_listbox, _security);
            expand2.SetImage(_overlappedSecList);

            // The first show subscribes the click handler; later shows only refresh the data.
            if (is_first_show)
            {
                is_first_show = false;
                expand2.ClickHandler += AddOrMinusMinusData;
            }

        }

        /// <summary>
        /// Shared add path for search rows, recent rows, Enter keys and panel clicks. It always
        /// closes the popup and resets the box to its hint. It returns false for a row already in
        /// the list, or for any add once three items exist. On success it notifies the chart,
        /// appends a ResultListBoxItem, rebuilds _overlappedSecList, attaches the row's delete
        /// handler and returns true. It does not write the ini file.
        /// </summary>
        private bool on_result_item_click(KeyboardElfItem option_item) 
        {
            pop_up.IsOpen = false;
            input_box.Text = "";
            set_default_input_box();
            if (option_item.is_find)
                return false;

            // The limit of three matches the "/3" count text.
            if (result_listbox.Items.Count >= 3)
            {
                TippBox.Show("", "叠加已达上限", WeldalioWindow.GetParentWindow(this), PlacementMode.Center, 1);
                return false;
            }
            // The chart is notified before the row is added. The third argument is false here; the
            // delete handlers pass true.
            command_delegate_class.add_over_lap_delegate?.Invoke(new Security(option_item.code_item.market_str, option_item.code_item.code), option_item.code_item.name, false);


            // New rows get index -1.
            ResultListBoxItem item = new ResultListBoxItem(option_item.code_item.code, new Security(option_item.code_item.market_str, option_item.code_item.code), option_item.code_item.name,-1, false);



            result_listbox.Items.Add(item);
            set_tb_none_state();
            tb_tip.Visibility = Visibility.Collapsed;

            //把结果界面叠加的证券见到叠加列表中


            List<Security> _overlappedSecList = new List<Security>();
            // Rebuilds from every item, not just the new one. Each security is added. DYDPZZ is
            // added too when the item's name has the related-market prefix or the item equals the
            // related security. DYHYZZ is added when the name has the related-industry prefix or
            // the item equals the cached industry index.
            foreach (var it in result_listbox.Items)
            {
                if (it is ResultListBoxItem)
                {
                    _overlappedSecList.Add((it as ResultListBoxItem).security);

                    if ((it as ResultListBoxItem)._name.IndexOf("对应大盘") >= 0)
                   {
                       _overlappedSecList.Add(new Security("DYDPZZ", "399006"));
                   }
                   else if ((it as ResultListBoxItem)._name.IndexOf("对应行业") >= 0)
                   {
                       _overlappedSecList.Add(new Security("DYHYZZ", "399006"));
                   }
                   else
                   {
                       Security gn = releted_security_manager.get_releated_security(_security);
                        if (gn.CompareTo((it as ResultListBoxItem).security) == 0)
                            _overlappedSecList.Add(new Security("DYDPZZ", "399006"));
                        if (dic_sec_to_hangye.TryGetValue(_security, out Security hangye_sec) && hangye_sec.CompareTo((it as ResultListBoxItem).security) == 0)
                            _overlappedSecList.Add(new Security("DYHYZZ", "399006"));

                   }
                   
                }
                    
            }


            this._overlappedSecList = _overlappedSecList;
            expand1.SetImage(_overlappedSecList);
            expand1.SetSpecialIndex(this.cur_security);
            expand2.SetImage(_overlappedSecList);
            expand3.SetImage(_overlappedSecList);
            expand4.SetImage(_overlappedSecList);
            expand5.SetImage(_overlappedSecList);
            expand6.SetImage(_overlappedSecList);

            // Removing this row saves the remaining list, changes axis type if the list becomes
            // empty, then asks the chart to remove this security's overlay.
            item.btn_delete.MouseLeftButtonDown += (sender1, e1) =>
            {

                result_listbox.Items.Remove(item);
                set_tb_none_state();
 
                save_cur_security_over_lap();
                if (result_listbox.Items.Count == 0)
                {
                    command_delegate_class.add_over_lap_delegate?.Invoke(null, "change_axis_type", false);
                }
                   //删除底部证券的叠加
                   command_delegate_class.add_over_lap_delegate?.Invoke(new Security(option_item.code_item.market_str, 
                       option_item.code_item.code), "", true);

            };


            // Recorded so the recent-history popup can offer it later.
            dic_sec_to_name[new Security(option_item.code_item.market_str, option_item.code_item.code)] = option_item.code_item.name;
            return true;

        }

        //进入界面，载入K线或者趋势的叠加证券, 思路：在对应的Section中添加数据 
        private void load_cur_security_over_lap()
        {
            // Rebuilds result_listbox from cur_security's ini entry in the section chosen by
            // _is_trend. Entries are separated by ';' and have the form market+code&name&index;
            // the first four characters of the first field are the market and the rest is the
            // code. Example: ABCD123456&N&0 gives market ABCD, code 123456, name N and index 0.
            this._overlappedSecList.Clear();
            tb_tip.Visibility = Visibility.Visible;
            // This check comes after the clear, so a bad security empties the overlay list but
            // keeps the old result rows.
            if (cur_security == null || Security.IsNullOrBad(cur_security)) return;
            result_listbox.Items.Clear();
            List<Security> _overlappedSecList = new List<Security>();

            try
            {
                // 确认对应文件
        
                string account = NewProtocol.CurrentToken.Info.Account;
        
                // The path is the application's base directory plus users\<account>\over_lap.ini.
                // The static helpers and save_cur_security_over_lap build the same path.
                string userDir = AppDomain.CurrentDomain.BaseDirectory + @"users\" + account;
                string file = userDir + "\\" + "over_lap.ini";   
                if (System.IO.File.Exists(file))
                {
                    //读取出某个证券的叠加证券列表 ：Section->key->分隔符，key 是security, value一个字符串数字
                    string se = ini_file.GetPrivateProfileString(_is_trend ? "Trend" : "Candle", cur_security.ToString(), "", file);
                    // An empty entry publishes an empty overlay list and returns early.
                    if (string.IsNullOrEmpty(se))
                    {
                        expand1.SetImage(_overlappedSecList);
                        expand1.SetSpecialIndex(this.cur_security);
                        expand2.SetImage(_overlappedSecList);
                        expand3.SetImage(_overlappedSecList);
                        expand4.SetImage(_overlappedSecList);
                        expand5.SetImage(_overlappedSecList);
                        expand6.SetImage(_overlappedSecList);
                        set_tb_none_state();
                        return;
                    }
                  
                    // The piece after the trailing ';' has an empty first field, and && stops
                    // before the second field is read.
                    string[] arr = se.Split(';');
                    foreach (var it in arr)
                    {
                        string[] sub_arr = it.Split('&');
                        if (!string.IsNullOrEmpty(sub_arr[0])&&!string.IsNullOrEmpty(sub_arr[1]))
                        {
                            string com = sub_arr[0];
                            string market = com.Substring(0, 4);
                            string code = com.Substring(4);

                            string code_name = sub_arr[1];
                            int index = -1;
                            // The index stays -1 when the third field is absent, empty or not an
                            // integer.
                            if (sub_arr.Length >=3 && !string.IsNullOrEmpty(sub_arr[2]))
                            {
                                try
                                {
                                    index = System.Convert.ToInt32(sub_arr[2]);
                                }
                                catch (Exception)
                                {
                                    index = -1;
                                }
                                
                            }
                            // Each loaded row adds its own security, plus a DYDPZZ or DYHYZZ entry
                            // under the same rules as on_result_item_click.
                            _overlappedSecList.Add(new Security(market, code));

                            ResultListBoxItem item = new ResultListBoxItem(code, new Security(market, code),
                                code_name, index, false);
                            result_listbox.Items.Add(item);

                            if (code_name.IndexOf("对应大盘") >= 0)
                            {
                                _overlappedSecList.Add(new Security("DYDPZZ", "399006"));
                            }
                            else if (code_name.IndexOf("对应行业") >= 0)
                            {
                                _overlappedSecList.Add(new Security("DYHYZZ", "399006"));
                            }
                            else
                            {
                                Security gn = releted_security_manager.get_releated_security(cur_security);
                                if (gn.CompareTo(new Security(market, code)) == 0)
                                    _overlappedSecList.Add(new Security("DYDPZZ", "399006"));
                                if (dic_sec_to_hangye.TryGetValue(cur_security, out Security hangye_sec) && hangye_sec.CompareTo(new Security(market, code)) == 0)
                                    _overlappedSecList.Add(new Security("DYHYZZ", "399006"));

                            }
                            
                            set_tb_none_state();
                            tb_tip.Visibility = Visibility.Collapsed;
                            // Deleting a row loaded from the file renumbers the remaining items
                            // from 0, so saved indexes stay consecutive. It then saves the entry
                            // and tells the chart to remove this overlay.
                            item.btn_delete.MouseLeftButtonDown += (sender, e) =>
                            {
                                result_listbox.Items.Remove(item);
                                set_tb_none_state();

                                int i = 0;
                                foreach (var list_item in result_listbox.Items)
                                {
                                    (list_item as ResultListBoxItem).index = i;
                                    i++;
                                }
                                save_cur_security_over_lap();
                                //删除底部证券的叠加
                                command_delegate_class.add_over_lap_delegate?.Invoke(new Security(market, code), "", true);
                            };
                         
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            // Runs whether the file was missing, empty of valid entries or failed partway, so the
            // panels reflect the rows now in the list.
            this._overlappedSecList = _overlappedSecList;
            expand1.SetImage(_overlappedSecList);
            expand1.SetSpecialIndex(this.cur_security);
            expand2.SetImage(_overlappedSecList);
            expand3.SetImage(_overlappedSecList);
            expand4.SetImage(_overlappedSecList);
            expand5.SetImage(_overlappedSecList);
            expand6.SetImage(_overlappedSecList);
        }

        /// <summary>
        /// Switches between the list and the empty text and writes the count; two items give 2/3.
        /// Each list change must call this.
        /// </summary>
        public void set_tb_none_state()
        {
            if (result_listbox.Items.Count == 0)
            {
                this.result_listbox.Visibility = Visibility.Collapsed;
                br_tb.Visibility = Visibility.Visible;
            }
            else
            {
                this.result_listbox.Visibility = Visibility.Visible;
                br_tb.Visibility = Visibility.Collapsed;
            }

            this.tb_count.Text = result_listbox.Items.Count.ToString() + "/3";
        }

        /// <summary>
        ///  从配置文件中读取对应的叠加列表判断判断证券是否已经在叠加里了
        /// </summary>
        /// <param name="Current_sec"></param>
        /// <param name="judge_sec"></param>
        /// <returns></returns>
        public static bool is_add_security(Security Current_sec,Security judge_sec)
        {
            // Reads only the Trend section for Current_sec and compares judge_sec with each entry
            // by code and market string. An absent key reads as an empty value with no valid
            // entries, so the result is false.
            string account = NewProtocol.CurrentToken.Info.Account;
            string userDir = AppDomain.CurrentDomain.BaseDirectory + @"users\" + account;
            string file = userDir + "\\" + "over_lap.ini";
            string se = ini_file.GetPrivateProfileString("Trend", Current_sec.ToString(), "", file);
            string[] arr = se.Split(';');
            foreach (var it in arr)
            {
                string[] sub_arr = it.Split('&');
                if (!string.IsNullOrEmpty(sub_arr[0]) && !string.IsNullOrEmpty(sub_arr[1]))
                {
                    string com = sub_arr[0];
                    string market = com.Substring(0, 4);
                    string code = com.Substring(4);

                    if (judge_sec.Code.ToString() == code && judge_sec.Market.ToString() == market)
                        return true;

                }
            }
            return false;
        }

        /// <summary>
        /// 获取该证券的叠加数量
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public static int get_trend_overlap_count(Security security)
        {
            // Counts entries whose first two fields are non-empty, so the empty piece after the
            // last ';' is not counted. Example: A&x&0;B&y&1; splits into three pieces and gives 2.
            string account = NewProtocol.CurrentToken.Info.Account;
            string userDir = AppDomain.CurrentDomain.BaseDirectory + @"users\" + account;
            string file = userDir + "\\" + "over_lap.ini";
            string se = ini_file.GetPrivateProfileString("Trend", security.ToString(), "", file);
            string[] arr = se.Split(';');
            int count = 0;
            foreach (var it in arr)
            {
                string[] sub_arr = it.Split('&');
                if (!string.IsNullOrEmpty(sub_arr[0]) && !string.IsNullOrEmpty(sub_arr[1]))
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// this function use to delete the security in red bak/取消叠加
        /// </summary>
        /// <param name="sec"></param>
        /// <param name="dele_sec"></param>
        public static void remove_one_security(Security sec, Security dele_sec,bool isTrend=true)
        {
            // Rewrites the entry without dele_sec and renumbers the rest from 0. Example: for
            // entries A, B, C with B removed, A is written with 0; for B the i-- and i++ cancel; C
            // is written with 1. The key is written even when nothing matched, which still
            // renumbers the entries.
            string account = NewProtocol.CurrentToken.Info.Account;
            string userDir = AppDomain.CurrentDomain.BaseDirectory + @"users\" + account;
            string file = userDir + "\\" + "over_lap.ini";
            string se = ini_file.GetPrivateProfileString(isTrend ? "Trend" : "Candle", 
                sec.ToString(), "", file);
            string[] arr = se.Split(';');
            string se1 = "";
            int i = 0;

            foreach (var it in arr)
            {
                string[] sub_arr = it.Split('&');
                if (!string.IsNullOrEmpty(sub_arr[0])&&!string.IsNullOrEmpty(sub_arr[1]))
                {
                    string com = sub_arr[0];
                    string market = com.Substring(0, 4);
                    string code = com.Substring(4);

                    if (dele_sec.Code.ToString() == code && dele_sec.Market.ToString() == market)
                    {
                        i--;
                    }
                    else
                    {
                        string s = sub_arr[0] + "&" + sub_arr[1] + "&" + i.ToString();
                        se1 = se1 + s + ";";

                    }
                    i++;
                }
            }
            WinApi.WritePrivateProfileString(isTrend ? "Trend" : "Candle", sec.ToString(), se1, file);
        }

        /// <summary>
        /// 获取相关的行业指数品种
        /// </summary>
        private async Task get_releated_hangye()
        {
            // Skips the request when the industry index for cur_security is already cached.
            if (dic_sec_to_hangye.TryGetValue(cur_security, out Security hangye_secirty))
            {
                return;
            }
            string[] list = (await NewProtocol.DataCenter.RequestIndustryNameV2(new Security[] { _security })).AsString().Replace("\n", "").Split(',');
            if (list.Length > 2)
            {
                // Only the third field, the index security, is cached; the industry name is not
                // kept. A bad value caches nothing, so the next show asks again.
                Security hangye_index_secirty = Security.FromString(list[2]);

                if (Security.IsNullOrBad(hangye_index_secirty))
                {
                    return;
                }
                dic_sec_to_hangye[cur_security] = hangye_index_secirty;

            }

        }
        /// <summary>
        /// 保存当前品种的叠加品种列表
        /// </summary>
        private void save_cur_security_over_lap()
        {
            // Writes every ResultListBoxItem in list order as security&name&index;. Before writing
            // the key it rebuilds _overlappedSecList by the same rules as on_result_item_click and
            // publishes it to the panels. An empty list writes an empty value, which
            // load_cur_security_over_lap reads as no overlays. Exceptions are swallowed.
            if (cur_security == null || Security.IsNullOrBad(cur_security)) return;
            try
            {

                String se = "";
                List<Security> _overlappedSecList = new List<Security>();
                foreach (var item in result_listbox.Items)
                {
                    var tmp_item = item as ResultListBoxItem;
                    if (tmp_item != null)
                    {
                        string com = tmp_item.security.ToString();
                        string name = tmp_item._name;
                        string index = tmp_item.index.ToString();
                        se = se + com + "&" + name + "&" + index + ";";
                        _overlappedSecList.Add(tmp_item.security);
                        if (tmp_item._name.IndexOf("对应大盘") >= 0)
                        {
                            _overlappedSecList.Add(new Security("DYDPZZ", "399006"));
                        }
                        else if (tmp_item._name.IndexOf("对应行业") >= 0)
                        {
                            _overlappedSecList.Add(new Security("DYHYZZ", "399006"));
                        }
                        else
                        {
                            Security gn = releted_security_manager.get_releated_security(cur_security);

                            if (gn.CompareTo(tmp_item.security) == 0)
                                _overlappedSecList.Add(new Security("DYDPZZ", "399006"));
                               // Matches the item against the industry index cached by
                               // get_releated_hangye; nothing is cached until the control has been
                               // shown.
                               if ( dic_sec_to_hangye.TryGetValue(cur_security, out Security hangye_security) && hangye_security.CompareTo(( item as ResultListBoxItem).security) == 0)
                            _overlappedSecList.Add(new Security("DYHYZZ", "399006"));
                        }
                    }
                }

                this._overlappedSecList = _overlappedSecList;
                expand1.SetImage(_overlappedSecList);
                expand1.SetSpecialIndex(this.cur_security);
                expand2.SetImage(_overlappedSecList);
                expand3.SetImage(_overlappedSecList);
                expand4.SetImage(_overlappedSecList);
                expand5.SetImage(_overlappedSecList);
                expand6.SetImage(_overlappedSecList);

                string account = NewProtocol.CurrentToken.Info.Account;
                string userDir = AppDomain.CurrentDomain.BaseDirectory + @"users\" + account;
                string file = userDir + "\\" + "over_lap.ini";
                WinApi.WritePrivateProfileString(_is_trend ? "Trend" : "Candle", cur_security.ToString(), se, file);
            }
            catch (Exception)
            {

            }
            
        }

        /// <summary>
        /// Clears the hint only while it is showing, so user text is left alone on later focus.
        /// </summary>
        private void on_got_focus(Object obj, RoutedEventArgs e) 
        {
            if (is_show_tip_text)
            {
                input_box.SetForegroundKey(BrushKeys.C2);
                input_box.Text = "";
                is_show_tip_text = false;          
            }
        }

        /// <summary>
        /// Shows the hint, flags it as hint text, and moves focus to the hidden box so the next
        /// click on input_box raises GotFocus again.
        /// </summary>
        private void set_default_input_box() 
        {
            input_box.SetForegroundKey(BrushKeys.C2);
            input_box.Text = "输入代码/名称加入叠加品种";
            is_show_tip_text = true;
            input_box1.Focus();
        }
        /// <summary>
        /// 鼠标点击恢复输出框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void on_mouse_down(object sender, MouseButtonEventArgs e) 
        {
            // Hit-tests the click inside input_box's template. A Path named close resets the box
            // and moves focus to the result list. Otherwise, while the hint is showing and history
            // exists, the popup switches to the recent-history list of up to three rows and is
            // held open for one second.
            var element = this.input_box.InputHitTest(e.GetPosition(this.input_box)) as DependencyObject;
            if (element != null)
            {
                // 关闭按钮
                Path path = element as Path;
                if (path != null)
                {
                    if (path.Name == "close")
                    {
                        this.set_default_input_box();
                        this.result_listbox.Focus();
                        e.Handled = true;
                       
                    }
                    return;
                }

                if (is_show_tip_text)
                {
                    // With no history, the click just focuses the box normally.
                    if (dic_sec_to_name.Count <= 0)
                        return;
                    option_listbox.Items.Clear();
                    panel_recent.Children.Clear();
                    panel_recent.Children.Add(tb_recent);
                    br_recent.SetBorderBrushKey(BrushKeys.L3);
                    br_recent.Child = panel_recent;
                    br_recent.Width = 210;
                    pop_up.Child = br_recent;
                    this.listbox_recent.Items.Clear();
                    panel_recent.Children.Add(listbox_recent);

                    // StaysOpen stays true until on_tip_timer_tick resets it one second later.
                    pop_up.StaysOpen = true;
                    pop_up.IsOpen = true;
                    pop_up.Width = 210;
                    this.m_tip_timer.Stop();
                    this.m_tip_timer.Interval = new TimeSpan(0, 0, 1);
                    this.m_tip_timer.Start();
                    input_box.Text = "";
                    this.is_show_tip_text = false;
                    int i = 0;
                    // Lists only the last three entries in dictionary order. With five entries, i
                    // = 0 and i = 1 are skipped because 3 and 4 are below 5, so entries 2, 3 and 4
                    // are listed.
                    foreach (var it in dic_sec_to_name)
                    {
                        if (i + 3 < dic_sec_to_name.Count)
                        {
                            i++;
                            continue;
                        }

                        Security result = it.Key;

                        KeyboardElfItem opt = new KeyboardElfItem(result_listbox, this)
                        {
                            code_item = new CodeListItem(result.Market.ToString(), result.Code.ToString(),
                            it.Value, result.Code.ToString())
                        };

                        ListBoxItem item = new ListBoxItem()
                        {
                            Content = opt,
                            Padding= new Thickness(9, 0, 0, 0)
                        };
                        
                        this.listbox_recent.Items.Add(item);

                        i++;
                    }

                    // Preselecting the first row lets Enter add it at once.
                    if (this.listbox_recent.Items.Count > 0)
                        this.listbox_recent.SelectedIndex = 0;

                    // Focus returns to the box so typing replaces the history with search results.
                    this.input_box.Focus();
                }
            }
        }
        #region Event handler


        /// <summary>
        /// listbox双击（叠加历史除外）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void on_result_listbox_double_click(object sender, MouseButtonEventArgs e)
        {
            // Same sequence as the delete-all icon: clear, save the empty entry, change axis type,
            // then one remove call with a constant security.
            result_listbox.Items.Clear();
            set_tb_none_state();
            save_cur_security_over_lap();
            if (result_listbox.Items.Count == 0)
            {
                command_delegate_class.add_over_lap_delegate?.Invoke(null, "change_axis_type", false);
            }
            command_delegate_class.add_over_lap_delegate?.Invoke(new Security("USHA", "600000"), "", true);
        }

        /// <summary>
        /// 叠加的listbox防止回车或者方向键选中的bug
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void on_result_listbox_selection_changed(Object sender, SelectionChangedEventArgs e)
        {
            // Resetting the selection on every change stops keyboard input from leaving rows
            // selected. Setting -1 raises the event once more, and that second call changes
            // nothing.
            this.result_listbox.SelectedIndex = -1;
        }

        /// <summary>
        /// After one second the history popup closes on outside clicks again.
        /// </summary>
        private void on_tip_timer_tick(Object sender1, EventArgs e1)
        {
            pop_up.StaysOpen = false;
            m_tip_timer.Stop();
        }
        /// <summary>
        /// Each time the control becomes visible, it closes any stale popup and makes sure the
        /// industry index is cached before rows are marked. It then restores the hint and reloads
        /// the self-stock panel.
        /// </summary>
        private async void on_visible_changed(Object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == true)
            {
                if (pop_up.IsOpen)
                    pop_up.IsOpen = false;
               await get_releated_hangye();
                set_default_input_box();
                await InitExpandData();
            }
        }
        /// <summary>
        /// Handles keys for the whole control before its children see them. Enter adds the selected
        /// row, or else the first row, of whichever popup list is visible, checking the search list
        /// first. Down moves focus from input_box into a list. Letter, digit and editing keys send
        /// focus to input_box, so typing anywhere starts a search.
        /// </summary>
        private void on_preview_key_down(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Enter)
            {
                if (option_listbox.IsVisible && option_listbox.Items.Count > 0)
                {
                    try
                    {
                        var item = option_listbox.SelectedItem as ListBoxItem;

                        if (item == null)
                        {
                            item = option_listbox.Items[0] as ListBoxItem;
                        }

                        if (item != null && item.Content is KeyboardElfItem)
                        {
                            this.on_result_item_click(item.Content as KeyboardElfItem);
                        }
                    }
                    catch (Exception) { }
                }
                else if (listbox_recent.IsVisible && listbox_recent.Items.Count > 0)
                {
                    try
                    {
                        var item = listbox_recent.SelectedItem as ListBoxItem;
                        if (item == null)
                        {
                            item = listbox_recent.Items[0] as ListBoxItem;
                        }
                        if (item != null && item.Content is KeyboardElfItem)
                        {
                            this.on_result_item_click(item.Content as KeyboardElfItem);
                        }
                    }
                    catch(Exception) { }
                }
            }
            else if (e.Key == Key.Down)
            {
                if (input_box.IsFocused && option_listbox.Items.Count > 0)
                {
                    ((option_listbox.Items[0] as ListBoxItem)).Background = null;
                    // Drops the first-row highlight set in query_and_fill_options, focuses the
                    // list and re-raises Down on it so the list handles the key itself.
                    option_listbox.Focus();
                    var eventArg = new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, Key.Down);
                    eventArg.RoutedEvent = KeyDownEvent;
                    option_listbox.RaiseEvent(eventArg);
                }
                else if (input_box.IsFocused && listbox_recent.Items.Count > 0 && listbox_recent.IsVisible)
                {
                    ((listbox_recent.Items[0] as ListBoxItem)).Background = null;
                    listbox_recent.Focus();
                    var eventArg = new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, Key.Down);
                    eventArg.RoutedEvent = KeyDownEvent;
                    listbox_recent.RaiseEvent(eventArg);
                }
            }
            else if (e.Key == Key.ImeProcessed)
            {
                // While an IME is active, the real key is in ImeProcessedKey; numpad keys are
                // tested through KeyExtension.IsNumPad.
                if ((e.ImeProcessedKey >= Key.A && e.ImeProcessedKey <= Key.Z)
                    || (e.ImeProcessedKey >= Key.D0 && e.ImeProcessedKey <= Key.D9)
                    || (Weldalio.UI.Controls.KeyExtension.IsNumPad(e.ImeProcessedKey))
                    || (e.ImeProcessedKey == Key.Back) || (e.ImeProcessedKey == Key.Return) || (e.ImeProcessedKey == Key.Delete))

                {
                    input_box.Focus();
                }
            }
            else
            {
                if ((e.Key >= Key.A && e.Key <= Key.Z)
                    || (e.Key >= Key.D0 && e.Key <= Key.D9)
                    || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)

                    || (e.Key == Key.Back) || (e.Key == Key.Return) || (e.Key == Key.Delete))
                {
                    input_box.Focus();
                }
            }
        }
        /// <summary>
        /// Enter inside the options list adds the selected row, or the first row when none is
        /// selected. Exceptions are swallowed.
        /// </summary>
        private void on_option_listbox_key_down(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Enter)
            {
                if (this.option_listbox.IsVisible)
                {
                    if (this.option_listbox.Items.Count > 0)
                    {
                        try
                        {
                            var item = this.option_listbox.SelectedItem as ListBoxItem;

                            if (item == null)
                            {
                                item = this.option_listbox.Items[0] as ListBoxItem;
                            }

                            if (item != null && item.Content is KeyboardElfItem)
                            {
                                this.on_result_item_click(item.Content as KeyboardElfItem);
                            }
                        }
                        catch (Exception) { }
                    }
                }
            }
        }
        /// <summary>
        /// Same Enter handling as the options list, applied to the recent-history list.
        /// </summary>
        private void on_recent_listbox_key_down(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Enter)
            {
                if (this.listbox_recent.IsVisible)
                {
                    if (this.listbox_recent.Items.Count > 0)
                    {
                        try
                        {
                            var item = this.listbox_recent.SelectedItem as ListBoxItem;
                            if (item == null)
                            {
                                item = this.listbox_recent.Items[0] as ListBoxItem;
                            }
                            if (item != null && item.Content is KeyboardElfItem)
                            {
                                this.on_result_item_click(item.Content as KeyboardElfItem);
                            }
                        }
                        catch (Exception) { }

                    }
                }
            }
        }
        #endregion
    }
}
