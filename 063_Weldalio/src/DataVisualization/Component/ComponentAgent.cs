/*
 * Builds a chart group's context menu and its list of chart functions from enum lists.
 * BindChartGroupContextMenu turns MenuItemType values into controls through InitMenuItems. That
 * method also appends the controls that double as chart functions to the caller's function list.
 * The controls then go into a new ContextMenu on the group's Widget, whose opening handler
 * refreshes hotkey gesture text and passes the current security and period to each IMenuItem.
 * InitFunctionByComponentType maps ComponentType values to new function objects, and the
 * RegisterFunctionByComponentType overloads hand a finished list to a chart group or an indicator
 * selector. The agent holds no fields; callers own every list.
 */
using System.Collections.Generic;
using System.Linq;
using Weldalio.Interface;
using Weldalio.DataVisualization.Interface;
using Weldalio.Core;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Flight.Base;
using Weldalio.CompositeControl;

namespace Weldalio.DataVisualization.Component
{
    public class ComponentAgent : IComponentAgent
    {
        public ComponentAgent(ViewableModule parent_module)
        {

        }

        /// <summary>
        /// 绑定图组的右键菜单
        /// </summary>
        /// <param name="chartGroup"></param>
        /// <param name="memuList"></param>
        public void BindChartGroupContextMenu(IRefactoryChartGroup chartGroup, List<MenuItemType> memuList, ref List<IChartFunction> functionList)
        {
            // A fresh list per call keeps controls from being shared between groups, since a WPF
            // element can have only one logical parent.
            List<Control> trendMenuItemList = new List<Control>();
            // functionList is filled here as a side effect, so the caller must register it
            // afterwards for the menu-backed functions to work.
            InitMenuItems(memuList, ref trendMenuItemList, ref functionList);

            BindChartGroupMenuItems(chartGroup, trendMenuItemList);
        }

        /// <summary>
        /// The order of memuList is the menu order. An enum value with no case adds nothing.
        /// Listing a value twice creates two separate controls. Both lists are appended to in place
        /// and never cleared.
        /// </summary>
        public void InitMenuItems(List<MenuItemType> memuList, ref List<Control> menuItemList, ref List<IChartFunction> functionList)
        {
            foreach (MenuItemType item in memuList)
            {
                // Stays null for an enum value without a case, and the null check at the end
                // filters that out.
                Control controlItem = null;
                switch (item)
                {
                    case MenuItemType.MenuItemType_Separator://分割线
                        controlItem = new Separator();
                        break;
                    case MenuItemType.MenuItemType_PlaceAnOrderQuickly:
                        controlItem = new PlaceOrderMenuItem();
                        break;
                    case MenuItemType.MenuItemType_SmartOrder:
                        controlItem = new ConditionOrderMenuItem();
                        break;
                    case MenuItemType.MenuItemType_AddToOptional:
                        // Header key and gesture text are fixed at creation. On a MenuItem,
                        // InputGestureText is display text only, and GetMenuGestureText never
                        // rewrites these types.
                        controlItem = new AddFavouriteMenuItem
                        {
                            HeaderTextKey = "Charting.AddToFavourite.Futures",
                            InputGestureText = "Insert"
                        };
                        break;
                    case MenuItemType.MenuItemType_DeleteFromOptional:
                        controlItem = new RemoveFavouriteMenuItem
                        {
                            HeaderTextKey = "Charting.RemoveFromFavourite.Futures",
                            InputGestureText = "Delete"
                        };
                        break;

                    case MenuItemType.MenuItemType_AddToBlock:
                        controlItem = new AddBlockMenuItem();
                        break;
                    case MenuItemType.MenuItemType_QuamevikPosition:
                        controlItem = new PositionMenuItem();
                        break;
                    case MenuItemType.MenuItemType_CodeAuction:
                        controlItem = new AuctionMenuItem();
                        // The same object serves as both a menu entry and a chart function, so
                        // state set through one role is seen through the other.
                        functionList.Add(controlItem as IChartFunction);
                        break;

                    case MenuItemType.MenuItemType_Overlap:
                        controlItem = new OverLapMenuItem();
                        functionList.Add(controlItem as IChartFunction); break;

                    case MenuItemType.MenuItemType_QuoteNotes:
                        controlItem = new StockNotesMenuItem { HeaderTextKey = "Charting.MyNotesFuture" };
                        break;
                    case MenuItemType.MenuItemType_GamingBlock:
                        controlItem = new OwningBlockMenuItem();
                        break;
                    case MenuItemType.MenuItemType_WarningText:
                        // Reuses the same shape as the notes entry: a plain control with a
                        // resource key and no function registration.
                        controlItem = new StockWarnMenuItem { HeaderTextKey = "Charting.StockWarningFuture" }; break;
                    case MenuItemType.MenuItemType_SetMark:
                        controlItem = new DrawLineWarnMenuItem(); break;
                    case MenuItemType.MenuItemType_AverageLine:
                        controlItem = new AverigeShowOrHideMenuItem();
                        functionList.Add(controlItem as IChartFunction); break;
                    case MenuItemType.MenuItemType_AverageLineSetting:
                        controlItem = new AverageLineSettingMenuItem();
                        functionList.Add(controlItem as IChartFunction); break;
                    case MenuItemType.MenuItemType_Weight:
                        controlItem = new ChuQuanMenuItem();
                        functionList.Add(controlItem as IChartFunction); break;
                    case MenuItemType.MenuItemType_KLineType:
                        controlItem = new KLineTypeMenuItem();
                        functionList.Add(controlItem as IChartFunction); break;
                    case MenuItemType.MenuItemType_GeneralSetting:
                        controlItem = new ChartSettingMenuItem(); break;
                    case MenuItemType.MenuItemType_IndicatorAmend:
                        controlItem = new IndicatorModifyMenuItem();
                        functionList.Add(controlItem as IChartFunction); break;
                    case MenuItemType.MenuItemType_UpDownServeExchange:
                        // This type is also one of those whose gesture text is refreshed from the
                        // hotkey table on every opening.
                        controlItem = new AxisOverTurnMenuItem(); break;
                    case MenuItemType.MenuItemType_TrendAxisTypeSetting:
                        controlItem = new TrendAxisTypeMenuItem(); break;
                    case MenuItemType.MenuItemType_VolAxisPositionSetting:
                        controlItem = new CandleYaxisPositionMenuItem(); break;
                    case MenuItemType.MenuItemType_TrendChartBSMark:
                        controlItem = new TrendBSMarkMenuItem(); break;
                    case MenuItemType.MenuItemType_CandleChartBSMark:
                        controlItem = new CandleBSMarkMenuItem(); break;
                    case MenuItemType.MenuItemType_FunctionVisibleMenuItem:
                        controlItem = new FunctionVisibleMenuItem();
                        functionList.Add(controlItem as IChartFunction); break;
                    case MenuItemType.MenuItemType_LocateCloseTag:
                        controlItem = new LocateCandleTimeMenuItem();
                        functionList.Add(controlItem as IChartFunction); break;
                    case MenuItemType.MenuItemType_DeleteDiyArbitrage://设置自定义价差删除
                        // Like the remove-favourite entry, it shows Delete as fixed display text.
                        controlItem = new DeleteDiyArbitrageMenuItem {
                            InputGestureText = "Delete"
                        }; break;
                    case MenuItemType.MenuItemType_EditDiyArbitrage://设置自定义价差编辑
                        controlItem = new EditDiyArbitrageMenuItem(); break;
                    case MenuItemType.MenuItemType_TradeDiyArbitrage://设置自定义价差交易
                        controlItem = new TradeDiyArbitrageMenuItem(); break;
                    case MenuItemType.MenuItemType_StrategyBacktesting://操盘策略回测
                        controlItem = new StrategyBacktestingMenuItem(); break;
                }

                if (controlItem != null)
                {
                    // Only non-null controls reach the menu list, in the same order as memuList.
                    menuItemList.Add(controlItem);
                }
            }
        }

        #region 私有函数


        /// <summary>
        /// The group must be a Widget, or the casts below yield null and the assignment fails. Any
        /// existing ContextMenu is replaced. The handler is removed before being added, so binding
        /// the same group twice through this agent leaves one subscription. Removing a handler that
        /// was never attached does nothing.
        /// </summary>
        private void BindChartGroupMenuItems(IRefactoryChartGroup chartGroup, List<Control> trendMenuItemList)
        {
            ContextMenu menu = new ContextMenu();
            foreach (Control menuItem in trendMenuItemList)
            {
                menu.Items.Add(menuItem);
            }

            (chartGroup as Widget).ContextMenu = menu;
            (chartGroup as Widget).ContextMenuOpening -= ChartGroup_ContextMenuOpening;
            (chartGroup as Widget).ContextMenuOpening += ChartGroup_ContextMenuOpening;
        }

        /// <summary>
        /// Runs each time the group's menu is about to open, before WPF shows it.
        /// </summary>
        private void ChartGroup_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            Widget widget = sender as Widget;
            ContextMenu menu = widget.ContextMenu;
            // The menu is prepared only when the sender is both ISecuritySettable and an
            // IRefactoryChartGroup. Otherwise the event is left unhandled and the menu opens as it
            // is.
            if (widget != null && menu != null && widget is ISecuritySettable && widget is IRefactoryChartGroup)
            {
                Security security = (widget as ISecuritySettable).Security;
                // Marking ContextMenuOpening handled stops WPF from opening the menu, so a chart
                // without a security shows no menu at all.
                if (security == null)
                {
                    e.Handled = true;
                    return;
                }

                // Every entry other than a Separator must be a MenuItem for the cast below.
                foreach (object item in menu.Items)
                {
                    if (item is Separator)
                        continue;
                    //绑定带有InputGestureText的对象
                    GetMenuGestureText((MenuItem)item);
                    // Each IMenuItem gets the same security and the group's current period, so
                    // items can adapt to the chart on every opening.
                    if (item is IMenuItem menuItem)
                    {
                        menuItem.OnNotifyContextMenuOpening(security, (sender as IRefactoryChartGroup).module_period);
                    }
                    else
                    {
                        // An item without IMenuItem marks the event handled, which suppresses the
                        // menu for this opening, though the loop still visits the remaining items.
                        e.Handled = true;
                    }

                }
            }
        }

        /// <summary>
        /// Each branch looks up the enabled global hotkey for one feature and shows its value as
        /// gesture text. A missing or disabled hotkey gives null, and the literal placeholder value
        /// is also turned into null, so no text shows. SingleOrDefault throws if two enabled
        /// entries share the same enum. The branches test with "is" in this order, so a subclass
        /// matches its base type's branch. Types not listed keep the gesture text they were built
        /// with.
        /// </summary>
        private void GetMenuGestureText(MenuItem menuItem)
        {
            if (menuItem is ConditionOrderMenuItem)
            {
                // Example: if the enabled entry for the condition-order enum holds a key name,
                // that name appears beside the item. If the entry is disabled, the gesture text is
                // cleared.
                var cur_global_hotkey = HotKeyManager.HotKeyGlobalValueList.Where(hotKey => hotKey.GlobalEnable).
                   SingleOrDefault(hotKey => hotKey.GlobalHotkeyEnum == HotkeyEnum.条件单)?.GlobalHotKeyValue;
                menuItem.InputGestureText = cur_global_hotkey == "无" ? null : cur_global_hotkey;
            }
            else if (menuItem is OverLapMenuItem)
            {
                var cur_global_hotkey = HotKeyManager.HotKeyGlobalValueList.Where(hotKey => hotKey.GlobalEnable).SingleOrDefault(hotKey => hotKey.GlobalHotkeyEnum == HotkeyEnum.品种对比)?.GlobalHotKeyValue;
                menuItem.InputGestureText = cur_global_hotkey == "无" ? null : cur_global_hotkey;
            }
            else if (menuItem is DrawLineWarnMenuItem)
            {
                var cur_global_hotkey = HotKeyManager.HotKeyGlobalValueList.Where(hotKey => hotKey.GlobalEnable).SingleOrDefault(hotKey => hotKey.GlobalHotkeyEnum == HotkeyEnum.闪电标注)?.GlobalHotKeyValue;
                menuItem.InputGestureText = cur_global_hotkey == "无" ? null : cur_global_hotkey;
            }
            else if (menuItem is AxisOverTurnMenuItem)
            {
                var cur_global_hotkey = HotKeyManager.HotKeyGlobalValueList.Where(hotKey => hotKey.GlobalEnable).SingleOrDefault(hotKey => hotKey.GlobalHotkeyEnum == HotkeyEnum.坐标轴翻转)?.GlobalHotKeyValue;
                menuItem.InputGestureText = cur_global_hotkey == "无" ? null : cur_global_hotkey;
            }
            else if (menuItem is TrendAxisTypeMenuItem)
            {
                var cur_global_hotkey = HotKeyManager.HotKeyGlobalValueList.Where(hotKey => hotKey.GlobalEnable).SingleOrDefault(hotKey => hotKey.GlobalHotkeyEnum == HotkeyEnum.走势图纵轴)?.GlobalHotKeyValue;
                menuItem.InputGestureText = cur_global_hotkey == "无" ? null : cur_global_hotkey;
            }
        }
        #endregion

        #region IComponentAgent 成员

        /// <summary>
        /// 通过组件类型绑定功能
        /// </summary>
        /// <param name="family"></param>
        /// <param name="listType"></param>
        public void InitFunctionByComponentType(ChartFamily family, List<ComponentType> listType, ref List<IChartFunction> fuctionList, bool isAllowDragFloat = true, bool isDeputyChart = false)
        {
            // Each listed type appends one new object in list order, so a duplicate type gives a
            // duplicate function and an unlisted type adds nothing. family and isAllowDragFloat
            // affect only the float window. isDeputyChart reaches only the draw-line and
            // measurement functions.
            foreach (ComponentType type in listType)
            {
                if (type == ComponentType.NormalComponentType_ZXGL )//自选股
                {
                    // IsNeedReverseNotify is turned on here, for the history trend, and for the
                    // float window outside schedule-trend charts. All other functions keep their
                    // default.
                    fuctionList.Add(new BussinessLineControler { IsNeedReverseNotify = true });
                }
                else if (type == ComponentType.NormalComponentType_QuamevikOrder )// 成交回报 Order
                {
                    fuctionList.Add(new OrderLineChartFunction());
                }
                else if (type == ComponentType.NormalComponentType_DrawLine)
                {
                    // The first constructor argument is the only difference from the magnetic
                    // variant: false here, true below.
                    UniversalComponent.DrawLineTool.DrawLineChartFunction drawLineChartFunction = new UniversalComponent.DrawLineTool.DrawLineChartFunction(false, isDeputyChart);
                    fuctionList.Add(drawLineChartFunction);
                }
                else if (type == ComponentType.NormalComponentType_MagneticDrawLine)
                {
                    UniversalComponent.DrawLineTool.DrawLineChartFunction drawLineChartFunction = new UniversalComponent.DrawLineTool.DrawLineChartFunction(true, isDeputyChart);
                    fuctionList.Add(drawLineChartFunction);
                }
                else if (type == ComponentType.NormalComponentType_BigFloatWindow)
                {
                    // Schedule-trend charts get a float window without IsNeedReverseNotify; every
                    // other family sets it.
                    if (family == ChartFamily.ChartFamily_ScheduleTrend)
                    {
                        fuctionList.Add(new FloatWindow(isAllowDragFloat));
                    }
                    else
                    {
                        fuctionList.Add(new FloatWindow(isAllowDragFloat) { IsNeedReverseNotify = true });
                    }
                }
                else if (type == ComponentType.NormalComponentType_PositionLine)
                {
                    fuctionList.Add(new QuamevikPositionLine());
                }
                else if (type == ComponentType.NormalComponentType_HistoryTrend)
                {
                    HistoryTrendManagement history = new HistoryTrendManagement();
                    history.IsNeedReverseNotify = true;
                    fuctionList.Add(history);

                }
                else if (type == ComponentType.NormalComponentType_IndicatorManageWin)
                {
                    fuctionList.Add(new IndicatorManageWin());
                }
                else if (type == ComponentType.NormalComponentType_IndicatorSettingManager)
                {
                    fuctionList.Add(new IndicatorSettingManager());
                }
                else if (type == ComponentType.NormalComponentType_OverlapTitleManager)
                {
                    OverlapTitleManager manager = new OverlapTitleManager();
                    fuctionList.Add(manager);
                }
                else if (type == ComponentType.NormalComponentType_CandleCapTag)
                {
                    CapControl manager = new CapControl();
                    fuctionList.Add(manager);
                }
                else if (type == ComponentType.NormalComponentType_CandleMark)
                {
                    CandleMark manager = new CandleMark();
                    fuctionList.Add(manager);
                }
                 else if (type == ComponentType.NormalComponentType_LatestPriceTag)
                {
                    LastPriceTag manager = new LastPriceTag();
                    fuctionList.Add(manager);
                }
                else if (type == ComponentType.NormalComponentType_TrendLatestPriceTag)
                {
                    TrendLatestPriceTag manager = new TrendLatestPriceTag();
                    fuctionList.Add(manager);
                }
                else if (type == ComponentType.NormalComponentType_ComponentType_IntervalStat)
                {
                    IntervalStatisticsFunction manager = new IntervalStatisticsFunction();
                    fuctionList.Add(manager);
                }
                else if (type == ComponentType.NormalComponentType_ChartZoomShadow)
                {
                    TimeAreaShadow manager = new TimeAreaShadow();
                    fuctionList.Add(manager);
                }
                else if (type == ComponentType.NormalComponentType_ChipDistribution)
                {
                    ChipsContainer chart = new ChipsContainer();
                    fuctionList.Add(chart);
                }
                else if (type == ComponentType.NormalComponentType_CountDown)
                {
                    CountDown countdown = new CountDown();
                    fuctionList.Add(countdown);
                }
                else if (type == ComponentType.NormalComponentType_PreCloseTag)
                {
                    PreCloseTag preCloseTag = new PreCloseTag();
                    fuctionList.Add(preCloseTag);
                }
                else if (type == ComponentType.NormalComponentType_LimitUpAxis)
                {
                    // This menu-item type goes into the function list, not a menu, so here it acts
                    // only as a chart function.
                    LimitUpAxisMenuItem limitUpOrDown = new LimitUpAxisMenuItem();
                    fuctionList.Add(limitUpOrDown);
                }
                else if(type == ComponentType.NormalComponentType_IndicatorTitleWarnManager)
                {
                    IndicatorTitleComponent indicatorTitle = new IndicatorTitleComponent();
                    fuctionList.Add(indicatorTitle);
                }
                else if (type == ComponentType.NormalComponentType_TrendMeasurement)
                {
                    // The measurement tool is the only function besides draw-line that receives
                    // isDeputyChart.
                    var chip = new MeasurementTool.MeasurementChartFuntion(isDeputyChart);
                    fuctionList.Add(chip);
                }
                else if (type == ComponentType.NormalComponentType_TrendBuySellMark)
                {
                    TrendBuySellMarkFunction trendPanele = new TrendBuySellMarkFunction();
                    fuctionList.Add(trendPanele);
                }
                else if (type == ComponentType.NormalComponentType_CandleBuySellMark)
                {
                    CandleBuySellMarkFunction markPanel = new CandleBuySellMarkFunction();
                    fuctionList.Add(markPanel);
                }
                else if (type == ComponentType.NormalComponentType_LocateCandleTimeShadow)
                {
                    LocateCandleTimeShadow locateCandleTimeShadow = new LocateCandleTimeShadow();
                    fuctionList.Add(locateCandleTimeShadow);
                }
                else if (type == ComponentType.NormalComponentType_CandleTimeBelt)
                {
                    CandleTimeBelt candleTimeBelt = new CandleTimeBelt();
                    fuctionList.Add(candleTimeBelt);
                }
                else if (type == ComponentType.NormalComponentType_ProgressBarFunction)
                {
                    ProgressBarFunction progressBarFunction = new ProgressBarFunction();
                    fuctionList.Add(progressBarFunction);
                }
                else if (type == ComponentType.NormalComponentType_TimeMarking)
                {
                    TimeMarkingVisual markPanel = new TimeMarkingVisual();
                    fuctionList.Add(markPanel);
                }
                else if (type == ComponentType.NormalComponentType_ReplayingWaterMark)
                {
                    ReplayingWaterMarkVisual markPanel = new ReplayingWaterMarkVisual();
                    fuctionList.Add(markPanel);
                }
                else if (type == ComponentType.NormalComponentType_UnsupportedReplayPeriodWaterMark)
                {
                    UnsupportedReplayPeriodWaterMarkVisual markPanel = new UnsupportedReplayPeriodWaterMarkVisual();
                    fuctionList.Add(markPanel);
                }
                else if (type == ComponentType.NormalComponentType_UnsupportedReplaySecurityWaterMark)
                {
                    UnsupportedReplaySecurityWaterMarkVisual markPanel = new UnsupportedReplaySecurityWaterMarkVisual();
                    fuctionList.Add(markPanel);
                }
            }
        }



        /// <summary>
        /// 通过type向chartGroup注册功能
        /// </summary>
        /// <param name="chartGroup"></param>
        public void RegisterFunctionByComponentType(IChartRegisterable chartGroup, List<IChartFunction> functionList)
        {
            // Registration follows list order, so the order built by the init methods is the order
            // the chart group receives.
            foreach (IChartFunction function in functionList)
            {
                chartGroup.RegisterFunction(function);
            }
        }

        /// <summary>
        /// Same loop for an indicator selector; it only reads the list, which it neither copies nor
        /// clears.
        /// </summary>
        public void RegisterFunctionByComponentType(IIndicatorSelectorRegisterable indicatorSelector, List<IChartFunction> functionList)
        {
            foreach (IChartFunction function in functionList)
            {
                indicatorSelector.RegisterFunction(function);
            }
        }
        #endregion
    }
}
