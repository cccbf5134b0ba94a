/*
 * Builds the Shanghai Gold Exchange page: one tab holding a security list on the left and two
 * stacked charts on the right. The constructor calls InitLayout, which creates the security grid,
 * passes it to make_layouter to be placed in a split layout, and adds the result to main_tab under
 * a single tag. The right column's width is read from the setting "BondsMarketWidth" when the
 * layout is built and written back each time the splitter is released, so every layout built from
 * that key starts at the last saved width.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System;
using Weldalio.UI.Controls;
using Weldalio.Sdk.Controls;
using Weldalio.CompositeControl;

namespace Product.B2B
{
    /// <summary>
    /// 上海黄金交易所
    /// </summary>
    public class ShangHaiGoldPage : UserControl
    {
        /// <summary>
        /// Starting width of the right chart column; make_layouter replaces it with the saved width
        /// when one exists.
        /// </summary>
        private GridLength right_column_length = new GridLength(500, GridUnitType.Pixel);
        /// <summary>
        /// The header is visible so the page's tab tag is shown.
        /// </summary>
        private WidgetContainer main_tab = new WidgetContainer() { HeaderDefualtVisibility = Visibility.Visible };

        public ShangHaiGoldPage()
        {
            InitLayout();
            Content = main_tab;
        }

        private void InitLayout()
        {
      
            // The list shows the shanghai_gold_type board, initially sorted by full code in
            // ascending order.
            var group = new ModuleGroupContentControl(make_layouter(create_security_grid_by_collection_id(board_type.shanghai_gold_type, QuoteFields.full_code, SortOrder.Ascending)));

            main_tab.add_tag_and_item("Product.ShanghaiGold", group);
		}

            private Weldalio.Sdk.RecursiveLayouter make_layouter(Weldalio.Sdk.ModuleModel.Widget wid)
            {
                // Trend chart: trend family with trend/MA and volume indicator packs, a grid or
                // axes count of 4, crosshair and double-click on, tag and info bar off.
                var tend_chart = Weldalio.Sdk.ModuleModel.ModuleHost.CreateWidget(Weldalio.Sdk.ModuleModel.WidgetKeys.ChartGroup);
                (tend_chart as Weldalio.Sdk.IChartFamilySettable).family = chart_family.trend;
                (tend_chart as Weldalio.Sdk.i_indictorKeys_settable).indicatorKeys = new HashSet<string>() { Weldalio.Sdk.indictorskeys.TrendAndMaPack, Weldalio.Sdk.indictorskeys.VolumePack };
                (tend_chart as Weldalio.Sdk.IChartGroupConfigurable).set_grid_or_axes_cout = 4;
                (tend_chart as Weldalio.Sdk.IChartGroupConfigurable).show_tag = false;
                (tend_chart as Weldalio.Sdk.IChartGroupConfigurable).menu_is_show_info_mine_bar = false;
                (tend_chart as Weldalio.Sdk.IChartGroupConfigurable).is_have_cross_line = true;
                (tend_chart as Weldalio.Sdk.IChartGroupConfigurable).IsEnableDoubleClick = true;
                tend_chart.CastGroup = WidgetGroups.InLayout;
                // The chart is wrapped in a container with its header hidden, so only the chart
                // occupies the cell.
                WidgetContainer left_tool = new WidgetContainer();
                left_tool.HideHeader();
                left_tool.SetSingleWidget(tend_chart);

                // Candle chart: unlike the trend chart it uses candle, candle-volume and candle-MA
                // packs, hides the deputy bar and leaves the grid or axes count unset.
                var candle_chart = Weldalio.Sdk.ModuleModel.ModuleHost.CreateWidget(Weldalio.Sdk.ModuleModel.WidgetKeys.ChartGroup);
                (candle_chart as Weldalio.Sdk.IChartFamilySettable).family = chart_family.candle;
                (candle_chart as Weldalio.Sdk.i_indictorKeys_settable).indicatorKeys = new HashSet<string>() { Weldalio.Sdk.indictorskeys.CandlePack, Weldalio.Sdk.indictorskeys.candle_volume_pack,Weldalio.Sdk.indictorskeys.CandleMaPack };
                (candle_chart as Weldalio.Sdk.IChartGroupConfigurable).show_tag = false;
                (candle_chart as Weldalio.Sdk.IChartGroupConfigurable).menu_is_show_info_mine_bar = false;
                (candle_chart as Weldalio.Sdk.IChartGroupConfigurable).is_have_cross_line = true;
                (candle_chart as Weldalio.Sdk.IChartGroupConfigurable).is_show_deputy_bar = false;
                (candle_chart as Weldalio.Sdk.IChartGroupConfigurable).IsEnableDoubleClick = true;
                candle_chart.CastGroup = WidgetGroups.InLayout;
                WidgetContainer left_tool2 = new WidgetContainer();
                left_tool2.HideHeader();
                left_tool2.SetSingleWidget(candle_chart);

                var layout = new Weldalio.Sdk.RecursiveLayouter();

                // A saved value such as "640" becomes a 640-pixel right column; with no saved
                // value the 500-pixel default stays.
                string s_right_width = Weldalio.Sdk.WeldalioFunctionManager.instance.GetValue("BondsMarketWidth");
                if (s_right_width != string.Empty)
                {
                    int right_width = Convert.ToInt32(s_right_width);
                    right_column_length = new GridLength(right_width, GridUnitType.Pixel);


                }

                // The left column is star-sized and takes whatever width the fixed-pixel right
                // column leaves.
                var layouters = layout.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), right_column_length);
                var left = layouters[0];
                // The right column is split into two equal rows: top for the trend chart, bottom
                // for the candle chart.
                var right = layouters[1].DivideToChildsAverage(Dock.Top);
                var right_top = right[0];
                var right_bottom = right[1];

                // Column index 2 is the one whose width is saved on splitter release; its
                // 500-pixel minimum keeps the charts from being dragged narrower than that.
                layout.ActualGrid.ColumnDefinitions[2].MinWidth = 500;

                // While the splitter is held, both charts stop handling size-change requests; the
                // mouse-up handler turns them back on.
                layout.Splitter.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    (tend_chart as Weldalio.Sdk.IChartGroupConfigurable).is_sizechanged_request = false;
                    (candle_chart as Weldalio.Sdk.IChartGroupConfigurable).is_sizechanged_request = false;
                };
                layout.Splitter.PreviewMouseLeftButtonUp += (sender, e) =>
                {

                    (tend_chart as Weldalio.Sdk.IChartGroupConfigurable).is_sizechanged_request = true;
                    (candle_chart as Weldalio.Sdk.IChartGroupConfigurable).is_sizechanged_request = true;

                    // The width is saved rounded to whole pixels, e.g. 612.6 is stored as "613",
                    // which Convert.ToInt32 reads back on the next build. A zero width is not
                    // saved, so the earlier value is kept.
                    double right_width = (double)layout.ActualGrid.ColumnDefinitions[2].ActualWidth;
                    if (right_width != 0.0)
                    {
                        Weldalio.Sdk.WeldalioFunctionManager.instance.SetValue("BondsMarketWidth", ((double)layout.ActualGrid.ColumnDefinitions[2].ActualWidth).ToString("F0"), true);
                    }
                };

                // Security grid goes on the left, the trend chart top-right and the candle chart
                // bottom-right.
                left.SetContent(wid);
                right_top.SetContent(left_tool);
                right_bottom.SetContent(left_tool2);

                return layout;
            }

            /// <summary>
            /// Creates a security grid widget for the given board type and default sort, tied to
            /// the bonds_market function and the shanghai_gold_exchange block; the name's
            /// collection id is not used.
            /// </summary>
            static Weldalio.Sdk.ModuleModel.Widget create_security_grid_by_collection_id(board_type type, QuoteField field, SortOrder order)
            {
                var grid = Weldalio.Sdk.ModuleModel.ModuleHost.CreateWidget(Weldalio.Sdk.ModuleModel.WidgetKeys.SecurityGrid);
                grid.CastGroup = WidgetGroups.InLayout;
                (grid as Weldalio.Sdk.IBoardTypeSettable).SetBoardType(type);
                (grid as Weldalio.Sdk.IBoardTypeSettable).SetDefaultFields(field, order);
                (grid as IFunctionSettable).weldalio_func = weldalio_function.bonds_market;
                (grid as IBlockSettable).block = Weldalio.DataModel.Business.Blocks.shanghai_gold_exchange;
                return grid;
            }

    }

}
