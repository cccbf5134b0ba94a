/*
 * Builds and dispatches the candle chart group's indicator-side work: settings arguments for the
 * main indicators, registration of chart function components, and handling of host events.
 * Registration subscribes each component's handler to the group's event dictionary. It also points
 * the component back to OnNotifyHostEvent and gives it the master chart, the shared crosshair
 * controller and a candle data provider. OnNotifyHostEvent runs the base handler first and then
 * handles the first matching event type: indicator recalculation, main-pack checking, overlaps,
 * keys, price limits, crosshair dates and mouse state. Crosshair moves, zooming and overlay
 * loading share candlePack, crossLineController and menu_is_show_cross_line, so each recalculates
 * and replots through the same chain: recalculate the sub charts, initialise parameters, replot,
 * then refresh the crosshair and title.
 */
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.DataVisualization.Interface;
using Weldalio.DrawLineLib.Interfaces;
using Weldalio.DrawLineLib.Util;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.Util;
using Weldalio.ContextImpl;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Weldalio.Core.Protocols;

namespace Weldalio.DataVisualization
{
    /// <summary>K线图组
    /// </summary>
    public partial class CandleChartGroup
        : ICandleChartGroupGettable
    {
        #region 主指标操作

        /// <summary>
        /// Lists the main-pack indicator infos for a settings dialog, with the selection flags and
        /// a starting position; selectedKey, when given, wins over the current main indicator.
        /// </summary>
        private IndicatorInfoCollectionArgs MakeMainIndicatorSettingArgs(string selectedKey = "")
        {
            // The first current main indicator that is not a formula handler; its key is the
            // fallback starting selection.
            var currentKline = candlePack.currentMainIndicators.FirstOrDefault(it => it is not CandleFormulaDataHandler);
            var infos = AllIndicatorInfos.Where(it => it.IsMainPack).ToList();
            if (!IndicatorControl.IsIndexSelected)
            {
                //组合指标选中状态
                // 主指标未选中的情况下 需要处理指标的选中状态
                var tempInfos = new List<IndicatorInfo>();
                var curPackKeys = IndicatorControl.GetSelectedPackKeys(true);
                foreach (var info in infos)
                {
                    // Cloning keeps the IsSelected flags of the shared AllIndicatorInfos entries
                    // unchanged; only the copies carry the combination's selection.
                    var temp = info.Clone();
                    temp.IsSelected = curPackKeys.Contains(info.PackKey);
                    tempInfos.Add(temp);
                }

                infos = tempInfos;
            }

            // Priority is the explicit key, then the current main indicator's key, else empty,
            // which matches no pack.
            string firstSelectedKey = string.Empty;
            if (!string.IsNullOrEmpty(selectedKey))
            {
                firstSelectedKey = selectedKey;
            }
            else if (currentKline!= null)
            {
                firstSelectedKey = currentKline.PackKey;
            }
            
            // FirstSelectedIndex counts only system-type main packs: with system main packs [A, B,
            // C] and key B it is 1, and FindIndex gives -1 for an unknown or empty key.
            var args = new IndicatorInfoCollectionArgs()
            {
                Security = Security,
                Period = module_period,
                IndicatorInfos = infos,
                FirstSelectedIndex = AllIndicatorInfos.Where(it =>
                    it.PackType == IndicatorLanguageType.System && it.IsMainPack).ToList().FindIndex(it => it.PackKey == firstSelectedKey)  //默认定位
            };
            return args;
        }


        protected override void OpenIndicatorDetailWin(BasePack pack)
        {
            // Wraps the one pack as a selected, non-main system info, so listeners of the detail
            // pad event open just that indicator.
            var args = new IndicatorInfoCollectionArgs()
            {
                Security = Security,
                Period = module_period,
                IndicatorInfos = new List<IndicatorInfo>()
                {     
                    new IndicatorInfo(){PackKey = pack.PackKey, PackName = pack.PackName, IsSelected = true, IsMainPack = false, PackType = IndicatorLanguageType.System}
                }
            };
            this.RaiseNotifyCustomizedEvent(EventType.OpenIndicatorDetailPadEvent, args);
        }
        #endregion
        /// <summary>注冊組件方法
        /// </summary>
        /// <param name="value">注冊的組件</param>
        public override void RegisterFunction(IChartFunction value)
        {
            // Components are kept in ListFunc; RegisterIndicatorDrawlineFuntion checks this list
            // before it adds draw-line functions.
            this.ListFunc.Add(value);
            // Only event types that already have an entry in EventChartNotifyEventHandlerDic get
            // the component's handler; other needed events are skipped with no error.
            foreach (EventType type in value.NeededEvents)
            {
                if (this.EventChartNotifyEventHandlerDic.ContainsKey(type))
                    this.EventChartNotifyEventHandlerDic[type] = this.EventChartNotifyEventHandlerDic[type] + new ChartNotifyEventHandler(value.OnNotifyCustomizedEvent);
            }

            // Notifications raised by the component come back into this group's OnNotifyHostEvent.
            value.NotifyHostEvent += new ChartNotifyHostEventHandler(this.OnNotifyHostEvent);
            value.DataProvider = new OuterDataProvider();
            // The component draws on the master chart and inherits the group's mini-chart flag;
            // the crosshair controller is shared with the master chart.
            value.Containers = this.MasterChart;
            value.Containers.IsMini = IsMiniChart;
            this.MasterChart.CrossLineController = this.crossLineController;

            // The candle data comes from the master chart's pack; the as-casts give null when that
            // pack or its handler is of another type, and the null-forgiving operator does not
            // check this.
            value.DataProvider.candleDataCollection = ((ChartBussinessDic[this.MasterChart] as BasePack)?.DataHandler as ICandleOuterDataProvider)!;
            // A moving-average component gets the current moving-average status as soon as it is
            // registered.
            if (value.componentType == ComponentType.K_Averige)
            {
                SendKAverigeStatus();
            }
            // Float windows draw on the crosshair's mask canvas, so they line up with the
            // crosshair lines.
            if (value is IFloatWindow)
            {
                (value as IFloatWindow).CrossLineMaskCanvas = this.crossLineController.GetMask() as Canvas;
            }

            // Overlap components share the single OverlapManager instance.
            if (value is IOverlapFunction olp)
            {
                olp.OverlapHandler = OverlapManager.Instance;
            }
        }
        /// <summary>注冊畫線指標組件方法
        /// </summary>
        public void RegisterIndicatorDrawlineFuntion(string key, string packName, IChart chart, ICandleOuterDataProvider candleDataHandle, IIndicatorOuterDataProvider indicatorDataHandler)
        {
            // A draw-line function for a sub chart is made only when no component is registered
            // yet or a DrawLine component already is; otherwise the call does nothing.
            if (this.ListFunc.Count == 0 || this.ListFunc.Any(it => it.componentType == ComponentType.DrawLine))
            {
                // The new function gets the deputy-chart event set and is added to the
                // DrawlineManager's global list.
                DrawLineChartFunction chartFunction = new DrawLineChartFunction();
                ChartFunctionHelper.WidthDeputChartEvents(chartFunction);
                DrawlineManager.GetInstance().DrawLineChartFunctions.Add(chartFunction);
                foreach (EventType type in chartFunction.NeededEvents)
                {
                    if (this.EventChartNotifyEventHandlerDic.ContainsKey(type))
                        this.EventChartNotifyEventHandlerDic[type] += chartFunction.OnNotifyCustomizedEvent;
                }
                chartFunction.NotifyHostEvent += new ChartNotifyHostEventHandler(this.OnNotifyHostEvent);
                // Unlike RegisterFunction, the container is the given sub chart, and the data
                // provider carries both its candle and indicator handlers.
                chartFunction.Containers = chart;
                chart.CrossLineController = this.crossLineController;
                OuterDataProvider outerData = new OuterDataProvider() { candleDataCollection = candleDataHandle, indicatorCollection = indicatorDataHandler };
                chartFunction.DataProvider = outerData;
                // Sending MainPack right away binds the new function to this indicator, passed as
                // a non-main pack by key and name.
                chartFunction.OnNotifyCustomizedEvent(EventType.MainPack, new IndicatorInfoCollectionArgs()
                {
                    Security = Security,
                    Period = module_period,
                    IndicatorInfos = new List<IndicatorInfo>()
                    {
                        new IndicatorInfo(){PackKey = key, PackName = packName, IsMainPack = false}
                    }
                });
            }
        }

        /// <inheritdoc />
        public override async void OnNotifyHostEvent(EventType type, object sender, EventArgs e)
        {
            // The method is async void, so every exception is caught here, logged and reported to
            // the APM center instead of escaping to the dispatcher.
            try
            {
                // The base handler sees every event type first; the branches below then handle the
                // first type that matches.
                base.OnNotifyHostEvent(type, sender, e);

                // An indicator's period arguments changed: only the pack with that key is
                // recalculated and replotted.
                if (type.Equals(EventType.OnCurrentPeriodArgsChangeProxy))
                {
                    //变化指标的publickey
                    IndicatorInfo changedIndicator = e as IndicatorInfo;
                    // A key known as a main pack is looked up among the master chart's main
                    // indicators; any other key is looked up among the sub-chart packs.
                    if (system_variable_instance.instance.DicKeyToMainPackName.ContainsKey(changedIndicator.PackKey))
                    {
                        foreach (var pack in candlePack.currentMainIndicators)
                        {
                            // Formula handlers are skipped; the first visible pack with the key is
                            // recalculated after its plot area is refreshed, so the calculation
                            // uses the chart's current size.
                            if (pack is CandleMainFormulaDataHandler) continue;
                            if (pack.IsVisible && pack.PackKey.Equals(changedIndicator.PackKey))
                            {
                                pack.plotAreaData = this.MasterChart.GetPlotAreaData();
                                pack.CalcPlotData(Security, false);
                                candlePack.InitVisualParameter(pack);
                                break;
                            }
                        }
                        // The title and the master chart are refreshed even when no visible pack
                        // matched.
                        UpdateTitleInfo();
                        MasterChart?.Replot();
                    }
                    else
                    {
                        // Sub-chart search: formula packs are skipped, and the matching pack gets
                        // recalculated, its parameters reset and its title set at the crosshair's
                        // current date before only its own chart replots.
                        foreach (var pair in this.ChartBussinessDic)
                        {
                            if (pair.Value is CandleFormulaPack)
                            {
                                continue;
                            }
                            if ((pair.Value as BasePack).PackKey.Equals(changedIndicator.PackKey))
                            {
                                pair.Value.CalcPlotData(Security, false);
                                pair.Value.PlotParameterInit(false);
                                pair.Value.TitleInfoControlInit(crossLineController.CurrentDateTime);
                                pair.Key.Replot();
                                break;
                            }
                        }
                    }
                }

                // MainPack and CancelMainPack are handled only while the group is visible; when
                // hidden, they fall through the remaining checks, none of which match.
                if (type == EventType.MainPack && this.IsVisible)
                {
                    IndicatorInfo head = e as IndicatorInfo;
                    SetMainPackIsChecked(head.PackKey, checked_: true);
                    return;
                }

                if (type == EventType.CancelMainPack && IsVisible)
                {
                    IndicatorInfo head = e as IndicatorInfo;
                    SetMainPackIsChecked(head.PackKey, false);
                    return;
                }

                // Each overlap change reloads the overlays through the same path, and only while
                // visible.
                if (type.Equals(EventType.OverlapMessage) || type.Equals(EventType.OverlapManyMessage) ||
                   type.Equals(EventType.AddOverlapMessage) || type.Equals(EventType.OverlapConfigChanged) ||
                   type.Equals(EventType.OverlapHorizontalSync) || type.Equals(EventType.OverlapVerticalSync))
                {
                    if (!this.IsVisible) return;
                    await HandleOverlapMsg(type, e);
                    return;
                }

                if (type.Equals(EventType.OverlapTitleMessage))
                {
                    if (!this.IsVisible) return;
                    HandleOverlapTitleMsg(e);
                    return;
                }


                //K线显示类型
                if (type.Equals(EventType.KLineShowTypeChange))
                {
                    if (!this.IsVisible) return;
                    // Switches the candle Y-axis type and recalculates and plots the whole chart.
                    ChangeAxisYArg arg = e as ChangeAxisYArg;
                    candlePack.SetCandleYAxisType(arg.yType, true);
                    CalcParameterAndPlot(true);
                    return;
                }

                if (type.Equals(EventType.MainIndicatorVisualChange))
                {
                    // Flips each main toggle button whose tag is the candle moving-average pack;
                    // this branch does not check visibility.
                    foreach (ToggleButton toggleButton in this.AllMainToggleBtnList)
                    {
                        if ((toggleButton.Tag as IndicatorInfo).PackKey.Equals(IndicatorKeys.CandleMaPack))
                        {
                            toggleButton.IsChecked = !toggleButton.IsChecked;
                        }
                    }
                    return;
                }

                //删除键
                if (type.Equals(EventType.DeleteKey))
                {
                    HandleDeleteKey(e as KeyResultArgs);
                    return;
                }
                //返回键
                if (type.Equals(EventType.BackKey))
                {
                    HandleBackKey(e as KeyResultArgs, true);
                    return;
                }

                //除权除息事件
                if (type.Equals(EventType.ChuquanEvent))
                {
                    // A rights-adjustment request is passed to the same handler as the button
                    // click, with the args' right type.
                    ChufuquanArgs chufuquanArgs = e as ChufuquanArgs;
                    ChuquanButtonClickEvent(chufuquanArgs.RightArg);
                    return;
                }

                if (type.Equals(EventType.OnHistoryTrendCrossLineDataChanged))
                {
                    // The history-trend crosshair date moves this chart's crosshair without
                    // forcing it visible; DateTime.MinValue means no date and is ignored.
                    var historyTrendEventArgs = e as HistoryTrendEventArgs;
                    if (historyTrendEventArgs != null)
                    {
                        if (historyTrendEventArgs.HistoryDate == DateTime.MinValue) return;
                        SetCrossDateAsync(historyTrendEventArgs.HistoryDate, false);
                        return;
                    }
                }



                if (type.Equals(EventType.InitVisualType))
                {
                    // Resets the candle visuals and overlap visual types, replots, then raises the
                    // same event again to this group's own listeners.
                    candlePack.InitVisual();
                    candlePack.UpdateOverlapVisualType();
                    CalcParameterAndPlot(false);
                    this.RaiseNotifyCustomizedEvent(EventType.InitVisualType, e);
                    return;
                }
                if (type == EventType.IntervalMask)
                {
                    if (!this.IsVisible) return;
                    IntervalMaskArgs intervalMaskArgs = e as IntervalMaskArgs;
                    if (intervalMaskArgs != null)
                    {
                        // Both edges NaN clears the interval area; otherwise it is drawn between
                        // Left and Right.
                        if (double.IsNaN(intervalMaskArgs.Left) && double.IsNaN(intervalMaskArgs.Right))
                        {
                            RemoveIndicatorISArea();
                            return;
                        }
                        PlotIndicatorISArea(intervalMaskArgs.Left, intervalMaskArgs.Right, intervalMaskArgs.MasterNeed);
                    }

                    return;
                }

                //涨跌停事件
                if (type == EventType.PriceLimitsChange)
                {
                    if (!this.IsVisible) return;
                    PriceLimitsEventArgs priceLimitsEventArgs = e as PriceLimitsEventArgs;
                    // The candle pane's price limits are drawn first; then each visible sub chart
                    // whose handler supports price-limit operations recalculates and draws its
                    // own.
                    candlePack.InitPriceLimitsPlotParameter(priceLimitsEventArgs);
                    candlePack.PriceLimitsPlot();
                    foreach (var keypair in this.ChartBussinessDic)
                    {
                        ICandlePriceLimitsOperation dataHandler = (keypair.Value as CandleIndicatorsPack)?.DataHandler as ICandlePriceLimitsOperation;
                        if (dataHandler != null)
                        {
                            if ((keypair.Key as Chart).IsVisible)
                            {
                                dataHandler.CalcPriceLimitsPlotData(Security, priceLimitsEventArgs);
                                dataHandler.InitPriceLimitsPlotParameter();
                                dataHandler.PriceLimitsPlot();
                            }
                        }
                    }
                    return;
                }


                if (type == EventType.MouseLeave)
                {
                    // This flag records whether the mouse is over the chart; SetCrossDateAsync and
                    // HandleZoomAsync use it to decide whether the crosshair is shown.
                    this.menu_is_show_cross_line = false;
                    return;
                }

                if (type == EventType.MouseEnter)
                {
                    this.menu_is_show_cross_line = true;
                    return;
                }


                if (type == EventType.IndicatorReplot)
                {
                    this.IndicatorReplot(e as IndictorEventArgs);
                    return;
                }
                else if (type == EventType.OpenIndicator)
                {
                    OpenIndicator(e as IndicatorOpenSettingArgs);
                    return;
                }
            }
            catch (Exception exception)
            {
                Logger.Error($"处理主机事件通知时发生异常: {exception.Message}", true);
                Weldalio.Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(new Weldalio.Sdk.Apm.WidgetStatisticInfo { WidgetName = nameof(CandleChartGroup), Business = nameof(this.OnNotifyHostEvent) }, exception);
            }
        }

        private void OpenIndicator(IndicatorOpenSettingArgs openIndicatorEventArgs)
        {
            // Opens the indicator editor page; UniqueId is set only when a script with the
            // indicator key exists.
            var openArgs = new OpenQuotePageRightEventArgs();
            openArgs.Operation = OpenQuotePageRightEventArgs.Action.IndicatorEditor;
            var pineScript = Singleton<PineScriptManagerImpl>.GetInstance().GetScriptByID(openIndicatorEventArgs?.IndicatorKey);
            if (pineScript != null)
                openArgs.UniqueId = pineScript.ID;
            Weldalio.Sdk.ConsoleCommands.OpenQuotePageRightPageCommand.command.Execute(openArgs, Application.Current.MainWindow);
        }

        private void SetMainPackIsChecked(string packKey, bool checked_)
        {
            // In index mode the main toggle buttons are checked directly; otherwise the pack is
            // added to or removed from the combination, which is then shown again.
            if (IndicatorControl.IsIndexSelected)
            {
                SetBtnChecked(packKey, checked_, true);
                return;
            }

            if (checked_)
            {
                IndicatorControl.AddCombinationIndicator(packKey, true);
            }
            else
            {
                IndicatorControl.RemoveCombinationIndicator(packKey);
            }
            IndicatorControl.ShowCombinationPack();
        }

        /// <inheritdoc />
        public override void SetCrossDateAsync(DateTime dateTime, bool needShowCrossLine)
        {
            // Nothing happens when the crosshair is already at this date or there are no loaded
            // candles.
            if (crossLineController.CurrentDateTime == dateTime) return;
            List<CandlePoint> points = candlePack.GetCandleData().points;
            if (!points.Any())
                return;
            IsStockflag = false;
            // The loaded window is shifted only when the crosshair is to be shown and the date is
            // not among the loaded candles.
            if (needShowCrossLine || menu_is_show_cross_line)
            {
                if (!points.Any(it => it.date_time == dateTime))  //需要移动K线
                {
                    DateTime beginLocal = points.FirstOrDefault().date_time, endLocal = points.LastOrDefault().date_time;    //获取本地的开始结束时间
                    List<DateTime> allCachedTime = (candlePack.DataHandler as ICandleOuterDataProvider).GetAllCandleCacheData().Keys.ToList();
                    int currentIndex = allCachedTime.IndexOf(dateTime);
                    //计算区间 若开始时间是目标值 则返回其索引值  若结束时间时目标值 返回其索引值 其他返回-1
                    int oldIndex = -1;
                    // oldIndex is the cache index of the window edge nearest the target. With
                    // cached times at indices 0–99 and a window over 40–79, a target at 30 gives
                    // 30 - 40 = -10, and a target at 90 gives 90 - 79 = 11.
                    if (beginLocal > dateTime)
                    {
                        oldIndex = allCachedTime.IndexOf(beginLocal);
                    }
                    else if (endLocal < dateTime)
                    {
                        oldIndex = allCachedTime.IndexOf(endLocal);
                    }
                    // A date inside the window but not among the points leaves oldIndex at -1, and
                    // a date missing from the cache gives currentIndex -1; in both cases the
                    // method stops.
                    if (currentIndex < 0 || oldIndex < 0) return;
                    // The sub charts are recalculated, set up and replotted only when the move
                    // reports a change.
                    if (candlePack.UpdateAndPlotWhenKlineMove(currentIndex - oldIndex))
                    {
                        //重新计算副图
                        ReCalcDeoutyChart();
                        //初始化图形视图参数
                        InitAllParameter(false);
                        //重新绘制图表
                        ReplotAllChart();
                    }

                }
            }
            // Asks the master pack for the point of this date; if it snaps to another date or
            // gives (0,0), the crosshair stays where it is.
            var locationPointAndTime = this.MasterChart.bussinessPack.GetMoveNextPoint(0, dateTime);          //获取十字线实际位置y，其他指标线抛弃
            DateTime tempDateTime = locationPointAndTime.Item2;
            if (!tempDateTime.Equals(dateTime) || (locationPointAndTime.Item1.X == 0 && locationPointAndTime.Item1.Y == 0))
            {
                return;
            }
            // A caller that demands the crosshair forces the mask and lines visible even when the
            // mouse is not over the chart.
            if (needShowCrossLine && !menu_is_show_cross_line)              //消息传不到
            {
                menu_is_show_cross_line = true;
                crossLineController.ShowMask();
                crossLineController.ShowLines();
            }
            // The point is turned into mask coordinates; an X of 0 is treated as off-screen and
            // hides the crosshair state.
            var realCrossLinePoint = this.MasterChart.AsFrameworkElement().TranslatePoint(locationPointAndTime.Item1, crossLineController.GetMask());
            if (realCrossLinePoint.X == 0)
                menu_is_show_cross_line = false;
            if (menu_is_show_cross_line)
            {
                crossLineController.ReSetLocation(realCrossLinePoint);
                crossLineController.CurrentDateTime = locationPointAndTime.Item2;            //此包含纬度，对于日周月级别K线无需求时分秒
                //交叉线日期变化时，更改十字指示文本值
                List<string> yvalues = this.MasterChart.bussinessPack.GetYSliderValue(locationPointAndTime.Item1);
                // The first Y-slider value labels the slider and is also sent as YAxisValue in
                // CrossDateChanged.
                crossLineController.ReSetSliderContent(yvalues[0], yvalues[1],
                    ConvertXSliderFormmat(crossLineController.CurrentDateTime));
                UpdateTitleInfo();
                RaiseNotifyCustomizedEvent(EventType.CrossDateChanged,
                        new CrossDateChangedArgs()
                        {
                            KLineState = GetCandleState(crossLineController.CurrentDateTime),
                            time = crossLineController.CurrentDateTime,
                            MouseX = realCrossLinePoint.X,
                            YAxisValue = yvalues[0],
                            IsOverMainChart = MasterChart.AsFrameworkElement().IsMouseOver
                        }
                    );
            }

            var storyXToDateTime = candlePack.GetHistoryMouseXToDateTime(realCrossLinePoint.X);
        }

        /// <summary>缩放窗口方法
        /// </summary>
        /// <param name="zoomIn">是否放大</param>
        /// <param name="skipRangeJudge">不做缩放时间范围判断</param>
        public async Task HandleZoomAsync(bool zoomIn, bool skipRangeJudge = false)
        {
            // Zooming is ignored while dragging or while the control is not attached to a
            // presentation source.
            if (isInDraging || PresentationSource.FromVisual(this) == null) return;

            Point point = Mouse.GetPosition(ChartGrid);
            // A mouse outside the chart grid cancels the zoom unless skipRangeJudge is set.
            if (IsOutRange(point) && !skipRangeJudge) return;

            this.RaiseNotifyCustomizedEvent(EventType.ConvertKline, null);
            if (candlePack.GetCandleData().points.Count == 0) return;

            // The defaults ask for a replot and no request; the zoom-out path never changes them,
            // so a zoom-out always reaches the full recalculation below.
            ChartReplotAndRequestArgs needReplotAndRequestArgs = new() { NeedReplot = true, NeedRequest = false };
            bool needReplot = true;
            if (zoomIn)
            {
                // With no crosshair, the zoom-in anchor is the last shown candle at the right
                // edge: width 800 + axis 60 - stick 6 - interval 2 gives 852 before
                // fix_delta_value.
                if (this.menu_is_show_cross_line == false)
                {
                    this.crossLineController.CurrentDateTime = candlePack.GetLastShowTime();
                    this.crossLineController.CrossLineMouseX = ChartHelpers.fix_delta_value(candlePack.PlotAreaData.PlotAreaWidth + candlePack.PlotAreaData.LeftAxisWidth - ((candlePack.DataHandler as CandleDataHandler)!).stickWidth - ((candlePack.DataHandler as CandleDataHandler)!).stickInterval);
                }

                // ZoomIn reports whether more data must be requested and whether a replot is
                // needed; a request runs before the replot.
                needReplotAndRequestArgs = await candlePack.ZoomIn(crossLineController.CurrentDateTime, crossLineController.CrossLineMouseX);
                if (needReplotAndRequestArgs.NeedRequest)
                {
                    await RequestIndicatorExtraData(isRequestMoreCount: true);
                }
                needReplot = needReplotAndRequestArgs.NeedReplot;

                SetXHandlerStickWidthAndInterval();
                ZoomWithReplot(needReplot);
                // A synthetic Down key is raised as KeyDownProxy after zooming in, and an Up key
                // after zooming out, to reset the menu request state set.
                if (needReplot && this.IsVisible)
                {
                    //重置菜单请求状态集合
                    var e = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(this), 0, Key.Down);
                    this.RaiseNotifyCustomizedEvent(EventType.KeyDownProxy, e);
                }
            }
            else
            {
                if (menu_is_show_cross_line == true)
                {
                    candlePack.ZoomOut(crossLineController.CurrentDateTime, crossLineController.CrossLineMouseX);
                }
                else
                {
                    // Without a crosshair, zoom-out anchors on the last candle at the full right
                    // edge, with no stick width subtracted.
                    candlePack.ZoomOut(candlePack.GetCandleData().points.Last().date_time, candlePack.PlotAreaData.PlotAreaWidth + candlePack.PlotAreaData.LeftAxisWidth);
                }

                SetXHandlerStickWidthAndInterval();
                ZoomWithReplot(needReplot);
                if (needReplot)
                {
                    //重置菜单请求状态集合
                    var e = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(this), 0, Key.Up);
                    this.RaiseNotifyCustomizedEvent(EventType.KeyDownProxy, e);
                }
            }

            if (needReplotAndRequestArgs.NeedReplot || needReplotAndRequestArgs.NeedRequest)
            {
                // The whole chart is recalculated and replotted; in multi-period mode the new
                // first and last candle dates are sent as a DateLink zoom.
                CalcAllChart(false);
                InitAllParameter(false);
                ReplotAllChart();

                //联动图复图
                if (this.IsMutilPeriod)
                {
                    this.RaiseNotifyCustomizedEvent(EventType.DateLink, new DateLinkEventArgs
                    {
                        Period = this.module_period,
                        DateLinkType = DateLinkType.ZoomIn,
                        BeginDate = candlePack.GetCandleData().points.First().date_time,
                        EndDate = candlePack.GetCandleData().points.Last().date_time,
                    });
                    this.UpdateCrossLineAndTitle(0, crossLineController.CurrentDateTime);
                }
            }

            //没有发事件的话， 会概率性不能发历史K线请求
            if (ChipsParamManger.GetInstance().IsOpen)
            {
                // With the chips panel open, a zoom-tagged CrossDateChanged carries the mouse X
                // and an empty Y value.
                this.RaiseNotifyCustomizedEvent(EventType.CrossDateChanged,
                        new CrossDateChangedArgs()
                        {
                            KLineState = GetCandleState(crossLineController.CurrentDateTime),
                            IsZoom = true,          //zoom改变十字线但不是real data，在caching之前会拦截==》会导致第二次滚动情绪区域时请求请求历史情绪图
                            time = crossLineController.CurrentDateTime,
                            MouseX = point.X,
                            YAxisValue = "",
                            IsOverMainChart = MasterChart.AsFrameworkElement().IsMouseOver
                        }
                    );
            }
        }

        private void ZoomWithReplot(bool needReplot)
        {
            // Order matters: sub charts are recalculated before parameters are set up and before
            // the replot, and the crosshair and title follow the redrawn data.
            if (needReplot)
            {
                ReCalcDeoutyChart();
                InitAllParameter(false);
                ReplotAllChart();
                UpdateCrossLineAndTitle(0, crossLineController.CurrentDateTime);
                // The zoom changed how many candles the plot shows: the marks placed per candle go again.
                RaiseNotifyCustomizedEvent(EventType.VisibleBarCountChanged, null);
            }
        }

        /// <summary>
        /// Requests run one after another: the additional field data only when the main chart is
        /// flagged as short of data, then the main indicator data, then each grid chart whose pack
        /// asks for other data.
        /// </summary>
        private async Task RequestIndicatorExtraData(bool isRequestMoreCount)
        {
            //只有在数据不足时，才充分请求数据
            if (_isNeedRequestMainChartExtraData)
            {
                await candlePack.RequestIndicatorAddtionalFieldDataAsync(Security);                  //请求量价分布时需参与数据拼接
            }
            await candlePack.RequestMainIndicatorExtraData(isRequestMoreCount);                     //请求主宽表后重新计算此指标宽表

            foreach (UIElement element in this.ChartGrid.Children)
            {
                // Each IChart in the grid is looked up in ChartBussinessDic, so every chart child
                // is expected to have a pack entry.
                if (element is IChart chart && ChartBussinessDic[chart].IsNeedRequestOtherData == true)
                {
                    await ChartBussinessDic[chart].RequestOtherData();
                }
            }
            // All indicators are recalculated over the cached data once every request has
            // finished.
            CalIndicatorAllCachedData(false);
        }

        /// <summary>
        /// The overlap messages: the shown security's overlaid securities (the overlap manager's
        /// candle settings) are taken again with their candles and titles, and drawn.
        /// </summary>
        private async Task HandleOverlapMsg(EventType type, EventArgs e)
        {
            // The overlays are loaded again, then the chart is recalculated and plotted.
            await LoadOverlapsAsync();
            CalcParameterAndPlot(false);
        }

        /// <summary>
        /// The overlaid securities of the shown one onto the candle pane; their titles are added,
        /// updated or removed (OverlapTitle) as they come and go.
        /// </summary>
        private async Task LoadOverlapsAsync()
        {
            // The security keys that had a brush before loading are used to tell removed, updated
            // and new overlays apart.
            var before = candlePack.OverlapBrushKeys.Keys.ToList();
            // A null or bad security yields an empty list, so every previous overlay gets a remove
            // title.
            var overlaps = Weldalio.Core.Security.IsNullOrBad(Security) ? new List<OverlapSecuritiy>()
                : OverlapManager.Instance.ConvertToOverlapInfo(false, Security).ActuralOverlapedSecurities;
            await candlePack.SetOverlapsAsync(overlaps);
            foreach (var gone in before.Where(s => overlaps.All(o => o.Security != s)))
            {
                this.RaiseNotifyCustomizedEvent(EventType.OverlapTitle, new OverlapTitleArgs(OverlapTitleType.Remove, gone));
            }
            // Only overlays that got a brush get a title. With before {A, B} and new {B, C}, both
            // with brushes, A is removed, B is updated and C is added.
            foreach (var o in overlaps.Where(o => candlePack.OverlapBrushKeys.ContainsKey(o.Security)))
            {
                var kind = before.Contains(o.Security) ? OverlapTitleType.Update : OverlapTitleType.Add;
                this.RaiseNotifyCustomizedEvent(EventType.OverlapTitle, new OverlapTitleArgs(kind, o.Security,
                    new List<string> { o.SecurityName }, candlePack.OverlapBrushKeys[o.Security]) { OverlapLineHide = o.LineHide });
            }
        }

        /// <summary>
        /// An overlap title's action (remove, hide or show its line) kept in the overlap settings,
        /// then the overlaps drawn again.
        /// </summary>
        private async void HandleOverlapTitleMsg(EventArgs e)
        {
            // Arguments of another type, or with a null or bad security, are ignored.
            if (!(e is OverlapTitleArgs args) || Weldalio.Core.Security.IsNullOrBad(args.security))
            {
                return;
            }
            // Only Remove, NoticeHide and NoticeShow map to a settings operation; other title
            // types change nothing.
            var operations = new Dictionary<OverlapTitleType, OverlapOperation>
            {
                { OverlapTitleType.Remove, OverlapOperation.Remove },
                { OverlapTitleType.NoticeHide, OverlapOperation.HideLine },
                { OverlapTitleType.NoticeShow, OverlapOperation.ShowLine }
            };
            if (operations.TryGetValue(args.overlapTitleType, out var operation))
            {
                // The change is stored in the overlap settings of the shown security, then the
                // overlays are loaded and drawn again from those settings.
                OverlapManager.Instance.UpdateXmlDocument(false, Security, operation, args.security);
                await HandleOverlapMsg(EventType.OverlapConfigChanged, e);
            }
        }
    }
}
