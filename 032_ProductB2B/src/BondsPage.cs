/*
 * Builds a tabbed bond quote page where each tab shows a security grid on the left and, on the
 * right, a trend chart above a daily candle chart. Most tabs fix the grid to one bond block. The
 * Shang and Shen tabs put a BlockThirdBar above the grid, and that bar's radio changes reach
 * SecondBarRadioChanged, which pushes the chosen block into every block-settable control inside
 * the bar's target tab. Dragging the right-hand splitter suspends size-change requests on both
 * charts until the mouse is released, then stores the right column width through
 * WeldalioFunctionManager.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;

namespace Product.B2B
{
    public class BondsPage : UserControl
    {
        private bool first_visiable = true;
        private Label right_button = WeldalioIcon.MakeBoolStatusLabel("DrawingGroup.RightPanel",
                      "DrawingGroup.LeftPanel");

        /// <summary>
        /// Starting pixel width of the right chart column in the three-argument make_layouter. It
        /// equals the 500 px minimum set there, so that column starts at its narrowest.
        /// </summary>
        private GridLength right_column_length = new GridLength(500, GridUnitType.Pixel);

        /// <summary>
        /// Tab host for every bond tab; InitLayout adds the tabs and the constructor makes it the
        /// page content.
        /// </summary>
        private WidgetContainer main_tab = new WidgetContainer()
        {
            HeaderDefualtVisibility = Visibility.Visible
        };
        private WidgetContainer wc_rb = new WidgetContainer();

        public BondsPage()
        {
            // All tabs are added to main_tab here, before main_tab becomes the page content.
            InitLayout();
            this.Content = main_tab;

        }

        /// <summary>
        /// Puts the bar at the top. Because LastChildFill is true, the second element takes the
        /// remaining space whatever its Dock value.
        /// </summary>
        private DockPanel MakePanle(BlockThirdBar bar, UIElement ment)
        {
            DockPanel dockPanel = new DockPanel()
            {
                LastChildFill = true,
                Margin = new Thickness(0, 0, 0, 0),
            };
            dockPanel.AddChild(bar, System.Windows.Controls.Dock.Top);
            dockPanel.AddChild(ment, System.Windows.Controls.Dock.Top);
            return dockPanel;
        }
        private void InitLayout()
        {
            // Every grid on this page is built the same way, over a board type with full_code as
            // the default sort field. What differs per tab is the block or the filter function set
            // right after.
            var guoz = create_security_grid_by_collection_id(board_type.united_BondTradingUnited_Nation, QuoteFields.full_code, SortOrder.qsLT);
            (guoz as IBlockSettable).block = Blocks.guo_bonds;
            main_tab.add_tag_and_item("Product.NationalBonds", new ModuleGroupContentControl(make_layouter(guoz, MakeTrendChart(), MakeCandleChart())));

            var tabBar = new BlockThirdBar();
            tabBar.RadioChanged += new BlockThirdBar.BarEventHandler(SecondBarRadioChanged);
            tabBar.AddButtonMapping("Product.BigPublicOffering", BlockBarCommand.block, Blocks.shangzheng_bonds, false);
            tabBar.AddButtonMapping("Product.SmallPublicOffering", BlockBarCommand.block, Blocks.xiaogongmu_bonds, false);
            // Setting weldalio_func on the next line replaces the BondsBoardSorter that
            // create_security_grid_by_collection_id installs, so this grid uses the Shang filter
            // instead.
            var sh = create_security_grid_by_collection_id(board_type.united_MatchNegotiated_SublimationQuotedMeters_For_Bond, QuoteFields.full_code, SortOrder.qsLT);
            (sh as IFunctionSettable).weldalio_func = weldalio_function.NationalBondsShangFilter;
            // TargetTabItem keeps the tab item that add_tag_and_item returns.
            // SecondBarRadioChanged searches only inside it, and while it is null the handler
            // returns without changes. It is assigned before the initial tag is selected on the
            // next line.
            tabBar.TargetTabItem = main_tab.add_tag_and_item("Product.ShangBonds", new ModuleGroupContentControl(make_layouter(MakePanle(tabBar,sh), MakeTrendChart(), MakeCandleChart())));
            tabBar.SetTargetWeldalioThirdTag("Product.BigPublicOffering");

            // Reusing the variable leaves the first bar in place, since its tab's panel still
            // holds it and its handler stays attached. This bar has a third mapping, for the
            // institutional small public offering block.
            tabBar = new BlockThirdBar();
            tabBar.RadioChanged += new BlockThirdBar.BarEventHandler(SecondBarRadioChanged);
            tabBar.AddButtonMapping("Product.BigPublicOffering", BlockBarCommand.block, Blocks.shenzhen_bonds, false);
            tabBar.AddButtonMapping("Product.SmallPublicOffering", BlockBarCommand.block, Blocks.xiaogongmu_bonds, false);
            tabBar.AddButtonMapping("Product.JigouSmallPublicOffering", BlockBarCommand.block, Blocks.jigouxiaogongmu_bonds, false);
            // Same board type as the Shang grid; only the filter function set next tells the two
            // apart.
            var sh2 = create_security_grid_by_collection_id(board_type.united_MatchNegotiated_SublimationQuotedMeters_For_Bond, QuoteFields.full_code, SortOrder.qsLT);
            (sh2 as IFunctionSettable).weldalio_func = weldalio_function.NationalBondsShenFilter;
            tabBar.TargetTabItem = main_tab.add_tag_and_item("Product.ShenBonds", new ModuleGroupContentControl(make_layouter(MakePanle(tabBar,sh2), MakeTrendChart(), MakeCandleChart())));
            tabBar.SetTargetWeldalioThirdTag("Product.BigPublicOffering");

            // This and the following tabs have no bar, so each grid keeps the block set right
            // after it is created.
            var huigou = create_security_grid_by_collection_id(board_type.united_BondTradingUnited_Nation, QuoteFields.full_code, SortOrder.qsLT);
            (huigou as IBlockSettable).block = Blocks.huigou_bonds;
            main_tab.add_tag_and_item("Product.BuyBack", new ModuleGroupContentControl(make_layouter(huigou, MakeTrendChart(), MakeCandleChart())));

            var zhaiquan = create_security_grid_by_collection_id(board_type.united_BondTradingUnited_Nation, QuoteFields.full_code, SortOrder.qsLT);
            (zhaiquan as IBlockSettable).block = Blocks.tie_bonds;
            main_tab.add_tag_and_item("Product.DebtBonds", new ModuleGroupContentControl(make_layouter(zhaiquan, MakeTrendChart(), MakeCandleChart())));

            var difang = create_security_grid_by_collection_id(board_type.united_BondTradingUnited_Nation, QuoteFields.full_code, SortOrder.qsLT);
            (difang as IBlockSettable).block = Blocks.difang_bonds;
            main_tab.add_tag_and_item("Product.Municipals", new ModuleGroupContentControl(make_layouter(difang, MakeTrendChart(), MakeCandleChart())));

            var qiye = create_security_grid_by_collection_id(board_type.united_BondTradingUnited_Nation, QuoteFields.full_code, SortOrder.qsLT);
            (qiye as IBlockSettable).block = Blocks.qiye_bonds;
            main_tab.add_tag_and_item("Product.EnterpriseBond", new ModuleGroupContentControl(make_layouter(qiye, MakeTrendChart(), MakeCandleChart())));

            var kezhuan = create_security_grid_by_collection_id(board_type.united_BondTradingUnited_Nation, QuoteFields.full_code, SortOrder.qsLT);
            (kezhuan as IBlockSettable).block = Blocks.kezhuan_bonds;
            main_tab.add_tag_and_item("Product.Convertible", new ModuleGroupContentControl(make_layouter(kezhuan, MakeTrendChart(), MakeCandleChart())));

        }

        /// <summary>
        /// Splits the layout into a star-sized left column for the grid and a fixed-width right
        /// column, then halves the right side into top and bottom cells for the two charts.
        /// </summary>
        private RecursiveLayouter make_layouter(UIElement wid, Widget chart1, Widget chart2)
        {

            var chart1_wc = new WidgetContainer();
            chart1_wc.HideHeader(false);
            chart1_wc.SetSingleWidget(chart1, "", "", Visibility.Visible);

            var chart2_wc = new WidgetContainer();
            chart2_wc.HideHeader(false);
            chart2_wc.SetSingleWidget(chart2, "", "", Visibility.Visible);

            var layout = new RecursiveLayouter();
            var split_list = layout.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), right_column_length);
            var left = split_list[0];
            var right = split_list[1];

            var split_list2 = right.DivideToChildsAverage(Dock.Top);
            var top = split_list2[0];
            var bottom = split_list2[1];
            //右侧表格的拖动条
            layout.ActualGrid.ColumnDefinitions[2].MinWidth = 500;

            // While the splitter is dragged, both charts stop acting on size changes, and the
            // release handler below turns this back on. If either chart does not implement
            // IChartGroupConfigurable, the as-cast yields null and the assignment throws.
            right.Splitter.PreviewMouseLeftButtonDown += delegate (object sender, System.Windows.Input.MouseButtonEventArgs e)
            {
                (chart1 as IChartGroupConfigurable).is_sizechanged_request = false;
                (chart2 as IChartGroupConfigurable).is_sizechanged_request = false;
            };
            // On release, size-change requests resume and the column width is saved under
            // ChinaMarketWidth with no decimals, e.g. 612.4 is stored as "612". A zero width is
            // not saved. This overload does not read the saved value back; its right column starts
            // from right_column_length.
            right.Splitter.PreviewMouseLeftButtonUp += delegate (object sender, System.Windows.Input.MouseButtonEventArgs e)
            {
                //监听  鼠标弹起  程序设置的宽度
                (chart1 as IChartGroupConfigurable).is_sizechanged_request = true;
                (chart2 as IChartGroupConfigurable).is_sizechanged_request = true;
                //保存我们设置的宽度
                if (layout.ActualGrid.ColumnDefinitions[2].ActualWidth != 0)
                {
                    WeldalioFunctionManager.instance.SetValue("ChinaMarketWidth", layout.ActualGrid.ColumnDefinitions[2].ActualWidth.ToString("F0"), true);
                }

            };

            // The left cell gets the grid, the top cell the trend chart and the bottom cell the
            // candle chart.
            left.SetContent(wid);
            top.SetContent(chart1_wc);
            bottom.SetContent(chart2_wc);
            return layout;
        }

        /// <summary>
        /// Creates a ChartGroup widget for the trend family with trend-with-moving-average and
        /// volume packs and four grid or axes divisions. It enables the crosshair and double-click
        /// and hides the tag and the info-mine bar.
        /// </summary>
        private Widget MakeTrendChart()
        {
            var w = ModuleHost.CreateWidget(WidgetKeys.ChartGroup);
            (w as IChartFamilySettable).family = chart_family.trend;
            (w as i_indictorKeys_settable).indicatorKeys = new HashSet<string>() {
                       indictorskeys.TrendAndMaPack,
                       indictorskeys.VolumePack };
            (w as IChartGroupConfigurable).set_grid_or_axes_cout = 4;
            (w as IChartGroupConfigurable).show_tag = false;
            (w as IChartGroupConfigurable).menu_is_show_info_mine_bar = false;
            (w as IChartGroupConfigurable).is_have_cross_line = true;
            (w as IChartGroupConfigurable).IsEnableDoubleClick = true;
            w.CastGroup = WidgetGroups.InLayout;
            return w;
        }

        /// <summary>
        /// Built like MakeTrendChart but for the daily family, with candle, candle volume and
        /// candle moving-average packs. It also hides the deputy bar and leaves the grid or axes
        /// count unset.
        /// </summary>
        private Widget MakeCandleChart()
        {
            var w = ModuleHost.CreateWidget(WidgetKeys.ChartGroup);
            (w as IChartFamilySettable).family = chart_family.daily;
            (w as i_indictorKeys_settable).indicatorKeys = new HashSet<string>() {
                       indictorskeys.CandlePack,
                       indictorskeys.candle_volume_pack,
                       indictorskeys.CandleMaPack };

            (w as IChartGroupConfigurable).show_tag = false;
            (w as IChartGroupConfigurable).menu_is_show_info_mine_bar = false;
            (w as IChartGroupConfigurable).is_have_cross_line = true;
            (w as IChartGroupConfigurable).is_show_deputy_bar = false;
            (w as IChartGroupConfigurable).IsEnableDoubleClick = true;
            w.CastGroup = WidgetGroups.InLayout;
            return w;
        }
        /// <summary>
        /// Handles RadioChanged from either BlockThirdBar. For example, choosing
        /// Product.SmallPublicOffering on the Shang bar sends a block command carrying
        /// xiaogongmu_bonds, and every IBlockSettable logical child of that tab, including the
        /// Shang grid, gets that block. Events of any other command type leave bs as Blocks.bad, so
        /// nothing changes.
        /// </summary>
        private void SecondBarRadioChanged(object sender, BarEventArgs e)
        {
            var arg = e;
            // The sender must be a BlockThirdBar; any other sender makes the as-cast null and this
            // line throws.
            var tab = (sender as BlockThirdBar).TargetTabItem;
            if (tab == null)
            {
                return;
            }
            // The search covers the whole tab, not just the bar's grid, so every block-settable
            // control in that tab follows the bar.
            var bsbs = Helpers.find_logic_children<IBlockSettable>(tab);
            var bs = Blocks.bad;
            if (arg.type == BlockBarCommand.block)
            {
                bs = arg.block;
            }
            foreach (var c in bsbs)
            {
                if (!bs.IsBad)
                {
                    c.block = bs;
                }
            }
        }
        /// <summary>
        /// Builds the same split as the three-argument overload, but sets up the trend and candle
        /// charts inline and stacks the bar above the widget on the left. It restores the right
        /// column width from BondsMarketWidth and hooks the layout's own splitter rather than the
        /// right cell's.
        /// </summary>
        private RecursiveLayouter make_layouter(Widget wid, BlockThirdBar bar)
        {
            var tend_chart = ModuleHost.CreateWidget(WidgetKeys.ChartGroup);
            (tend_chart as IChartFamilySettable).family = chart_family.trend;
            (tend_chart as i_indictorKeys_settable).indicatorKeys = new HashSet<string>() {
                       indictorskeys.TrendAndMaPack,
                       indictorskeys.VolumePack };
            (tend_chart as IChartGroupConfigurable).set_grid_or_axes_cout = 4;
            (tend_chart as IChartGroupConfigurable).show_tag = false;
            (tend_chart as IChartGroupConfigurable).menu_is_show_info_mine_bar = false;
            (tend_chart as IChartGroupConfigurable).is_have_cross_line = true;
            (tend_chart as IChartGroupConfigurable).IsEnableDoubleClick = true;

            tend_chart.CastGroup = WidgetGroups.InLayout;

            var chart1_wc = new WidgetContainer();
            chart1_wc.HideHeader(false);
            chart1_wc.SetSingleWidget(tend_chart, "", "", Visibility.Visible);

            var candle_chart = ModuleHost.CreateWidget(WidgetKeys.ChartGroup);
            (candle_chart as IChartFamilySettable).family = chart_family.daily;
            (candle_chart as i_indictorKeys_settable).indicatorKeys = new HashSet<string>() {
                       indictorskeys.CandlePack,
                       indictorskeys.candle_volume_pack,
                       indictorskeys.CandleMaPack };

            (candle_chart as IChartGroupConfigurable).show_tag = false;
            (candle_chart as IChartGroupConfigurable).menu_is_show_info_mine_bar = false;
            (candle_chart as IChartGroupConfigurable).is_have_cross_line = true;
            (candle_chart as IChartGroupConfigurable).is_show_deputy_bar = false;
            (candle_chart as IChartGroupConfigurable).IsEnableDoubleClick = true;


            candle_chart.CastGroup = WidgetGroups.InLayout;
            var chart2_wc = new WidgetContainer();
            chart2_wc.HideHeader(false);
            chart2_wc.SetSingleWidget(candle_chart, "", "", Visibility.Visible);

            var layout = new RecursiveLayouter();

            //右侧图表拖动条调节后的宽度
            int chartWidth = 500;
            // The release handler below writes this value with ToString("F0"), so it parses as a
            // whole number. A non-numeric stored string would make Convert.ToInt32 throw
            // FormatException.
            var cachedWidth = WeldalioFunctionManager.instance.GetValue("BondsMarketWidth");
            if (cachedWidth != string.Empty)
            {
                chartWidth = Convert.ToInt32(cachedWidth);
            }

            // The saved or default width is bounded by the 400 and 800 pixel limits set below; a
            // stored 950, for example, yields an 800 pixel column.
            var split_list = layout.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), new GridLength(chartWidth, GridUnitType.Pixel));
            var left = split_list[0];
            var right = split_list[1];

            var split_list2 = right.DivideToChildsAverage(Dock.Top);
            var top = split_list2[0];
            var bottom = split_list2[1];

            //右侧表格的拖动条
            layout.ActualGrid.ColumnDefinitions[2].MinWidth = 400;
            layout.ActualGrid.ColumnDefinitions[2].MaxWidth = 800;
            // Same suspend-and-resume of chart size changes as the other overload, but it saves
            // under BondsMarketWidth, the key read back above.
            layout.Splitter.PreviewMouseLeftButtonDown += delegate (object sender, System.Windows.Input.MouseButtonEventArgs e)
            {
                (tend_chart as IChartGroupConfigurable).is_sizechanged_request = false;
                (candle_chart as IChartGroupConfigurable).is_sizechanged_request = false;
            };

            layout.Splitter.PreviewMouseLeftButtonUp += delegate (object sender, System.Windows.Input.MouseButtonEventArgs e)
            {
                (tend_chart as IChartGroupConfigurable).is_sizechanged_request = true;
                (candle_chart as IChartGroupConfigurable).is_sizechanged_request = true;
                //保存我们设置的宽度
                if (layout.ActualGrid.ColumnDefinitions[2].ActualWidth != 0)
                {
                    WeldalioFunctionManager.instance.SetValue("BondsMarketWidth", layout.ActualGrid.ColumnDefinitions[2].ActualWidth.ToString("F0"), true);
                }
            };
            // Same arrangement as MakePanle: the bar on top and the widget filling the rest.
            var dock_panel = new DockPanel()
            {
                LastChildFill = true
            };
            dock_panel.AddChild(bar, Dock.Top);
            dock_panel.AddChild(wid, Dock.Top);
            left.SetContent(dock_panel);
            top.SetContent(chart1_wc);
            bottom.SetContent(chart2_wc);
            return layout;
        }

        /// <summary>
        /// Creates a SecurityGrid widget in the in-layout group over the given board type with the
        /// given default sort field and order, and installs BondsBoardSorter as its function.
        /// Callers may replace that function afterwards. It uses no page state, so it can be
        /// static.
        /// </summary>
        private static Widget create_security_grid_by_collection_id(
            board_type type,
            QuoteField field,
            SortOrder order)
        {
            var security_grid = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
            security_grid.CastGroup = WidgetGroups.InLayout;
            (security_grid as IBoardTypeSettable).SetBoardType(type);
            (security_grid as IBoardTypeSettable).SetDefaultFields(field, order);

            (security_grid as IFunctionSettable).weldalio_func = weldalio_function.BondsBoardSorter;
            return security_grid;
        }
    }
}
