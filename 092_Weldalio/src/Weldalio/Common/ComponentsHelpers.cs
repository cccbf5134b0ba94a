/*
 * Builds the chart add-ons for one chart family from lists of requested kinds. GeneratorComponents
 * maps each ComponentType to IChartFunction objects and returns them in request order. Some kinds
 * are limited to certain families or depend on a special config flag. GeneratorMenuItems maps each
 * IMenuItemsTypecs value to WPF Controls for a chart menu. Several of those controls also
 * implement chart functions and are appended to the caller's function list, so one object serves
 * both roles. A few branches take objects from shared accessors or register them with a manager
 * instead of keeping them local to the returned list.
 */
using System.Collections.Generic;

using Weldalio.DataVisualization.Interface;
using Weldalio.DataVisualization.Component;
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.Sdk;
using Weldalio.Util;
using Weldalio.Core.Auth.V1;
using System.Windows.Controls;

namespace Weldalio.Common
{
    /// <summary>
    /// Only static factory methods; the class keeps no state of its own, and anything shared lives
    /// in the accessors and the draw-line manager it reaches.
    /// </summary>
    public class ComponentsHelpers
    {

        /// <summary>
        /// Walks listType in order and turns each kind into zero, one or two functions. Unmatched
        /// kinds, and kinds whose branch has no case for the given family, add nothing; BTS_POINT
        /// adds two. An empty listType gives an empty list, and a null one throws at the foreach.
        /// Repeating a kind runs its branch again, which creates new objects for most kinds.
        /// </summary>
        public static List<IChartFunction> GeneratorComponents(ChartFamily family, List<ComponentType> listType)
        {
            // A new list on every call, so callers never share the returned list between charts.
            List<IChartFunction> funcList = new List<IChartFunction>();
            foreach (ComponentType type in listType)
            {
                // The DATAEXPORT and CandleKxydReport checks are standalone ifs outside the
                // else-if chain below, so after either matches, the chain is still evaluated for
                // the same type.
                if (type == ComponentType.DATAEXPORT)
                {
                    funcList.Add(new DataExport());
                }
                if (type == ComponentType.CandleKxydReport)
                {
                    funcList.Add(new CandleLineReport());
                }
                // From here a single else-if chain takes at most one branch per type; order only
                // matters where two branches test the same type, as TREND_BIG_TRADE does further
                // down.
                if (type == ComponentType.F10_FUNCTION_ITEM)
                {
                    funcList.Add(new AuctionMenuItem());
                }
                else if (type == ComponentType.BottomCandlePriceLine)
                {
                    funcList.Add(new CandleBottomLine());
                }
                else if (type == ComponentType.NewStockIssuePrice)
                {
                    funcList.Add(new NewStockIssuePrice());
                }
                else if (type == ComponentType.LWPLINE)
                {
                    // Business and KXDY charts get the same BussinessLineControler; any other
                    // family fails both tests and gets nothing for LWPLINE.
                    if (family == ChartFamily.FAMILY_BUSSINESS)
                    {
                        funcList.Add(new BussinessLineControler());
                    }
                    else if (family == ChartFamily.FAMILY_KXDY)
                    {
                        funcList.Add(new BussinessLineControler());
                    }
                }
                else if (type == ComponentType.MANY_T_LINES)
                {
                    // The draw-line function is wired to the main chart's events through
                    // ChartFunctionHelper before it is handed out.
                    DrawLineChartFunction drawLineChartFunction = new DrawLineChartFunction();
                    ChartFunctionHelper.WidthMainChartEvents(drawLineChartFunction);
                    funcList.Add(drawLineChartFunction);
                    // Also stored in the DrawlineManager instance's DrawLineChartFunctions, so
                    // that manager keeps a reference beyond the returned list, and each
                    // MANY_T_LINES request adds one more entry there.
                    DrawlineManager.GetInstance().DrawLineChartFunctions.Add(drawLineChartFunction);
                }
                else if (type == ComponentType.FLOAT_WINDOW)
                {
                    // Each listed family gets its own FloatWindow with ChartFamily set to match.
                    // Business, realtime and super trend set IsNeedReverseNotify, while KXDY
                    // leaves it at its default. Families not listed get no float window.
                    if (family == ChartFamily.FAMILY_BUSSINESS)
                    {
                        funcList.Add(new FloatWindow(true)
                        {
                            ChartFamily = ChartFamily.FAMILY_BUSSINESS,
                            IsNeedReverseNotify = true
                        });
                    }
                    else if (family == ChartFamily.FAMILY_KXDY)
                    {
                        funcList.Add(new FloatWindow(true)
                        {
                            ChartFamily = ChartFamily.FAMILY_KXDY
                        });
                    }
                    else if (family == ChartFamily.FAMILY_REALTIME)
                    {
                        funcList.Add(new FloatWindow(true)
                        {
                            ChartFamily = ChartFamily.FAMILY_REALTIME,
                            IsNeedReverseNotify = true
                        });
                    }
                    else if (family == ChartFamily.FAMILY_SUPER_TREND)
                    {
                        funcList.Add(new FloatWindow(true)
                        {
                            ChartFamily = ChartFamily.FAMILY_SUPER_TREND,
                            IsNeedReverseNotify = true
                        });
                    }
                }
                else if (type == ComponentType.POSITIONLINE)
                {
                    // PositionLine copies the caller's family as given, so unlike the float window
                    // it is created for every family.
                    funcList.Add(new PositionLine()
                    {
                        chartFamily = family
                    });
                }
                else if (type == ComponentType.TRADELINE && Helpers.GetSpecialConfig(Weldalio.Sdk.Functions.YES_BRITEZA_IN_QUOTE,true))
                {
                    // Added only when Helpers.GetSpecialConfig for YES_BRITEZA_IN_QUOTE, called
                    // with true as its second argument, returns true. When it returns false the
                    // condition fails and the chain moves on, but no later branch tests TRADELINE,
                    // so nothing is added.
                    funcList.Add(new TradeConditionLine() { chartFamily = family });
                }
                else if (type == ComponentType.QUICK_TRADE_FEATURE && Helpers.GetSpecialConfig(Weldalio.Sdk.Functions.YES_BRITEZA_IN_QUOTE, true))
                {
                    // Uses the same config flag as TRADELINE, so the result of that flag decides
                    // whether either trade feature is created.
                    funcList.Add(new QuickTradeFeature() { chartFamily = family });
                }
                else if (type == ComponentType.HISTORY_TREND_COMPONENT)
                {
                    // The reverse-notify flag is set before the component enters the list.
                    NewHistoryTrendComponent historyTrendComponet = new NewHistoryTrendComponent();
                    historyTrendComponet.IsNeedReverseNotify = true;
                    funcList.Add(historyTrendComponet);
                }
                else if (type == ComponentType.INDICATOR_WINDOW)
                {
                    funcList.Add(new IndicatorManageWin());
                }
                else if (type == ComponentType.INDICTORSETTING)
                {
                    // Adds the object from IndicatorSettingManager.Instance rather than
                    // constructing one, so this call neither creates nor resets it.
                    funcList.Add(IndicatorSettingManager.Instance);
                }
                else if (type == ComponentType.LIMIT_UP_AXIS_MENU_ITEM)
                {
                    // A menu-item class used here as a chart function; GeneratorMenuItems creates
                    // another one for LIMIT_UP_AXIS_ITEM and puts it into both of its lists.
                    LimitUpAxisMenuItem limitUpAxisMenuItem = new LimitUpAxisMenuItem();
                    funcList.Add(limitUpAxisMenuItem);
                }
                else if (type == ComponentType.OVERINDICATOR_MANAGE)
                {
                    OverIndicatorManage indicatorWin = new OverIndicatorManage();
                    funcList.Add(indicatorWin);
                }
                else if (type == ComponentType.OVERINDICATOR_TITLE_MANAGER)
                {
                    OverIndicatorTitleManager indicatorWin = new OverIndicatorTitleManager();
                    funcList.Add(indicatorWin);
                }
                else if (type == ComponentType.VARITY_OVERLAPPING_MANAGE)
                {
                    // Comes from Singleton<VarityOverlappingManage>.GetInstance(), and
                    // IsNeedReverseNotify is set on the object that accessor returns, not on a
                    // locally built one.
                    VarityOverlappingManage overlappingWin = Singleton<VarityOverlappingManage>.GetInstance();
                    overlappingWin.IsNeedReverseNotify = true;
                    funcList.Add(overlappingWin);
                }
                else if (type == ComponentType.OVERLAPINDICATOR_TITLE_MANAGER)
                {
                    OverlapTitleManager OverlapTitleManager = new OverlapTitleManager();
                    funcList.Add(OverlapTitleManager);
                }
                else if (type == ComponentType.CHANGE_BIG_SHOW_TYPE)
                {
                    // As with the overlapping manager, the flag is set on the object returned by
                    // GetSingleton instead of on a new instance.
                    ChangeAxisYTypeManager showTypeManag = ChangeAxisYTypeManager.GetSingleton();
                    showTypeManag.IsNeedReverseNotify = true;
                    funcList.Add(showTypeManag);
                }
                else if (type == ComponentType.CAP_CONTROL)
                {
                    CapControl capControl = new CapControl();
                    funcList.Add(capControl);
                }
                else if (type == ComponentType.LAST_PRICE_TAG)
                {
                    LastPriceTag lastPriceTag = new LastPriceTag();
                    funcList.Add(lastPriceTag);
                }
                else if (type == ComponentType.INTERVAL_STATISTICS_COMPONENT)
                {
                    IntervalStatisticsFunction intervalStatisticsFunction = new IntervalStatisticsFunction();
                    funcList.Add(intervalStatisticsFunction);
                }
                else if (type == ComponentType.F10BOX)
                {
                    F10Box f10Box = new F10Box();
                    funcList.Add(f10Box);
                }
                else if (type == ComponentType.TREND_BIG_TRADE && family == ChartFamily.FAMILY_BUSSINESS)
                {
                    // TREND_BIG_TRADE is split by family across two branches: business gets
                    // TrendBigTrade and super trend gets SuperTrendBigTrade. For any other family
                    // both conditions fail, and since no later branch tests this type, nothing is
                    // added.
                    TrendBigTrade trendBigTrade = new TrendBigTrade();
                    funcList.Add(trendBigTrade);
                }
                else if (type == ComponentType.TREND_BIG_TRADE && family == ChartFamily.FAMILY_SUPER_TREND)
                {
                    SuperTrendBigTrade superTrendBigTrade = new SuperTrendBigTrade();
                    funcList.Add(superTrendBigTrade);
                }
                else if (type == ComponentType.DANMAKU_CONTROL)
                {
                    if (family == ChartFamily.FAMILY_BUSSINESS)
                    {
                        // Danmaku is created only for business charts; other families match the
                        // type but add nothing.
                        DanmakuControl danmakuControl = new DanmakuControl();
                        funcList.Add(danmakuControl);
                    }
                }
                else if (type == ComponentType.BTS_POINT)
                {
                    // One BTS_POINT request yields two functions, the single-day and the many-days
                    // points, both tagged with the caller's family and added in that order.
                    var bTSpoints = new BTSpoints() { chartFamily = family };
                    var bTSpointsmanydays = new ManyDaysBTSpoints() { chartFamily = family };
                    funcList.Add(bTSpoints);
                    funcList.Add(bTSpointsmanydays);
                }
                else if (type == ComponentType.LIMIT_UP_DOWN_AND_NOTICE_MANAGEMENT)
                {
                    // The reverse-notify flag is turned on before the management component is
                    // added.
                    LimitUpDownAndNoticeManagement management = new LimitUpDownAndNoticeManagement();
                    management.IsNeedReverseNotify = true;
                    funcList.Add(management);
                }
                else if (type == ComponentType.STOCK_INFO)
                {
                    // STOCK_INFO and KX_STOCK_INFO produce different info classes, TrendInfoMine
                    // here and CandleInfoMine below.
                    funcList.Add(new TrendInfoMine());
                }
                else if (type == ComponentType.KX_STOCK_INFO)
                {
                    funcList.Add(new CandleInfoMine());
                }
                else if (type == ComponentType.OVERLAP_SERIES_TITLE)
                {
                    funcList.Add(new KxydSeriesLabel());
                }
                else if (type == ComponentType.CHIPS_CONTAINER)
                {
                    funcList.Add(new ChipsContainer());
                }
                else if (type == ComponentType.COURIR_BOX)
                {
                    funcList.Add(new CourierBox());
                }
                else if (type == ComponentType.REAL_TIME_VALUATION_LINE)
                {
                    funcList.Add(new RealTimeValuationLine());
                }
                else if (type == ComponentType.UNDERLYING_STOCK_LINE)
                {
                    UnderlyingStockLine underlyingStockLine = new UnderlyingStockLine();
                    funcList.Add(underlyingStockLine);
                }
                else if (type == ComponentType.TIMEAREASHADOW_COMPONENT)
                {
                    funcList.Add(new TimeAreaShadow());
                }
                else if (type == ComponentType.TREND_ORDER_LINE_COMPONENT)
                {
                    funcList.Add(new TrendOrderLine());
                }
                else if (type == ComponentType.DELEGATE_DETAIL_COMPONENT)
                {
                    funcList.Add(new DelegateDetail());
                }
                else if (type == ComponentType.CANDLE_PRICE_LIMIT)
                {
                    funcList.Add(new CandlePriceLimits());
                }
                else if (type == ComponentType.INDICATORTITLECOMPONENT)
                {
                    funcList.Add(new IndicatorTitleComponent());
                }
                else if (type == ComponentType.HISTORY_TREND_BIGBOAT)
                {
                    funcList.Add(new HistoryTrendBTSpoints());
                }
                else if (type == ComponentType.TREND_AI_TOP_BOTTOM)
                {
                    funcList.Add(new TrendAiTopBottomAuthority());
                }
                else if (type == ComponentType.CHART_NOTIFY_COMPONENT)
                {
                    // This is the last branch; a type that matched nothing above falls out of the
                    // chain without error.
                    funcList.Add(new ChartNotifyComponent());
                }
			}
            // The list holds functions in request order, with the two BTS_POINT entries next to
            // each other.
            return funcList;
        }

        /// <summary>
        /// Builds one or more menu controls for each requested IMenuItemsTypecs, in order. As a
        /// side effect, every created item that doubles as a chart function is also appended to
        /// FuncList: price cage, limit-up axis, auction, overlap, overlap indicator, chuquan, drag
        /// float window, delegate, and the bid and ask order lines. FuncList must therefore be
        /// non-null whenever one of those types is requested. isTool is passed only to the items
        /// that expose it.
        /// </summary>
        public static List<Control> GeneratorMenuItems(ChartFamily family, List<IMenuItemsTypecs> listType, List<IChartFunction> FuncList, bool isTool = false)
        {
			// Level-2 status is read once before the loop and reused. It only affects
			// VOLUMEMONITORPUSH, yet it is read through NewProtocol.CurrentToken on every call.
			bool isLvt2 = NewProtocol.CurrentToken.AuthPassport.IsLevel2ExHS();
			List<Control> menuItems = new List<Control>();

            foreach (IMenuItemsTypecs type in listType)
            {
                // Values without a case leave the switch with nothing added. Each case builds
                // fresh controls, so a repeated value produces repeated menu entries.
                switch (type)
                {
                    case (IMenuItemsTypecs.F10_ITEM_RIGHT_MENU):
                        // Favourite add and remove entries carry resource header keys plus the
                        // Insert and Delete gesture text shown beside them.
                        menuItems.Add(new AddFavouriteMenuItem()
                        {
                             HeaderTextKey = "Charting.AddToFavourite.Futures",
                             InputGestureText = "Insert"
                        });
                        break;
                    case (IMenuItemsTypecs.F10_ITEM_REMOVE_FAVORITE_MENU):
                        menuItems.Add(new RemoveFavouriteMenuItem()
                        {
                            HeaderTextKey = "Charting.RemoveFromFavourite.Futures",
                            InputGestureText = "Delete"
                        });
                        break;
                    case (IMenuItemsTypecs.ADD_BLOCK_SIMPLE):
                        menuItems.Add(new AddBlockMenuItem());
                        break;
                    case (IMenuItemsTypecs.SPLITER_MENU):
                        menuItems.Add(new SpliterMenuItem());
                        break;
                    case (IMenuItemsTypecs.STOCKB_SPLITER_MENU):
                        menuItems.Add(new SpliterMenuItemExceptSTockB());
                        break;
                    // The same price-cage object goes into the menu and into FuncList.
                    case (IMenuItemsTypecs.KLINE_PRICE_TISHI):
                        var priceCageMenuItem = new TradePriceCageMenuItem();
                        menuItems.Add(priceCageMenuItem);
                        FuncList.Add(priceCageMenuItem);
                        break;
                    case (IMenuItemsTypecs.TradeLine):
                        // Builds one parent menu whose child items depend on the family.
                        var tradeMark = new TradeMarkMenuItem();
                        // KXDY charts get header key Charting.TradeMark and children that use
                        // candle-specific header keys and not-logged-in keys.
                        if (family == ChartFamily.FAMILY_KXDY)
                        {
                            tradeMark.HeaderTextKey = "Charting.TradeMark";

                            // On KXDY the BTS show entry appears only when
                            // Helpers.GetSpecialConfig for YES_BTS, called with true as its second
                            // argument, returns true.
                            if (Helpers.GetSpecialConfig(Functions.YES_BTS, true))
                            {
                                var btsShowMenuItem = new BTSShowMenuItem()
                                {
                                    HeaderTextKey = "Charting.PositionLineBTSShow",
                                    OtherTextKey = "Charting.PositionLineBTSShowNotLogined",
                                };
                                tradeMark.Items.Add(btsShowMenuItem);
                            }

                            // Position and condition-order entries are always added for KXDY,
                            // after the optional BTS entry.
                            var positionMenuItem = new PositionMenuItem() {
                                HeaderTextKey = "Charting.PositionLineCandle",
                                OtherTextKey = "Charting.PositionLineNotLoginedCandle"
                            };
                            var orderMenuItem = new ConditionOrderMenuItem()
                            {
                                HeaderTextKey = "Charting.ConditionOrderCandle",
                                OtherTextKey = "Charting.ConditionOrderNotLoginedCandle"
                            };

                            tradeMark.Items.Add(positionMenuItem);
                            tradeMark.Items.Add(orderMenuItem);
                        }
                        else
                        {
                            // Every other family gets header key Charting.TradeMarkCandle and four
                            // children with their default keys. These include
                            // TradeEntrustMenuItem, which the KXDY branch leaves out, and the BTS
                            // entry here is not gated by YES_BTS.
                            tradeMark.HeaderTextKey = "Charting.TradeMarkCandle";
                            var btsShowMenuItem = new BTSShowMenuItem();
                            var positionMenuItem = new PositionMenuItem();
                            var modifyEntrustMenuItem = new TradeEntrustMenuItem();
                            var conditionOrderMenuItem = new ConditionOrderMenuItem();

                            tradeMark.Items.Add(btsShowMenuItem);
                            tradeMark.Items.Add(positionMenuItem);
                            tradeMark.Items.Add(modifyEntrustMenuItem);
                            tradeMark.Items.Add(conditionOrderMenuItem);
                        }
                        menuItems.Add(tradeMark);
                        break;
                    case IMenuItemsTypecs.OtherSeting:
                        menuItems.Add(new ChangeAxisYMenuItem());
                        break;
                    case IMenuItemsTypecs.ShowCap:
                        // isTool is passed through so the item knows it is built for the tool
                        // context.
                        menuItems.Add(new ShowCapMenuItem() { isTool = isTool });
                        break;
                    case (IMenuItemsTypecs.LIMIT_UP_AXIS_ITEM):
                        var limitUpaxisItem = new LimitUpAxisMenuItem();
                        menuItems.Add(limitUpaxisItem);
                        FuncList.Add(limitUpaxisItem);
                        break;

                    case (IMenuItemsTypecs.AUCTION_ITEM):
                        // Unlike the AuctionMenuItem made for F10_FUNCTION_ITEM in
                        // GeneratorComponents, this one receives isTool, and it goes into both
                        // lists.
                        var auction = new AuctionMenuItem() { isTool = isTool };
                        FuncList.Add(auction);
                        menuItems.Add(auction);
                        break;

                    case IMenuItemsTypecs.MENU_OVERLAP: //叠加
                        var MergeItem = new OverLapMenuItem();
                        menuItems.Add(MergeItem);
                        FuncList.Add(MergeItem);
                        break;
                    case IMenuItemsTypecs.MENU_OVERLAP_INIDICATOR:
                        var overlapMergeItem = new OverIndicatorMenuItem();
                        menuItems.Add(overlapMergeItem);
                        FuncList.Add(overlapMergeItem);
                        break;
                    case IMenuItemsTypecs.STOCK_NOTES:
                        menuItems.Add(new StockNotesMenuItem());
                        break;
                    case IMenuItemsTypecs.SHOW_MARK:
                        menuItems.Add(new MarkMenuItem());
                        break;

                    case IMenuItemsTypecs.CANDLE_REPORT:
                        // Shows F1 as the gesture text next to the report entry.
                        menuItems.Add(new CandleReportMenuItem() { InputGestureText = "F1" });
                        break;

                    case IMenuItemsTypecs.DATA_EXPORT:
                        menuItems.Add(new DataExportMenuItem() { });
                        break;

                    case IMenuItemsTypecs.SHOW_OWNING_BLOCK://显示所属板块
                        menuItems.Add(new OwningBlockMenuItem());
                        break;

                    case IMenuItemsTypecs.NEW_SUPER_TRADE:
                        menuItems.Add(new SuperTradeMenuItem() { isTool = isTool });
                        break;

                    case IMenuItemsTypecs.STOCK_WARN_ITEM:            
                        var stockWarn = new Weldalio.DataVisualization.Component.StockWarnMenuItem();
                        menuItems.Add(stockWarn);
                        break;

                    case IMenuItemsTypecs.CHUQUAN_ITEM:
                        // The chuquan item is shared by the menu and FuncList, like the other
                        // dual-role items.
                        var chuquan = new ChuQuanMenuItem();
                        menuItems.Add(chuquan);
                        FuncList.Add(chuquan);
                        break;
                    case IMenuItemsTypecs.KXYDMERIGE_ITEM:
                        menuItems.Add(new KXYDMenuItem() { isTool = isTool });
                        break;
                    case IMenuItemsTypecs.TREND_INFO_MINE:
                        menuItems.Add(new InfoMineMenuItem());
                        break;
                    case IMenuItemsTypecs.DRAGFLOATWINDOW_ITEM:
                        // The drag item goes into FuncList first and then into the menu; the order
                        // between the two lists has no effect here.
                        var dragItem = new DragFloatWinMenuItem();
                        FuncList.Add(dragItem);
                        menuItems.Add(dragItem);
                        break;
                    case IMenuItemsTypecs.MA_LINE:
                        menuItems.Add(new MALineMenuItem());
                        break;
                    case IMenuItemsTypecs.REAL_TIME_VALUATION_LINE:
                        menuItems.Add(new RealTimeValuationLineMenuItem());
                        break;
                    case IMenuItemsTypecs.UNDERLYING_STOCK_LINE:
                        menuItems.Add(new UnderlyingStockLineMenuItem());
                        break;
                    case IMenuItemsTypecs.GarviTiaCopurierMenuItem:
                        menuItems.Add(new GarviTiaCopurierMenuItem());
                        break;
                    case IMenuItemsTypecs.TREND_BIG_TRADE:
                        menuItems.Add(new TrendBigTradeMenuItem());
                        break;
                    case IMenuItemsTypecs.MENU_DELEGATE:
                        var delegateMenuItem = new DelegateMenuItem();
                        // The delegate item is also registered in FuncList as a chart function.
                        menuItems.Add(delegateMenuItem);
                        FuncList.Add(delegateMenuItem);
                        break;
                    case IMenuItemsTypecs.TREND_VOLUME_MONITOR:
                        // Added only when RuntimeMonitor reports company users; otherwise the case
                        // adds nothing.
                        if (RuntimeMonitor.Current.IsCompanyUsers())
                        {
                            menuItems.Add(new MarketBigVolumeMonitorMenuItem());
                        }
                        break;
                    case (IMenuItemsTypecs.CHIP10LIVE_MENU_ITEM):
                        menuItems.Add(new Ranking80MenuItem());
                        break;
                    case IMenuItemsTypecs.FreeMemoryCleanUp:
                        // Memory cleanup uses the same company-users gate as the volume monitor.
                        if (RuntimeMonitor.Current.IsCompanyUsers())
                        {
                            menuItems.Add(new FreeMemoryMenuItem());
                        }
                        break;
                    case IMenuItemsTypecs.SIMPLE_F10:
                        menuItems.Add(new SimpleF10MenuItem());
                        break;
                    case IMenuItemsTypecs.VOLUMEMONITORPUSH:
                        // Company users or level-2 users get the push entry; the ||
                        // short-circuits, so isLvt2 only matters for users who are not company
                        // users.
                        if (RuntimeMonitor.Current.IsCompanyUsers() || isLvt2)
                        {
                            menuItems.Add(new MarketBigVolumePushMenuItem());
                        }
                        break;
                    case IMenuItemsTypecs.TrendPlayBack:
                        menuItems.Add(new TrendPlaybackMenuItem());
                        break;
                     case IMenuItemsTypecs.TrendOrderBidLine:
                        // One TrendOrderBidLine request adds a bid item and an ask item, bid
                        // first, to both FuncList and the menu.
                        var trendBidOrderLineMenuItem = new TrendBidOrderLineMenuItem() { };
                        var trendAskOrderLineMenuItem = new TrendAskOrderLineMenuItem() { };
                        FuncList.Add(trendBidOrderLineMenuItem);
                        FuncList.Add(trendAskOrderLineMenuItem);
                        menuItems.Add(trendBidOrderLineMenuItem);
                        menuItems.Add(trendAskOrderLineMenuItem);
                        break;
                }
            }

            // Returns only the controls; the function-list additions were already made in place on
            // the caller's FuncList.
            return menuItems;
        }
    }


}
