/*
 * Builds and runs the new-three-board quote page with the same layout and two-bar design as the
 * foreign-exchange page, but it saves the right column width under "BondsMarketWidth" and the
 * collapsed state under "bonds_page_button". make_layouter assigns the layout fields and hooks the
 * splitter. CreateGrids adds two hidden grid tabs registered by board type. A primary bar click
 * selects the same-named third bar panel. A third bar click maps its block to a board and passes
 * the block to that tab's content. RightWidth shows, hides and resizes the right column for the
 * toggle and the first show. It depends on right, so make_layouter has to run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Product.Voyager;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk;
using Weldalio.Sdk.Quotes;

namespace Product.Voyager
{
    public class NewThreeBoardPage : WidgetLayout
    {
        /// <summary>
        /// The getter reads the width of the column that holds right in its parent grid. The setter
        /// always writes to column 2 of that grid.
        /// </summary>
        public GridLength RightWidth
        {
            get
            {
                Grid grid = right.Parent as Grid;
                int column = Grid.GetColumn(right);
                return grid.ColumnDefinitions[column].Width;
            }
            set
            {
                Grid grid = right.Parent as Grid;
                int column = Grid.GetColumn(right);
                // MinWidth drops to 0 only for a zero value, because with the 400 px minimum the
                // column could not collapse. Any other width sets the minimum back to 400.
                if (value.Value == 0)
                {
                    root_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 0;
                }
                else
                {
                    root_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 400;
                }
                grid.ColumnDefinitions[2].Width = value;
                // Only an exact zero-pixel width hides the widgets, so reopening at, say, 613 px
                // makes them visible again.
                var visibility = value == zero_column_length ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
                right_tend_chart.Visibility = visibility;

                // The lower right container may be null or empty, and only a selected item that is
                // a Widget is changed.
                if (wc_rb != null && wc_rb.SelectedItem != null)
                {
                    var wc_selection = wc_rb.SelectedItem as Widget;
                    if (wc_selection != null)
                    {
                        wc_selection.Visibility = visibility;
                    }
                }         
            }
        }

        #region 布局
        RecursiveLayouter root_layouter;
        RecursiveLayouter right;
        RecursiveLayouter left;
        RecursiveLayouter right_top;
        RecursiveLayouter right_bottom;
        WidgetContainer main_tab;
        WidgetContainer wc_rb;
        BlockPrimaryBar primary_Bar;
        BlockThirdBar third_Bar;

        Widget right_tend_chart;
        Widget right_bottom_trend_chart;
        Widget right_candle_chart;

        /// <summary>
        /// Cleared after the first show so the saved collapsed state and saved width are applied
        /// only once.
        /// </summary>
        bool first_visiable = true;//控制最开始的时候，右侧打开
        Label right_button;
        GridLength right_column_length;
        /// <summary>
        /// RightWidth compares against this value to decide whether the right-hand widgets are
        /// hidden.
        /// </summary>
        GridLength zero_column_length = new GridLength(0, GridUnitType.Pixel);
        /// <summary>
        /// Holds the IMPORTANT_INDEX and NEW_THREE_BOARD tabs added by CreateGrids.
        /// </summary>
        Dictionary<board_type, TabItem> boardTabItems = new Dictionary<board_type, TabItem>();
        /// <summary>
        /// Filled by InitThirdBar. The index block maps to IMPORTANT_INDEX and all other blocks to
        /// NEW_THREE_BOARD.
        /// </summary>
        Dictionary<Block, board_type> BlockConvertToBoardTypes = new Dictionary<Block, board_type>();


        /// <summary>
        /// Bonds页面显示和折叠控制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BondsPageVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The first show reads its width from "BondsMarketWidth", the same setting the toggle
            // and the splitter use.
            if ((bool)e.NewValue)
            {

                // On the first show, a column saved as collapsed is set to 0. Otherwise the width
                // is set again from the saved value, with 500 px as the default.
                if (first_visiable)
                {
                    //personal设置折叠过行情按钮，不显示行情需要折叠
                    if (personal_center.instance.GetLayoutValue(QuotationLayoutKeys.SHSZ, "collapsed_button").Contains("bonds_page_button"))
                    {
                        RightWidth = zero_column_length;
                    }

                    else
                    {
                        int right_column_width = 500;
                        var right_width = WeldalioFunctionManager.instance.GetValue("BondsMarketWidth");
                        if (right_width != string.Empty)
                        {
                            right_column_width = Convert.ToInt32(right_width);
                        }
                        right_column_length = new GridLength(right_column_width, GridUnitType.Pixel);
                        RightWidth = right_column_length;
                    }
                    first_visiable = false;
                }

                // These texts record the current path. The first level is recorded only when a
                // primary tab is selected, and the second only when the third bar also has text.
                string primary_text = primary_Bar.getSelectedText();
                string second_text = third_Bar.getSelectedText();

                if (string.IsNullOrEmpty(primary_text))
                {
                    return;
                }
                //理财服务的可视化监控
                Bratenor.Current.SetCurrentPath(2, primary_text);
                //添加埋点
                 BratenorData.set_cur_path(1, primary_text, false); 
                if (string.IsNullOrEmpty(second_text))
                {             
                    return;
                }

                BratenorData.set_cur_path(2, second_text);//小项埋点
            }
        }
        #endregion

        /// <summary>
        /// Adds a hidden tab with a plain text header and registers it under its board type. A
        /// repeated type replaces the earlier dictionary entry.
        /// </summary>
        private TabItem add_tag_and_item(string tag_name, board_type type, object tag_content, double width = 82)
        {
            var item = new TabItem() { Header = tag_name, Content = tag_content, Width = width, Visibility = System.Windows.Visibility.Collapsed };
            main_tab.AddTag(item);
            boardTabItems[type] = item;
            return item;
        }

        /// <summary>
        /// Adds a hidden tab without registering it, so SecondBarRadioChanged cannot reach it
        /// through boardTabItems.
        /// </summary>
        private TabItem add_tag_and_item(string tag_name, object tag_content, double width = 82)
        {
            var item = new TabItem() { Header = tag_name, Content = tag_content, Width = width, Visibility = System.Windows.Visibility.Collapsed };
            main_tab.AddTag(item);
            return item;
        }

        /// <summary>
        /// Both grids are sorted by full code in descending order. Which grid is shown depends on
        /// the block chosen on the third bar.
        /// </summary>
        private void CreateGrids()
        {
            add_tag_and_item("重要指数",board_type.IMPORTANT_INDEX, create_security_grid_by_collection_id(board_type.IMPORTANT_INDEX, QuoteField.full_code, sort_order.descent_order));
            add_tag_and_item("新三板", board_type.NEW_THREE_BOARD, create_security_grid_by_collection_id(board_type.NEW_THREE_BOARD, QuoteField.full_code, sort_order.descent_order));           
        }

        /// <summary>
        /// All eight buttons send BlockBarCommand.Default. Their texts match the third bar panel
        /// names, which PrimaryBarRadioChanged uses to open the panel.
        /// </summary>
        private void InitPrimaryBar()
        {
            primary_Bar.AddButton("Product.NewLayer", "创新层", BlockBarCommand.Default, Blocks.bad);
            primary_Bar.AddButton("Product.BaseLayer", "基础层", BlockBarCommand.Default, Blocks.bad);
            primary_Bar.AddButton("Product.MarketMakingLayer", "做市转让", BlockBarCommand.Default, Blocks.bad);
            primary_Bar.AddButton("Product.AgreementLayer", "协议转让", BlockBarCommand.Default, Blocks.bad);
            primary_Bar.AddButton("Product.PreferredStock", "优先股", BlockBarCommand.Default, Blocks.bad);
            primary_Bar.AddButton("Product.AShareDelisting", "A股退市", BlockBarCommand.Default, Blocks.bad);
            primary_Bar.AddButton("Product.BShareDelisting", "B股退市", BlockBarCommand.Default, Blocks.bad);
            primary_Bar.AddButton("Product.ThreNewBoardIndex", "新三板指数", BlockBarCommand.Default, Blocks.bad);
            primary_Bar.RadioChanged += PrimaryBarRadioChanged;
        }

        /// <summary>
        /// RightButtonClick collapses or reopens the right column and saves the state. Every
        /// command, including that one, then selects the third bar panel named arg.name.
        /// </summary>
        private void PrimaryBarRadioChanged(object sender, BarEventArgs e)
        {
            var arg = e;
            switch (arg.type)
            {
                case BlockBarCommand.RightButtonClick:
                    bool is_collapsed = false;
                    // For example, a column at 613 px collapses to 0 and saves "true". The next
                    // click reopens it at the saved width and saves "false".
                    if (RightWidth.Value > 0)
                    {
                        // The minimum is cleared before the zero width is set, or the 400 px
                        // minimum would keep the column open.
                        root_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 0;
                        RightWidth = zero_column_length;

                        is_collapsed = true;
                    }
                    else
                    {
                        root_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 400;
                        int right_column_width = 500;
                        // The saved width comes only from a splitter drag that ended with a
                        // nonzero width. If none was saved, 500 px is used.
                        var right_width = WeldalioFunctionManager.instance.GetValue("BondsMarketWidth");
                        if (right_width != string.Empty)
                        {
                            right_column_width = Convert.ToInt32(right_width);
                        }
                        GridLength default_length = new GridLength(right_column_width, GridUnitType.Pixel);
                        RightWidth = default_length;
                    }
                    // Saves "true" or "false" under "bonds_page_button". BondsPageVisibleChanged
                    // checks this key on the first show.
                    personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + QuotationLayoutKeys.SHSZ + "/collapsed_button", "bonds_page_button", is_collapsed.ToString().ToLower());
                    break;
                default:
                    break;
            }
            // When the third bar is collapsed, it records no path of its own, so the primary
            // choice is recorded here.
            if (third_Bar.Visibility == System.Windows.Visibility.Collapsed)
            {
                BratenorData.set_cur_path(1, arg.name, true);                
            }

            third_Bar.SelecteTab(arg.name);
        }

        /// <summary>
        /// Each panel holds one button that sends BlockChanged with its own block, and each block
        /// is mapped to the board tab that shows it.
        /// </summary>
        private void InitThirdBar()
        {
            var tmp_panel = third_Bar.CreateTabPanel("创新层");
            third_Bar.AddButtonMapping(tmp_panel, "Product.NewLayer", "创新层", BlockBarCommand.BlockChanged, Blocks.ChuangRentetia_three);
            BlockConvertToBoardTypes[Blocks.ChuangRentetia_three] = board_type.NEW_THREE_BOARD;

            tmp_panel = third_Bar.CreateTabPanel("基础层");
            third_Bar.AddButtonMapping(tmp_panel, "Product.BaseLayer", "基础层", BlockBarCommand.BlockChanged, Blocks.JiChu_three);
            BlockConvertToBoardTypes[Blocks.JiChu_three] = board_type.NEW_THREE_BOARD;

            tmp_panel = third_Bar.CreateTabPanel("做市转让");
            third_Bar.AddButtonMapping(tmp_panel, "Product.MarketMakingLayer", "做市转让", BlockBarCommand.BlockChanged, Blocks.ZhuoShiZhuanRang_three);
            BlockConvertToBoardTypes[Blocks.ZhuoShiZhuanRang_three] = board_type.NEW_THREE_BOARD;

            tmp_panel = third_Bar.CreateTabPanel("协议转让");
            third_Bar.AddButtonMapping(tmp_panel, "Product.AgreementLayer", "协议转让", BlockBarCommand.BlockChanged, Blocks.XieYiZhuangRang_three);
            BlockConvertToBoardTypes[Blocks.XieYiZhuangRang_three] = board_type.NEW_THREE_BOARD;

            tmp_panel = third_Bar.CreateTabPanel("优先股");
            third_Bar.AddButtonMapping(tmp_panel, "Product.PreferredStock", "优先股", BlockBarCommand.BlockChanged, Blocks.YouXianGu_three);
            BlockConvertToBoardTypes[Blocks.YouXianGu_three] = board_type.NEW_THREE_BOARD;

            tmp_panel = third_Bar.CreateTabPanel("A股退市");
            third_Bar.AddButtonMapping(tmp_panel, "Product.AShareDelisting", "A股退市", BlockBarCommand.BlockChanged, Blocks.AQuit_three);
            BlockConvertToBoardTypes[Blocks.AQuit_three] = board_type.NEW_THREE_BOARD;

            tmp_panel = third_Bar.CreateTabPanel("B股退市");
            third_Bar.AddButtonMapping(tmp_panel, "Product.BShareDelisting", "B股退市", BlockBarCommand.BlockChanged, Blocks.BQuit_three);
            BlockConvertToBoardTypes[Blocks.BQuit_three] = board_type.NEW_THREE_BOARD;

            tmp_panel = third_Bar.CreateTabPanel("新三板指数");
            third_Bar.AddButtonMapping(tmp_panel, "Product.ThreNewBoardIndex", "新三板指数", BlockBarCommand.BlockChanged, Blocks.new_three_board_index);
            // The index block is the only one shown in the IMPORTANT_INDEX grid. The other seven
            // share the NEW_THREE_BOARD grid.
            BlockConvertToBoardTypes[Blocks.new_three_board_index] = board_type.IMPORTANT_INDEX;

            third_Bar.RadioChanged += SecondBarRadioChanged;
            // The headers are hidden because panels change only through the primary bar.
            third_Bar.tab.HideHeader();
        }

        /// <summary>
        /// Reacts only to BlockChanged. It selects the tab for the block's board and sets the block
        /// on that tab's content.
        /// </summary>
        private void SecondBarRadioChanged(object sender, BarEventArgs e)
        {
            var arg = e;
            if (arg.type == BlockBarCommand.BlockChanged)
            {
                // A mapped block, such as JiChu_three, resolves to NEW_THREE_BOARD, and that tab's
                // grid is switched to show the block.
                if (BlockConvertToBoardTypes.ContainsKey(arg.block))
                {
                    board_type type = BlockConvertToBoardTypes[arg.block];
                    TabItem tab_item = boardTabItems[type];
                    tab_item.IsSelected = true;
                    (tab_item.Content as IBlockSettable).block = arg.block;
                }
                else
                {
                    // Blocks without a mapping go to the tab registered under
                    // board_type.PLATE_INDEX.
                    TabItem tab_item = boardTabItems[board_type.PLATE_INDEX];
                    tab_item.IsSelected = true;
                    (tab_item.Content as IBlockSettable).block = arg.block;
                }
            }
        }

        #region 方法

        /// <summary>
        /// Assigns left, right, right_top and right_bottom, which RightWidth and the visibility
        /// handler read. It returns the root layouter with the splitter events attached.
        /// </summary>
        private RecursiveLayouter make_layouter()
        {
            var layout = new RecursiveLayouter() { is_self_can_edit = true };

            // Despite its name, this value sizes the second (right) child. It is 500 px unless a
            // width was saved under "BondsMarketWidth".
            int left_column_width = 500;
            var right_width = WeldalioFunctionManager.instance.GetValue("BondsMarketWidth");
            if (right_width != string.Empty)
            {
                left_column_width = Convert.ToInt32(right_width);
            }
            // The first child fills the remaining space, and the second keeps a fixed pixel width.
            var left_and_right = layout.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), new GridLength(left_column_width, GridUnitType.Pixel));
            left = left_and_right[0];
            right = left_and_right[1];
            var t_and_b = right.DivideToChildsAverage();
            right_top = t_and_b[0];
            right_bottom = t_and_b[1];

            // Keeps a dragged or stored width between 400 and 800 px, so a stored 1000 renders as
            // 800.
            layout.ActualGrid.ColumnDefinitions[2].MinWidth = 400;
            layout.ActualGrid.ColumnDefinitions[2].MaxWidth = 800;
            // Chart size handling is turned off during the drag and back on at mouse-up, so the
            // charts react once the drag ends.
            layout.splitter.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                (right_tend_chart as IChartGroupConfigurable).is_sizechanged_request = false;
                (right_bottom_trend_chart as IChartGroupConfigurable).is_sizechanged_request = false;
                (right_candle_chart as IChartGroupConfigurable).is_sizechanged_request = false;
            };
            layout.splitter.PreviewMouseLeftButtonUp += (sender, e) =>
            {
                (right_tend_chart as IChartGroupConfigurable).is_sizechanged_request = true;
                (right_bottom_trend_chart as IChartGroupConfigurable).is_sizechanged_request = true;
                (right_candle_chart as IChartGroupConfigurable).is_sizechanged_request = true;
                // A zero width is never saved, so reopening never restores a collapsed size.
                // Widths are stored rounded to whole pixels (612.6 becomes "613") so
                // Convert.ToInt32 can parse them.
                if (layout.ActualGrid.ColumnDefinitions[2].ActualWidth != 0)
                {
                    WeldalioFunctionManager.instance.SetValue("BondsMarketWidth", layout.ActualGrid.ColumnDefinitions[2].ActualWidth.ToString("F0"));
                }
            };

            return layout;
        }
        #endregion
    }
}
