/*
 * Builds a WPF page of northbound and southbound data: a top band with two chart widgets under
 * titled headers, over a tab holding a block-selector bar and a quote table. The constructor first
 * runs InitLayout, which creates the table widget, wires the bar and adds the tab. It then stacks
 * the chart band (3 parts) over the tab container (10 parts). Chart widgets re-split their chart
 * grid on every size change, and the bar's radio events switch the table's board type and block
 * while keeping its sort. An extension method restyles a TabItem's template borders once it has
 * loaded.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Context;
using Weldalio.Sdk.Controls;
using Weldalio.Core;
using Weldalio.Table;
using Weldalio.UI;
using Weldalio.UI.Controls;
using WeldalioTableHelper = Weldalio.Widgets.WeldalioTableHelper;
using Weldalio.CompositeControl;
using BlockBarCommand = Weldalio.CompositeControl.BlockBarCommand;
using IBlockSettable = Weldalio.Context.IBlockSettable;

namespace Weldalio.NanoApps.LegacyPages
{
    public static class Extensions
    {
        /// <summary>
        /// Styling waits for Loaded because template parts such as these borders exist only after
        /// the control's template is applied.
        /// </summary>
        public static void add_corner(this TabItem item)
        {
            item.Loaded += loadedChaned;
        }
        public static void loadedChaned(object sender, RoutedEventArgs e)
        {
            var item = sender as TabItem;
            // Tag doubles as a done marker: it becomes true only after both borders are styled, so
            // a null Tag means the work is still pending.
            if (item.Tag == null)
            {
                try
                {
                    // GetTemplateChild is protected, so it is found through reflection with
                    // NonPublic and Instance flags and invoked on the sender.
                    var mi = typeof(WidgetContainer).GetMethod("GetTemplateChild", System.Reflection.BindingFlags.Instance |
                    System.Reflection.BindingFlags.NonPublic);

                    var mainBorder = mi.Invoke(sender, new object[] { "mainBorder" }) as Border;
                    var innerBorder = mi.Invoke(sender, new object[] { "innerBorder" }) as Border;
                    // If either border is missing nothing changes and the handler stays
                    // subscribed, so the next Loaded event tries again.
                    if (mainBorder != null && innerBorder != null)
                    {
                        mainBorder.CornerRadius = new CornerRadius(5);
                        mainBorder.Margin = new Thickness(12, 3, 12, 3);

                        mainBorder.SetBackgroundKey(BrushKeys.F3);

                        innerBorder.CornerRadius = new CornerRadius(5);
                        item.Tag = true;
                        // Unsubscribing after success keeps later Loaded events from repeating the
                        // reflection.
                        item.Loaded -= loadedChaned;
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and swallowed; Tag stays null and the handler stays
                    // attached.
                    Weldalio.Core.Protocols.Logger.Error("china_hk_connect.loadedChaned_Loaded:" + ex.Message);
                }
            }
        }
    }

    public class china_hk_connect : UserControl
    {
        /// <summary>
        /// Lower tab container; InitLayout adds its single tab and the constructor places it in
        /// grid row 1.
        /// </summary>
        SecondNaviWidgetContainer main_tab = new SecondNaviWidgetContainer();
        /// <summary>
        /// Quote table shown in that tab, created in InitLayout and used by the bar handler and the
        /// dock panel resize handler.
        /// </summary>
        private Widget HSGTTypeWidget;
        /// <summary>
        /// Limits used by Widget_SizeChanged: minHeight sets how many chart rows fit, maxHeight
        /// triggers the extra-row case, and default_min_width floors a chart's width.
        /// </summary>
        const int maxHeight = 300;
        const int minHeight = 180;
        const double width_height_ratio = 1.6; // 宽高比
        const int max_col_count = 3; // 最多 3 列
        const int max_row_count = 2; // 最多 2 行
        const int default_min_width = 230; // 最小宽度
        public china_hk_connect()
        {
            // 港股通分析排行
            InitLayout();

            var grid = new Grid();
            main_tab.SetBackgroundKey(BrushKeys.F1);
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            // Star heights split the page 3:10, so at 1300 px the chart band gets 300 px and the
            // tab 1000 px.
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(3, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(10, GridUnitType.Star) });
            grid.Children.Add(MakeChartLayout());
            Grid.SetRow(main_tab, 1);
            grid.Children.Add(main_tab);
            Content = grid;

        }
        //北向资金、南向资金
        private Grid MakeChartLayout()
        {
            // A 2 by 2 grid: an auto-height header row over a star-height chart row, in two
            // equal-width columns.
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(20, GridUnitType.Auto) });
            grid.RowDefinitions.Add(new RowDefinition() { });

            // The first separator is a 1 px line along the bottom of the header row across both
            // columns; the second is a 1 px line down the left edge of column 1 through both rows.
            AddSeparator(grid, new Thickness(0, 1, 0, 0), VerticalAlignment.Bottom, HorizontalAlignment.Stretch, 0, 0, 2, 1);
            AddSeparator(grid, new Thickness(1, 0, 0, 0), VerticalAlignment.Stretch, HorizontalAlignment.Left, 1, 0, 1, 2);

            // The left column holds the northbound pair and the right column the southbound pair.
            // The headers are added in the same order, north at column 0 and south at column 1.
            var widget_left = ChartMakeWidget(new[] { DataAnalysis.RiseInNorthBound, DataAnalysis.YieldInNorthBound });
            var widget_right = ChartMakeWidget(new[] { DataAnalysis.RiseInSouthBound, DataAnalysis.YieldInSouthBound }); ;

            // The 1 px left margin on the right-hand chart and header leaves room for the vertical
            // separator on that edge.
            widget_right.Margin = new Thickness(1, 0, 0, 0);
            ModuleBlock module_hk_north = new ModuleBlock("HSGTWidget.NouthMoney");
            ModuleBlock module_hk_south = new ModuleBlock("HSGTWidget.SouthMoney")
            {
                Margin = new Thickness(1, 0, 0, 0)
            };
            grid.AddChild(module_hk_north, 0, 0);
            grid.AddChild(module_hk_south, 1, 0);

            grid.AddChild(widget_left, 0, 1);
            grid.AddChild(widget_right, 1, 1);
            // Both chart widgets share one handler, which recomputes their chart grid from the new
            // size.
            widget_left.SizeChanged += new SizeChangedEventHandler(Widget_SizeChanged);
            widget_right.SizeChanged += new SizeChangedEventHandler(Widget_SizeChanged);
            return grid;
        }


        private Widget ChartMakeWidget(DataAnalysis[] arr)
        {
            // The widget is then used through IDataAnalysisConfigurable to set the analysis types
            // it charts.
            var widget = ModuleHost.CreateWidget(WidgetKeys.DataAnalysis);
            (widget as IDataAnalysisConfigurable).DataAnalysisTypes = arr;
            return widget;
        }
        private void AddSeparator(Grid grid_main, Thickness SeparatorThickness, VerticalAlignment v_type, HorizontalAlignment h_type, int column, int row, int column_span = 1, int row_span = 1)
        {
            // An empty Border whose single nonzero side is the visible line; SetResourceReference
            // makes its brush follow the L2 resource if it changes.
            var seporator = new Border()
            {
                VerticalAlignment = v_type,
                HorizontalAlignment = h_type,
                BorderThickness = SeparatorThickness
            };
            seporator.SetResourceReference(Border.BorderBrushProperty, BrushKeys.L2);
            grid_main.AddElement(seporator, column, row, column_span, row_span);
        }

        private void Widget_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // 图表显示个数动态变化 start
            var widget = sender as IDataAnalysisConfigurable;
            double width = e.NewSize.Width;
            double height = e.NewSize.Height;
            //最小行数计算
            int minRow = (int)height / minHeight;

            // minRow counts whole rows of at least minHeight, since (int) applies to height before
            // the division: height 400 gives 400 / 180 = 2; heights under 180 give 0, raised here
            // to 1.
            if (minRow == 0)
            {
                minRow = 1;
            }

            // Row height times the 1.6 ratio is the narrowest a chart may be, floored at 230:
            // height 400 over 2 rows gives 200 × 1.6 = 320.
            double containerMinWidth = (height / minRow) * width_height_ratio;

            if (containerMinWidth < default_min_width)
            {
                containerMinWidth = default_min_width;
            }

            //最大列数
            int maxCol = (int)(width / containerMinWidth * minRow);

            // maxCol is charts across the width times the row count, e.g. width 900 gives
            // (int)(900 / 320 × 2) = 5; it is then capped by the chart count and raised to at
            // least 1.
            var charts = widget.Charts;

            if (charts.Count < maxCol)
            {
                maxCol = charts.Count;
            }

            if (maxCol == 0)
            {
                maxCol = 1;
            }

            //最大行数
            int maxRow = maxCol % minRow > 0 ? 1 : 0;
            // row2 is the ceiling of maxCol / minRow, the charts each row must hold: 2 charts in 2
            // rows give 1, 4 charts in 3 rows give 1 + 1 = 2.
            int row2 = maxCol / minRow + maxRow;

            if (row2 == 0)
            {
                row2 = 1;
            }

            // Reached only when minRow is 1, that is for heights from 300 up to under 360; minRow
            // then becomes 2 and row2 becomes 6 / 2 = 3.
            if ((height / minRow) >= maxHeight)
            {
                minRow++;
                row2 = 6 / minRow;
            }

            // Drops rows that would be wholly empty: row2 2 and minRow 3 holding 4 charts leave 6
            // − 4 = 2 empty cells, 2 / 2 = 1 row removed, giving 2 and 2.
            if (row2 * minRow > maxCol)
            {
                var col2 = row2 * minRow - maxCol;

                for (int i = 0; i < col2 / row2; i++)
                {
                    minRow--;
                }
            }
            // For height 400, width 900 and two charts the values passed are 1 and 2.
            widget.Resize(row2, minRow);
            // 图表显示个数动态变化 end
        }

        private void InitLayout()
        {
            BlockThirdBar panelBar = new BlockThirdBar();
            var dockPanel = new DockPanel();

            HSGTTypeWidget = InitHSGTTypeWidget();
            panelBar.RadioChanged += ThirdBarBarRadioChanged;
            // This tab item becomes the bar's target; the radio handler ignores events while the
            // target is null.
            panelBar.TargetTabItem = main_tab.add_tag_and_item("Product.HKStock", dockPanel) as TabItem;

            MakePanelBarButton(panelBar);
            dockPanel.AddChild(panelBar, Dock.Top);
            // The bar is docked first so it sits above the table; DockPanel_SizeChanged gives the
            // table the panel height minus 25.
            dockPanel.AddChild(HSGTTypeWidget, Dock.Top);
            dockPanel.SizeChanged += DockPanel_SizeChanged;


        }

        /// <summary>
        /// Overridable; the default is the TBShufangtongRank board sorted by rise_percentage
        /// ascending, which create_security_grid_by_collection_id pairs with block sh_through,
        /// matching the bar's initial Shanghai button.
        /// </summary>
        protected virtual Widget InitHSGTTypeWidget()
        {
            //港股通分析这个模块，默认使用沪股通数据。
            return create_security_grid_by_collection_id(GridBoardTypes.TBShufangtongRank, QuoteFields.rise_percentage, SortOrder.Ascending);
        }

        protected virtual void MakePanelBarButton(BlockThirdBar PanleBar)
        {
            // Each mapping ties a UI-text key to a Blocks value sent with BlockChanged;
            // ThirdBarBarRadioChanged chooses the board type from that value.
            PanleBar.AddButtonMapping("Product.ShanghaiStockExchange", BlockBarCommand.BlockChanged, Blocks.sh_through, false);
            PanleBar.AddButtonMapping("Product.ShenStockExchange", BlockBarCommand.BlockChanged, Blocks.sz_hk, false);
            PanleBar.AddButtonMapping("Product.HkExchangeShanghai", BlockBarCommand.BlockChanged, Blocks.hk_through, false);
            PanleBar.AddButtonMapping("Product.HkExchangeShen", BlockBarCommand.BlockChanged, Blocks.hk_sz, false);
            PanleBar.AddButtonMapping("Product.LGTETF", BlockBarCommand.BlockChanged, Blocks.LGTETF, false);
            PanleBar.AddButtonMapping("Product.LGTXTJJ", BlockBarCommand.BlockChanged, Blocks.LGTXTJJ, false);
            PanleBar.AddButtonMapping("Product.HGTTransVolTop10", BlockBarCommand.BlockChanged, Blocks.HGT_Trans_Vol_Top10, false);
            PanleBar.AddButtonMapping("Product.SGTTransVolTop10", BlockBarCommand.BlockChanged, Blocks.SGT_Trans_Vol_Top10, false);

            // Makes the button mapped to sh_through the initial selection.
            PanleBar.SetTargetWeldalioThirdTag("Product.ShanghaiStockExchange");
        }

        private static TableGridIdentity GetGridIdentity(GridBoardTypes boardType)
        {
            // The identity carries the board type both as its int value and as its enum name.
            return new TableGridIdentity()
            {
                BoardType = (int)boardType,
                BoardTypeName = boardType.ToString()
            };
        }

        private void ThirdBarBarRadioChanged(object sender, BarEventArgs e)
        {
            // Events that arrive before the table widget has loaded are ignored, so no reload runs
            // on an unloaded table.
            if (!HSGTTypeWidget.IsLoaded)
                return;

            var Args = e;
            if ((sender as BlockThirdBar).TargetTabItem == null)
                return;

            var block = Blocks.bad;

            if (Args.type == BlockBarCommand.BlockChanged)
            {
                block = Args.block;
                var inter = (HSGTTypeWidget as ITableWidgetInterface).GetInterface<IQuotationTableConfiguration>();
                // Sort field and order are read before the reload and written back after it, so a
                // block switch re-applies the current sort; a missing or non-QuoteField sort falls
                // back to rise_percentage.
                var field = inter.QuoteService.SortField as QuoteField;
                if (field == null)
                    field = QuoteFields.rise_percentage;

                var order = inter.QuoteService.SortOrder;

                // Blocks map to boards by family: sh_through and sz_hk use TBShufangtongRank, the
                // Hong Kong blocks HKRank, the fund blocks hkfund, the two top-10 blocks
                // HGT_SGT_Trans_Rank; any other block keeps the current board.
                if (block == Blocks.sh_through || block == Blocks.sz_hk)
                {
                    inter.ReloadedType(GetGridIdentity(GridBoardTypes.TBShufangtongRank), false);
                }
                else if (block == Blocks.hk_through || block == Blocks.hk_sz
                    || block == Blocks.qs_hk_through || block == Blocks.qs_hk_sz)
                {
                    inter.ReloadedType(GetGridIdentity(GridBoardTypes.HKRank), false);
                }
                else if (block == Blocks.LGTXTJJ || block == Blocks.LGTETF || block == Blocks.SGTXTJJ || block == Blocks.HGTXTJJ)
                {
                    inter.ReloadedType(GetGridIdentity(GridBoardTypes.hkfund), false);
                }
                else if (block == Blocks.SGT_Trans_Vol_Top10 || block == Blocks.HGT_Trans_Vol_Top10)
                {
                    inter.ReloadedType(GetGridIdentity(GridBoardTypes.HGT_SGT_Trans_Rank), false);
                }

                inter.QuoteService.SortField = field;
                inter.QuoteService.SortOrder = order;
                // The block is set last, after the board type and sort are in place.
                inter.QuoteService.Block = block;
            }
        }

        protected static Widget create_security_grid_by_collection_id(GridBoardTypes type, QuoteField field, SortOrder order)
        {
            // After creation, TBShufangtongRank and HGT_Trans_Vol_Top10 boards start on block
            // sh_through; other types keep the block the helper gave them.
            var widget = WeldalioTableHelper.CreateTableWidget(type, field, order, true, false, true, false);

            //港股通从港默认是沪港通
            if ((int)type == (int)GridBoardTypes.TBShufangtongRank || (int)type == (int)GridBoardTypes.HGT_Trans_Vol_Top10)
            {
                (widget as ITableWidgetInterface).GetInterface<IBlockSettable>().Block = Blocks.sh_through;
            }
            return widget;
        }


        /// <summary>
        /// Header strip for one chart column: a left-docked label titled through set_ui_text, on an
        /// F3 background, in the smaller font size.
        /// </summary>
        internal class ModuleBlock : UserControl
        {
            /// <summary>
            /// Public, so other code can dock more items into the header beside the title.
            /// </summary>
            public DockPanel dock_header;
            public ModuleBlock(string title)
            {
                // LastChildFill is false so the title label keeps its own width at the left
                // instead of stretching across the header.
                dock_header = new DockPanel() { LastChildFill = false };
                this.tb_title = new Label() { Content = "", VerticalAlignment = System.Windows.VerticalAlignment.Center, VerticalContentAlignment = System.Windows.VerticalAlignment.Center };
                this.tb_title.Padding = new Thickness(8, 2, 0, 2);

                // text: UI 语言包需要
                tb_title.set_ui_text(title);
                dock_header.AddChild(tb_title, Dock.Left);
                dock_header.SetBackgroundKey(BrushKeys.F3);
                this.SetFontSizeKey(FontKeys.Smaller);
                var content = new DockPanel();
                content.AddChild(dock_header, Dock.Top);
                Content = content;
            }
            private Label tb_title;
        }

        private void DockPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // 25 px is kept for the bar docked above; at heights of 25 or less the table height is
            // left unchanged.
            if (e.NewSize.Height > 25)
                HSGTTypeWidget.Height = e.NewSize.Height - 25;
        }
    }

}
