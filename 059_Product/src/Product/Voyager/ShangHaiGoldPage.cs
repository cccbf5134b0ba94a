/*
 * A page showing the Shanghai Gold Exchange security grid on the left and a resizable right column
 * split into top and bottom chart areas. The primary bar has one button. Its events can collapse
 * or restore the right column and select a tab in the third bar. A block chosen in the third bar
 * selects the matching TabItem in main_tab and pushes that block into the tab's grid. The right
 * column's width is kept in the BondsMarketWidth setting, 500 pixels by default, and its collapsed
 * state is kept as a layout value; both are read back the first time the page becomes visible,
 * which also republishes the selected bar names as the current path.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Controls;

using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;

namespace Product.Voyager
{
    public class ShangHaiGoldPage : WidgetLayout
    {
        /// <summary> 根布局 </summary>
        RecursiveLayouter root_layouter;
        /// <summary> 右边容器 </summary>
        RecursiveLayouter right;
        /// <summary> 左边容器 </summary>
        RecursiveLayouter left;
        /// <summary> 右边容器上半部分 </summary>
        RecursiveLayouter right_top;
        /// <summary> 右边容器下半部分 </summary>
        RecursiveLayouter right_bottom;
        /// <summary> 右边分时图 </summary>
        Widget right_tend_chart;
        /// <summary> 右边下面的分时图 </summary>
        Widget right_bottom_trend_chart;
        /// <summary> 右边K线图 </summary>
        Widget right_candle_chart;
        /// <summary>
        /// Set to false after the page first becomes visible, so the saved width or collapsed state
        /// is applied only once.
        /// </summary>
        bool first_visiable = true;
        Label right_button;
        /// <summary> 右边列默认宽度 </summary>
        GridLength right_column_length = new GridLength(500, GridUnitType.Pixel);
        /// <summary> 右侧宽度为0 </summary>
        GridLength zero_column_length = new GridLength(0, GridUnitType.Pixel);

        /// <summary> Main Body </summary>
        WidgetContainer main_tab;
        /// <summary> 右边栏下的Tabs切换 </summary>
        WidgetContainer wc_rb;
        /// <summary> 闪电大图Bar </summary>
        BlockPrimaryBar primary_Bar;
        /// <summary> 股票标签Bar </summary>
        BlockThirdBar third_Bar;
        /// <summary> 标签页和print的对应关系 </summary>
        Dictionary<board_type, TabItem> boardTabItems = new Dictionary<board_type, TabItem>();
        /// <summary>
        /// Maps third-bar blocks to board tabs; SecondBarRadioChanged falls back to the Shanghai
        /// gold tab for any block not found here.
        /// </summary>
        Dictionary<Block, board_type> BlockConvertToBoardTypes = new Dictionary<Block, board_type>();

        void BondsPageVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                string cur_black_name;
                string cur_stock_name;

                if (first_visiable)
                {
                    // A saved collapsed_button value that contains bonds_page_button means the
                    // right column was left collapsed.
                    if (personal_center.instance.GetLayoutValue(QuotationLayoutKeys.SHSZ, "collapsed_button").Contains("bonds_page_button"))
                    {
                        RightWidth = zero_column_length;
                    }
                    else
                    {
                        int width = 500;
                        string width_str = WeldalioFunctionManager.instance.GetValue("BondsMarketWidth");
                        // An empty setting keeps the 500-pixel default; any other value must parse
                        // as an integer.
                        if (width_str != string.Empty)
                        {
                            width = Convert.ToInt32(width_str);
                        }

                        right_column_length = new GridLength(width, GridUnitType.Pixel);
                        RightWidth = right_column_length;
                    }

                    first_visiable = false;
                }

                cur_black_name = primary_Bar.getSelectedText();
                cur_stock_name = third_Bar.getSelectedText();
                // The path is published level by level: nothing when no primary button is
                // selected, only level 1 when no stock tab is selected, otherwise both levels.
                if (string.IsNullOrEmpty(cur_black_name))
                    return;
                Bratenor.Current.SetCurrentPath(2, cur_black_name);
                BratenorData.set_cur_path(1, cur_black_name, false);
                if (string.IsNullOrEmpty(cur_stock_name))
                    return;
                BratenorData.set_cur_path(2, cur_stock_name, true);
            }
        }

        TabItem add_tag_and_item(string tag_name, board_type type, object tag_content, double width = 82.0)
        {
            // The TabItem starts collapsed; it is brought up by setting IsSelected in
            // SecondBarRadioChanged.
            TabItem item = new TabItem()
            {
                Header = tag_name,
                Content = tag_content,
                Width = width,
                Visibility = System.Windows.Visibility.Collapsed
            };
            main_tab.AddTag(item);

            // Registering under the board type is what lets SecondBarRadioChanged find the tab;
            // the overload below does not register.
            boardTabItems[type] = item;
            return item;
        }

        TabItem add_tag_and_item(string tag_name, object tag_content, double width = 82.0)
        {
            TabItem item = new TabItem()
            {
                Header = tag_name,
                Content = tag_content,
                Width = width,
                Visibility = System.Windows.Visibility.Collapsed
            };
            main_tab.AddTag(item);
            return item;
        }

        void CreateGrids()
        {
            add_tag_and_item("上海黄金", board_type.shanghai_gold_exchange, create_security_grid_by_collection_id(board_type.shanghai_gold_exchange, QuoteField.full_code));

        }

        void InitPrimaryBar()
        {
            primary_Bar.AddButton("Product.ShanghaiGold", "上海黄金", BlockBarCommand.ShanghaiGold, Blocks.bad);

            primary_Bar.RadioChanged += PrimaryBarRadioChanged;
        }
        void PrimaryBarRadioChanged(object sender, BarEventArgs e)
        {
            var _e = e as BarEventArgs;

            // Collapsing drops MinWidth to 0 first, or the 400-pixel minimum would keep the column
            // open; restoring puts back 400 and the saved or default 500-pixel width.
            if (_e.type == BlockBarCommand.RightButtonClick)
            {
                bool collapsed = false;
                if (RightWidth.Value > 0)
                {
                    root_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 0;
                    RightWidth = zero_column_length;
                    collapsed = true;
                }
                else
                {
                    root_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 400;
                    int width = 500;
                    string width_str = WeldalioFunctionManager.instance.GetValue("BondsMarketWidth");
                    if (width_str != string.Empty)
                    {
                        width = Convert.ToInt32(width_str);
                    }
                    GridLength column_length = new GridLength(width, GridUnitType.Pixel);
                    RightWidth = column_length;
                }

                // The collapsed flag is saved as "true" or "false" under the bonds_page_button
                // key, which BondsPageVisibleChanged reads on first show.
                personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + QuotationLayoutKeys.SHSZ + "/collapsed_button", "bonds_page_button", collapsed.ToString().ToLower());
            }

            // This runs for every primary bar event, not only RightButtonClick; the level-1 path
            // is set here only while the third bar is hidden.
            if (third_Bar.Visibility == Visibility.Collapsed)
            {
                BratenorData.set_cur_path(1, _e.name);
            }

            third_Bar.SelecteTab(_e.name);

        }

        void InitThirdBar()
        {
            DockPanel secondPanel = third_Bar.CreateTabPanel("上海黄金");
            third_Bar.AddButtonMapping(secondPanel, "Product.GoldExchange", "金交所", BlockBarCommand.BlockChanged, Blocks.shanghai_gold_exchange);
            BlockConvertToBoardTypes[Blocks.shanghai_gold_exchange] = board_type.shanghai_gold_exchange;

            third_Bar.RadioChanged += SecondBarRadioChanged;
            third_Bar.tab.HideHeader();

        }

        void SecondBarRadioChanged(object sender, BarEventArgs e)
        {
            var _e = e as BarEventArgs;

            if (_e.type == BlockBarCommand.BlockChanged)
            {
                // Blocks without a mapping still go to the Shanghai gold tab, the only board
                // registered.
                if (BlockConvertToBoardTypes.ContainsKey(_e.block) == true)
                {
                    board_type type = BlockConvertToBoardTypes[_e.block];
                    // The tab must already be in boardTabItems, so CreateGrids has to run before a
                    // block is chosen, and its content must implement IBlockSettable for the cast
                    // below.
                    TabItem item = boardTabItems[type];
                    item.IsSelected = true;
                    (item.Content as IBlockSettable).block = _e.block;
                }
                else
                {
                    TabItem item = boardTabItems[board_type.shanghai_gold_exchange];
                    item.IsSelected = true;
                    (item.Content as IBlockSettable).block = _e.block;
                }
            }
        }

        RecursiveLayouter make_layouter()
        {

            var layout = new RecursiveLayouter() { is_self_can_edit = true };

            int width = 500;
            string market_width = WeldalioFunctionManager.instance.GetValue("BondsMarketWidth");
            if (market_width != string.Empty) width = Convert.ToInt32(market_width);

            // The left side takes all remaining space as a star column, and the right side starts
            // at the saved pixel width, 500 by default; the right side is then split evenly into
            // top and bottom halves.
            var children = layout.DivideToChilds(System.Windows.Controls.Dock.Left, new GridLength(100, GridUnitType.Star), new GridLength(width, GridUnitType.Pixel));
            left = children[0];
            right = children[1];

            var _children = right.DivideToChildsAverage(System.Windows.Controls.Dock.Top);
            right_top = _children[0];
            right_bottom = _children[1];

            // This class treats column 2 as the right column throughout; dragging is bounded to
            // 400 to 800 pixels.
            layout.ActualGrid.ColumnDefinitions[2].MinWidth = 400;
            layout.ActualGrid.ColumnDefinitions[2].MaxWidth = 800;

            // While the splitter is held, the three right-hand charts stop requesting resizes, and
            // they resume on release.
            layout.splitter.PreviewMouseLeftButtonDown += ((sender, e) =>
            {
                (right_tend_chart as IChartGroupConfigurable).is_sizechanged_request = false;
                (right_bottom_trend_chart as IChartGroupConfigurable).is_sizechanged_request = false;
                (right_candle_chart as IChartGroupConfigurable).is_sizechanged_request = false;
            });
            layout.splitter.PreviewMouseLeftButtonUp += ((sender, e) =>
            {
                (right_tend_chart as IChartGroupConfigurable).is_sizechanged_request = true;
                (right_bottom_trend_chart as IChartGroupConfigurable).is_sizechanged_request = true;
                (right_candle_chart as IChartGroupConfigurable).is_sizechanged_request = true;
                // On release, a non-zero width is saved rounded to whole pixels, so 523.6 becomes
                // "524"; a collapsed column leaves the saved width untouched.
                if (layout.ActualGrid.ColumnDefinitions[2].ActualWidth != 0)
                {
                    WeldalioFunctionManager.instance.SetValue("BondsMarketWidth", layout.ActualGrid.ColumnDefinitions[2].ActualWidth.ToString("F0"));
                }
            });

            return layout;
        }

        /// <summary> 右侧容器宽度控制 </summary>
        public System.Windows.GridLength RightWidth
        {
            get
            {
                // The getter reads the column that right actually sits in.
                var grid = right.Parent as Grid;
                var right_col_index = Grid.GetColumn(right);
                return grid.ColumnDefinitions[right_col_index].Width;
            }
            set
            {
                var grid = right.Parent as Grid;
                var right_col_index = Grid.GetColumn(right);

                // A zero width needs MinWidth 0, or the 400-pixel minimum would override it.
                if (value.Value == 0)
                {
                    root_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 0;
                }
                else
                {
                    root_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 400;
                }

                // The setter writes column 2 directly, so it relies on the right pane sitting in
                // column 2.
                grid.ColumnDefinitions[2].Width = value;

                // GridLength equality compares value and unit, so only a zero pixel width hides
                // the right trend chart and the selected right-bottom widget.
                Visibility visibility = value == zero_column_length ? Visibility.Collapsed : Visibility.Visible;
                (right_tend_chart as Widget).Visibility = visibility;

                // If wc_rb is null or has nothing selected, only the trend chart changes
                // visibility.
                if (wc_rb != null && wc_rb.SelectedItem != null)
                { //隐藏右边K线图
                    var wdt = wc_rb.SelectedItem as Widget;
                    if (wdt != null)
                        wdt.Visibility = visibility;
                }
            }
        }
    }
}
