/*
 * Builds a page that shows one security's past trading day. A trend chart sits on the left and a
 * tape column on the right, and each child widget is told to read from the super-trade cache. The
 * layout is built on the first Loaded event: a Level2 token gets a two-row tape (level2 bid/ask
 * board, transaction details), and any other token gets a three-row tape (default bid/ask board,
 * quote status board, transaction details). ChangeDate pushes a date and latest-day flag into the
 * chart's trend and volume packs. ChangeSecurity hands the security to every ISecuritySettable
 * descendant and remembers it, so a security set before loading is applied once the widgets exist.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Exposes its cache-fed child widgets to callers through ITradeCollection.TradeInterfaces.
    /// </summary>
    internal class HistorySuperTraderPage : WidgetLayout, ITradeCollection
    {
        /// <summary>
        /// Null until CreateMainChartWidget runs, so ChangeDate called earlier only stores the date
        /// and flag.
        /// </summary>
        Widget security_trend_chart;
        public string security_name = "";
        /// <summary>
        /// The history date and latest-day flag are stored here so a chart built later in
        /// CreateMainChartWidget starts with them.
        /// </summary>
        private DateTime _HistoryTime;
        private bool is_latest_date;
        /// <summary>
        /// The order matters: create_status_board pairs field i with label_configs[i], so both
        /// lists must keep the same length (12) and order.
        /// </summary>
        List<Field> DefaultRealTimeFields = new List<Field>()
        {
            (Field)QuoteFields.latest ,
            (Field)QuoteFields.open,
            (Field)QuoteFields.rise_amount,
            (Field)QuoteFields.high,
            (Field)QuoteFields.rise_percentage,
            (Field)QuoteFields.low,
            (Field)QuoteFields.amplitude,
            (Field)QuoteFields.average_price,
            (Field)QuoteFields.latest_transaction_volume,
            (Field)QuoteFields.price_to_earning_ratio,
            (Field)QuoteFields.transaction_volume,
            (Field)QuoteFields.turnover_rate
        };

        /// <summary>
        /// Default width for the three-row tape; MakeLevel2Layout narrows it to 250 before filling
        /// it.
        /// </summary>
        public Grid tape_grid = new Grid { Width = 265 };
        public Grid tape_grid2 = new Grid { Width = 250 };

        /// <summary>
        /// Last security given to ChangeSecurity, replayed by InitPage after the layout is built.
        /// </summary>
        Security _security;


        public HistorySuperTraderPage()
        {
            // Building is deferred until the control is loaded.
            Loaded += InitPage;
        }

        public void InitPage(object obj, EventArgs e)
        {
            // Unsubscribes first, because Loaded can fire again when the control is re-attached,
            // and a second build would replace the existing layout.
            Loaded -= InitPage;

            // A non-null RootLayouter means a layout has already been built.
            if (RootLayouter != null)
            {
                return;
            }

            // The token's level decides which tape layout is built; it is checked only once, at
            // load time.
            if (Weldalio.Core.Auth.V1.AuthTokenExtension.IsLevel2(NewProtocol.CurrentToken.AuthPassport))
            {
                MakeLevel2Layout();
            }
            else
            {
                MakeLayout();
            }

            // Applies a security that was set before any child widgets existed to receive it.
            if (!Security.IsNullOrBad(_security))
            {
                ChangeSecurity(_security);
            }
        }

        WidgetContainer CreateMainChartWidget()
        {
            WidgetContainer tabWidget = new WidgetContainer(true);
            security_trend_chart = ModuleHost.GetViewableModule(InternalKeys.ChartGroup).CreateWidget();
            security_trend_chart.CastGroup = WidgetGroups.InLayout;
            (security_trend_chart as ITradeInterface).IsDataFromSuperTradeCache = true;
            (security_trend_chart as IChartGroupConfigurable).show_tag = false;
            (security_trend_chart as IChartFamilySettable).family = chart_family.scalping;
            (security_trend_chart as i_indictorKeys_settable).indicatorKeys = new HashSet<string> { indictorskeys.TradeTrendAndMaPack, indictorskeys.TradeVolumePack };
            (security_trend_chart as IFunctionSettable).weldalio_func = weldalio_function.chart_period_1_day;
            (security_trend_chart as IFunctionSettable).weldalio_func = weldalio_function.chart_no_legend;
            (security_trend_chart as IChartGroupConfigurable).set_grid_or_axes_cout = 4;
            // Only trend and volume packs get the history date and latest-day flag; ChangeDate
            // updates the same two pack types, so both loops must stay in step.
            foreach (ChartWidget widget in (security_trend_chart as ChartGroupWidget).chart_grid.Children)
            {
                if (widget.series_pack is TradeTrendAndMaPack || widget.series_pack is TradeVolumePack)
                {
                    (widget.series_pack as IDateTimeConfigurable).is_history_trend = true;
                    (widget.series_pack as IDateTimeConfigurable).history_trend_date = _HistoryTime;
                    (widget.series_pack as IDateTimeConfigurable).is_history_lastest_day = is_latest_date;
                }
            }
            // Marks the chart as hosted inside this page rather than as a standalone widget.
            security_trend_chart.IsChildWidget = true;
            tabWidget.SetSingleWidget(security_trend_chart, "Common.Func.Trend", "分时");
            tabWidget.Margin = new Thickness(0, 0, 0, 1);

            return tabWidget;
        }
        WidgetContainer CreateDefaultBidAskBoardWidget()
        {
            var tabWidget = new WidgetContainer(true);
            // Identical to the Level2 builder except for the SetFields argument: an empty string
            // here, "level2" there.
            var BidAskBoard = ModuleHost.GetViewableModule(InternalKeys.BidAskBoard).CreateWidget();
            (BidAskBoard as ITradeInterface).IsDataFromSuperTradeCache = true;
            (BidAskBoard as ISetFields).SetFields(string.Empty);
            tabWidget.SetSingleWidget(BidAskBoard, "Common.Func.BidAskBoard", "买卖盘口");
            BidAskBoard.CastGroup = WidgetGroups.InLayout;
            tabWidget.Margin = new Thickness(0, 0, 0, 1);
            return tabWidget;
        }
        WidgetContainer CreateLevel2BidAskBoardWidget()
        {
            var tabWidget = new WidgetContainer(true);
            var BidAskBoard = ModuleHost.GetViewableModule(InternalKeys.BidAskBoard).CreateWidget();
            (BidAskBoard as ITradeInterface).IsDataFromSuperTradeCache = true;
            (BidAskBoard as ISetFields).SetFields("level2");
            tabWidget.SetSingleWidget(BidAskBoard, "Common.Func.BidAskBoard", "买卖盘口");
            BidAskBoard.CastGroup = WidgetGroups.InLayout;
            tabWidget.Margin = new Thickness(0, 0, 0, 1);
            return tabWidget;
        }

        /// <summary>
        /// Can be called before or after layout; the stored values cover the first case, and the
        /// loop below covers the second.
        /// </summary>
        public void ChangeDate(DateTime time, bool islatest)
        {
            _HistoryTime = time;
            is_latest_date = islatest;
            if (security_trend_chart != null)
            {
                (security_trend_chart as IDateTimeConfigurable).history_trend_date = _HistoryTime;
                // Walks the chart group's grid, which assumes every child is a ChartWidget, since
                // foreach casts each element.
                foreach (ChartWidget widget in (security_trend_chart as ChartGroupWidget).chart_grid.Children)
                {
                    if (widget.series_pack is TradeTrendAndMaPack || widget.series_pack is TradeVolumePack)
                    {
                        (widget.series_pack as IDateTimeConfigurable).history_trend_date = time;
                        (widget.series_pack as IDateTimeConfigurable).is_history_lastest_day = islatest;
                    }
                }
            }
        }

        WidgetContainer create_status_board()
        {
            var QuotationBoard = ModuleHost.GetViewableModule(InternalKeys.SecurityBrief).CreateWidget();
            (QuotationBoard as ITradeInterface).IsDataFromSuperTradeCache = true;
            // The status board shows DefaultRealTimeFields in a two-column, eleven-row label grid.
            SecurityFieldAndLayouts sfl = new SecurityFieldAndLayouts
            {
                Fields = DefaultRealTimeFields,
            };
            sfl.LabelLayout.column_count = 2;
            sfl.LabelLayout.row_count = 11;

            // One config per field, by index; the dx of each is overwritten in the loop below, so
            // only colour, format and alignment come from here.
            sfl.LabelLayout.label_configs = new List<LabelConfig>
            { 
	            new LabelConfig(0,             20,   true, FieldValueColor.Positive_Negative_neutral, FieldValueFormat.d2, HorizontalAlignment.Right, VerticalAlignment.Top, ""),
	            new LabelConfig(0,             20,   true , FieldValueColor.Positive_Negative_neutral, FieldValueFormat.d2, HorizontalAlignment.Right, VerticalAlignment.Top,""),
	            new LabelConfig( 0,             20,   true,  FieldValueColor.Volume, FieldValueFormat.d2,HorizontalAlignment.Right, VerticalAlignment.Top, ""),
	            new LabelConfig( 0,             20,   true, FieldValueColor.Positive_Negative_neutral, FieldValueFormat.d2,HorizontalAlignment.Right, VerticalAlignment.Top, ""),
	            new LabelConfig(0,             20,   true,  FieldValueColor.Volume, FieldValueFormat.d0,HorizontalAlignment.Right, VerticalAlignment.Top, ""),
	            new LabelConfig(0,             20,   true, FieldValueColor.Positive_Negative_neutral, FieldValueFormat.d2,HorizontalAlignment.Right, VerticalAlignment.Top, ""),
	            new LabelConfig(0,             20,   true,  FieldValueColor.NeutralAxisLabel, FieldValueFormat.yi_shou,HorizontalAlignment.Right, VerticalAlignment.Top, ""),
	            new LabelConfig(0,             20,   true, FieldValueColor.Positive_Negative_neutral, FieldValueFormat.d2,HorizontalAlignment.Right, VerticalAlignment.Top, ""),
	            new LabelConfig( 0,             20,   true,  FieldValueColor.NeutralAxisLabel, FieldValueFormat.d3,HorizontalAlignment.Right, VerticalAlignment.Top, ""),
	            new LabelConfig(0,             20,   true,  FieldValueColor.NeutralAxisLabel, FieldValueFormat.d2,HorizontalAlignment.Right, VerticalAlignment.Top, ""),
	            new LabelConfig(0,             20,   true,  FieldValueColor.NeutralAxisLabel, FieldValueFormat.d3,HorizontalAlignment.Right, VerticalAlignment.Top, ""),
	            new LabelConfig(0,             20,   true,  FieldValueColor.NeutralAxisLabel, FieldValueFormat.yi_shou,HorizontalAlignment.Right, VerticalAlignment.Top, ""),
            };

            int i = 0;
            // The theme font size is used to measure each label, so the offsets follow theme
            // changes only when the board is rebuilt.
            double size = Theme.ResourceAsBaseType<double>(FontKeys.Normal);
            foreach (var field in DefaultRealTimeFields)
            {
                // Measures the field's display name as it will be drawn.
                var v = OS.make_formatted_text((field as QuoteField).DisplayName, Weldalio.UI.QuickBrushes.DataAxisLabel, size);
                // Offset is 120 minus the label width, so label plus offset spans 120 units; a
                // 48-unit name gives dx 72, and a name wider than 120 gives a negative dx.
                var dx = 120 - v.Width;
                sfl.LabelLayout.label_configs[i].dx = dx;
                i++;
            }

            (QuotationBoard as IFieldLayoutsSettable).fields_and_layouts = sfl;
            QuotationBoard.CastGroup = WidgetGroups.InLayout;
            WidgetContainer tabWidget = new WidgetContainer(true);
            tabWidget.SetSingleWidget(QuotationBoard, "Common.Func.QuotationBoard", "行情盘口");
            return tabWidget;
        }

        void CreateDefaultTapeGrid()
        {
            // The two Auto rows size to the board and status board, and the star row gives all
            // remaining height to the transaction list.
            tape_grid.AddRows(GridLength.Auto, GridLength.Auto, new GridLength(100, GridUnitType.Star));

            var BidAskBoardTabs = CreateDefaultBidAskBoardWidget();
            Grid.SetRow(BidAskBoardTabs, 0);
            tape_grid.Children.Add(BidAskBoardTabs);

            var QuotationBoardTabs = create_status_board();
            Grid.SetRow(QuotationBoardTabs, 1);
            tape_grid.Children.Add(QuotationBoardTabs);

            // The transaction list is placed directly in the grid, with no tab container or
            // margin, unlike the Level2 variant.
            Widget TransactionDetail = ModuleHost.GetViewableModule(InternalKeys.TradingHistory).CreateWidget();
            (TransactionDetail as ITradeInterface).IsDataFromSuperTradeCache = true;
            TransactionDetail.CastGroup = WidgetGroups.InLayout;
            Grid.SetRow(TransactionDetail, 2);
            tape_grid.Children.Add(TransactionDetail);
        }
        void CreateLevel2TapeGrid()
        {
            // The Auto row holds the level2 board, and the star row holds the transaction details.
            tape_grid.AddRows(GridLength.Auto, new GridLength(100, GridUnitType.Star));

            var BidAskBoardTabs = CreateLevel2BidAskBoardWidget();
            // No Grid.SetRow call is made, so the board takes row 0 by default.
            tape_grid.Children.Add(BidAskBoardTabs);

            var TransactionDetailTabs = new WidgetContainer(true);
            var TransactionDetail = ModuleHost.GetViewableModule(InternalKeys.TradingHistory).CreateWidget();
            (TransactionDetail as ITradeInterface).IsDataFromSuperTradeCache = true;
            TransactionDetailTabs.SetSingleWidget(TransactionDetail, "Common.Func.TransactionDetails", "成交明细");
            TransactionDetailTabs.Margin = new Thickness(0, 0, 0, 1);
            TransactionDetail.CastGroup = WidgetGroups.InLayout;
            Grid.SetRow(TransactionDetailTabs, 1);
            tape_grid.Children.Add(TransactionDetailTabs);
        }

        void MakeLevel2Layout()
        {
            // Level2 uses a narrower tape than the 265 set at construction.
            tape_grid.Width = 250;
            RootLayouter = MakeRootLayouter();
            // The left cell takes all spare width for the chart, and the right cell sizes to the
            // tape grid.
            RootLayouter.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), GridLength.Auto);

            var cell_1 = RootLayouter.ChildCell_1;
            var cell_0 = RootLayouter.ChildCell_0;

            var tabWidget = CreateMainChartWidget();
            Grid.SetRow(tabWidget, 0);


            cell_0.SetContent(tabWidget);
            // The tape grid is placed before it is filled; this works because CreateLevel2TapeGrid
            // adds its rows and children to the same instance.
            cell_1.SetContent(tape_grid);

            CreateLevel2TapeGrid();

            Content = RootLayouter;

        }
        public void MakeLayout()
        {
            // Assigning RootLayouter here is what later stops InitPage from building again.
            RootLayouter = MakeRootLayouter();
            RootLayouter.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), GridLength.Auto);

            var cell_1 = RootLayouter.ChildCell_1;
            var cell_0 = RootLayouter.ChildCell_0;

            var tabWidget = CreateMainChartWidget();
            Grid.SetRow(tabWidget, 0);
            cell_0.SetContent(tabWidget);

            CreateDefaultTapeGrid();

            cell_1.SetContent(tape_grid);
            Content = RootLayouter;
        }

        RecursiveLayouter MakeRootLayouter()
        {
            return new RecursiveLayouter();
        }

        /// <summary>
        /// Returns true even when the security is null or bad, in which case the page keeps its
        /// current security.
        /// </summary>
        public override bool change_page_show_tab(KeyboardElfResultCastArgs args)
        {
            var code = args.new_security;

            if (Security.IsNullOrBad(code))
            {
                return true;
            }

            ChangeSecurity(code);

            return true;
        }

        public void ChangeSecurity(Security code)
        {
            // Every logical descendant that accepts a security gets the new one, including the
            // chart, boards and transaction list.
            foreach (var child in Helpers.find_logic_children<ISecuritySettable>(this))
            {
                child.Security = code;
            }

            // Stored after the push so InitPage can replay it if the layout did not exist yet.
            _security = code;
        }
        List<ITradeInterface> TradeInterfaces_widgets;
        public List<ITradeInterface> TradeInterfaces
        {
            get
            {
                // The list is built once, on first access; widgets added after that call are not
                // included.
                if (null != TradeInterfaces_widgets)
                {
                    return TradeInterfaces_widgets;
                }
                var ls = Helpers.find_logic_children<ITradeInterface>(this);
                TradeInterfaces_widgets = new List<ITradeInterface>();

                foreach (var w in ls)
                {
                    TradeInterfaces_widgets.Add(w);
                }
                return TradeInterfaces_widgets;
            }

        }

        /// <summary>
        /// Set by MakeLayout or MakeLevel2Layout, and it doubles as the "already built" flag in
        /// InitPage.
        /// </summary>
        RecursiveLayouter RootLayouter;
    }
}
