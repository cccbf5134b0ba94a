/*
 * Builds and runs the foreign-exchange quote page: a two-column layout whose right column holds
 * charts, a tab container of quote grids, and two linked button bars that choose which grid and
 * block are shown. make_layouter splits the grid and saves the right column width under
 * "GlobalMarketWidth" after each splitter drag. A primary bar click opens the matching third bar
 * panel. A third bar click then selects a tab and either pushes its block into that tab's grids or
 * sends a market-list request for cross or reverse rates. RightWidth is the one place that widens,
 * collapses, shows or hides the right column. It reads right, so make_layouter must run before any
 * width is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using Weldalio.Sdk;
using Weldalio.Sdk.Quotes;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Product.Voyager;

namespace Product.Voyager
{
    partial class ForeignExchangePage : WidgetLayout
    {
        private RecursiveLayouter root_layouter;
        private RecursiveLayouter right;
        private RecursiveLayouter left;
        private RecursiveLayouter right_top;
        private RecursiveLayouter right_bottom;
        private WidgetContainer main_tab;
        private WidgetContainer wc_rb;
        private BlockPrimaryBar primary_Bar;
        private BlockThirdBar third_Bar;

        private Widget right_tend_chart;
        private Widget right_bottom_trend_chart;
        private Widget right_candle_chart;

        /// <summary>
        /// Starts true and is cleared on the first show, so the saved collapsed state is applied
        /// only once per page instance.
        /// </summary>
        private bool first_visiable = true;//控制最开始的时候，右侧打开
        private Label right_button;
        private GridLength right_column_length;
        /// <summary>
        /// A zero-pixel width. RightWidth compares against this exact value to decide whether to
        /// hide the right-hand widgets.
        /// </summary>
        private GridLength zero_column_length = new GridLength(0, GridUnitType.Pixel);
        /// <summary>
        /// Holds the cross-rate tab. That tab is not in boardTabItems, so the cross and reverse
        /// commands reach it only through this field.
        /// </summary>
        private TabItem JCHL;
        /// <summary>
        /// Maps a board type to its tab. Only tabs added through the board_type overload of
        /// add_tag_and_item are entered here.
        /// </summary>
        private Dictionary<board_type, TabItem> boardTabItems = new Dictionary<board_type, TabItem>();
        /// <summary>
        /// Maps a third bar block to the board whose tab shows it. Blocks missing here go to the
        /// tab registered under board_type.NULL.
        /// </summary>
        private Dictionary<Block, board_type> BlockConvertToBoardTypes = new Dictionary<Block, board_type>();

        /// <summary>
        /// Returns the root layouter and, as a side effect, assigns left, right, right_top and
        /// right_bottom. RightWidth and the toggle depend on those fields.
        /// </summary>
        private RecursiveLayouter make_layouter()
        {
            var layout = new RecursiveLayouter() { is_self_can_edit = true };

            // This value sizes the second (right) child. It defaults to 500 px unless a width was
            // saved, for example "620" gives a 620 px column.
            int left_column_width = 500;
            var right_width = WeldalioFunctionManager.instance.GetValue("GlobalMarketWidth");
            if (right_width != string.Empty)
            {
                left_column_width = Convert.ToInt32(right_width);
            }
            // The first child takes all remaining space (star), and the second keeps a fixed pixel
            // width.
            var left_and_right = layout.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), new GridLength(left_column_width, GridUnitType.Pixel));
            left = left_and_right[0];
            right = left_and_right[1];
            var t_and_b = right.DivideToChildsAverage();
            right_top = t_and_b[0];
            right_bottom = t_and_b[1];

            // Limits the right column to between 400 and 800 px, so a stored width of 1000 still
            // renders at 800.
            layout.ActualGrid.ColumnDefinitions[2].MinWidth = 400;
            layout.ActualGrid.ColumnDefinitions[2].MaxWidth = 800;
            // Stops the three charts from reacting to size changes while the splitter is being
            // dragged.
            layout.splitter.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                (right_tend_chart as IChartGroupConfigurable).is_sizechanged_request = false;
                (right_bottom_trend_chart as IChartGroupConfigurable).is_sizechanged_request = false;
                (right_candle_chart as IChartGroupConfigurable).is_sizechanged_request = false;
            };
            // Turns size handling back on when the drag ends and saves the new width. For example,
            // 612.6 px is written as "613" because of the F0 format, and Convert.ToInt32 later
            // reads it back.
            layout.splitter.PreviewMouseLeftButtonUp += (sender, e) =>
            {
                (right_tend_chart as IChartGroupConfigurable).is_sizechanged_request = true;
                (right_bottom_trend_chart as IChartGroupConfigurable).is_sizechanged_request = true;
                (right_candle_chart as IChartGroupConfigurable).is_sizechanged_request = true;
                // A zero width is not saved, so a later restore from the collapsed state never
                // reopens the column at 0.
                if (layout.ActualGrid.ColumnDefinitions[2].ActualWidth != 0)
                {
                    WeldalioFunctionManager.instance.SetValue("GlobalMarketWidth", layout.ActualGrid.ColumnDefinitions[2].ActualWidth.ToString("F0"));
                }
            };

            return layout;
        }


        /// <summary>
        /// Creates the tabs hidden (see add_tag_and_item). The foreign-exchange grid is registered
        /// by board type, and the cross-rate grid only in JCHL.
        /// </summary>
        private void CreateGrids()
        {
            add_tag_and_item("Product.ForeignExchange", board_type.FOREIGN_EXCHANGE, create_security_grid_by_collection_id(board_type.FOREIGN_EXCHANGE, QuoteField.full_code, sort_order.descent_order));
            JCHL = add_tag_and_item("Product.CrossRate", create_security_grid_by_market(Markets.CrossForeignExchange));
        }

        /// <summary>
        /// Each button text here matches a third bar panel name created in InitThirdBar.
        /// </summary>
        private void InitPrimaryBar()
        {
            primary_Bar.AddButton("Product.BaseExchangeRate", "基本汇率", BlockBarCommand.Default, Blocks.bad);
            primary_Bar.AddButton("Product.CrossRate", "交叉汇率", BlockBarCommand.JCHL, Blocks.bad);
            primary_Bar.AddButton("Product.ReverseRate", "反向汇率", BlockBarCommand.FXHL, Blocks.bad);

            primary_Bar.RadioChanged += PrimaryBarRadioChanged;
        }

        /// <summary>
        /// Handles every primary bar click. Only RightButtonClick does extra work (toggling the
        /// right column), and every command then ends by selecting the third bar panel named
        /// arg.name.
        /// </summary>
        private void PrimaryBarRadioChanged(object sender, BarEventArgs e)
        {
            var arg = e;
            switch (arg.type)
            {
                case BlockBarCommand.RightButtonClick:
                    bool is_collapsed = false;
                    // A right column wider than 0 is collapsed, and a collapsed one is reopened.
                    if (RightWidth.Value > 0)
                    {
                        // MinWidth is dropped first because a 400 px minimum would keep the column
                        // from shrinking to zero.
                        root_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 0;
                        RightWidth = zero_column_length;

                        is_collapsed = true;
                    }
                    else
                    {
                        root_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 400;
                        int right_column_width = 500;
                        // Reopens at the last width the splitter saved, or at 500 px if none was
                        // saved.
                        var right_width = WeldalioFunctionManager.instance.GetValue("GlobalMarketWidth");
                        if (right_width != string.Empty)
                        {
                            right_column_width = Convert.ToInt32(right_width);
                        }
                        GridLength default_length = new GridLength(right_column_width, GridUnitType.Pixel);
                        right.Visibility = System.Windows.Visibility.Visible;
                        RightWidth = default_length;
                    }
                    // Saves "true" or "false" under "global_market_page_button".
                    // WidgetVisibleChanged reads this key on the first show.
                    personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + QuotationLayoutKeys.SHSZ + "/collapsed_button", "global_market_page_button", is_collapsed.ToString().ToLower());
                    break;
                default:
                    break;
            }
            // When the third bar is collapsed, its own click does not record the path, so the
            // primary selection is recorded here instead.
            if (third_Bar.Visibility == System.Windows.Visibility.Collapsed)
            {
                BratenorData.set_cur_path(1, arg.name, true);                
            }

            third_Bar.SelecteTab(arg.name);
        }

        /// <summary>
        /// Creates one panel per primary button, using the same texts so
        /// third_Bar.SelecteTab(arg.name) can find them. Only the basic rate panel sends
        /// BlockChanged. The cross and reverse panels send JCHL and FXHL.
        /// </summary>
        private void InitThirdBar()
        {
            var tmp_panel = third_Bar.CreateTabPanel("基本汇率");
            third_Bar.AddButtonMapping(tmp_panel, "Product.BaseExchangeRate", "基本汇率", BlockBarCommand.BlockChanged, Blocks.basic_foregin_exchange);
            BlockConvertToBoardTypes[Blocks.basic_foregin_exchange] = board_type.FOREIGN_EXCHANGE;

            tmp_panel = third_Bar.CreateTabPanel("交叉汇率");
            third_Bar.AddButtonMapping(tmp_panel, "Product.CrossRate", "交叉汇率", BlockBarCommand.JCHL, Blocks.bad);

            tmp_panel = third_Bar.CreateTabPanel("反向汇率");
            third_Bar.AddButtonMapping(tmp_panel, "Product.ReverseRate", "反向汇率", BlockBarCommand.FXHL, Blocks.bad);

            third_Bar.RadioChanged += ThirdBarBarRadioChanged;
            // The panel headers are hidden because panels are switched only through the primary
            // bar.
            third_Bar.tab.HideHeader();
        }

        /// <summary>
        /// Cross (JCHL) and reverse (FXHL) rates share one tab and differ only in the market
        /// requested. BlockChanged selects the tab for the block's board and passes the block to
        /// it.
        /// </summary>
        private void ThirdBarBarRadioChanged(object sender, BarEventArgs e)
        {
            var arg = e;
            if (arg.type == BlockBarCommand.JCHL || arg.type == BlockBarCommand.FXHL)
            {
                JCHL.IsSelected = true;
                Market market = Markets.CrossForeignExchange;
                if (arg.type == BlockBarCommand.FXHL)
                {
                    market = Markets.ReverseForeignExchange;
                }

                // Sorts the list by full code in descending order. The two 0 arguments are passed
                // as they stand.
                var args = sort_args.make_sort_args<Field>(0, 0, sort_order.descent_order, QuoteField.full_code);

                MarketListRequestArgs request = new MarketListRequestArgs(market, args, market_list_func_type.normal);

                // The reply goes to OnRateListReplied through DoneUI, so each click sends a new
                // request.
                DataService.Current.Provider.SendRequest(request).DoneUI(OnRateListReplied);
            }
            else if (arg.type == BlockBarCommand.BlockChanged)
            {
                // Only basic_foregin_exchange is mapped in this class, so it resolves to the
                // FOREIGN_EXCHANGE tab.
                if (BlockConvertToBoardTypes.ContainsKey(arg.block))
                {
                    board_type board_type = BlockConvertToBoardTypes[arg.block];
                    TabItem tab_item = boardTabItems[board_type];
                    tab_item.IsSelected = true;
                    // Every IBlockSettable in the tab's logical tree receives the block, not only
                    // the tab's direct content.
                    var elements = tab_item.find_logic_children<IBlockSettable>();
                    foreach (var element in elements)
                    {
                        element.block = arg.block;
                    }
                }
                else
                {
                    // Blocks that are not mapped go to the tab registered under board_type.NULL.
                    TabItem tab_item = boardTabItems[board_type.NULL];
                    tab_item.IsSelected = true;
                    var elements = tab_item.find_logic_children<IBlockSettable>();
                    foreach (var element in elements)
                    {
                        element.block = arg.block;
                    }
                }
            }

        }

        /// <summary>
        /// Subscribes to the widget's visibility. Each time it turns visible, a fresh list for the
        /// market is requested, and the reply is ignored.
        /// </summary>
        private void ResquestSecurityByMarket(Market market, Widget widge)
        {
            widge.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    var args = sort_args.make_sort_args<Field>(0, 0, sort_order.descent_order, QuoteField.full_code);

                    MarketListRequestArgs request = new MarketListRequestArgs(market, args, market_list_func_type.normal);
                    DataService.Current.Provider.SendRequest(request).DoneUI((sender2, e2) =>
                    {

                    });
                }
            };
        }

        /// <summary>
        /// Adds a hidden tab with a localized header and registers it by board type. A repeated
        /// type replaces the earlier entry in boardTabItems, but both tabs stay in main_tab.
        /// </summary>
        private TabItem add_tag_and_item(string tag_name_key, board_type type, object tag_content, double width = 82)
        {
            var item = new TabItem() { Content = tag_content, Width = width, Visibility = System.Windows.Visibility.Collapsed };
            item.set_header_text(tag_name_key);
            main_tab.AddTag(item);
            boardTabItems[type] = item;
            return item;
        }

        /// <summary>
        /// Same as the overload above but does not register the tab, so the caller keeps the
        /// returned TabItem.
        /// </summary>
        private TabItem add_tag_and_item(string tag_name_key, object tag_content, double width = 82)
        {
            var item = new TabItem() { Content = tag_content, Width = width, Visibility = System.Windows.Visibility.Collapsed };
            item.set_header_text(tag_name_key);
            main_tab.AddTag(item);
            return item;
        }

        /// <summary>
        /// The getter reads the width of whichever grid column holds right. The setter always
        /// writes to column 2.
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
                // Keeps MinWidth in step with the value so that 0 can take effect. Any nonzero
                // width restores the 400 px minimum.
                if (value.Value == 0)
                {
                    root_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 0;
                }
                else
                {
                    root_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 400;
                }
                grid.ColumnDefinitions[2].Width = value;

                // The widgets are hidden only for exactly 0 pixels. A nonzero width shows them
                // again.
                var visibility = value == zero_column_length ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
                
                right_tend_chart.Visibility = visibility;
          
                // The lower right container may be null or have no selection, and only a selected
                // Widget is updated.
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

        /// <summary>
        /// Handles a routed command from the window that navigates to a sub-page. Requests for
        /// other pages are ignored, and the primary tab is selected before the third bar panel.
        /// </summary>
        private void ReceiveCallFromWindow(object sender, ExecutedRoutedEventArgs e)
        {
            var args = e.Parameter as sub_page_path_args;
            if (PageNames.GlobalMarketPage != args.target_type)
            {
                return;
            }

            primary_Bar.SelecteTab(args.primary_key);                                 
            third_Bar.SelecteTab(args.primary_key, args.secondary_key);
        }

        /// <summary>
        /// On each show, the page first applies the saved collapsed state once, then records the
        /// selected primary and third bar texts as the current path.
        /// </summary>
        private void WidgetVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {

                // The saved value is read by checking whether the layout value contains
                // "global_market_page_button". A non-collapsed page keeps the width make_layouter
                // gave it.
                if (first_visiable)
                {
                    //personal设置折叠过行情按钮，不显示行情需要折叠
                    if (personal_center.instance.GetLayoutValue(QuotationLayoutKeys.SHSZ, "collapsed_button").Contains("global_market_page_button"))
                    {
                        RightWidth = zero_column_length;
                    }
                    first_visiable = false;
                }
                string primary_text = primary_Bar.getSelectedText();
                string second_text = third_Bar.getSelectedText();

                // Nothing is recorded until a primary tab is selected, and the third level is
                // recorded only when it has text.
                if (string.IsNullOrEmpty(primary_text))
                {
                    return;
                }
                //理财服务的可视化监控
                Bratenor.Current.SetCurrentPath(2, primary_text);
                //添加埋点
                BratenorData.set_cur_path(1, primary_text, false); ;
                if (string.IsNullOrEmpty(second_text))
                {
                    return;
                }

                BratenorData.set_cur_path(2, second_text);//小项埋点
            }
        }
    }
}
