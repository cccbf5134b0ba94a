/*
 * Adds and removes indicators on a candle chart group. Main-chart indicators are data handlers
 * cached in MainIndicatorBtnDic and drawn on MasterChart. Deputy indicators are separate charts
 * cached in DeputyIndicatorBtnChartDic and placed as rows of ChartGrid. Button handlers and
 * ShowChart lead into the ShowMainChart and ShowDeputyChart paths, which reuse a cached handler or
 * chart or create one by language type, register it with candlePack and schedule recalculation
 * when the plot area is ready. Removal clears data and hides or removes charts, but keeps them
 * cached so a later show reuses them. ShowPackList applies a batch of keys, then chooses between a
 * plain refresh and a new data feed by comparing deputy realtime fields before and after.
 */
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Tip;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Weldalio.DataVisualization;

public partial class CandleChartGroup : BaseChartGroup, ICandleChartGroupGettable, IIndicatorManage, ICandleAxisSettable, ICandleBTSDateReplyed, Weldalio.Context.Interface.MCP.IMcpGetDataInterface, IChartGroupDataInterface
{
    /// <summary>
    /// Sets the flags as isPython true and every other flag false. When IsAllowedCheckedBtn rejects
    /// the button, it returns before IsSelected is set.
    /// </summary>
    private void mainPythonIndicatorBtn_Checked(object sender, RoutedEventArgs e)
    {
        ToggleButton btn = sender as ToggleButton;
        if (!IsAllowedCheckedBtn(btn))
        {
            return;
        }
        (btn.Tag as IndicatorInfo).IsSelected = true;
        this.ShowMainChart(btn, true, false, false, false);
    }

    /// <summary>
    /// The limit counts every handler cached in MainIndicatorBtnDic. Outside multi-period mode,
    /// more than four blocks the add; in multi-period mode the bound is CandleIndicatorsLimit.
    /// Example: five cached handlers with IsMutilPeriod false gives 5 &gt; 4, so the tip is shown
    /// and the button is unchecked.
    /// </summary>
    private void ShowMainChart(ToggleButton btn, bool isPython = false, bool isMyLanguage = false, bool isPineScript = false, bool isStrategyScript = false, bool isPattern = false)
    {
        if ((MainIndicatorBtnDic.Count > 4 && !IsMutilPeriod)
            || (IsMutilPeriod && MainIndicatorBtnDic.Count > Singleton<IndicatorParamterManager>.GetInstance().CandleIndicatorsLimit))
        {
            TippBox.Show(tip: "Common.TipBox.MainReachMaxIndexNum",
                targetElement: this, mode: PlacementMode.Center);
            btn.IsChecked = false;
            return;
        }
        IndicatorInfo info = btn.Tag as IndicatorInfo;
        string indicatorKey = info.PackKey;
        // The handler is only created or shown while IndicatorControl.IsIndexSelected is set, and
        // needrefresh is passed as true so recalculation is scheduled. The log line and the layout
        // save below run either way.
        if (IndicatorControl.IsIndexSelected)
        {
            this.ShowMainChart(indicatorKey, isPython, isMyLanguage, isPineScript, true, isStrategyScript, isPattern);
        }
        Logger.Info("K线主图自动添加指标：" + indicatorKey);
        // Writes the layout only for user-driven adds. It is skipped during the initial indicator
        // load, while button state is being restored, on mini charts and for non-candle group
        // types. The value is stored under candle_index, keyed by PackName.
        if (!firstShowIndicators && !IsSettingBtnState && !IsMiniChart && this.ChartGroupType == ChartGroupBusType.Candle)
        {
            personal_center.instance.SetLayoutValue(
                $"layout_set/layout_btn_state/{IndicatorGroupName}/candle_index",
               info.PackName, "true");
        }
    }

    /// <summary>
    /// The flags are tested in the order Python, MyLanguage, PineScript, strategy, pattern, so if
    /// several are true the first one wins. With none set, the plain system handler is built. A key
    /// already in MainIndicatorBtnDic is reused instead of rebuilt.
    /// </summary>
    private void ShowMainChart(string indicatorKey, bool isPython, bool isMyLanguage, bool isPineScript, bool needrefresh, bool isStrategy, bool isPattern)
    {

        string packName = GetTurnBtnContent(indicatorKey);

        CandleIndicatorsBaseDataHandler candleIndicatorhandler = null;
        if (!MainIndicatorBtnDic.ContainsKey(indicatorKey))
        {
            if (isPython)
            {
                candleIndicatorhandler = this.CreateMainPythonDataHandler(indicatorKey, packName);
            }
            else if (isMyLanguage)
            {
                candleIndicatorhandler = this.CreateMainMyLanguageDataHandler(indicatorKey, packName);
            }
            else if (isPineScript)
            {
                // Either PineScript prefix is stripped to get the path passed to the factory. For
                // example, "PineScript_abc" becomes "abc".
                string packPath = ExtractIndicatorName(indicatorKey, "PineScript_", "PineScriptMain_");
                candleIndicatorhandler = this.CreateMainPineScriptDataHandler(indicatorKey, packPath);
            }
            else if (isStrategy)
            {
                string packPath = ExtractIndicatorName(indicatorKey, "StrategyMain_");
                candleIndicatorhandler = this.CreateMainStrategyScriptDataHandler(indicatorKey, packPath);
            }
            else if (isPattern)
            {
                string packPath = ExtractIndicatorName(indicatorKey, "PatternMain_");
                candleIndicatorhandler = this.CreateMainPatternScriptDataHandler(indicatorKey, packPath);
            }
            else
            {
                candleIndicatorhandler = this.CreateMainDataHandler(indicatorKey, packName);
            }
            // Only CandleFormulaDataHandler instances get this setup. For PineScript, strategy and
            // pattern keys, the handler waits for candlePack's sync binding and replots the master
            // chart on ReplotOnlyEvent, unless it is closed or hidden. StartDataFeed runs for
            // every formula handler.
            CandleFormulaDataHandler formulaHandler = candleIndicatorhandler as CandleFormulaDataHandler;
            if (formulaHandler is not null)
            {
                if (isPineScript || isStrategy || isPattern)
                {
                    formulaHandler.WaitForSyncBindingComplete =
                        () => candlePack.WaitForSyncBindingComplete();
                    formulaHandler.IsAsyncIndicator = true;
                    formulaHandler.ReplotOnlyEvent += () =>
                    {
                        if (formulaHandler.IsClosed || !formulaHandler.IsVisible) return;
                        candlePack.InitVisualParameter(formulaHandler);
                        this.MasterChart.Replot();
                    };
                }
                formulaHandler.StartDataFeed();
            }

            // A null handler is not cached, so a later call for the same key tries creation again.
            if (candleIndicatorhandler is null)
            {
                return;
            }
            MainIndicatorBtnDic[indicatorKey] = candleIndicatorhandler;
            // A new handler is hidden only when the visibility cache holds false for its key.
            if (_indicatorVisibilityCache.TryGetValue(indicatorKey, out bool cachedVisibility) && !cachedVisibility)
            {
                candleIndicatorhandler.IsVisible = false;
            }
        }
        else
        {
            // On reuse, IsClosed is cleared so ReplotOnlyEvent replots again. Visibility comes
            // from the cache, or defaults to visible when the key has no entry.
            candleIndicatorhandler = MainIndicatorBtnDic[indicatorKey] as CandleIndicatorsBaseDataHandler;
            if (candleIndicatorhandler is CandleFormulaDataHandler formulaHandler)
            {
                formulaHandler.IsClosed = false;
            }
            if (_indicatorVisibilityCache.TryGetValue(indicatorKey, out bool cachedVisibility))
            {
                candleIndicatorhandler.IsVisible = cachedVisibility;
            }
            else
            {
                candleIndicatorhandler.IsVisible = true;
            }
        }

        //指标实际请求数量
        if (candlePack.currentMainIndicators.IndexOf(candleIndicatorhandler) < 0)
        {
            // The IndexOf guard stops a reused handler from being listed twice in
            // currentMainIndicators.
            candlePack.currentMainIndicators.Add(candleIndicatorhandler);
        }
        // Takes the larger of the handler's ExtraRequestCount and KDefaultAdditionCount, and lets
        // additional_request_count only grow. Example: with ExtraRequestCount 30, a default of 60
        // and a current count of 100, the count stays 100.
        int otherRequestCount = Math.Max(candleIndicatorhandler.ExtraRequestCount, ChartHelpers.KDefaultAdditionCount);
        (candlePack.DataHandler as CandleDataHandler).additional_request_count = Math.Max(otherRequestCount, (candlePack.DataHandler as CandleDataHandler).additional_request_count);
        //判断是否需要创建对应图表相关
        if (candleIndicatorhandler.IsVisible)
        {
            // Visual objects are built only for visible handlers. A hidden handler still sits in
            // currentMainIndicators and still raises the request count.
            candleIndicatorhandler.InitVisual(this.MasterChart);
        }
        // During the first indicator load, the method returns right after registration.
        // plotAreaData is not assigned, no MA events are raised and no recalculation is queued.
        if (firstShowIndicators)
        {
            return;
        }
        candleIndicatorhandler.plotAreaData = candlePack.PlotAreaData; //每次新创建都要更新一下plotAreadata
        if (indicatorKey.Equals(IndicatorKeys.CandleMaPack))
        {
            // The same BoolArgs(true) instance is sent with both events.
            BoolArgs args = new(true);
            //执行作用：执行均线查询，在k线均线指标默认开启情况下，显示均线的值
            this.RaiseNotifyCustomizedEvent(Weldalio.DataVisualization.Interface.EventType.MaSetValueChanged, args);
            this.RaiseNotifyCustomizedEvent(Weldalio.DataVisualization.Interface.EventType.IndicatorParamChanged, args);
        }

        // Recalculation needs both a valid plot area and needrefresh. ShowPackList passes false,
        // so batch adds rely on its single refresh or feed at the end. The work is posted through
        // BeginInvoke and runs later on the UI thread. Extra-data requests are awaited before the
        // main indicator data, this handler's plot data and CalcParameterAndPlot are computed.
        if (ChartHelpers.IsPlotAreaValid(candlePack.PlotAreaData) && needrefresh) //需要不需要刷新数据
        {
            this.Dispatcher.BeginInvoke(new Action(async () =>
            {
                if (IsUpdateCustomIndicatorAddOnFields())
                {
                    await candlePack.RequestMainIndicatorExtraData();
                }
                if (_isNeedRequestMainChartExtraData)
                {
                    await candlePack.RequestIndicatorAddtionalFieldDataAsync(Security);
                }
                candlePack.CalcualteMainIndicatorAllData(indicatorKey, Security);
                candleIndicatorhandler.CalcPlotData(Security);

                CalcParameterAndPlot(true);
                this.RaiseNotifyCustomizedEvent(Weldalio.DataVisualization.Interface.EventType.RefreshCandlelineSDColorWhenAllChartRefreshed);
                OnUserActionHandler?.Invoke($"{module_period} 添加主图指标 {packName}");
            }));
        }
        // The current strategy id is set only when execution gets past the first-load return.
        if (isStrategy)
        {
            CurrentStrategyContext.CurrentStrategyId = indicatorKey;
        }
    }

    /// <summary>
    /// Strips the first prefix that matches, in argument order, and otherwise returns the key
    /// unchanged. For example, "StrategyMain_X" with "StrategyMain_" gives "X", and "Other" gives
    /// "Other".
    /// </summary>
    private static string ExtractIndicatorName(string key, params string[] prefixes)
    {
        foreach (var prefix in prefixes)
            if (key.StartsWith(prefix)) return key[prefix.Length..];
        return key;
    }

    /// <summary>
    /// Public entry point for both chart kinds. For a main indicator, it applies the guest policy,
    /// ends the first-load state and finds the language type, first from the Python pack list, then
    /// from AllIndicatorInfos by key or name. A handler is created only if the key is in
    /// SupportIndicators or was found. It is then cached, and the matching button is checked.
    /// </summary>
    public override void ShowChart(string packKey, string packName, bool isMain)
    {
        //如果不允许打开则提示用户并返回
        if (isMain)
        {
            if (!GuestIndicatorPolicy.IsAllowOpenIndicator(packKey))
            {
                Helpers.ShowGuestUserMessageBox(518, 516);
                return;
            }
            this.firstShowIndicators = false;
            CandleIndicatorsBaseDataHandler dataHandler = null;
            if (!MainIndicatorBtnDic.ContainsKey(packKey))
            {
                //查找是否有对应的指标
                bool isfind = false;
                // packType defaults to System, so a key that is in SupportIndicators but has no
                // match uses CreateMainDataHandler.
                IndicatorLanguageType packType = IndicatorLanguageType.System;
                if (system_variable_instance.instance.list_system_packname_python.Contains(packKey))
                {
                    isfind = true;
                    packType = IndicatorLanguageType.Python;
                }
                else
                {
                    // The match is by key or by display name, and the first entry that matches
                    // wins.
                    foreach (var it in AllIndicatorInfos)
                    {
                        if (it.PackKey == packKey || it.PackName == packName)
                        {
                            isfind = true;
                            packType = it.PackType;
                            break;
                        }
                    }
                }
                if (SupportIndicators.Contains(packKey) || isfind)
                {
                    //创建对象
                    if (packType == IndicatorLanguageType.Python)
                    {
                        dataHandler = this.CreateMainPythonDataHandler(packKey, packName);
                    }
                    else if (packType == IndicatorLanguageType.MyLanguage)
                    {
                        dataHandler = this.CreateMainMyLanguageDataHandler(packKey, packName);
                    }
                    else if (packType == IndicatorLanguageType.PineScript)
                    {
                        // Sets up the PineScript handler as an async indicator that replots the
                        // master chart unless closed. It also stores packName as the display name
                        // for the key.
                        dataHandler = this.CreateMainPineScriptDataHandler(packKey, packName);
                        CandleFormulaDataHandler handler = dataHandler as CandleFormulaDataHandler;
                        handler.WaitForSyncBindingComplete =
                            () => candlePack.WaitForSyncBindingComplete();
                        handler.IsAsyncIndicator = true;
                        handler.ReplotOnlyEvent += () =>
                        {
                            if (handler.IsClosed) return;
                            candlePack.InitVisualParameter(handler);
                            this.MasterChart.Replot();
                        };
                        system_variable_instance.instance.key_to_display_name[packKey] = packName;
                    }
                    else
                    {
                        dataHandler = this.CreateMainDataHandler(packKey, packName);
                    }
                }

                if (dataHandler is null)
                {
                    return;
                }

                // The ContainsKey check above means Add never meets a duplicate key here.
                MainIndicatorBtnDic.Add(packKey, dataHandler);
            }
            else
            {
                dataHandler = MainIndicatorBtnDic[packKey] as CandleIndicatorsBaseDataHandler;
                if (dataHandler is CandleFormulaDataHandler formulaHandler)
                {
                    formulaHandler.IsClosed = false;
                }
            }

            ToggleButton btn = AllToggleBtnList.Find(x => (x.Tag as IndicatorInfo).PackKey == packKey);
            if (btn != null)
            {
                btn.IsChecked = true;
                HandleAddDeputyIndicator();
            }
        }
        else
        {
            // Reuses the cached deputy chart or creates one by language type. Events are bound
            // only when a chart is created. A null chart returns after the button is checked and
            // before anything is shown.
            IChart deputyChart = null;
            DeputyIndicatorBtnChartDic.TryGetValue(packKey, out deputyChart);
            if (deputyChart == null)
            {
                bool isPythonPack = system_variable_instance.instance.IsPythonPack(packKey);
                bool isMyLanguagePack = system_variable_instance.instance.IsMyLanguagePack(packKey);
                if (isPythonPack)
                {
                    deputyChart = CreatePythonDeputyChart(packKey, packName);
                }
                else if (isMyLanguagePack)
                {
                    deputyChart = CreateMyLanguageDeputyChart(packKey, packName);
                }
                else
                {
                    deputyChart = CreateDeputyChartAndDataHandler(packKey, packName);
                }
                BindingEventsToDeputyChart(deputyChart, packKey);
            }
            ToggleButton btn = AllToggleBtnList.Find(x => (x.Tag as IndicatorInfo).PackKey == packKey);
            if (btn != null)
            {
                btn.IsChecked = true;
            }
            if (deputyChart != null)
            {
                DeputyIndicatorBtnChartDic[packKey] = deputyChart;
            }
            else
            {
                return;
            }
            DeputyChartShowHelper(packKey, true, deputyChart);
        }
    }

    /// <summary>
    /// Casts to Chart for MouseDoubleClick and also stores the chart in DeputyIndicatorBtnChartDic.
    /// Reused charts never pass through here, so each chart gets its handlers attached once.
    /// </summary>
    private void BindingEventsToDeputyChart(IChart chart, string packKey)
    {
        if (chart != null)
        {
            var control = chart as Chart;
            control.MouseDoubleClick += DeputyChart_MouseDoubleClick;
            chart.AsFrameworkElement().MouseDown += DeputyChart_MouseDown;
            chart.AsFrameworkElement().IsVisibleChanged += DeputyChart_IsVisibleChanged;
            chart.AsFrameworkElement().MouseUp += Deputychart_MouseUp;
            DeputyIndicatorBtnChartDic[packKey] = chart;
        }
    }

    /// <summary>
    /// For a main indicator, clears the handler's data but leaves it cached, then unchecks its
    /// button. For a deputy, restores the expanded height, clears the business pack data, and
    /// removes only a chart that is still visible.
    /// </summary>
    public override void RemoveChart(string packKey, string packName, bool isMain)
    {
        if (isMain)
        {
            if (!MainIndicatorBtnDic.ContainsKey(packKey))
            {
                return;
            }
            //主图指标的地方本身就已经有dataHandler的清空了,防止队列中有数据继续来
            MainIndicatorBtnDic[packKey].ClearData();
            ToggleButton btn = AllToggleBtnList.FirstOrDefault(it => (it.Tag as IndicatorInfo).PackKey == packKey);
            if (btn != null)
            {
                btn.IsChecked = false;
            }
        }
        else
        {
            if (is_expanding_indicator)
            {
                RusumeDeputyHeght();
            }
            if (!DeputyIndicatorBtnChartDic.ContainsKey(packKey) || DeputyIndicatorBtnChartDic[packKey] == null)
            {
                return;
            }

            DeputyIndicatorBtnChartDic[packKey].bussinessPack?.ClearData();
            // A chart that is no longer visible has already been removed from the grid, so a
            // repeat call stops after ClearData.
            if (DeputyIndicatorBtnChartDic[packKey].AsFrameworkElement().Visibility != Visibility.Visible)
            {
                return;
            }
            RemoveDeputyChart(packKey);
        }
    }
    /// <summary>
    /// For the main capital and magic wave packs, runs their permission-dependent actions and
    /// adorner handling before the chart is shown. The extra indicator requests are sent only while
    /// visible and with a valid Security.
    /// </summary>
    private void deputyIndicatorBtn_Checked(object sender, RoutedEventArgs e)
    {
        ToggleButton btn = sender as ToggleButton;
        IndicatorInfo info = btn.Tag as IndicatorInfo;
        if (info.PackKey.Equals(IndicatorKeys.CandleMainCapitalPack))
        {
            CheckMainCapital(btn);
        }
        if (info.PackKey.Equals(IndicatorKeys.CandleMagicWavePack))
        {
            CheckMagicWave(btn);
        }
        info.IsSelected = true;
        this.ShowDeputyChart(btn, false, false, false);
        if (this.IsVisible && !Security.IsNullOrBad(Security))
        {
            this.HandleAllIndicatorOtherRequest();
        }
    }

    /// <summary>
    /// Any visibility other than Collapsed qualifies. RemoveDeputyChart changes ChartGrid and
    /// RowDefinitions, not this dictionary, so the loop's enumeration is unaffected.
    /// </summary>
    private void CloseAllDeputyChart()
    {
        foreach (var it in DeputyIndicatorBtnChartDic)
        {
            if (it.Value != null && it.Value.AsFrameworkElement().Visibility != Visibility.Collapsed)
            {
                RemoveDeputyChart(it.Key);
            }
        }
    }

    /// <summary>
    /// Closes only the cached handlers that are currently registered in currentMainIndicators.
    /// </summary>
    private void CloseAllMainChart()
    {
        foreach (var it in MainIndicatorBtnDic)
        {
            if (candlePack.currentMainIndicators.Contains(it.Value))
            {
                CloseMainChart(it.Key);
            }
        }
    }

    /// <summary>
    /// Snapshots the deputy realtime fields before any change. It can close everything, then adds
    /// main keys with needrefresh false and then deputy keys. While visible, it refreshes when the
    /// new fields are a subset of the old ones and no deputy needs other data; otherwise it starts
    /// the feed. Example: old {A,B} and new {A} refreshes, while new {A,C} starts the feed.
    /// </summary>
    private void ShowPackList(List<string> deputyKeys, List<string> mainKeys, bool needCloseAll)
    {
        HashSet<Core.QuoteField> oldDeputyKeys = GetAllDeputyAdditionalRealtimeFields();
        if (is_expanding_indicator)
        {
            RusumeDeputyHeght();
        }
        if (needCloseAll)
        {
            CloseAllMainChart();
            CloseAllDeputyChart();
        }
        if (mainKeys != null)
        {
            foreach (var it in mainKeys)
            {
                bool isPythonPack = system_variable_instance.instance.IsPythonPack(it);
                bool isMyLanguagePack = system_variable_instance.instance.IsMyLanguagePack(it);
                bool isPine = system_variable_instance.instance.IsPineScriptPack(it);
                bool isStrategy = system_variable_instance.instance.IsStrategyScriptPack(it);
                bool isPattern = system_variable_instance.instance.IsPatternScriptPack(it);
                ShowMainChart(it, isPythonPack, isMyLanguagePack, isPine, false, isStrategy, isPattern);
            }
        }

        if (deputyKeys != null)
        {
            foreach (var it in deputyKeys)
            {
                bool isPythonPack = system_variable_instance.instance.IsPythonPack(it);
                bool isMyLanguagePack = system_variable_instance.instance.IsMyLanguagePack(it);
                bool isPine = system_variable_instance.instance.IsPineScriptPack(it);
                ShowDeputyChart(it, isPythonPack, isMyLanguagePack, isPine);
            }
        }
        // hasPine becomes true for any CandleFormulaDataHandler among the main indicators, and for
        // any deputy whose business pack is a CandlePineScriptPack. The ChartBussinessDic indexer
        // expects an entry for every ChartGrid child.
        bool hasPine = false;
        foreach (var it in candlePack.currentMainIndicators)
        {
            if (it is CandleFormulaDataHandler)
            {
                hasPine = true;
            }
        }
        foreach (IChart it in ChartGrid.Children)
        {
            if (ChartBussinessDic[it] is CandlePineScriptPack)
            {
                hasPine = true;
            }
        }


        if (this.IsVisible)
        {
            if (GetAllDeputyAdditionalRealtimeFields().IsSubsetOf(oldDeputyKeys) && !GetAllDeputyNeedRequestOtherData())
            {
                RefreshAllChart();
            }
            else
            {
                StartDataFeed();
            }
        }
        else
        {
            // While hidden, the feed is started only when one of those formula or PineScript packs
            // is present.
            if (hasPine)
            {
                StartDataFeed();
            }
        }
    }

    private HashSet<Core.QuoteField> GetAllDeputyAdditionalRealtimeFields()
    {
        // Unions the realtime fields of every non-master child currently in ChartGrid, and the
        // HashSet drops duplicates. Charts removed from the grid are not counted.
        return ChartGrid.Children.OfType<IChart>().Where(child => !child.Equals(MasterChart)).SelectMany(child => child.bussinessPack.AdditionRealtimeFieldList).ToHashSet();
    }

    private bool GetAllDeputyNeedRequestOtherData()
    {
        // True as soon as any non-master child in ChartGrid reports IsNeedRequestOtherData.
        return ChartGrid.Children.OfType<IChart>().Where(child => !child.Equals(MasterChart)).Any(child => child.bussinessPack.IsNeedRequestOtherData);
    }

    /// <summary>
    /// 刷新所有图表表，主要用于图表头部切换接撤，股票，指标显示和指标参数设置里面的恢复默认，
    /// 外面调用一定要放在主线程调用
    /// </summary>
    private async Task RefreshAllChart()
    {
        // When any plot area is not yet valid, waits for the size-change completion before
        // recomputing. After that it runs in order: reset deputy plot areas, calculate, initialise
        // parameters, replot and update titles.
        if (!IsAllPlotAreaValid())
        {
            Logger.Info("K线切换指标等待PlotAreaData等待初始化");
            await Task.WhenAll(new List<Task>() { this.ChartSizechangedComleted() });
        }
        ResetAllChartPlotArea();
        CalcAllChart(false);
        InitAllParameter();
        ReplotAllChart();
        UpdateTitleInfo();
    }

    /// <summary>
    /// 重算副图的新版PlotAreD
    /// </summary>
    private void ResetAllChartPlotArea()
    {
        // Gives each deputy a plot area with the master chart's width and its own height, so all
        // charts share one x span. Example: a master 800 wide and a deputy 120 tall give a parent
        // size of 800×120. The business pack then gets that same plot area object.
        foreach (IChart child in ChartGrid.Children)
        {
            if (!child.Equals(MasterChart))
            {
                child.GetPlotAreaData().SetParentSize(new System.Windows.Size(MasterChart.AsFrameworkElement().ActualWidth, child.AsFrameworkElement().ActualHeight));
                ChartBussinessDic[child].PlotAreaData = child.GetPlotAreaData();
            }
        }
    }

    /// <summary>
    /// Sends an action only while the pointer is over the button, and picks between two actions by
    /// IsMagicWave permission. The red adorner, if present, is hidden and its version saved under
    /// the magic wave key.
    /// </summary>
    private void CheckMagicWave(ToggleButton button)
    {
        if (button.IsMouseOver)
        {
            if (NewProtocol.CurrentToken.AuthPassport.IsMagicWave())
            {
                WeldalioBratenor.Current.SendActionNew(25333, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "K线", "指标", "神奇电波", "有权限");
            }
            else
            {
                WeldalioBratenor.Current.SendActionNew(25334, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "K线", "指标", "神奇电波", "无权限");
            }
        }
        if (IsHasRedAdorner(button))
        {
            SaveButtonAdornerVersion("function_set/information/magic_wave_first_show_version");
            HideRedAdornerLayer(button);
        }
    }

    /// <summary>
    /// Works like CheckMagicWave for the main capital permission, and sends one further action
    /// whatever the permission.
    /// </summary>
    private void CheckMainCapital(ToggleButton button)
    {
        if (button.IsMouseOver)
        {
            if (NewProtocol.CurrentToken.AuthPassport.IsMainCapital())
            {
                WeldalioBratenor.Current.SendActionNew(24992, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "K线", "指标", "主力密码", "有权限");
            }
            else
            {
                WeldalioBratenor.Current.SendActionNew(24993, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "K线", "指标", "主力密码", "无权限");
            }
            WeldalioBratenor.Current.SendActionNew(25002, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "K线", "指标", "主力密码");
        }
        if (IsHasRedAdorner(button))
        {
            SaveButtonAdornerVersion("function_set/information/main_capital_first_show_version");
            HideRedAdornerLayer(button);
        }
    }
    /// <summary>
    /// IsSelected is cleared before the early returns. The layout write, log line and user-action
    /// callback happen only after a visible chart is actually removed.
    /// </summary>
    private void deputyIndicatorBtn_Unchecked(object sender, RoutedEventArgs e)
    {
        if (is_expanding_indicator)
        {
            RusumeDeputyHeght();
        }
        ToggleButton btn = sender as ToggleButton;
        IndicatorInfo info = btn.Tag as IndicatorInfo;
        info.IsSelected = false;
        string indicatorKey = info.PackKey;
        if (!DeputyIndicatorBtnChartDic.ContainsKey(indicatorKey) || DeputyIndicatorBtnChartDic[indicatorKey] == null)
        {
            return;
        }
        DeputyIndicatorBtnChartDic[indicatorKey].bussinessPack?.ClearData();
        if (DeputyIndicatorBtnChartDic[indicatorKey].AsFrameworkElement().Visibility != Visibility.Visible)
        {
            return;
        }
        RemoveDeputyChart(indicatorKey);
        // The BollMelviNex pack is saved under its key rather than its PackName.
        string packName = indicatorKey == IndicatorKeys.CandleBollMelviNexPack ? IndicatorKeys.CandleBollMelviNexPack : info.PackName;
        personal_center.instance.SetLayoutValue($"layout_set/layout_btn_state/{IndicatorGroupName}/candle_index", packName, "false");
        Logger.Info("K线副图删除指标:" + info.PackName + "， 并且已经写入配置文件");
        OnUserActionHandler?.Invoke($"{module_period} 移除副图指标 {info.PackName}");
    }

    /// <summary>
    /// Collapses the chart, takes it out of ChartGrid and drops its row. It then renumbers the
    /// rows, updates the x-axis visibility and rebuilds both addition field lists of the candle
    /// data handler from the deputies that remain.
    /// </summary>
    internal override void RemoveDeputyChart(string btn)
    {
        if (!DeputyIndicatorBtnChartDic.ContainsKey(btn) || DeputyIndicatorBtnChartDic[btn] == null)
        {
            return;
        }

        FrameworkElement child = DeputyIndicatorBtnChartDic[btn].AsFrameworkElement();
        child.Visibility = Visibility.Collapsed;

        if (btn.Equals(IndicatorKeys.candle_volume_pack))  //删除之后不知道为什么有一条线,将其暴力摧毁
        {
            // The volume pack's row is the dedicated RowDefinitionVolume, not an entry in the
            // RowDefinitions dictionary.
            ChartGrid.Children.Remove(child);
            ChartGrid.RowDefinitions.Remove(RowDefinitionVolume);
        }
        else
        {
            ChartGrid.Children.Remove(child);
            // Other deputies find their row through the RowDefinitions dictionary, and both the
            // grid row and the dictionary entry are removed.
            if (RowDefinitions.ContainsKey(child as IChart))
            {
                ChartGrid.RowDefinitions.Remove(RowDefinitions[child as IChart]);
                RowDefinitions.Remove(child as IChart);
            }


        }
        ResetGridIndex();
        ResetXAxisVisiblity(); //隐藏或者显示X坐标轴
        // The list is cleared and rebuilt, so a removed chart's fields drop out unless another
        // deputy still needs them. Example: remaining deputies needing {A,B} and {B,C} give
        // {A,B,C} after TryAddWithoutDuplicates.
        candlePack.DataHandler.AdditionFieldList.Clear();

        foreach (IChart item in ChartGrid.Children)
        {
            if (item != MasterChart)
            {
                List<Core.QuoteField> tmpList = item.bussinessPack.AdditionFieldList;
                candlePack.DataHandler.AdditionFieldList.TryAddWithoutDuplicates(tmpList);
            }
        }
        // The realtime field list is rebuilt the same way, from the same remaining children.
        candlePack.DataHandler.AdditionRealtimeFieldList.Clear();

        foreach (IChart item in ChartGrid.Children)
        {
            if (item != MasterChart)
            {
                List<Core.QuoteField> tmpList = item.bussinessPack.AdditionRealtimeFieldList;
                candlePack.DataHandler.AdditionRealtimeFieldList.TryAddWithoutDuplicates(tmpList);
            }
        }
    }

    /// <summary>
    /// Differs from deputyIndicatorBtn_Checked only in passing the Python flag: it has no
    /// special-pack handling and sends no extra indicator request.
    /// </summary>
    private void deputyPythonIndicatorBtn_Checked(object sender, RoutedEventArgs e)
    {
        ToggleButton btn = sender as ToggleButton;
        IndicatorInfo info = btn.Tag as IndicatorInfo;
        info.IsSelected = true;
        this.ShowDeputyChart(btn, true, false, false);
    }

    /// <summary>
    /// Same as the Python handler, but passes the MyLanguage flag to ShowDeputyChart.
    /// </summary>
    private void DeputyMyLanguageIndicatorBtn_Checked(object sender, RoutedEventArgs e)
    {
        ToggleButton btn = sender as ToggleButton;
        IndicatorInfo info = btn.Tag as IndicatorInfo;
        info.IsSelected = true;
        this.ShowDeputyChart(btn, false, true, false);
    }

    /// <summary>
    /// Same as the Python handler, but passes the PineScript flag to ShowDeputyChart.
    /// </summary>
    private void DeputyPineScriptIndicatorBtn_Checked(object sender, RoutedEventArgs e)
    {
        ToggleButton btn = sender as ToggleButton;
        IndicatorInfo info = btn.Tag as IndicatorInfo;
        info.IsSelected = true;
        this.ShowDeputyChart(btn, false, false, true);
    }
}
