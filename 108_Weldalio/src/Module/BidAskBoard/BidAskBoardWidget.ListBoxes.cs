/*
 * Builds the list boxes that make up the bid/ask board. Each row is one price level, and its
 * price, volume and (in the full layout) diff labels are registered in map_id_to_label_struct
 * under that level's quote field id, so later value updates can find the right label. The full
 * builder lays each row out in a four-column grid. When there are more than five levels, it adds a
 * clickable marker that opens a detail window. The compact builder stacks the rank, price and
 * count in a dock panel. Both builders style every label through update_label_layout, and both
 * attach a context menu that records which list box it was opened on.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;

namespace Module.BidAskBoard
{
    /// <summary>
    /// 委买委卖盘口
    /// </summary>
    public partial class BidAskBoardWidget : Widget, Weldalio.Sdk.ModuleModel.ISecuritySettable, ISetFields, IItemsCountSettable,
        Weldalio.Sdk.ITradeInterface, IResizeWidth, IWeekEventListenerNode
    {
        /// <summary>
        /// Builds one side of the full board with bid_ask_prices_and_counts rows. Ascending sorting
        /// treats the list as the bid side, and rows map to bid levels 1..n from the top. Any other
        /// sorting treats it as the ask side, and rows run from level n down to level 1. For
        /// example, with n = 5 the ask rows show 5,4,3,2,1 and bind ask_*_filed_id[4] through [0].
        /// n must not exceed the length of the field id arrays, or the indexing below throws.
        /// </summary>
        public System.Windows.Controls.ListBox create_single_bid_ask_list_box(index_sorting sorting, int bid_ask_prices_and_counts)
        {
            System.Windows.Controls.ListBox list_box = new System.Windows.Controls.ListBox();
            // Scrolling is turned off, so all n rows must fit in the height the box is given.
            list_box.SetValue(System.Windows.Controls.ScrollViewer.VerticalScrollBarVisibilityProperty,
                System.Windows.Controls.ScrollBarVisibility.Disabled);//禁用垂直滚动条
            var cm = CreateBidAskContextMenu();
            list_box.ContextMenu = cm;
            // For Shanghai Gold securities the menu closes as soon as it opens. Otherwise the
            // handler stores this box in CurrentListBox, so menu actions can tell which side they
            // were invoked on.
            cm.Opened += (sender, e) =>
            {
                var market = security.Market;
                if (market.Equals(Markets.ShangHaiGold))
                {
                    (sender as System.Windows.Controls.ContextMenu).IsOpen = false;
                    return;
                }
                CurrentListBox = list_box;
            };
            // Both widths are NaN, so update_label_layout leaves the size unset and the grid
            // columns decide the widths.
            LabelConfig label_price_config = new LabelConfig(double.NaN, double.NaN, false
               , FieldValueColor.DynamicData
               , FieldValueFormat.Price
               , System.Windows.HorizontalAlignment.Right
               , System.Windows.VerticalAlignment.Center, FontSizeKey, false);
            LabelConfig label_count_config = new LabelConfig(double.NaN, double.NaN, false
                , FieldValueColor.DataContent
                , FieldValueFormat.Volume
                , System.Windows.HorizontalAlignment.Right
                , System.Windows.VerticalAlignment.Center, FontSizeKey, false);
            //diff改为前端计算做出来的 跟主题颜色有关
            LabelConfig label_diff_config = new LabelConfig(double.NaN, double.NaN, false
              , FieldValueColor.DiffContent
              , FieldValueFormat.Volume
              , System.Windows.HorizontalAlignment.Right
              , System.Windows.VerticalAlignment.Center, Weldalio.Sdk.FontKeys.Smallest, false);
            // This is the displayed row number. It starts at 1 and counts up for bids, or starts
            // at n and counts down for asks, and it is post-incremented or post-decremented as
            // each row's label is created.
            int current_index = sorting == index_sorting.By_Ascending_Order ? 1 : bid_ask_prices_and_counts; // 下标初始值

            // This counter is kept separately from current_index and selects which field id slot
            // (bid_ask_index - 1) each row binds to. It moves in the same direction as the
            // displayed number.
            int bid_ask_index = sorting == index_sorting.By_Ascending_Order ? 1 : bid_ask_prices_and_counts;

            for (int i = 0; i < bid_ask_prices_and_counts; i++)
            {
                //栅格布局
                Grid grid_main = new Grid();
                // The first column is a fixed 30 px for the row number. The remaining width is
                // split 75:105:100 among price, count and the diff panel. For example, 310 px
                // leaves 280 px, which gives 75, 105 and 100 px.
                grid_main.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new GridLength(30, GridUnitType.Pixel)
                });
                grid_main.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new GridLength(75, GridUnitType.Star)
                });
                grid_main.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new GridLength(105, GridUnitType.Star)
                });
                grid_main.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new GridLength(100, GridUnitType.Star)
                });
                // The row is Auto, so its height follows the tallest label.
                grid_main.RowDefinitions.Add(new RowDefinition()
                {
                    Height = new GridLength(100, GridUnitType.Auto)
                });
                grid_main.HorizontalAlignment = HorizontalAlignment.Stretch;
                // 绑定序号
                Label index = new Label() { Content = sorting == index_sorting.By_Ascending_Order ? current_index++ : current_index--, Padding = IndexPadding, MinWidth = 20 };
                Grid.SetColumn(index, 0);
                Grid.SetRow(index, 0);
                grid_main.Children.Add(index);

                Label label_price = new Label() { Padding = new Thickness(1, 0, 1, 0) };
                Label label_count = new Label() { Padding = new Thickness(1, 0, 1, 0) };
                Label label_diff = new Label() { Padding = new Thickness(1, 0, 0, 0) };
                Grid.SetColumn(label_price, 1);
                Grid.SetRow(label_price, 0);
                grid_main.Children.Add(label_price);
                Grid.SetColumn(label_count, 2);
                Grid.SetRow(label_count, 0);
                grid_main.Children.Add(label_count);

                //一行列表  
                ListBoxItem item = new ListBoxItem()
                {
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                };
                //注册映射
                label_with_layout price_label_struct = new label_with_layout(label_price, label_price_config); // 绑定价格
                // Each label is paired with its config so updates can format values by the
                // config's colour rule and number format.
                label_with_layout count_label_struct = new label_with_layout(label_count, label_count_config); // 绑定数量
                label_with_layout diff_label_struct = new label_with_layout(label_diff, label_diff_config);
                // The layout is applied once at creation, and it also stores the config in each
                // label's Tag.
                update_label_layout(label_price, label_price_config);
                update_label_layout(label_count, label_count_config);
                update_label_layout(label_diff, label_diff_config);
                //设置单项的背景层Panel
                DockPanel dockPanel = new DockPanel() { Margin = new Thickness(0, 0, 4, 0) };

                //
                //根据买卖,先添加需要放置矩形的label
                //
                if (sorting == index_sorting.By_Ascending_Order)
                {
                    //买按钮
                    if (bid_ask_prices_and_counts > 5)
                    {
                        //可以买Bid_Price
                        Label labelRect = new Label()
                        {
                            Padding = new Thickness(3, 0, 2, 0), VerticalContentAlignment = VerticalAlignment.Center
                        };
                        // The marker starts hidden with an empty Tag. The click handler does
                        // nothing until the marker is made visible. At that point Tag must hold a
                        // boxed double price, because the cast below throws otherwise.
                        Ellipse rect = new Ellipse()
                        {
                            Visibility = Visibility.Hidden,
                            Width = 6,
                            Height = 6,
                            VerticalAlignment = VerticalAlignment.Center
                        };
                        rect.SetResourceReference(Rectangle.FillProperty, Weldalio.UI.BrushKeys.DataRise);
                        rect.SetResourceReference(Rectangle.StrokeProperty, Weldalio.UI.BrushKeys.DataRise);
                        labelRect.Content = rect;
                        #region 添加按钮事件
                        labelRect.PreviewMouseLeftButtonDown += (sender, e) =>
                        {
                            // The second click of a double-click is marked handled and ignored.
                            // This keeps it from going on to the list box item and from re-running
                            // the detail popup.
                            if (e.ClickCount >= 2)
                            {
                                e.Handled = true;
                                return;
                            }

                            if (rect.Visibility != Visibility.Visible)
                                return;

                            // The marker's top-left corner is converted to widget coordinates and
                            // then to screen coordinates, and the 6 px width is added. The result
                            // is the screen point at the marker's right edge, which is kept in
                            // OffestPoint.
                            Point point = rect.TranslatePoint(new Point(0, 0), this);
                            point = this.PointToScreen(point);
                            point.X += rect.Width;
                            OffestPoint = point;
                            double price = (double)rect.Tag;
                            // The detail control is refilled with the bid label, the clicked price
                            // and the rise flash brush before any window is shown.
                            DetialControl.SetInfo(_security, "委买", price,
                                GetBrushKey(price), Weldalio.UI.BrushKeys.FlashRise);

                            // A new window is opened only when the control has no parent or no
                            // detail window exists. Otherwise the content already on screen was
                            // just updated by SetInfo.
                            if (DetialControl.Parent == null || this.ShowDetial.web_window == null)//未弹出来
                            {
                                ShowDetial.ShowDetialWindow(this, DetialControl,264,500,true);
                            }
                        }; 
                        #endregion

                        // The marker is keyed by the bid count field id, not the price id, so code
                        // that handles count updates can find this row's marker.
                        map_id_to_rectanges[bid_count_filed_id[bid_ask_index - 1]] = labelRect;

                        DockPanelExtension.AddChild(dockPanel, labelRect, Dock.Left);
                    }

                    // Assigning through the indexer means that building the same side again
                    // replaces the earlier labels for these ids instead of adding duplicates.
                    map_id_to_label_struct[bid_price_filed_id[bid_ask_index - 1]] = price_label_struct;
                    map_id_to_label_struct[bid_count_filed_id[bid_ask_index - 1]] = count_label_struct;
                    map_id_to_label_struct[bid_diff_filed_id[bid_ask_index - 1]] = diff_label_struct;
                    // The item's Tag keeps the row's price field id, so code holding a ListBoxItem
                    // can tell which level it shows.
                    item.Tag = bid_price_filed_id[bid_ask_index - 1];

                    // Bid levels advance upward to match the ascending row numbers.
                    bid_ask_index++;
                }
                else
                {
                    //
                    //将价格、数量、diff都添加入统一数组
                    //
                    map_id_to_label_struct[ask_price_filed_id[bid_ask_index - 1]] = price_label_struct;
                    // On the ask side the labels are registered before the optional marker. The
                    // registration does not depend on whether the marker exists.
                    map_id_to_label_struct[ask_count_filed_id[bid_ask_index - 1]] = count_label_struct;
                    map_id_to_label_struct[ask_diff_filed_id[bid_ask_index - 1]] = diff_label_struct;

                    if (bid_ask_prices_and_counts > 5)
                    {
                        // This ask marker mirrors the bid marker but uses the fall brushes and the
                        // ask label text.
                        Label labelRect = new Label()
                        {
                            Padding = new Thickness(3, 0, 2, 0), VerticalContentAlignment = VerticalAlignment.Center

                        };
                        Ellipse rect = new Ellipse()
                        {
                            Visibility = Visibility.Hidden,
                            Width = 6,
                            Height = 6,
                            VerticalAlignment = VerticalAlignment.Center
                        };
                        labelRect.Content = rect;
                        #region 添加按钮事件
                        labelRect.PreviewMouseLeftButtonDown += (sender, e) =>
                        {
                            // As on the bid side, a double-click is swallowed so it neither
                            // reaches the item nor reopens the popup.
                            if (e.ClickCount >= 2)
                            {
                                e.Handled = true;
                                return;
                            }

                            //判断当前状态
                            if (rect.Visibility != Visibility.Visible)
                                return;

                            // The same right-edge screen point is computed for the ask marker.
                            Point point = rect.TranslatePoint(new Point(0, 0), this);

                            point = this.PointToScreen(point);
                            point.X += rect.Width;
                            OffestPoint = point;
                            double price = (double)rect.Tag;
                            DetialControl.SetInfo(_security, "委卖", price,
                                GetBrushKey(price), Weldalio.UI.BrushKeys.FlashFall);

                            if (DetialControl.Parent == null || this.ShowDetial.web_window == null)//未弹出来
                            {
                                ShowDetial.ShowDetialWindow(this, DetialControl,264,500,true);
                            }
                        }; 
                        #endregion
                        // The brushes are attached after the handler is wired. Order does not
                        // matter here because the handler reads them only indirectly, through
                        // visibility.
                        rect.SetResourceReference(Rectangle.FillProperty, Weldalio.UI.BrushKeys.DataFall);
                        rect.SetResourceReference(Rectangle.StrokeProperty, Weldalio.UI.BrushKeys.DataFall);

                        // The marker is keyed by the ask count field id, matching the bid side's
                        // choice of the count id.
                        map_id_to_rectanges[ask_count_filed_id[bid_ask_index - 1]] = labelRect;

                        DockPanelExtension.AddChild(dockPanel, labelRect, Dock.Left);
                    }
                    item.Tag = ask_price_filed_id[bid_ask_index - 1];

                    // Ask levels count down, so the last row binds level 1.
                    bid_ask_index--;
                }
                // The diff label docks on the right of the column-3 panel, and the marker, if any,
                // docks on its left.
                DockPanelExtension.AddChild(dockPanel, label_diff, Dock.Right);

                Grid.SetColumn(dockPanel, 3);
                Grid.SetRow(dockPanel, 0);
                grid_main.Children.Add(dockPanel);

                item.Content = grid_main;
                // Item padding is cleared so the grid fills the whole row.
                item.Padding = Weldalio.Sdk.ThickNessHelper.zero;
                list_box.Items.Add(item);
                // Only a bottom border is drawn. Setting it on every iteration leaves the same
                // value.
                list_box.BorderThickness = new Thickness(0, 0, 0, 1);

                // In Module mode the list box gets the smallest font key, and update_label_layout
                // skips setting a font key on each label, so the labels take their size from here.
                if (ModuleType == Weldalio.Sdk.ModuleModel.WidgetMode.Module)
                {
                    list_box.SetFontSizeKey("FontSize.Smallest");
                }
            }
            return list_box;
        }

        /// <summary>
        /// Builds the compact list for one side. Rows are always numbered 1..n and bind field id
        /// slots 0..n-1 in order, whatever the sorting. bid_ask_type 1 selects the bid field ids,
        /// and any other value selects the ask ids. n defaults to 5 and must not exceed the field
        /// id arrays' length.
        /// </summary>
        public System.Windows.Controls.ListBox create_single_bid_ask_list_box_for_small_heper(int bid_ask_type, index_sorting sorting, int bid_ask_prices_and_counts = 5)
        {
            System.Windows.Controls.ListBox list_box=new ListBox() ;
            list_box.SetValue(System.Windows.Controls.ScrollViewer.VerticalScrollBarVisibilityProperty,
                System.Windows.Controls.ScrollBarVisibility.Disabled);//禁用垂直滚动条
            var cm = CreateBidAskContextMenu();
            list_box.ContextMenu = cm;
            // This is the same context-menu rule as the full board: Shanghai Gold closes the menu,
            // and any other market records this box as current.
            cm.Opened += (sender, e) =>
            {
                var market = security.Market;
                if (market.Equals(Markets.ShangHaiGold))
                {
                    (sender as System.Windows.Controls.ContextMenu).IsOpen = false;
                    return;
                }
                CurrentListBox = list_box;
            };

            // Price and count get fixed widths from priceWidth and countWidth, unlike the full
            // board, where the grid sizes them.
            LabelConfig label_price_config = new LabelConfig(priceWidth, double.NaN, false
              , FieldValueColor.DynamicData
              , FieldValueFormat.Price
              , System.Windows.HorizontalAlignment.Right
              , System.Windows.VerticalAlignment.Center, FontSizeKey, false);
            LabelConfig label_count_config = new LabelConfig(countWidth, double.NaN, false
                , FieldValueColor.DataContent
                , FieldValueFormat.Volume
                , System.Windows.HorizontalAlignment.Right
                , System.Windows.VerticalAlignment.Center, FontSizeKey, false);
            // This counter supplies the visible rank, while bid_ask_index chooses the field slot.
            // Both start at 1 and advance together.
            int bid_ask_index_line = 1;


            int bid_ask_index = 1;
            for (int i = 0; i < bid_ask_prices_and_counts; i++)
            {
                //STK 面板布局
                DockPanel panel = new DockPanel();

                // The rank label has a fixed RankWidth, so the price and count columns line up
                // across rows.
                Label label_ranklable = new Label() { Content = bid_ask_index_line++, Padding = IndexPadding,Width=RankWidth };
                DockPanelExtension.AddChild(panel, label_ranklable, Dock.Left);
                //
                //分别创建价格、数量Lable
                Label label_price = new Label() { Padding = new Thickness(1) };
                Label label_count = new Label() { Padding = new Thickness(1,1,2,1) };
                // All three labels dock left in order, so the row reads rank, price, count from
                // the left.
                DockPanelExtension.AddChild(panel, label_price, Dock.Left);
                DockPanelExtension.AddChild(panel, label_count, Dock.Left);

                //一行列表  
                ListBoxItem item = new ListBoxItem();
                label_with_layout price_label_struct = new label_with_layout(label_price, label_price_config); // 绑定价格
                label_with_layout count_label_struct = new label_with_layout(label_count, label_count_config); // 绑定数量
                update_label_layout(label_price, label_price_config);
                update_label_layout(label_count, label_count_config);
                // The price and count labels are registered under the side's field id for this
                // slot. As with the full board, the indexer overwrites any earlier entry for the
                // same id.
                map_id_to_label_struct[bid_ask_type == 1 ? bid_price_filed_id[bid_ask_index - 1] : ask_price_filed_id[bid_ask_index - 1]] = price_label_struct; // 添加 price dictionary
                map_id_to_label_struct[bid_ask_type == 1 ? bid_count_filed_id[bid_ask_index - 1] : ask_count_filed_id[bid_ask_index - 1]] = count_label_struct; // 添加 count dict
                // The item's Tag records the row's price field id for code that works from the
                // selected item.
                item.Tag = bid_ask_type == 1 ? bid_price_filed_id[bid_ask_index - 1] : ask_price_filed_id[bid_ask_index - 1];
                bid_ask_index++;
                item.Content = panel;
                item.Padding = Weldalio.Sdk.ThickNessHelper.zero;
                list_box.Items.Add(item);
                list_box.BorderThickness = new Thickness(0, 0, 0, 1);
                // Every label built here is appended to the shared list_lab collection, next to
                // those from earlier calls.
                list_lab.Add(label_ranklable);
                list_lab.Add(label_price);
                list_lab.Add(label_count);
            }
            return list_box;
        }

        /// <summary>
        /// Applies a LabelConfig to a label. Alignment is always set. Width and height are set only
        /// when dx and dy are not NaN, so NaN leaves the label auto-sized. The font key is set only
        /// outside Module mode.
        /// </summary>
        public void update_label_layout(Label new_label, LabelConfig label_config)
        {
            new_label.VerticalContentAlignment = label_config.v_align;
            new_label.HorizontalContentAlignment = label_config.h_align;
            if (!double.IsNaN(label_config.dx))
            {
                new_label.Width = label_config.dx;
            }

            if (ModuleType != Weldalio.Sdk.ModuleModel.WidgetMode.Module)
            {
                // Outside Module mode each label gets its own font key from the config. In Module
                // mode the label keeps whatever size it inherits.
                new_label.SetFontSizeKey(label_config.FontSizeKey);
            }

            if (!double.IsNaN(label_config.dy))
            {
                new_label.Height = label_config.dy;
            }
            // The config is kept in the label's Tag, so code holding only the label can recover
            // its format and colour rules.
            new_label.Tag = label_config;
            // A tooltip is attached only when the config asks for one and provides one.
            if (label_config.is_show_tip && label_config.tooltip != null)
                new_label.ToolTip = label_config.tooltip;

        }

        /// <summary>
        /// The widget's default layout uses main_panel as its content.
        /// </summary>
        public override WidgetLayout CreateDefaultLayout()
        {
            return new WidgetLayout { Content = main_panel };
        }
    }
}
