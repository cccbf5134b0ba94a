/*
 * Builds a super-trader page with a chart on the left and a fixed-width column of quote,
 * statistics and trade panels on the right. A richer split layout is used when the current auth
 * passport passes the level-2 check. Construction runs InitPage, then hands the shielded function
 * list to the logical children. ChangeSecurity, ChangeDate, FixedShowType and IsShowAution then
 * spread each setting to the chart through interface casts and to the other panels by searching
 * logical children or using the stored widget fields. The last security is kept so a new layout
 * can be pointed at it again.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.DataModel;
using Weldalio.Common;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Plugin.Interface;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using RecursiveLayouter = Weldalio.Sdk.RecursiveLayouter;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Widgets
{
    class SuperTraderPage : WidgetLayout, ITradeCollection, IChangePageShowTab
    {
        /// <summary>
        /// Null until set; the setter copies every new value, null included, to each
        /// IBidCountShowTypeSettable child.
        /// </summary>
        private Weldalio.Sdk.bid_count_show_type? _fixedShowType = null;

        /// <summary>
        /// Created by CreateMainChartWidget in both layouts and reached through interface casts;
        /// StartRefreshData calls it directly, so it must exist before that call.
        /// </summary>
        private Widget security_trend_chart;

        private Widget _bidAskBoard;
        private Widget _transactionHistory;
        /// <summary>
        /// The trading details and both rank boards are created only by the level-2 layout and stay
        /// null otherwise; SetITradeCurtime then skips them because null fails its type test.
        /// </summary>
        private Widget _tradeDetailNav;
        private Widget _bidRankWidget;
        private Widget _askRankWidget;

        /// <summary>
        /// Null means never assigned; the IsShowAution setter uses this to tell the first
        /// assignment from later ones.
        /// </summary>
        private bool? _isShowAution;

        public static string SuperTraderPluginGuid => "e10f3071-6783-4204-b2bc-2fce4ea67c88";

        /// <summary>
        /// Non-null once a layout has been built; InitPage returns early on that, so it builds at
        /// most one layout.
        /// </summary>
        private RecursiveLayouter RootLayouter = null;

        /// <summary>
        /// The constructor hands this list to every IShieldFunctionSettable logical child.
        /// </summary>
        private  List<ShieldFunctionType> ShieldFunctions { get; } =

                                                              new List<ShieldFunctionType>()
                                                              {
                                                                  ShieldFunctionType.Auction,
                                                                  ShieldFunctionType.Premarket,
                                                                  ShieldFunctionType.Postmarket,
                                                                  ShieldFunctionType.SEAQ,
                                                                  ShieldFunctionType.MarketMaker,
                                                                  ShieldFunctionType.AmountStatistics,
                                                                  ShieldFunctionType.DarkPool,
                                                                  ShieldFunctionType.CSVExport,
                                                                  ShieldFunctionType.TickSelectionViaAlt,

                                                              };

        /// <summary>
        /// Starts as Security.BadSecurity, so the InitPage run from the constructor does not replay
        /// a security.
        /// </summary>
        private Security _security = Security.BadSecurity;

        public SuperTraderPage()
        {
            // InitPage must come first: SetShileFunctions searches logical children, and before
            // the layout exists there are none to receive the list.
            InitPage();
            SetShileFunctions(ShieldFunctions);
        }

        public void InitPage()
        {
            if (RootLayouter != null)
            {
                return;
            }

            // The level-2 check on the current token's passport picks between the split layout
            // with rank boards and trading details, and the simpler chart-plus-tape layout.
            if (AuthTokenExtension.IsLevel2ExHS(NewProtocol.CurrentToken.AuthPassport))
            {
                MakeLevel2Layout();
            }
            else
            {
                MakeLayout();
            }

            // Points newly built widgets at a security stored earlier; null or bad securities are
            // skipped.
            if (!Security.IsNullOrBad(_security))
            {
                ChangeSecurity(_security);
            }
        }

        void SetShileFunctions(IEnumerable<ShieldFunctionType> shieldFunctions)
        {
            foreach (IShieldFunctionSettable item in
            this.FindLogicChildren<IShieldFunctionSettable>())
            {
                item.ShieldFunctions = shieldFunctions;
            }
        }

        /// <summary>
        /// The chart gets both the time and the latest flag. The trading details and rank boards
        /// get only the time, as CurTime, and only in the level-2 layout where they exist.
        /// </summary>
        public void ChangeDate(DateTime time, bool islatest)
        {
            (security_trend_chart as IHistorySuperTrader)?.ChangeDate(time, islatest);
            SetITradeCurtime(_tradeDetailNav, time);
            SetITradeCurtime(_bidRankWidget, time);
            SetITradeCurtime(_askRankWidget, time);
        }

        private static void SetITradeCurtime(Widget widget,DateTime time)
        {
            // A null widget, or one that is not an ITradeInterface, fails the pattern and is left
            // alone.
            if (widget as ITradeInterface is ITradeInterface tradeInterface)
            {
                tradeInterface.CurTime = time;
            }
        }

        public void ChangeSecurity(Security security)
        {
            // Stored before any widget is told, so InitPage can replay it. Unlike
            // ChangePageShowTab, this method does not check for a null or bad security.
            _security = security;
            (security_trend_chart as IHistorySuperTrader)?.ChangeSecurity(security);

            // Every ISecuritySettable logical child gets the same security, whichever layout was
            // built.
            foreach (ISecuritySettable item in
                this.FindLogicChildren<ISecuritySettable>())
            {
                item.Security = _security;
            }
        }

        public Weldalio.Sdk.bid_count_show_type? FixedShowType
        {
            get
            {
                return _fixedShowType;
            }
            set
            {
                _fixedShowType = value;

                foreach (IBidCountShowTypeSettable item in
                this.FindLogicChildren<IBidCountShowTypeSettable>())
                {
                    item.FixedShowType = _fixedShowType;
                }
            }
        }

        private WidgetContainer CreateMainChartWidget()
        {
            WidgetContainer container = new WidgetContainer();
            security_trend_chart = ModuleHost.CreateWidget(WidgetKeys.SuperTraderChart);
            // The menu items come from the super-trader trend menu configuration and are built
            // against the chart cast to IChartRegisterable.
            security_trend_chart.ContextMenu = ChartGroupFactory.InitCandleMenuItems(
                security_trend_chart as IChartRegisterable, FuncComponentConfigManager.Instance.GetTrendMenuItems(TrendMenuItemsTypes.SuperTrader, new List<IChartFunction>()));
            // The opening handler updates each item with the page's current security each time the
            // menu opens.
            security_trend_chart.ContextMenuOpening += Security_trend_chart_ContextMenuOpening;
            security_trend_chart.CastGroup = WidgetGroups.InLayout;
            container.SetSingleWidget(security_trend_chart, "Common.Func.Trend", "分时", Visibility.Visible);
            container.Margin = new Thickness(0, 0, 0, 1);
            return container;
        }

        private void Security_trend_chart_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Separators are skipped. Each IMenuItem is told the current security with the trend
            // period. Any other item marks the event handled, which in WPF stops the menu from
            // opening.
            var contextMenu = (sender as FrameworkElement).ContextMenu;
            if (contextMenu != null)
            {
                
                foreach (var item in contextMenu.Items)
                {
                    if (!(item is Separator))
                    {
                        if (item is IMenuItem menuItem)
                            menuItem.OnNotifyContextMenuOpening(_security, Periods.trend);
                        else e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// The plugin must implement ITradeInterface, ISetFields, ISetHeaderVisibility and
        /// IBidCountShowTypeSettable, or one of these casts fails. The fields argument goes
        /// straight to SetFields, and the level-2 tape grid passes "level2". The
        /// SUPER_TRADE/SHOW_AMOUNT preference, false when absent, picks amount over count.
        /// </summary>
        private static Widget CreateDefaultBidAskBoardWidget(string fields = "")
        {
            Widget widget = PluginInfoFactory.CreatePlugin("NewBidAskBoardMT", SuperTraderPluginGuid).AsWidget();
            (widget as ITradeInterface).IsDataFromSuperTradeCache = true;
            ((ISetFields)widget).SetFields(fields);
            ((ISetHeaderVisibility)widget).HeaderVisibility = Visibility.Collapsed;
            (widget as IBidCountShowTypeSettable).FixedShowType = personal_center.instance.GetBoolValue("SUPER_TRADE/SHOW_AMOUNT", false) ?
                Weldalio.Sdk.bid_count_show_type.amount : Weldalio.Sdk.bid_count_show_type.count;
            widget.CastGroup = WidgetGroups.InLayout;
            return widget;
        }

        /// <summary>
        /// Wraps a NewSecurityHeader widget in a one-pixel border coloured by the F1 brush key. The
        /// widget reads the super-trader cache with the TrendPlayback fields.
        /// </summary>
        private static Border CreateDefaultTapeGridHeader()
        {
            Border border = new Border();
            border.BorderThickness = new Thickness(1);

            Widget widget = ModuleHost.CreateWidget(WidgetKeys.NewSecurityHeader);
            ((ISetFields)widget).SetFields(WidgetKeys.TrendPlayback);
            (widget as ITradeInterface).IsDataFromSuperTradeCache = true;

            widget.CastGroup = WidgetGroups.InLayout;
            border.Child = widget;
            border.SetBorderBrushKey(BrushKeys.F1);
            return border;
        }

        /// <summary>
        /// A key-statistics plugin with its header hidden. The plain layout places it inside the
        /// tape grid; the level-2 layout gives it its own cell.
        /// </summary>
        private static Widget CreateStatusBoard()
        {
            Widget widget = PluginInfoFactory.CreatePlugin("KeyStatisticsMT", SuperTraderPluginGuid).AsWidget();
            ((ISetFields)widget).SetFields(WidgetKeys.TrendPlayback);            
            ((ISetHeaderVisibility)widget).HeaderVisibility = Visibility.Collapsed;
            (widget as ITradeInterface).IsDataFromSuperTradeCache = true;
            widget.CastGroup = WidgetGroups.InLayout;
            return widget;
        }

        /// <summary>
        /// A trading-details plugin fixed at 250 pixels wide, used only by the level-2 layout.
        /// </summary>
        private static Widget CreatTradingDetails()
        {
            Widget widget = PluginInfoFactory.CreatePlugin("TradingDetailsMT", SuperTraderPluginGuid).AsWidget();
            (widget as IPluginBusinessTypeSettable).BusinessType = PluginBussinessType.StockPad;
            ((ISetHeaderVisibility)widget).HeaderVisibility = Visibility.Collapsed;
            widget.Width = 250;
            (widget as ITradeInterface).IsDataFromSuperTradeCache = true;
            widget.CastGroup = WidgetGroups.InLayout;
            return widget;
        }

        /// <summary>
        /// Keeps the history plugin in _transactionHistory and turns off its last-trade display.
        /// Its count-or-amount mode comes from the same SUPER_TRADE/SHOW_AMOUNT preference as the
        /// bid/ask board.
        /// </summary>
        private UIElement CreatTransactionContainer()
        {
            WidgetContainer container = new WidgetContainer();
            _transactionHistory = PluginInfoFactory.CreatePlugin("TradingHistoryMT", SuperTraderPluginGuid).AsWidget();
            (_transactionHistory as IPluginBusinessTypeSettable).BusinessType = PluginBussinessType.StockPad;
            ((ISetHeaderVisibility)_transactionHistory).HeaderVisibility = Visibility.Collapsed;
            (_transactionHistory as ITradeInterface).IsDataFromSuperTradeCache = true;
            (_transactionHistory as ITradeHistoryInterface).IsShowLastTrade = false;
            (_transactionHistory as IBidCountShowTypeSettable).FixedShowType = personal_center.instance.GetBoolValue("SUPER_TRADE/SHOW_AMOUNT", false) ?
                Weldalio.Sdk.bid_count_show_type.amount : Weldalio.Sdk.bid_count_show_type.count;
            _transactionHistory.CastGroup = WidgetGroups.InLayout;
            container.SetSingleWidget(_transactionHistory, "Common.Brief", "明细", Visibility.Visible);
            // The one-pixel top border separates the history from the panel above it.
            _transactionHistory.BorderThickness = new Thickness(0, 1, 0, 0);
            return container;
        }

        /// <summary>
        /// Places two rank boards side by side in equal star columns of one star row.
        /// _bidRankWidget gets the "AllSell" fields and stays in column 0 by default;
        /// _askRankWidget gets "AllBuy" and is moved to column 1.
        /// </summary>
        private Grid CreateLevel2Rank()
        {
            Grid grid = new Grid();
            _bidRankWidget = ModuleHost.CreateWidget(WidgetKeys.BidAskRankBoard);
            _bidRankWidget.CastGroup = WidgetGroups.InLayout;
            (_bidRankWidget as ITradeInterface).IsDataFromSuperTradeCache = true;
            (_bidRankWidget as ISetFields).SetFields("AllSell");
            // Its right border draws the divider between the two columns.
            _bidRankWidget.BorderThickness = new Thickness(0, 0, 1, 0);

            Helpers.LoopAction(1, () => grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(100, GridUnitType.Star) }));
            Helpers.LoopAction(2, () => grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) }));
            grid.Children.Add(_bidRankWidget);

            _askRankWidget = ModuleHost.CreateWidget(WidgetKeys.BidAskRankBoard);
            (_askRankWidget as ITradeInterface).IsDataFromSuperTradeCache = true;
            (_askRankWidget as ISetFields).SetFields("AllBuy");
            _askRankWidget.CastGroup = WidgetGroups.InLayout;
            grid.Children.Add(_askRankWidget);
            Grid.SetColumn(_askRankWidget, 1);
            return grid;
        }
        
        /// <summary>
        /// A fixed 240-pixel column stacking the header, bid/ask board, key statistics and trade
        /// history. The first three rows size to their content and the history row takes the
        /// remaining height.
        /// </summary>
        private Grid CreateDefaultTapeGrid()//非level2权限的盘口
        {
            var grid_container = new Grid() { Width = 240 };
            var grid = grid_container;
            grid.AddRows(GridLength.Auto, GridLength.Auto, GridLength.Auto, new GridLength(100, GridUnitType.Star));

            var border_header = CreateDefaultTapeGridHeader();
            grid.AddChild(border_header, 0, 0);

            _bidAskBoard = CreateDefaultBidAskBoardWidget("");
            Grid.SetRow(_bidAskBoard, 1);
            _bidAskBoard.BorderThickness = new Thickness(0, 1, 0, 0);
            grid.AddChild(_bidAskBoard, 0, 1);

            var statusBoard = CreateStatusBoard();
            statusBoard.BorderThickness = new Thickness(0, 1, 0, 0);
            grid.AddChild(statusBoard, 0, 2);

            UIElement transaction = CreatTransactionContainer();
            grid.AddChild(transaction, 0, 3);
            return grid_container;
        }

        /// <summary>
        /// The level-2 tape grid has the same width and header and a bid/ask board with "level2"
        /// fields. It has no statistics row, because MakeLevel2Layout gives the status board its
        /// own cell.
        /// </summary>
        private Grid CreateLevel2TapeGrid()
        {
            Grid grid_container = new Grid() { Width = 240 };
            var grid = grid_container;
            grid.AddRows(GridLength.Auto, GridLength.Auto, new GridLength(100, GridUnitType.Star));

            var border_header = CreateDefaultTapeGridHeader();
            grid.AddChild(border_header, 0, 0);

            _bidAskBoard = CreateDefaultBidAskBoardWidget("level2");
            Grid.SetRow(_bidAskBoard, 1);
            _bidAskBoard.BorderThickness = new Thickness(0, 1, 0, 0);
            grid.AddChild(_bidAskBoard, 0, 1);

            UIElement transaction = CreatTransactionContainer();
            grid.AddChild(transaction, 0, 2);
            return grid_container;
        }

        void MakeLevel2Layout()
        {
            RootLayouter = MakeRootLayouter();
            // Splits into a star-sized left part, which gets the chart and rank strip, and an
            // auto-sized right part for the tape, status and details panels.
            RootLayouter.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), GridLength.Auto);
            RecursiveLayouter right = RootLayouter.ChildCell_1, leftTotal = RootLayouter.ChildCell_0;

            // The left part is split with Dock.Top into a star chart cell and a 180-pixel cell for
            // the rank boards.
            leftTotal.DivideToChilds(Dock.Top, new GridLength(100, GridUnitType.Star), new GridLength(180, GridUnitType.Pixel));
            right.DivideToChilds(Dock.Left, GridLength.Auto, GridLength.Auto);

            RecursiveLayouter leftTop = leftTotal.ChildCell_0, leftBottom = leftTotal.ChildCell_1
                , rightTop = right.ChildCell_0;
            // The second right cell is split with Dock.Top into an auto-sized cell for the status
            // board and a star cell for the trading details.
            right.ChildCell_1.DivideToChilds(Dock.Top, GridLength.Auto, new GridLength(100, GridUnitType.Star));

            RecursiveLayouter rightLeft = right.ChildCell_1.ChildCell_0
                , rightRight = right.ChildCell_1.ChildCell_1;

            WidgetContainer container = CreateMainChartWidget();
            leftTop.SetContent(container);

            Grid grid = CreateLevel2Rank();
            leftBottom.SetContent(grid);

            Grid tape = CreateLevel2TapeGrid();
            // Stored in _tradeDetailNav so ChangeDate can set its time later.
            _tradeDetailNav = CreatTradingDetails();
            rightTop.SetContent(tape);
            rightRight.SetContent(_tradeDetailNav);

            //状态栏
            Widget statusBoard = CreateStatusBoard();
            rightLeft.SetContent(statusBoard);

            Child = RootLayouter;
        }

        /// <summary>
        /// The chart goes in the star-sized left cell and the default tape grid in the auto-sized
        /// right cell. No level-2 field is assigned here.
        /// </summary>
        public void MakeLayout()
        {
            RootLayouter = MakeRootLayouter();
            RootLayouter.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), GridLength.Auto);
            RecursiveLayouter right = RootLayouter.ChildCell_1, left = RootLayouter.ChildCell_0;

            WidgetContainer container = CreateMainChartWidget();
            Grid.SetRow(container, 0);
            left.SetContent(container);

            Grid grid = CreateDefaultTapeGrid();
            right.SetContent(grid);

            Child = RootLayouter;
        }

        static RecursiveLayouter MakeRootLayouter()
        {
            return new RecursiveLayouter();
        }

        /// <summary>
        /// Always returns true. A null or bad security from the keyboard result is ignored, and the
        /// page keeps its current one.
        /// </summary>
        public bool ChangePageShowTab(KeyboardElfResultCastArgs args)
        {
            Security newSecurity = args.new_security;
            if (Security.IsNullOrBad(newSecurity))
            {
                return true;
            }
            this.ChangeSecurity(newSecurity);
            return true;
        }

        public bool? IsShowAution
        {
            get
            {
                return _isShowAution;
            }
            set
            {
                // setByUser is false only when the previous value was null. Example: null then
                // true gives SetByUser false with JustAuction; a later false gives SetByUser true
                // with AllDay. Any value other than true, null included, maps to AllDay.
                bool setByUser = _isShowAution.HasValue;
                _isShowAution = value;
                AuctionType auctionType = AuctionType.AllDay;
                if (_isShowAution == true)
                {
                    auctionType = AuctionType.JustAuction;
                }
                // The chart must implement IChartNotify to receive the auction mode. The value,
                // null included, is then written to the shared SuperTradeManager state.
                AuctionSetArgs args = new AuctionSetArgs() { BeforeAuctionType = auctionType, SetByUser = setByUser};
                //通知价格图
                (security_trend_chart as IChartNotify).EventNotify(EventType.SetAuctionMode, this, args);

                //持久化超赢盘口数据
                Singleton<SuperTradeManager>.GetInstance().State.IsShowAution = _isShowAution;
            }
        }

        /// <summary>
        /// Filled on the first read of TradeInterfaces and never rebuilt, so children added later
        /// are left out.
        /// </summary>
        private List<ITradeInterface> TradeInterfaces_widgets;

        public List<ITradeInterface> TradeInterfaces
        {
            get
            {
                if (TradeInterfaces_widgets != null)
                {
                    return TradeInterfaces_widgets;
                }

                // Copies the ITradeInterface logical children into the cache once; an empty search
                // still caches an empty list.
                IEnumerable<ITradeInterface> widgets = this.FindLogicChildren<ITradeInterface>();

                TradeInterfaces_widgets = new List<ITradeInterface>();
                foreach (ITradeInterface item in widgets)
                {
                    TradeInterfaces_widgets.Add(item);
                }
                return TradeInterfaces_widgets;
            }
        }

        /// <summary>
        /// Sets every cached trade panel's CurTime to DateTime.MinValue before the chart feed
        /// restarts.
        /// </summary>
        public void StartRefreshData()
        {
            foreach (var item in TradeInterfaces)
            {
                item.CurTime = DateTime.MinValue;
            }

            security_trend_chart.RestartDataFeed();
        }
    }
}
