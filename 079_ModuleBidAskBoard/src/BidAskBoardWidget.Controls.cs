/*
 * Builds the WPF pieces of a bid/ask order-book widget: one list box per side with a row for each
 * price level, the context menus on those boxes, a pop-up window that hosts a five-hundred-price
 * widget, and a two-column brief widget. The list builders register each row's labels in
 * map_id_to_label_struct, keyed by field ID. On boards deeper than five levels they also register
 * a dot marker per row in map_id_to_rectanges, and the level-2 detail toggle walks that map.
 * Opening a list's context menu stores that list in CurrentListBox, which QuickXiaDan later reads
 * to find the selected level. The marker click handlers use DetialControl and ShowDetial, which
 * are only assigned in CreateLevel2ExContextMenu, so that method has to run before any marker is
 * clicked.
 */
using Weldalio;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.UI.Controls;
using Weldalio.Core;
using web_windows_show = Weldalio.Common.web_windows_show;
using RankControl = Weldalio.CompositeControl.RankControl;


using Theme = Weldalio.UI.Theme;
using Weldalio.Context.Misc;
using Weldalio.DataModel.Business;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using ReplyData = Weldalio.Sdk.ReplyData;
namespace Module.BidAskBoard
{
    /// <summary>
    /// BidAskBoardWidget.xaml 的交互逻辑
    /// </summary>
    public partial class BidAskBoardWidget : Widget, ISecuritySettable, ISetFields, IItemsCountSettable, ITradeInterface, IResizeWidth, IWeekEventListenerNode
    {
        /// <summary>
        /// Asks the module host for a new SecurityBrief widget and gives it a 2 × 1 label layout
        /// built from the given fields: the first label is a rise/fall-coloured price and the
        /// second is a volume. The layout is tagged as coming from the bid/ask board, and the
        /// configured widget is returned to the caller.
        /// </summary>
        private Widget create_board_Widget(List<Field> fields)
        {
            Widget newWidget = ModuleHost.GetViewableModule(InternalKeys.SecurityBrief).CreateWidget();

            // The super-trade-cache flag is only ever copied onto the child as true, so a child
            // widget is never switched back by this code.
            if (IsDataFromSuperTradeCache)
            {
                ((ITradeInterface)(newWidget as ITradeInterface)).IsDataFromSuperTradeCache = true;
            }
            newWidget.Padding = new Thickness(4, 0, 4, 0);

            SecurityFieldAndLayouts layouts = new SecurityFieldAndLayouts
            {
                Fields = fields,
                isWhereFrom = BriefBoardType.bid_ask_board
            };
            // Two columns by one row gives two cells, which matches the two LabelConfig entries
            // listed next.
            layouts.LabelLayout.column_count = 2;
            layouts.LabelLayout.row_count = 1;

            layouts.LabelLayout.label_configs = new List<LabelConfig>
                    {
                        new LabelConfig(double.NaN, double.NaN, true, FieldValueColor.RiseOrFall, FieldValueFormat.FiveHundredPrice,
                            HorizontalAlignment.Right, VerticalAlignment.Center, "FontSize.Normal")
                        {
                            field_name_color = FieldValueColor.LabelTipColor,
                            margin_th = new Thickness(4, 0, 4, 0)
                        },
                        new LabelConfig(double.NaN, double.NaN, true, FieldValueColor.LabelValueColor, FieldValueFormat.SecurityVolume,
                            HorizontalAlignment.Right, VerticalAlignment.Center, "FontSize.Normal")
                        {
                            field_name_color = FieldValueColor.LabelTipColor,
                            margin_th = new Thickness(4, 0, 4, 0)
                        }
                    };
            (newWidget as IFieldLayoutsSettable).fields_and_layouts = layouts;
            return newWidget;
        }

        private void SetFieldsLayout()
        {

        }

        /// <summary>
        /// Both menu items check the market at click time rather than at creation time, so one menu
        /// keeps working after the widget's security changes. For B-share markets the Opened
        /// handler closes the menu at once, and the click guards do nothing, so quick orders are
        /// never placed for those markets.
        /// </summary>
        public ContextMenu CreateBidAskContextMenu()
        {
            ContextMenu BedAskContextMenu = new ContextMenu();
            //快速买入
            MenuItem QuickBidMenuItem = new MenuItem();
            QuickBidMenuItem.SetResourceReference(MenuItem.HeaderProperty, "BidAskBoard.QuickBid");
            // XD_MAIRU is passed as the command string; QuickXiaDan later detects the side by
            // looking for MAIRU or MAICHU inside this string.
            QuickBidMenuItem.Click += (sender, e) =>
            {
                if (!security.Market.IsOneOfStockB())
                    QuickXiaDan("XD_MAIRU");
            };
            BedAskContextMenu.Items.Add(QuickBidMenuItem);

            //快速卖出  security.Market.IsOneOfStockB() 只有A股沪深显示快速买入，卖出
            MenuItem QuickAskMenuItem = new MenuItem();
            QuickAskMenuItem.SetResourceReference(MenuItem.HeaderProperty, "BidAskBoard.QuickAsk");
            QuickAskMenuItem.Click += (sender, e) =>
            {
                if(!security.Market.IsOneOfStockB())
                QuickXiaDan("XD_MAICHU");
            };
            BedAskContextMenu.Items.Add(QuickAskMenuItem);
            // Closing the menu from Opened hides it for B-share markets without having to add or
            // remove the items for each security.
            BedAskContextMenu.Opened += (sender, e) =>
            {
                if (security.Market.IsOneOfStockB())
                {
                    (sender as ContextMenu).IsOpen = false;
                }
            };
            return BedAskContextMenu;
        }
        /// <summary>
        /// Holds only show_money_item, which is the same item instance that the level-2 menu also
        /// adds.
        /// </summary>
        private ContextMenu CreateNormalContextMenu()
        {
            ContextMenu NormalContextMenu = new ContextMenu();
            NormalContextMenu.Items.Add(show_money_item);

            return NormalContextMenu;
        }


        /// <summary>
        /// Assigns new ShowDetial and DetialControl instances each time it runs, and the marker
        /// click handlers in the list builders depend on both. The detail toggle's state is stored
        /// in personal_center under basic_set/Keyboard/Detail. Changing it shows or hides every
        /// marker registered in map_id_to_rectanges.
        /// </summary>
        public ContextMenu CreateLevel2ExContextMenu()
        {
            ShowDetial = new web_windows_show();
            DetialControl = new RankControl(SetPosition);
            ContextMenu level2ExContextMenu = new ContextMenu();
            DetailMenuItem.SetResourceReference(MenuItem.HeaderProperty, "BidAskBoard.ShowQueueDetails");
            // The setting is stored as a string. Only the exact value "true" makes the item start
            // checked, so a missing or differently-cased value starts it unchecked.
            DetailMenuItem.IsChecked = personal_center.instance.GetValue<string>("basic_set/Keyboard/Detail") == "true" ? true : false;
            DetailMenuItem.Click += (sender, e) =>
            {
                // The checked state is flipped by hand from its current value, and everything
                // below uses that new value.
                bool bOpen = !DetailMenuItem.IsChecked;
                DetailMenuItem.IsChecked = bOpen;
                // A usage action is reported only when the detail view is switched on, not when it
                // is switched off.
                if (bOpen) WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Pointer, BratenorUserInput.Click, BratenorBurying.Feature, new string[] { "显示队列明细", "level2" });
                personal_center.instance.SetValue("basic_set/Keyboard/Detail", bOpen.ToString().ToLower());

                foreach (KeyValuePair<Field, System.Windows.Controls.Label> x in map_id_to_rectanges)
                {
                    Ellipse ell = x.Value.Content as Ellipse;
                    // A marker is shown only when three things hold: the toggle is on, the market
                    // is Shenzhen A-share, and the marker has a Tag. The click handler casts Tag
                    // to double as the level's price, so markers without a price stay collapsed.
                    if (bOpen && security.Market.IsOneOf(Markets.ShenzhenStockA) && ell.Tag != null)
                    {
                        ell.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        ell.Visibility = Visibility.Collapsed;
                    }
                }

            };
            level2ExContextMenu.Items.Add(DetailMenuItem);
            level2ExContextMenu.Items.Add(full_price_item);
            level2ExContextMenu.Items.Add(show_money_item);
            return level2ExContextMenu;
        }


        /// <summary>
        /// Creates the five-hundred-price window lazily. If the window already exists it is only
        /// restored to the normal state. FiveHundred_Widget outlives each window: Closing detaches
        /// it and Closed clears FiveHundredWindow, so the next call builds a new window around the
        /// same widget. Every call ends by pushing the current security into that widget.
        /// </summary>
        private void InitWindow()
        {
            if (FiveHundredWindow == null)
            {
                FiveHundredWindow = new WeldalioWindow(true);
                FiveHundredWindow.EnableEscapeQuit();
                FiveHundredWindow.Focus();
                if (FiveHundred_Widget == null)
                {
                    FiveHundred_Widget = ModuleHost.GetViewableModule(InternalKeys.FiveHundredPrice).CreateWidget();
                }
                FiveHundredWindow.Content = FiveHundred_Widget;
                FiveHundredWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                // Owning the window to the widget's host window keeps the pop-up tied to it, and
                // the window is also listed in the taskbar.
                FiveHundredWindow.Owner = Window.GetWindow(this);
                FiveHundredWindow.ShowInTaskbar = true;
                FiveHundredWindow.Title = "全档逐笔盘口";
                // C22846 弹出窗口大小在用户每次操作完都保存，下次启动加载相应的大小
                if (FiveHundredWindowHeight > 0 && FiveHundredWindowWidth > 0)
                {
                    FiveHundredWindow.Width = FiveHundredWindowWidth;
                    FiveHundredWindow.Height = FiveHundredWindowHeight;
                }
                // The caption bar is hidden after load and replaced by a 1-pixel border.
                // EnableEscapeQuit set above remains the keyboard way to close the window.
                FiveHundredWindow.Loaded += (sender2, e2) =>
                {
                    FiveHundredWindow.CaptionBar.Visibility = Visibility.Collapsed;
                    FiveHundredWindow.BorderThickness = new Thickness(1);
                };
                FiveHundredWindow.Closing += (sender, e) =>
                {
                    // A WPF element can have only one parent, so the kept widget is detached here
                    // before it becomes the content of the next window.
                    FiveHundredWindow.Content = null;
                };
                FiveHundredWindow.Closed += (sender3, e3) =>
                {
                    FiveHundredWindow = null;
                };
                // Every resize is recorded, so the next new window opens at the last size the user
                // left it at.
                FiveHundredWindow.SizeChanged += (sender, e) =>
                {
                    FiveHundredWindowHeight = e.NewSize.Height;
                    FiveHundredWindowWidth = e.NewSize.Width;
                };
                FiveHundredWindow.Show();
            }
            else
            {
                // A second call on an open window only resets a minimized or maximized state.
                FiveHundredWindow.WindowState = WindowState.Normal;
            }

            if (FiveHundred_Widget != null)
            {
                (FiveHundred_Widget as ISecuritySettable).Security = security;
            }
        }

        /// <summary>
        /// Applies one font-size resource key to the ten level tip labels, five on the ask side and
        /// five on the bid side. Only the two "First" tips are capped at size.Width.
        /// </summary>
        public void initLabelFontSize(string FontSize)
        {
            lbl_First_Three_Tip.SetFontSizeKey(FontSize);
            lbl_second_Three_Tip.SetFontSizeKey(FontSize);
            lbl_third_Three_Tip.SetFontSizeKey(FontSize);
            lbl_Forth_Three_Tip.SetFontSizeKey(FontSize);
            lbl_Fifth_Three_Tip.SetFontSizeKey(FontSize);
            Bidlbl_First_Tip.SetFontSizeKey(FontSize);
            Bidlbl_second_Three_Tip.SetFontSizeKey(FontSize);
            Bidlbl_third_Three_Tip.SetFontSizeKey(FontSize);
            Bidlbl_Forth_Three_Tip.SetFontSizeKey(FontSize);
            Bidlbl_Fifth_Three_Tip.SetFontSizeKey(FontSize);
            lbl_First_Three_Tip.MaxWidth = size.Width;
            Bidlbl_First_Tip.MaxWidth = size.Width;
        }

        /// <summary>
        /// Every column gets the same 100-star weight, so the columns share the width equally; for
        /// example, three columns on a 300-pixel grid get 100 pixels each. Rows size to their
        /// content. Passing a count of zero adds no definitions of that kind.
        /// </summary>
        private Grid make_blank_gridNormal(uint column_count, uint row_count)
        {
            // 创建一个 Grid_T_N 大小的网格
            Grid blank_grid = new Grid();
            for (int _col = 0; _col < column_count; ++_col)
            {
                ColumnDefinition new_col = new ColumnDefinition();
                new_col.Width = new GridLength(100, GridUnitType.Star);
                blank_grid.ColumnDefinitions.Add(new_col);
            }
            for (int _row = 0; _row < row_count; ++_row)
            {
                RowDefinition new_row = new RowDefinition();
                new_row.Height = GridLength.Auto;
                blank_grid.RowDefinitions.Add(new_row);
            }
            return blank_grid;
        }
        /// <summary>
        /// Does nothing for the Shanghai Gold market, when no list has been right-clicked, when
        /// nothing is selected, or when the selected row's QuoteField is marked bad. Otherwise it
        /// places the order through trade_commands with the row's FieldID, then reports two usage
        /// actions.
        /// </summary>
        public void QuickXiaDan(string cmd)
        {
            if (security.Market.Equals(Markets.ShangHaiGold))
            {
                return;
            }
            if (CurrentListBox != null)
            {
                ListBoxItem item = CurrentListBox.SelectedItem as ListBoxItem;
                if (item != null)
                {
                    QuoteField quotefield = item.Tag as QuoteField;
                    if (!quotefield.IsBad)
                    {
                        trade_commands.instance.DoPKXiadan(cmd, security, quotefield.FieldID);
                        Bratenor.Current.SendAction(_security.Market.ToString(), _security.Code.ToString(), "闪电交易.content", Bratenor.input_mode_type.Pointer,
                            "下单");
                        int index = 0;
                        string buy_sell = string.Empty;
                        // The ask list shows its deepest level at the top, so the level number is
                        // Count minus SelectedIndex. With five rows, the top row (index 0) is
                        // level 5 and the bottom row (index 4) is level 1. A list with any other
                        // name leaves index at 0, which skips the second report below.
                        if (CurrentListBox.Name.Equals("testListBox"))//卖
                        {
                            index = CurrentListBox.Items.Count - CurrentListBox.SelectedIndex;
                        }
                        else if (CurrentListBox.Name.Equals("Bid_List_Box"))//买
                        {
                            // The bid list shows level 1 at the top, so the level number is
                            // SelectedIndex plus 1.
                            index = CurrentListBox.SelectedIndex + 1;
                        }
                        // The side comes from a substring of the command: XD_MAICHU matches the
                        // first test and XD_MAIRU the second. Any other command leaves the side
                        // empty and skips the report.
                        if (cmd.Contains("MAICHU"))
                        {
                            buy_sell = "卖";
                        }
                        else if (cmd.Contains("MAIRU"))
                        {
                            buy_sell = "买";
                        }
                        if (!string.IsNullOrEmpty(buy_sell) && index != 0)
                        {
                            WeldalioBratenor.Current.SendActionExactPage(0, PageNames.QuotationPage, BratenorInputDevice.Pointer, BratenorUserInput.Click, BratenorBurying.Feature, new string[] { buy_sell + index, "快捷交易" });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one side of the order book with bid_ask_prices_and_counts rows. Each row has an
        /// index, a price, a count and a diff label. SORT_BY_INCREASE builds bid rows numbered 1..N
        /// from the top and fills the bid field arrays from index 0 upward. Any other sorting
        /// builds ask rows numbered N..1 and fills the ask arrays from index N−1 downward. Opening
        /// the row menu records this list as CurrentListBox for QuickXiaDan, except for Shanghai
        /// Gold, where the menu is closed.
        /// </summary>
        public ListBox create_single_bid_ask_list_box(index_sorting sorting, int bid_ask_prices_and_counts)
        {
            ListBox list_box = new ListBox();
            //添加为了防止测试环境的报错
            list_box.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
            //右键菜单
            ContextMenu BidAskContextMenu = CreateBidAskContextMenu();
            list_box.ContextMenu = BidAskContextMenu;
            BidAskContextMenu.Opened += (sender, e) =>
            {
                if (security.Market.Equals(Markets.ShangHaiGold))
                {
                    (sender as ContextMenu).IsOpen = false;
                    return;
                }
                CurrentListBox = list_box;
            };

            //价格列
            LabelConfig label_price = new LabelConfig(double.NaN, double.NaN, false, FieldValueColor.RiseOrFall, FieldValueFormat.FiveHundredPrice,
                HorizontalAlignment.Right, VerticalAlignment.Center, FontSizeKey) { field_name_color = FieldValueColor.LabelTipColor };
            //数量列
            LabelConfig label_count = new LabelConfig(double.NaN, double.NaN, false, FieldValueColor.LabelValueColor, FieldValueFormat.SecurityVolume,
                HorizontalAlignment.Right, VerticalAlignment.Center, FontSizeKey) { field_name_color = FieldValueColor.LabelTipColor };
            //委托数量列
            LabelConfig label_shiliang = new LabelConfig(double.NaN, double.NaN, false, FieldValueColor.LabelSmallValueColor, FieldValueFormat.SecurityVolume,
                HorizontalAlignment.Right, VerticalAlignment.Center, "FontSize.Smallest") { field_name_color = FieldValueColor.LabelTipColor };


            // The display counter and the array position start together, so each row's number
            // always equals its array index plus 1. For a 10-level ask side, the rows read 10, 9,
            // …, 1 and use ask indices 9 down to 0.
            int counter = sorting == index_sorting.SORT_BY_INCREASE ? 1 : bid_ask_prices_and_counts;
            int index_in_id_tag = sorting == index_sorting.SORT_BY_INCREASE ? 1 : bid_ask_prices_and_counts;
            //委买或者委卖数据展示行listItem;
            for (int _idx = 0; _idx < bid_ask_prices_and_counts; ++_idx)
            {
                //委买或者委卖网格
                Grid list_box_item = new Grid();
                // After the fixed 30-pixel index column, the remaining width is split 75:105:100.
                // For 280 remaining pixels, that gives 75 for price, 105 for count and 100 for the
                // diff panel.
                list_box_item.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(30, GridUnitType.Pixel) });//索引列宽度
                list_box_item.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(75, GridUnitType.Star) });//价格列
                list_box_item.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(105, GridUnitType.Star) });//数量水平占比
                list_box_item.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100, GridUnitType.Star) });//差值水平占比

                list_box_item.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(100, GridUnitType.Auto) });//行高度
                list_box_item.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                System.Windows.Controls.Label index_label = new System.Windows.Controls.Label()
                {
                    Content = sorting == index_sorting.SORT_BY_INCREASE ? counter++ : counter--,
                    Padding = IndexPadding,
                    MinWidth = 20
                };
                Grid.SetColumn(index_label, 0);
                Grid.SetRow(index_label, 0);
                list_box_item.Children.Add(index_label);

                System.Windows.Controls.Label price_label = new System.Windows.Controls.Label() { Padding = new Thickness(1, 0, 1, 0) };
                System.Windows.Controls.Label count_label = new System.Windows.Controls.Label() { Padding = new Thickness(1, 0, 1, 0) };
                System.Windows.Controls.Label rest_label = new System.Windows.Controls.Label() { Padding = new Thickness(1, 0, 0, 0) };

                Grid.SetColumn(price_label, 1);
                Grid.SetRow(price_label, 0);
                list_box_item.Children.Add(price_label);

                Grid.SetColumn(count_label, 2);
                Grid.SetRow(count_label, 0);
                list_box_item.Children.Add(count_label);

                //根据委买委卖类型创建列表项
                ListBoxItem list_box_item_ = new ListBoxItem() { HorizontalContentAlignment = HorizontalAlignment.Stretch };

                label_with_layout lbl_price = new label_with_layout(price_label, label_price);
                label_with_layout lbl_count = new label_with_layout(count_label, label_count);
                label_with_layout lbl_rest = new label_with_layout(rest_label, label_shiliang);

                // update_label_layout also stores each LabelConfig in the label's Tag, so the
                // config travels with the label held in the label_with_layout map entry.
                update_label_layout(price_label, label_price);
                update_label_layout(count_label, label_count);
                update_label_layout(rest_label, label_shiliang);

                DockPanel priceCountShengyuPanel = new DockPanel() { Margin = new Thickness(0, 0, 4, 0) };

                if (sorting == index_sorting.SORT_BY_INCREASE)
                {

                    // Queue-detail markers exist only on boards deeper than five levels: a
                    // 10-level board gets one per row, while a 5-level board gets none and the
                    // detail toggle has nothing to show.
                    if (bid_ask_prices_and_counts > 5)
                    {
                        System.Windows.Controls.Label rectangle = new System.Windows.Controls.Label()
                        {
                            Padding = new Thickness(3, 0, 2, 0),
                            VerticalContentAlignment = VerticalAlignment.Center,
                        };

                        Ellipse ellipse = new Ellipse()
                        {
                            Visibility = System.Windows.Visibility.Collapsed,
                            Width = 6,
                            Height = 6,
                            VerticalAlignment = VerticalAlignment.Center,
                        };
                        ellipse.SetResourceReference(Shape.FillProperty, "Brush.Rise");
                        ellipse.SetResourceReference(Shape.StrokeProperty, "Brush.Rise");
                        rectangle.Content = ellipse;
                        // A double click is marked handled and ignored. A single click on a hidden
                        // marker does nothing. A click on a visible marker fills the shared detail
                        // control with this bid level's price and opens the detail window only if
                        // it is not already showing.
                        rectangle.PreviewMouseLeftButtonDown += (sender, e) =>
                        {
                            if (e.ClickCount >= 2)
                            {
                                e.Handled = true;
                                return;
                            }
                            if (ellipse.Visibility != System.Windows.Visibility.Visible)
                            {
                                return;
                            }
                            //计算弹窗的位置
                            var p = ellipse.TranslatePoint(new Point(0, 0), this);

                            p = this.PointToScreen(p);
                            p.X += ellipse.Width;
                            OffestPoint = p;

                            var price = (double)ellipse.Tag;
                            DetialControl.SetInfo(_security, "委买", price, GetBrushKey(price), "Brush.FlashRise");
                            if (DetialControl.Parent == null || ShowDetial.web_window == null)
                            {
                                ShowDetial.ShowDetialWindow(this, DetialControl, 264, 500, true);
                            }
                        };
                        // The marker is keyed by the count field ID of its level, the same map
                        // that the level-2 detail toggle iterates.
                        map_id_to_rectanges[bid_count_filed_id[index_in_id_tag - 1]] = rectangle;
                        priceCountShengyuPanel.AddChild(rectangle, System.Windows.Controls.Dock.Left);
                    }
                    // These keys let updates keyed by field ID find the price, count and diff
                    // labels of this exact level.
                    map_id_to_label_struct[bid_price_filed_id[index_in_id_tag - 1]] = lbl_price;
                    map_id_to_label_struct[bid_count_filed_id[index_in_id_tag - 1]] = lbl_count;
                    map_id_to_label_struct[bid_diff_filed_id[index_in_id_tag - 1]] = lbl_rest;
                    // The row's Tag holds its level's price field ID.
                    list_box_item_.Tag = bid_price_filed_id[index_in_id_tag - 1];
                    ++index_in_id_tag;
                }
                else
                {
                    // Ask rows count down, so index_in_id_tag − 1 starts at N−1 and reaches 0 on
                    // the last row.
                    map_id_to_label_struct[ask_price_filed_id[index_in_id_tag - 1]] = lbl_price;
                    map_id_to_label_struct[ask_count_filed_id[index_in_id_tag - 1]] = lbl_count;
                    map_id_to_label_struct[ask_diff_filed_id[index_in_id_tag - 1]] = lbl_rest;
                    if (bid_ask_prices_and_counts > 5)
                    {
                        System.Windows.Controls.Label rectangle = new System.Windows.Controls.Label()
                        {
                            Padding = new Thickness(3, 0, 2, 0),
                            VerticalContentAlignment = VerticalAlignment.Center,
                        };

                        Ellipse ellipse = new Ellipse()
                        {
                            Visibility = System.Windows.Visibility.Collapsed,
                            Width = 6,
                            Height = 6,
                            VerticalAlignment = VerticalAlignment.Center,
                        };
                        rectangle.Content = ellipse;
                        // Same behaviour as the bid marker, but it labels the pop-up as the sell
                        // side and uses the fall-coloured flash brush.
                        rectangle.PreviewMouseLeftButtonDown += (sender, e) =>
                        {
                            if (e.ClickCount >= 2)
                            {
                                e.Handled = true;
                                return;
                            }
                            if (ellipse.Visibility != System.Windows.Visibility.Visible)
                            {
                                return;
                            }
                            //计算弹窗的位置
                            var p = ellipse.TranslatePoint(new Point(0, 0), this);

                            p = this.PointToScreen(p);
                            p.X += ellipse.Width;
                            OffestPoint = p;

                            var price = (double)ellipse.Tag;
                            DetialControl.SetInfo(_security, "委卖", price, GetBrushKey(price), "Brush.FlashFall");
                            if (DetialControl.Parent == null || ShowDetial.web_window == null)
                            {
                                ShowDetial.ShowDetialWindow(this, DetialControl, 264, 500, true);
                            }
                        };
                        ellipse.SetResourceReference(Shape.FillProperty, "Brush.Fall");
                        ellipse.SetResourceReference(Shape.StrokeProperty, "Brush.Fall");
                        map_id_to_rectanges[ask_count_filed_id[index_in_id_tag - 1]] = rectangle;
                        priceCountShengyuPanel.AddChild(rectangle, System.Windows.Controls.Dock.Left);
                    }
                    list_box_item_.Tag = ask_price_filed_id[index_in_id_tag - 1];
                    --index_in_id_tag;
                }
                // The diff label docks to the right of the panel and fills the space after any
                // marker docked on the left.
                priceCountShengyuPanel.AddChild(rest_label, System.Windows.Controls.Dock.Right);
                Grid.SetColumn(priceCountShengyuPanel, 3);
                Grid.SetRow(priceCountShengyuPanel, 0);
                list_box_item.Children.Add(priceCountShengyuPanel);
                list_box_item_.Content = list_box_item;
                list_box_item_.Padding = new Thickness(0);
                list_box.Items.Add(list_box_item_);
                list_box.BorderThickness = new Thickness(0, 0, 0, 1);
                // update_label_layout skips per-label font keys in SmallHelper mode, so in that
                // mode the list box's own smallest font key is the only one set here.
                if (ModuleType == WidgetMode.SmallHelper)
                {
                    list_box.SetFontSizeKey("FontSize.Smallest");
                }
            }
            return list_box;
        }

        /// <summary>
        /// A compact list for the small helper. bid_ask_type 1 selects the bid field arrays and any
        /// other value selects the ask arrays. Rows are always numbered 1..N from the top with
        /// array indices 0..N−1, and the default is 5 rows. Each row docks fixed-width index, price
        /// and count labels side by side, with no diff label and no markers. Every label is also
        /// added to list_lab.
        /// </summary>
        public ListBox create_single_bid_ask_list_box_for_small_heper(int bid_ask_type, index_sorting sorting, int bid_ask_prices_and_counts = 5)
        {
            ListBox list_box = new ListBox();
            //添加为了防止测试环境的报错
            list_box.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
            //右键菜单
            ContextMenu BidAskContextMenu = CreateBidAskContextMenu();
            list_box.ContextMenu = BidAskContextMenu;
            // As in the full board, the menu is suppressed for Shanghai Gold, and otherwise the
            // list is recorded for QuickXiaDan.
            BidAskContextMenu.Opened += (sender, e) =>
            {
                if (security.Market.Equals(Markets.ShangHaiGold))
                {
                    (sender as ContextMenu).IsOpen = false;
                    return;
                }
                CurrentListBox = list_box;
            };
            //价格列
            LabelConfig label_price = new LabelConfig(priceWidth, double.NaN, false, FieldValueColor.RiseOrFall, FieldValueFormat.FiveHundredPrice,
                HorizontalAlignment.Right, VerticalAlignment.Center, FontSizeKey) { field_name_color = FieldValueColor.LabelTipColor };
            //数量列
            LabelConfig label_count = new LabelConfig(countWidth, double.NaN, false, FieldValueColor.LabelValueColor, FieldValueFormat.SecurityVolume,
                HorizontalAlignment.Right, VerticalAlignment.Center, FontSizeKey) { field_name_color = FieldValueColor.LabelTipColor };

            int _idx = 1;
            int index_in_id_tag = 1;
            for (int counter = 0; counter < bid_ask_prices_and_counts; ++counter)
            {
                // 排名列 价格列  数量列 换行 后两者颜色变化
                DockPanel list_box_item_grid = new DockPanel();
                //索引
                System.Windows.Controls.Label index_label = new System.Windows.Controls.Label()
                {
                    Content = _idx++,
                    Padding = IndexPadding,
                    Width = RankWidth
                };
                list_box_item_grid.AddChild(index_label, System.Windows.Controls.Dock.Left);
                //价格
                System.Windows.Controls.Label price_label = new System.Windows.Controls.Label() { Padding = new Thickness(1) };
                System.Windows.Controls.Label count_label = new System.Windows.Controls.Label() { Padding = new Thickness(1, 1, 2, 1) };
                list_box_item_grid.AddChild(price_label, System.Windows.Controls.Dock.Left);
                list_box_item_grid.AddChild(count_label, System.Windows.Controls.Dock.Left);


                //根据委买委卖类型创建列表项
                ListBoxItem list_box_item = new ListBoxItem();

                label_with_layout lbl_price = new label_with_layout(price_label, label_price);
                label_with_layout lbl_count = new label_with_layout(count_label, label_count);
                update_label_layout(price_label, label_price);
                update_label_layout(count_label, label_count);


                // With bid_ask_type 2 on the third row (index_in_id_tag 3), the price label is
                // stored under ask_price_filed_id[2] and the count label under
                // ask_count_filed_id[2].
                map_id_to_label_struct[bid_ask_type == 1 ? bid_price_filed_id[index_in_id_tag - 1] : ask_price_filed_id[index_in_id_tag - 1]] = lbl_price;
                map_id_to_label_struct[bid_ask_type == 1 ? bid_count_filed_id[index_in_id_tag - 1] : ask_count_filed_id[index_in_id_tag - 1]] = lbl_count;
                list_box_item.Tag = bid_ask_type == 1 ? bid_price_filed_id[index_in_id_tag - 1] : ask_price_filed_id[index_in_id_tag - 1];
                ++index_in_id_tag;

                list_box_item.Content = list_box_item_grid;
                list_box_item.Padding = new Thickness(0);
                list_box.Items.Add(list_box_item);
                list_box.BorderThickness = new Thickness(0, 0, 0, 1);
                list_lab.Add(index_label);
                list_lab.Add(price_label);
                list_lab.Add(count_label);

            }
            return list_box;
        }

        //更新Label的布局
        public void update_label_layout(System.Windows.Controls.Label new_label, LabelConfig label_config)
        {
            new_label.VerticalContentAlignment = label_config.v_align;
            new_label.HorizontalContentAlignment = label_config.h_align;
            if (!double.IsNaN(label_config.dx))
            {
                new_label.Width = label_config.dx;
            }
            if (ModuleType != WidgetMode.SmallHelper)
            {
                new_label.SetFontSizeKey(label_config.FontSizeKey);
            }
            if (!double.IsNaN(label_config.dy))
            {
                new_label.Height = label_config.dy;
            }
            new_label.Tag = label_config;
            if (label_config.is_show_tip)
            {
                if (label_config.tooltip != null)
                {
                    new_label.ToolTip = label_config.tooltip;
                }
            }
        }
        /// <summary>
        /// The widget's default layout is simply main_panel as its content.
        /// </summary>
        public override WidgetLayout CreateDefaultLayout()
        {
            return new WidgetLayout()
            {
                Content = main_panel,
            };
        }

    }
}
