/*
 * Builds the bid and ask rows of the quote board and wires their input handling.
 * create_single_bid_ask_list_box makes one ListBox per side and fills it with grid rows. Each
 * row's price, count and difference labels go into map_id_to_label_struct, its drag sign panel
 * into map_id_to_sign_panel, and, on boards deeper than five levels, its queue-detail dot into
 * map_id_to_rectanges, all keyed by the side's quote field ids. Every row's Tag holds its price
 * field id, which HandlePriceClicked reads back when a price is picked. CreateDefaultLayout wraps
 * main_panel and attaches the click and drag behaviors. The drag behavior sets the widget and both
 * fullSpeed controls into dragging mode and takes them out again when the drag ends.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.controls.Rank;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets.BidAskBoard;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

using Weldalio.CompositeControl;
using EntrustType = Weldalio.Sdk.EntrustType;
namespace Weldalio.Widgets
{
    public partial class NewBidAskBoardWidget : Widget, ISecuritySettable, ITradeInterface, IBidAskDateReplyed, ISetFields, IQuickTipInterface, ISetHeaderVisibility, ISetBidAskBoardSpecial, IBidCountShowTypeSettable, IShieldFunctionSettable
    {
        #region 快捷交易
        /// <summary>
        /// Records the click with a label made from the side and level, so a sell at selectIndex 3
        /// is tagged "卖3". It then hands both sides of the cached book to DoPKXiadan.
        /// </summary>
        public void QuickXiaDanFullSpeed(string cmd, int selectIndex, bool is_sell)
        {
            string action = string.Empty;
            if (is_sell)
            {
                action = "卖";
            }
            else
            {
                action = "买";
            }
            WeldalioBratenor.Current.SendActionNew(25210, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[]{ "个股", "盘口", "全速盘口" ,$"{action}{selectIndex}","快捷交易"});

            // Buy rows whose latest value is double.MinValue and sell rows whose latest value is
            // double.MaxValue are filtered out before the lists are passed on, so the order
            // command only sees the remaining levels.
            trade_commands.instance.DoPKXiadan(cmd, Security, cache.BuyData.Where(it => it[QuoteFields.latest].ValueAsDouble() != double.MinValue).ToList(), cache.SellData.Where(it => it[QuoteFields.latest].ValueAsDouble() != double.MaxValue).ToList(), selectIndex, is_sell);
        }
        #endregion

        /// <summary>
        /// Builds one side of the board as bid_ask_prices_and_counts fixed rows. from_top_to_bottom
        /// produces the bid side, with rows numbered upward from 1 and bound to
        /// bid_*_filed_id[0..n-1]. Any other sorting produces the ask side, numbered downward from
        /// the count: with a count of 5, the rows read 5,4,3,2,1 and bind to ask_*_filed_id[4] down
        /// to [0]. The maps are overwritten by field id, so calling this again for the same side
        /// replaces the earlier row registrations.
        /// </summary>
        public ListBox create_single_bid_ask_list_box(Index_sorting sorting, int bid_ask_prices_and_counts)
        {
            ListBox listbox = new ListBox();

            // With the vertical scroll bar disabled, the list never scrolls, so every level row
            // stays visible.
            listbox.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
            listbox.SetValue(ScrollViewer.CanContentScrollProperty, false);
            BoardMenuManager.CreateBidAskContextMenu(listbox);
            // All three configs are shared by every row in this list. update_label_layout stores
            // the config in the label's Tag, and new_label_with_layout pairs each label with its
            // config.
            var price_label_config = new LabelConfig(double.NaN, false, FieldValueColor.CompareWithPreClose,
                FieldValueFormat.FormatTwoDividePanWithNull,
                FieldValueColor.DefaultTextBrush)
            {
                TextAlignment = TextAlignment.Right
            };
            var number_label_config = new LabelConfig(double.NaN, false, FieldValueColor.C2,
                FieldValueFormat.FormatSwitchByFlagWithNull,
                FieldValueColor.DefaultTextBrush)
            {
                TextAlignment = TextAlignment.Right
            };

            var difference_label_config = new LabelConfig(double.NaN, false, FieldValueColor.RiseFallByValue,
                FieldValueFormat.FormatSwitchByFlagWithNull,
                FieldValueColor.DefaultTextBrush)
            {
                TextAlignment = TextAlignment.Right
            };

            // The smaller font applies to the difference column and also to the unit label inside
            // the sign panel, which reuses this config.
            difference_label_config.fontsize = Theme.Fonts.Smaller;
            difference_label_config.FontSizeKey = FontKeys.Smaller;
            
            // The three counters start at the same value and each moves exactly once per row: the
            // number in the label content, the sign in the flag block and the field in the mapping
            // block. Because of this they always point at the same level, and `counter - 1` turns
            // the 1-based level into a 0-based array index.
            int number_counter = sorting == Index_sorting.from_top_to_bottom ? 1 :  bid_ask_prices_and_counts;
            int field_counter = sorting == Index_sorting.from_top_to_bottom ? 1 :  bid_ask_prices_and_counts;
            int sign_counter = sorting == Index_sorting.from_top_to_bottom ? 1 :  bid_ask_prices_and_counts;

            for (int i = 0; i < bid_ask_prices_and_counts; i++)
            {
                // Column cursor. Children are placed in order in columns 0 number, 1 price, 2
                // count with sign overlay, 3 queue dot, 4 difference and 5 extra price, and the
                // last one is placed without advancing.
                int index = 0;
                
                // label 内部的 grid - item template
                Grid new_grid = new Grid();
                // columns
                new_grid.ColumnDefinitions.Add(new ColumnDefinition() { 
                    Width = new GridLength(24, GridUnitType.Star)});
                // Six star columns in the ratio 24:64:68:12:64:64. OnItemSizeChanged rewrites
                // these same six widths, so any column change must be made in both places.
                new_grid.ColumnDefinitions.Add(new ColumnDefinition() { 
                    Width= new GridLength(64, GridUnitType.Star)});

                new_grid.ColumnDefinitions.Add(new ColumnDefinition() { 
                    Width= new GridLength(68, GridUnitType.Star)});

                new_grid.ColumnDefinitions.Add(new ColumnDefinition() { 
                    Width = new GridLength(12, GridUnitType.Star)});
                new_grid.ColumnDefinitions.Add(new ColumnDefinition() { 
                    Width = new GridLength(64, GridUnitType.Star)});
                new_grid.ColumnDefinitions.Add(new ColumnDefinition() { 
                    Width = new GridLength(64, GridUnitType.Star)});

                // row
                new_grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(100, GridUnitType.Auto) });

                // The handler sizes the columns by the whole widget's ActualWidth, not by the
                // row's own width.
                new_grid.SizeChanged += OnItemSizeChanged;
                new_grid.HorizontalAlignment = HorizontalAlignment.Stretch;

                // Post-increment or post-decrement shows the current value first. The bid rows
                // read 1,2,3… and the ask rows start at the count.
                Label col1_number_label = new Label() { 
                    Content = sorting == Index_sorting.from_top_to_bottom ? number_counter++ : number_counter--, 
                    Margin = new Thickness(4,0,0,0)
                };

                Label col2_price_label = new Label() { 
                    Margin = new Thickness(0, 0, 4, 0), 
                    HorizontalContentAlignment = HorizontalAlignment.Right ,
                    VerticalAlignment = VerticalAlignment.Center};

                Label col3_count_label = new Label() { 
                    Margin = new Thickness(0, 0, 4, 0), 
                    HorizontalContentAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Center};

                // The rightmost column uses the C2 brush and a smaller font. It is attached as
                // extra_label of the count wrapper, so it is updated together with the count.
                Label col7_price_label = new Label() { 
                    Margin = new Thickness(0, 0, 4, 0), 
                    HorizontalContentAlignment = HorizontalAlignment.Right ,
                    VerticalAlignment = VerticalAlignment.Center};
                Label col8_difference_label = new Label() { 
                    Margin = new Thickness(0, 0, 4, 0), 
                    HorizontalContentAlignment = HorizontalAlignment.Right ,
                    VerticalAlignment = VerticalAlignment.Center};

                col7_price_label.SetForegroundKey(BrushKeys.C2);
                col7_price_label.SetFontSizeKey(FontKeys.Smaller);


                Grid.SetColumn(col1_number_label, index++);
                Grid.SetRow(col1_number_label, 0);
                new_grid.Children.Add(col1_number_label);


                Grid.SetColumn(col2_price_label, index++);
                Grid.SetRow(col2_price_label, 0);
                new_grid.Children.Add(col2_price_label);

                // A Grid with no row or column definitions stacks its children in one cell, so the
                // sign panel is drawn over the count label in column 2.
                Grid col3_panel = new Grid();
                col3_panel.Children.Add(col3_count_label);

                Label col3_unit_label = new Label() { 
                    Margin = new Thickness(0,-1,0,0), 
                    HorizontalContentAlignment = HorizontalAlignment.Center ,
                    VerticalAlignment = VerticalAlignment.Center,
                };

                // The unit label takes the difference config, so it gets the smaller font, and the
                // config is stored in its Tag.
                update_label_layout(col3_unit_label, difference_label_config);

                // Starts collapsed and holds the unit label in a bordered box docked to the right.
                // The panel is registered below under the price field id so it can be found by
                // level.
                BidAskSignPanel col4_buy_sale_flag_panel = new BidAskSignPanel() { 
                    MinWidth = 20, MinHeight = 16, 
                    Margin = new Thickness(0), 
                    Visibility = Visibility.Collapsed, 
                    HorizontalAlignment = HorizontalAlignment.Left
                };

                
                Border flag_border = new Border() { 
                    CornerRadius = new CornerRadius(2), 
                    BorderThickness = new Thickness(1),
                    Background=Brushes.Transparent
                };

                flag_border.Child = col3_unit_label;

                col4_buy_sale_flag_panel.AddChild(flag_border, Dock.Right); 

                #region 买一档 买卖拖动标记
                Label col3_test_label = new Label()
                {
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Padding = new Thickness(0),
                    Visibility= Visibility.Collapsed,
                    Tag= "hint",
                    HorizontalAlignment = HorizontalAlignment.Left,
                };
                #endregion


                // The bid side uses the rise brush and the buy icon, and the ask side uses the
                // fall brush and the sell icon. The sign panel is keyed by the price field id of
                // the same level as the row.
                if (sorting == Index_sorting.from_top_to_bottom)
                {
                    flag_border.SetBorderBrushKey(BrushKeys.DataRise);
                    col3_unit_label.SetForegroundKey(BrushKeys.DataRise);
                    col4_buy_sale_flag_panel.IconResource = "DrawingGroup.BuyFlag";
                    map_id_to_sign_panel[BidAskConstDefine.bid_price_filed_id[sign_counter - 1]] = col4_buy_sale_flag_panel;
                    sign_counter++;
                }
                else
                {
                    flag_border.SetBorderBrushKey(BrushKeys.DataFall);
                    col3_unit_label.SetForegroundKey(BrushKeys.DataFall);
                    col4_buy_sale_flag_panel.IconResource = "DrawingGroup.SellFlag";
                    map_id_to_sign_panel[BidAskConstDefine.ask_price_filed_id[sign_counter - 1]] = col4_buy_sale_flag_panel;
                    sign_counter--;
                }

                col3_panel.Children.Add(col4_buy_sale_flag_panel);

                Grid.SetColumn(col3_panel, index++);
                Grid.SetRow(col3_panel, 0);
                new_grid.Children.Add(col3_panel);

                // list box item
                ListBoxItem list_item = new ListBoxItem() { 
                    HorizontalContentAlignment = HorizontalAlignment.Stretch
                };
    
                // A resource reference rather than a fixed template, so the item picks up the
                // template whenever that resource changes.
                list_item.SetResourceReference(ListBoxItem.TemplateProperty, "SpListBoxItemTemplate");
                list_item.MouseEnter += Item_MouseEnter;
                // The difference wrapper pairs col8_difference_label with the difference config.
                // The unit label inside the sign panel is not wrapped, so it is not registered in
                // the map.
                new_label_with_layout col2_price_label_with_layout = new new_label_with_layout(col2_price_label, price_label_config);
                new_label_with_layout col3_count_label_with_layout = new new_label_with_layout(col3_count_label, number_label_config) 
                { 
                    extra_label = col7_price_label
                };
                new_label_with_layout col3_units_label_with_layout = new new_label_with_layout(col8_difference_label, difference_label_config);

                // Applies font size, optional width and tooltip. The wrappers keep the same config
                // objects as the labels.
                update_label_layout(col2_price_label, price_label_config);
                update_label_layout(col3_count_label, number_label_config);
                update_label_layout(col8_difference_label, difference_label_config);

                DockPanel circle_flag_dockpanel = new DockPanel();

                // col4 buy sale flag
                if (sorting == Index_sorting.from_top_to_bottom)
                {
                    // The queue-detail dot is only created for boards with more than five levels.
                    // It starts Hidden, and its click handler returns early until the dot is
                    // Visible.
                    if (bid_ask_prices_and_counts > 5)
                    {
                        Label loaded_label = new Label(){ Height = 12, Width = 12, VerticalContentAlignment = VerticalAlignment.Center };
                        var ellipse = new WeldalioRoundButton()
                        {
                            Height = 12,
                            Width = 12,
                            InsideRoundRadius = 12 / 2,
                            OutsideRoundRadius = 12,
                            Visibility = Visibility.Hidden,
                            VerticalAlignment = VerticalAlignment.Center
                        };
                        ellipse.SetBackgroundKey(BrushKeys.DataRise);
                        loaded_label.Content = ellipse;
                        loaded_label.PreviewMouseLeftButtonDown += new MouseButtonEventHandler((sender, e) =>
                        {
                            // A second press is marked handled and dropped, so only a single press
                            // opens the detail window.
                            if (e.ClickCount >= 2)
                            {
                                e.Handled = true;
                                return;
                            }
                            if (ellipse.Visibility != Visibility.Visible)
                            {
                                return;
                            }
                            // Converts the dot's top-left corner to screen coordinates and moves
                            // it right by the dot's width, so the window is placed just beside the
                            // dot.
                            var point = ellipse.TranslatePoint(new Point(0, 0), this);
                            point = this.PointToScreen(point);
                            point.X += ellipse.Width;
                            // The cast needs a double price in the dot's Tag before the dot is
                            // shown, because the handler reads the price from there.
                            var price = (double)ellipse.Tag;
                            WeldalioBratenor.Current.SendActionNew(28928, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown,
                                new string[]{"个股_盘口_买卖档位","L2队列明细"});
                            Level2Window.GetLevel2WindowAndShowDetail(this, Security, EntrustType.Buy, price, BrushKeys.Red3, point);
                        });

                        // Dots are keyed by the count field id, while sign panels and row Tags use
                        // the price field id.
                        map_id_to_rectanges[BidAskConstDefine.bid_count_filed_id[field_counter - 1]] = loaded_label;
                        circle_flag_dockpanel.AddChild(loaded_label, Dock.Left);
                    }
                    map_id_to_label_struct[BidAskConstDefine.bid_price_filed_id[field_counter - 1]] = col2_price_label_with_layout;
                    map_id_to_label_struct[BidAskConstDefine.bid_count_filed_id[field_counter - 1]] = col3_count_label_with_layout;
                    map_id_to_label_struct[BidAskConstDefine.bid_diff_filed_id[field_counter - 1]] = col3_units_label_with_layout;
                    // The row Tag holds the price field id. HandlePriceClicked accepts only Tags
                    // that are a QuoteField.
                    list_item.Tag = BidAskConstDefine.bid_price_filed_id[field_counter - 1];
                    field_counter++;
                }
                else
                {
                    // On the ask side the labels are registered before the dot is built. The order
                    // has no effect, because each step writes a different map.
                    map_id_to_label_struct[BidAskConstDefine.ask_price_filed_id[field_counter - 1]] = col2_price_label_with_layout;
                    map_id_to_label_struct[BidAskConstDefine.ask_count_filed_id[field_counter - 1]] = col3_count_label_with_layout;
                    map_id_to_label_struct[BidAskConstDefine.ask_diff_filed_id[field_counter - 1]] = col3_units_label_with_layout;
                    if (bid_ask_prices_and_counts > 5)
                    {
                        Label loaded_label = new Label() { Height = 12, Width = 12, VerticalContentAlignment = VerticalAlignment.Center };
                        var ellipse = new WeldalioRoundButton()
                        {
                            Height = 12,
                            Width = 12,
                            InsideRoundRadius = 12 / 2,
                            OutsideRoundRadius = 12,
                            Visibility = Visibility.Hidden,
                            VerticalAlignment = VerticalAlignment.Center,
                        };
                        loaded_label.Content = ellipse;
                        loaded_label.PreviewMouseLeftButtonDown += new MouseButtonEventHandler((sender, e) =>
                        {
                            if (e.ClickCount >= 2)
                            {
                                e.Handled = true;
                                return;
                            }
                            if (ellipse.Visibility != Visibility.Visible)
                            {
                                return;
                            }
                            var point = ellipse.TranslatePoint(new Point(0, 0), this);
                            point = this.PointToScreen(point);
                            point.X += ellipse.Width;
                            // Same precondition as on the bid side: the price must already be in
                            // the Tag as a double.
                            var price = (double)ellipse.Tag;
                            WeldalioBratenor.Current.SendActionNew(28928, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, 
                                new string[]{"个股_盘口_买卖档位","L2队列明细"});
                            // Same as the bid handler except for the Sell entrust type and the
                            // green brush.
                            Level2Window.GetLevel2WindowAndShowDetail(this, Security, EntrustType.Sell, price, BrushKeys.Green3, point);
                        });
                        ellipse.SetBackgroundKey(BrushKeys.DataFall);

                        map_id_to_rectanges[BidAskConstDefine.ask_count_filed_id[field_counter - 1]] = loaded_label;
                        circle_flag_dockpanel.AddChild(loaded_label, Dock.Left);
                    }

                    list_item.Tag = BidAskConstDefine.ask_price_filed_id[field_counter - 1];
                    field_counter--;
                }

                
                // The dot panel sits in column 3, which is only 12 star units wide, and is left
                // empty when there are five levels or fewer.
                Grid.SetColumn(circle_flag_dockpanel, index++);
                Grid.SetRow(circle_flag_dockpanel, 0);
                new_grid.Children.Add(circle_flag_dockpanel);




                // Docked to the right so the difference text sits against the right edge of column
                // 4.
                DockPanel unit_dockpanel = new DockPanel();
                unit_dockpanel.AddChild(col8_difference_label, Dock.Right);
                Grid.SetColumn(unit_dockpanel, index++);
                Grid.SetRow(unit_dockpanel, 0);
                new_grid.Children.Add(unit_dockpanel);

                // Column 5. OnItemSizeChanged shrinks this column to zero first on narrow widgets.
                Grid.SetColumn(col7_price_label, index);
                Grid.SetRow(col7_price_label, 0);
                new_grid.Children.Add(col7_price_label);


                list_item.Content = new_grid;
                list_item.Padding = ThickNessHelper.zero;
                listbox.Items.Add(list_item);
                // Only a 1-pixel bottom border is drawn.
                listbox.BorderThickness = new Thickness(0, 0, 0, 1);
            }

            // The quick tip shown while hovering over items would otherwise stay visible after the
            // pointer leaves the list.
            listbox.MouseLeave += (sender, e) =>
            {
                QuickTip.HideTip();
            };

            return listbox;
        }

        /// <summary>
        /// Picks one of three column layouts from the widget width. Above 350 all six columns are
        /// shown. Below 240, columns 4 and 5 get zero pixels. In between, including 240 and 350
        /// themselves, only column 5 is hidden. For example, at 300 the difference is shown and the
        /// extra price is hidden. All six widths are rewritten each time, so moving back into a
        /// wider band brings the hidden columns back.
        /// </summary>
        private void OnItemSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var grid = sender as Grid;

            if (ActualWidth > 350)
            {
                grid.ColumnDefinitions[0].Width = new GridLength(24, GridUnitType.Star);
                grid.ColumnDefinitions[1].Width = new GridLength(64, GridUnitType.Star);
                grid.ColumnDefinitions[2].Width = new GridLength(68, GridUnitType.Star);
                grid.ColumnDefinitions[3].Width = new GridLength(12, GridUnitType.Star);
                grid.ColumnDefinitions[4].Width = new GridLength(64, GridUnitType.Star);
                grid.ColumnDefinitions[5].Width = new GridLength(64, GridUnitType.Star);
            }
            else if (ActualWidth < 240)
            {
                grid.ColumnDefinitions[0].Width = new GridLength(24, GridUnitType.Star);
                grid.ColumnDefinitions[1].Width = new GridLength(64, GridUnitType.Star);
                grid.ColumnDefinitions[2].Width = new GridLength(68, GridUnitType.Star);
                grid.ColumnDefinitions[3].Width = new GridLength(12, GridUnitType.Star);
                grid.ColumnDefinitions[4].Width = new GridLength(0, GridUnitType.Pixel);
                grid.ColumnDefinitions[5].Width = new GridLength(0, GridUnitType.Pixel);
            }
            else
            {
                grid.ColumnDefinitions[0].Width = new GridLength(24, GridUnitType.Star);
                grid.ColumnDefinitions[1].Width = new GridLength(64, GridUnitType.Star);
                grid.ColumnDefinitions[2].Width = new GridLength(68, GridUnitType.Star);
                grid.ColumnDefinitions[3].Width = new GridLength(12, GridUnitType.Star);
                grid.ColumnDefinitions[4].Width = new GridLength(64, GridUnitType.Star);
                grid.ColumnDefinitions[5].Width = new GridLength(0, GridUnitType.Pixel);
            }
        }
        /// <summary>
        /// A NaN width leaves the label to size itself. Storing the config in Tag lets code read it
        /// back from the label, and a tooltip is set only when is_show_tip is on and a tooltip is
        /// present.
        /// </summary>
        private void update_label_layout(Label new_label, LabelConfig label_config)
        {
            if (!double.IsNaN(label_config.Width))
            {
                new_label.Width = label_config.Width;
            }
            new_label.SetFontSizeKey(label_config.FontSizeKey);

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
        /// Wraps main_panel and applies the default font. Price selection is hooked only when the
        /// BuySaleCanBeSelected special config is on, while drag signs are always attached.
        /// </summary>
        private UserControl CreateDefaultLayout()
        {
            var layout = new UserControl { Content = main_panel };

            layout.SetDefaultFontConfig();

            if (Helpers.GetSpecialConfig(Functions.BuySaleCanBeSelected))
            {
                // PreviewMouseDown tunnels, so this sees presses before the list items do. It
                // leaves e.Handled unchanged, so the press still reaches them.
                layout.PreviewMouseDown += HandlePriceClicked;
            }
            CreateBillboardSignBehavior(layout);
            return layout;
        }

        /// <summary>
        /// Hit-tests the press point and walks up to the nearest ListBoxItem. A selection event is
        /// raised only when that row's Tag is a QuoteField, which the rows built above give as
        /// their price field id. Presses outside rows, or on rows with another Tag, are ignored.
        /// </summary>
        private void HandlePriceClicked(object sender, MouseButtonEventArgs e)
        {
            UserControl user_control = sender as UserControl;
            if(user_control== null)
            {
                return;
            }
            Point p = e.GetPosition(user_control);

            var point_element = user_control.InputHitTest(p) as DependencyObject;

            if (point_element != null)
            {
                var list_box_item = Helpers.get_nearest_parent_with_type<ListBoxItem>(point_element);

                if (list_box_item == null)
                {
                    return;
                }
                if (!(list_box_item.Tag is QuoteField selected_filed))
                {
                    return;
                }
                VeldaFenManager.OnBuySalePriceSelected(this, new BuySaleParceSelectedEventArgs(selected_filed));
            }
        }

        /// <summary>
        /// Starting a drag sets _isDraging and both IsDraging flags, closes both popups and hides
        /// the quick tip, and only drags of a BidAskSignPanel are recorded. Ending a drag clears
        /// the three flags but does not reopen the popups.
        /// </summary>
        private void CreateBillboardSignBehavior(UserControl page)
        {
            DragSignBehavior<ListBox, ListBoxItem> behavior = new DragSignBehavior<ListBox, ListBoxItem>();
            behavior.Attach(page);
            behavior.StartDragMoveAble += (IDragMoveAble item) =>
            {
                if(item is BidAskSignPanel)
                {
                    WeldalioBratenor.Current.SendActionInPage(25118, BratenorInputDevice.KeyBoard, BratenorUserInput.BtnClick, BratenorBurying.Hover, new string[] { "买卖盘口档位", "买卖拖动" });
                }
                _isDraging = true;
                fullSpeedAsk.IsDraging = true;
                fullSpeedBid.IsDraging = true;
                if (fullSpeedBid.BidAskPopup!=null)
                {
                    fullSpeedBid.BidAskPopup.IsOpen = false;
                }
                if (fullSpeedAsk.BidAskPopup != null)
                {
                    fullSpeedAsk.BidAskPopup.IsOpen = false;
                }
                QuickTip.HideTip();
            };

            behavior.EndDragMoveAble += (filed_data, listBoxItem) =>
            {
                _isDraging = false;
                fullSpeedAsk.IsDraging = false;
                fullSpeedBid.IsDraging = false;
            };
        }
    }
}
