/*
 * Builds a history intraday trading page: when it first loads it lays out a chart on the left and
 * a bid/ask and trade-detail column on the right. Which right column it builds depends on the
 * user's level-2 quote permission. The chart and trade widgets are told to read from the
 * super-trade cache. The chosen history date is kept in fields. It is applied when the chart is
 * created and pushed again to a live chart by ChangeDate. A security change goes to every logical
 * child that accepts one and is remembered, so a security set before loading is applied once the
 * layout exists.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core;


namespace Module.Charting
{
    partial class HistorySuperTraderPage : WidgetLayout, ITradeCollection
    {       
        private Widget security_trend_chart;
        public string security_name = "";

        /// <summary>
        /// The layout is deferred to the Loaded event, so the widgets are built only once the page
        /// is part of a live tree.
        /// </summary>
        public HistorySuperTraderPage()
        {
            Loaded += new RoutedEventHandler(InitPage);
        }

        /// <summary>
        /// Runs at most once per page. The handler is detached on entry, and the RootLayouter check
        /// skips building when a layout already exists. This matters because both tape-grid
        /// builders append rows and children to the shared tape_grid field.
        /// </summary>
        public void InitPage(object obj, EventArgs e)
        {
            Loaded -= new RoutedEventHandler(InitPage);
            if (null != RootLayouter)
            {
                return;
            }
            //是一档二档行情
            if (DataService.Current.auth_info.IsServicePermission(
                ServicePackKeys.L2Quote, ServicePackLevels.L2Quote.Yes))
            {
                MakeLevel2Layout();
            }
            else
            {
                MakeLayout();
            }
            // A security set through ChangeSecurity before loading found no children to update. It
            // is replayed here, now that the widgets exist.
            if (!_security.IsBad)
            {
                ChangeSecurity(_security);
            }
        }

        private List<Field> DefaultRealTimeFields = new List<Field>
        {
            QuoteFields.latest,
            QuoteFields.open ,
            QuoteFields.rise_amount ,
            QuoteFields.high ,
            QuoteFields.rise_percentage ,
            QuoteFields.low ,
            QuoteFields.amplitude ,
            QuoteFields.average_price ,
            QuoteFields.latest_transaction_volume ,
            QuoteFields.price_to_earning_ratio ,
            QuoteFields.transaction_volume ,
            QuoteFields.turnover_rate ,
        };

        /// <summary>
        /// Right-hand column shared by both layouts. The level-2 layout narrows it from 265 to 250.
        /// </summary>
        public Grid tape_grid = new Grid
        {
            Width = 265,
        };
        public Grid tape_grid2 = new Grid
        {
            Width = 250,
        };

        /// <summary>
        /// Creates the chart group in a history-trend family with the trend/MA and volume indicator
        /// packs. It sets a chart count of four. Each trend or volume pane is then given the
        /// current _HistoryTime and is_latest_date. Those fields are read at creation, so a
        /// ChangeDate call before loading still takes effect here.
        /// </summary>
        private WidgetContainer CreateMainChartWidget()
        {
            WidgetContainer MainWidgetContainer = new WidgetContainer(true);
            security_trend_chart = ModuleHost.GetViewableModule(InternalKeys.ChartGroup).CreateWidget();
            security_trend_chart.CastGroup = WidgetGroups.InLayout;

            (security_trend_chart as ITradeInterface).IsDataFromSuperTradeCache = true;
            (security_trend_chart as IChartGroupConfigurable).show_tag = false;

            (security_trend_chart as IChartFamilySettable).family = (chart_family)chart_family_type_cv.historytrend;
            
            (security_trend_chart as i_indictorKeys_settable).indicatorKeys = new List<string>()
            {
                indictorskeys.TradeTrendAndMaPack,
                indictorskeys.TradeVolumePack,
            };

            (security_trend_chart as IFunctionSettable).weldalio_func = weldalio_function.TradeCollection;
            (security_trend_chart as IFunctionSettable).weldalio_func = weldalio_function.HistorySuperTrade;
            (security_trend_chart as IChartGroupConfigurable).set_grid_or_axes_cout = (uint)chart_count_type.four;

            // Only TradeTrendAndMaPack and TradeVolumePack panes get the history-date settings;
            // other pane types keep their own.
            foreach (ChartWidget pane in (security_trend_chart as chart_group_Widget).chart_grid.Children)
            {
                if (pane.series_pack is TradeTrendAndMaPack ||
                    pane.series_pack is TradeVolumePack)
                {
                    (pane.series_pack as IDateTimeConfigurable).is_history_trend = true;
                    (pane.series_pack as IDateTimeConfigurable).history_trend_date = _HistoryTime;
                    (pane.series_pack as IDateTimeConfigurable).is_history_lastest_day = is_latest_date;
                }
            }
            security_trend_chart.IsChildWidget = true;
            MainWidgetContainer.SetSingleWidget(security_trend_chart, "Common.Func.Trend", "分时", Visibility.Visible);
            MainWidgetContainer.Margin = new Thickness(0, 0, 0, 1);
            return MainWidgetContainer;
        }

        private DateTime _HistoryTime;
        private bool is_latest_date;

        /// <summary>
        /// Always stores the date and the latest-day flag for a chart built later. If the chart
        /// already exists, the date is also set on the chart group, and both values are set on each
        /// trend and volume pane. The group itself receives only the date.
        /// </summary>
        public void ChangeDate(DateTime time, bool islatest)
        {
            _HistoryTime = time;
            is_latest_date = islatest;
            if (null != security_trend_chart)
            {
                (security_trend_chart as IDateTimeConfigurable).history_trend_date = _HistoryTime;
                foreach (ChartWidget pane in (security_trend_chart as chart_group_Widget).chart_grid.Children)
                {
                    if (pane.series_pack is TradeTrendAndMaPack ||
                        pane.series_pack is TradeVolumePack)
                    {

                        (pane.series_pack as IDateTimeConfigurable).history_trend_date = time;
                        (pane.series_pack as IDateTimeConfigurable).is_history_lastest_day = islatest;
                    }
                }
            }
        }

        //普通版
        private void CreateDefaultTapeGrid()
        {
            // Three rows: the bid/ask board and the status board size to their content, and the
            // trade history takes the remaining height.
            tape_grid.AddRows(GridLength.Auto, GridLength.Auto, new GridLength(100, GridUnitType.Star));
            var bidask_board = CreateDefaultBidAskBoardWidget();
            Grid.SetRow(bidask_board, 0);
            tape_grid.Children.Add(bidask_board);

            WidgetContainer bottom_board = create_status_board();
            Grid.SetRow(bottom_board, 1);
            tape_grid.Children.Add(bottom_board);

            //交易明细
            var trading_history = ModuleHost.GetViewableModule(InternalKeys.TradingHistory).CreateWidget();
            (trading_history as ITradeInterface).IsDataFromSuperTradeCache = true;
            trading_history.CastGroup = WidgetGroups.InLayout;
            Grid.SetRow(trading_history, 2);
            tape_grid.Children.Add(trading_history);
        }

        //一档二档行情
        private void CreateLevel2TapeGrid()
        {
            // Two rows. The level-2 board is never given a row, so it sits in row 0 by default,
            // and the details container fills row 1.
            tape_grid.AddRows(GridLength.Auto, new GridLength(100, GridUnitType.Star));
            var level2_bidask_board = CreateLevel2BidAskBoardWidget();
            tape_grid.Children.Add(level2_bidask_board);

            WidgetContainer detailsWidgetContainer = new WidgetContainer(true);
            var trading_history = ModuleHost.GetViewableModule(InternalKeys.TradingHistory).CreateWidget();
            (trading_history as ITradeInterface).IsDataFromSuperTradeCache = true;
            detailsWidgetContainer.SetSingleWidget(trading_history, "Common.Func.TransactionDetails", "成交明细", Visibility.Visible);
            detailsWidgetContainer.Margin = new Thickness(0, 0, 0, 1);
            trading_history.CastGroup = WidgetGroups.InLayout;
            Grid.SetRow(detailsWidgetContainer, 1);
            tape_grid.Children.Add(detailsWidgetContainer);
        }

        /// <summary>
        /// The root is split along Dock.Left: Child_0 takes the star width for the chart and
        /// Child_1 is auto-sized for the tape column. tape_grid is placed before it is filled,
        /// which works because the layouter holds the same Grid instance that is filled afterwards.
        /// </summary>
        private void MakeLevel2Layout()
        {
            tape_grid.Width = 250;
            RootLayouter = MakeRootLayouter();
            RootLayouter.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), GridLength.Auto);

            RecursiveLayouter FirstLayouter = RootLayouter.Child_1;
            RecursiveLayouter SecondLayouter = RootLayouter.Child_0;

            var chartContainer = CreateMainChartWidget();
            Grid.SetRow(chartContainer, 0);
            SecondLayouter.SetContent(chartContainer);
            FirstLayouter.SetContent(tape_grid);
            CreateLevel2TapeGrid();

            Content = RootLayouter;
        }

        /// <summary>
        /// Same split as the level-2 layout, except that the default tape grid is filled before it
        /// is placed.
        /// </summary>
        public void MakeLayout()
        {
            RootLayouter = MakeRootLayouter();
            RootLayouter.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), GridLength.Auto);
            RecursiveLayouter FirstLayouter = RootLayouter.Child_1;
            RecursiveLayouter SecondLayouter = RootLayouter.Child_0;

            var chartContainer = CreateMainChartWidget();
            Grid.SetRow(chartContainer, 0);
            SecondLayouter.SetContent(chartContainer);

            CreateDefaultTapeGrid();
            FirstLayouter.SetContent(tape_grid);

            Content = RootLayouter;
        }

        private RecursiveLayouter MakeRootLayouter()
        {
            return new RecursiveLayouter
            {
                IsEditMode = false,
            };
        }

        /// <summary>
        /// Reports true whether or not the security was applied. A security flagged IsBad is
        /// ignored and leaves the current one in place.
        /// </summary>
        public override bool change_page_show_tab(KeyboardElfResultCastArgs args)
        {
            Security code = args.new_security;
            if (code.IsBad)
            {
                return true;
            }
            ChangeSecurity(code);
            return true;
        }

        /// <summary>
        /// Every logical descendant implementing ISecuritySettable receives the new security. The
        /// value is then stored for InitPage to replay.
        /// </summary>
        public void ChangeSecurity(Security code)
        {
            DependencyObject target = this;

            foreach (ISecuritySettable instance in Helpers.find_logic_children<ISecuritySettable>(target))
            {
                instance.security = code;
            }
            _security = code;
        }

        private List<ITradeInterface> TradeInterfaces_widgets;

        /// <summary>
        /// Built lazily on first access and then reused. ITradeInterface widgets added to the tree
        /// after that first read are not in the list.
        /// </summary>
        public System.Collections.Generic.List<ITradeInterface> TradeInterfaces
        {
            get 
            {
                if (TradeInterfaces_widgets != null)
                {
                    return TradeInterfaces_widgets;
                }
                var widgets = Helpers.find_logic_children<ITradeInterface>(this);

                TradeInterfaces_widgets = new List<ITradeInterface>();
                foreach (var widget in widgets)
                {
                    TradeInterfaces_widgets.Add(widget);
                }
                return TradeInterfaces_widgets;
            }
        }

        /// <summary>
        /// Null until a layout has been built; InitPage uses it as its already-built guard.
        /// </summary>
        private RecursiveLayouter RootLayouter;
        private Security _security;

    }
}
