/*
 * Shows an option's implied volatility as a line chart, either as an intraday trend laid over the
 * session's trade times or as bars of a chosen period, with a period combo box drawn over the
 * chart. Setting a security, or switching to a one-leg strategy, rebuilds the combo items.
 * Selecting the restored item then fires the selection handler, which marks a full reload and
 * calls RequestData. RequestData replaces the chart on a full reload and otherwise merges fresh
 * points; a one-minute timer and the reconnect event run it again. Scrolling back past the oldest
 * bar makes RequestHistoryData fetch earlier pages and prepend them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Jalsavan.Sdk;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.CompositeControl.OptionControl;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.OpsIndicators;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Widgets.ChartCore;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Module entry that hands out a new ImpliedVolatilityChartWidget for its configured widget
    /// key.
    /// </summary>
    public class ImpliedVolatilityChartModule : ViewableModule
    {
        /// <summary>
        /// 配置文件中的Key
        /// </summary>
        public override string WidgetKey => WidgetKeys.ImpliedVolatilityChart;

        public ImpliedVolatilityChartModule()
        {
        }

        public override Widget CreateWidget()
        {
            return new ImpliedVolatilityChartWidget();
        }
    }

    /// <summary>
    /// 隐含波动率折线图
    /// </summary>
    public sealed class ImpliedVolatilityChartWidget : Widget, ISecuritySettable, IOptionStrategySecuritiesSettable
    {
        private Grid _mainGrid = new Grid();
        private ComboBox _cmdPeriod;
        private List<Period> _periodList = new List<Period>();
        private double _cmdPeriodWidth = 60;
        private bool _isLoadPeriodCmb;
        private ChartContainer _chartContainer;
        /// <summary>
        /// Options object shared with _chartContainer; RequestData changes its axis and interaction
        /// flags in place before each SetData or UpdateData.
        /// </summary>
        private ChartOptions _chartOption;
        /// <summary>
        /// Number of bars fetched by the first non-trend load, passed to GetOpsHistoryWithJson as a
        /// negative count with a start value of 0.
        /// </summary>
        private const int HISTORYDATAFIRSTCOUNT = 200;
        /// <summary>
        /// Bars requested per older page when the chart scrolls back, passed as a negative count
        /// anchored at the chart's smallest X value.
        /// </summary>
        private const int HISTORYDATAAPPLYCOUNT = 600;
        /// <summary>
        /// True when the next successful RequestData must replace the chart through SetData instead
        /// of merging through UpdateData; it stays true after an empty result, so a later timer
        /// tick retries the full load.
        /// </summary>
        private bool _isDataReload;
        /// <summary>
        /// Set while a timer-driven refresh is awaiting RequestData, so ticks that arrive in the
        /// meantime are skipped instead of stacking up.
        /// </summary>
        private bool _isRequesting = false;

        private Security _security = Security.BadSecurity;
        public Security security
        {
            get { return _security; }
            set
            {
                // Ignores repeats, invalid values and any change while a multi-leg strategy is
                // active, because the chart follows a single contract.
                if (_security == value || (_optionStrategy is { IsOneLegStrategy: false }) || Security.IsNullOrBad(value))
                    return;
                // Marks a full reload before the combo rebuild, because the rebuild reselects a
                // period and the selection handler then requests data.
                _isDataReload = true;
                _security = value;
                ReloadPeriodCmb();
            }
        }

        Security ISecuritySettable.Security { get => security; set => security = value; }

        public OptionStrategy? CurOptionStrategy
        {
            get { return _optionStrategy; }
            set
            {
                if (Equals(_optionStrategy, value))
                    return;
                // Records whether the previous strategy was one-leg (false when it was null), so
                // only a move from a non-one-leg state to a one-leg strategy triggers the reload
                // below.
                var oldOptionStrategy = _optionStrategy?.IsOneLegStrategy ?? false;
                _optionStrategy = value;
                // A null strategy is stored but leaves the chart untouched.
                if (_optionStrategy == null)
                    return;
                if (!_optionStrategy.IsOneLegStrategy)
                {
                    _chartContainer.ShowEmptyState("暂无数据", BrushKeys.C2, 12);
                    return;
                }
                if (!oldOptionStrategy)
                {
                    _isDataReload = true;
                    ReloadPeriodCmb();
                }
            }
        }

        public List<OptionStrategySelectModel> SelectModelList
        {
            get { return _selectModels; }
            set
            {
                _selectModels = value;
                if (_optionStrategy is { IsOneLegStrategy: false } && _selectModels.Count == 1)
                {
                    security = _selectModels.FirstOrDefault()?.OptionSecurity;
                }
            }
        }

        public void ChangeOptionStrategy(OptionStrategy strategy)
        {
            CurOptionStrategy = strategy;
        }

        public void ChangeSelectedModelList(List<OptionStrategySelectModel> selectModelList)
        {
            SelectModelList = selectModelList;
        }

        public void CancleOrChangeSelectedMoedl()
        {
        }

        private Period _period = Periods.trend;
        /// <summary>
        /// Fires every 60000 ms (one minute) on a thread-pool thread; RefreshElapsed passes the
        /// work to the dispatcher.
        /// </summary>
        private Timer _refreshTimer = new Timer { Interval = 60000 };
        /// <summary>
        /// Starts as the manager's NoneStrategy, not null.
        /// </summary>
        private OptionStrategy? _optionStrategy = OptionStrategyManage.Instance.NoneStrategy;
        private List<OptionStrategySelectModel> _selectModels = new List<OptionStrategySelectModel>();

        public ImpliedVolatilityChartWidget()
        {
            _cmdPeriod = new ComboBox();
            _cmdPeriod.SetComboBoxAutoScroll();
            _cmdPeriod.VerticalAlignment = VerticalAlignment.Top;
            _cmdPeriod.HorizontalAlignment = HorizontalAlignment.Right;
            _cmdPeriod.Margin = new Thickness(0, 0, 10, 0);
            _cmdPeriod.Width = _cmdPeriodWidth;
            _cmdPeriod.Height = ChartHelpers.TitleBarHeight;
            _cmdPeriod.SetFontSizeKey("FontSize.Smaller");
            _cmdPeriod.VerticalContentAlignment = VerticalAlignment.Center;
            _cmdPeriod.SelectionChanged += PeriodMenu_SelectionChanged;

            _chartOption = new ChartOptions();
            _chartOption.SeriesDefaults.FillOpacity = 0.3;
            _chartOption.Interaction.ShowCrosshair = true;
            _chartOption.Interaction.ShowTooltip = true;
            // The X axis is discrete, so the trend view later supplies its tick positions as point
            // indices.
            _chartOption.XAxis.Type = AxisType.Discrete;
            _chartOption.XAxis.LabelFormat = "HH:mm";
            _chartOption.XAxis.MinVisibleRange = 10;
            _chartOption.YAxis.Format = ValueFormatType.Percentage;
            _chartOption.YAxis.TopMarginRatio = 0.2;
            _chartContainer = new ChartContainer(_chartOption);
            _chartContainer.SetRenderer(new LineChartRenderer());
            _chartContainer.VerticalAlignment = VerticalAlignment.Stretch;
            _chartContainer.HorizontalAlignment = HorizontalAlignment.Stretch;

            // Raised by the chart when it needs older data; RequestHistoryData handles it.
            _chartContainer.RequestHistoryData += RequestHistoryData;

            _refreshTimer.Elapsed += RefreshElapsed;

            // Subscribes to a static event, and Dispose removes the handler so the manager stops
            // holding a reference to this widget.
            OpsIndicatorClientManager.OnReconnected += OnOpsIndicatorReconnected;

            _mainGrid.Margin = new Thickness(0, 5, 0, 0);
            // Both controls share cell (0,0); the z-index keeps the combo box drawn above the
            // chart.
            _mainGrid.AddChild(_cmdPeriod, 0, 0);
            _mainGrid.AddChild(_chartContainer, 0, 0);
            Panel.SetZIndex(_cmdPeriod, 100);

            Child = _mainGrid;
        }

        private void PeriodMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores the selection changes that happen while ReloadPeriodCmb clears and refills
            // the items.
            if (_isLoadPeriodCmb)
                return;
            if (_cmdPeriod != null)
            {
                if (_cmdPeriod.SelectedItem is ComboBoxItem item)
                {
                    if (item.Tag is Period period)
                    {
                        _period = period;
                    }
                }
            }
            // Any selection forces a full reload, even one whose item carries no Period tag; in
            // that case the current _period is kept.
            _isDataReload = true;
            RequestDataLogged("ImpliedVolatilityChartWidget.PeriodMenu_SelectionChanged");
            e.Handled = true;
        }

        /// <summary>
        /// Lets event handlers start RequestData without awaiting it; exceptions are logged under
        /// the given source name instead of escaping to the dispatcher.
        /// </summary>
        private async void RequestDataLogged(string source)
        {
            try
            {
                await RequestData();
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, source, ex.ToString());
            }
        }

        private void InitComboBoxItem()
        {
            if (_cmdPeriod == null)
                return;
            foreach (var period in _periodList)
            {
                // Second-based periods get no menu entry, and ReloadPeriodCmb likewise falls back
                // to trend when one of them was selected.
                if (period.IsSecond)
                    continue;

                // The trend period gets a fixed label; every other period uses Period.ToString().
                var item = period == Periods.trend
                    ? new ComboBoxItem { Tag = period, Content = "分时", IsTabStop = false }
                    : new ComboBoxItem { Tag = period, Content = period.ToString(), IsTabStop = false };
                _cmdPeriod.Items.Add(item);
            }
        }

        /// <summary>
        /// 获取盘中某时刻的线数据（分时/秒线/K线）
        /// </summary>
        private async Task RequestData()
        {
            // A multi-leg strategy shows the empty state no matter which security is set.
            if (_optionStrategy is { IsOneLegStrategy: false })
            {
                _chartContainer.ShowEmptyState("暂无数据", BrushKeys.C2, 12);
                return;
            }

            // Nothing is fetched while the widget is hidden or the market is not an option market;
            // the timer and StartDataFeed call this again later.
            if (!IsVisible || Security.IsNullOrBad(security) || !security.Market.IsOption())
                return;

            // Takes a snapshot of the period and security so the results can be checked against
            // the current values once the awaits finish.
            var period = _period;
            var curSecurity = security;

            // 确保市场时间表已缓存
            if (string.IsNullOrEmpty(time_zone_market_info_service.instance.GetSession(curSecurity)))
            {
                // Fetches and caches today's session info only when the cache has nothing for this
                // security; the trend X axis below is built from it.
                var timeZoneInfoRes = await DataCenterWrap.RequestTodayTimeInfoV2(curSecurity);
                time_zone_market_info_service.instance.SaveData(curSecurity, timeZoneInfoRes.AsString());
            }

            var addFields = new List<QuoteField> { QuoteFields.ImpliedVolatilityField };

            List<Dictionary<Field, FieldValue>>? indicatorsData = null;
            if (period == Periods.trend)
            {
                indicatorsData = await OpsIndicatorManager.GetOpsTrendWithJson(
                    curSecurity, addFields, "0", false).ConfigureAwait(true);
            }
            else
            {
                // A non-trend period must map to a pair of ids for the history call; otherwise the
                // empty state is shown.
                if (!PeriodEncoder.TryParsePeriodId(period, out var periodTuple))
                {
                    _chartContainer.ShowEmptyState("当前周期无数据", BrushKeys.C2, 12);
                    return;
                }
                indicatorsData = await OpsIndicatorManager.GetOpsHistoryWithJson(
                    curSecurity, periodTuple.Item1, periodTuple.Item2,
                    -HISTORYDATAFIRSTCOUNT, 0, addFields).ConfigureAwait(true);
            }

            if (indicatorsData != null)
            {
                ChartData? chartData = null;

                // Zoom, pan and smart date labels are on only for bar periods; periods flagged
                // IsOverDay show only month and day in tooltips.
                _chartOption.XAxis.UseSmartDateLabels = period != Periods.trend;
                _chartOption.Interaction.EnableZoom = period != Periods.trend;
                _chartOption.Interaction.EnablePan = period != Periods.trend;
                _chartOption.XAxis.TooltipFormat = period.IsOverDay ? "MM/dd" : "MM/dd HH:mm";

                if (period != Periods.trend)
                {
                    // Clears any tick provider left behind by the trend view.
                    _chartOption.XAxis.CustomTickProvider = null;
                }

                // Only a full trend load builds the session X axis; later trend refreshes take the
                // else branch and are merged by date_time.
                if (_isDataReload && period == Periods.trend)
                {
                    var sessionStr = time_zone_market_info_service.instance.GetSession(curSecurity);
                    // If the session string is still empty, chartData stays null and nothing is
                    // drawn.
                    if (!string.IsNullOrEmpty(sessionStr))
                    {
                        var convertArg = Helpers.GetTimeConvertArg(curSecurity, false, curSecurity);
                        SecurityTradeTimeManager.TrySetTradeTime(
                            curSecurity, sessionStr, convertArg, out var tradeTimeCollection);
                        var (timeList, indices) = OpsDataConverter.GetXAxis(tradeTimeCollection);
                        // Trade times arrive in seconds and are scaled to milliseconds before the
                        // trend rows are placed on them, e.g. 34200 becomes 34200000.
                        var timeListMs = timeList.Select(t => t * 1000).ToList();
                        chartData = OpsDataConverter.ConvertTrendToChartData(indicatorsData, timeListMs);

                        // Ticks are drawn at the positions from GetXAxis whatever the visible min
                        // and max are.
                        _chartOption.XAxis.CustomTickProvider = (min, max) =>
                            indices.Select(i => (double)i);
                    }
                }
                else
                {
                    chartData = OpsDataConverter.ConvertToChartData(indicatorsData, QuoteFields.date_time);
                }

                // Drops the result if the security or period changed during the awaits, so data
                // for the old selection never reaches the chart.
                if (chartData != null && curSecurity.Equals(security) && period.Equals(_period))
                {
                    if (_isDataReload)
                    {
                        _chartContainer.SetData(chartData);

                        // A reload also makes sure the refresh timer runs, because the reload can
                        // come from a period or security change and not only from StartDataFeed.
                        if (!_refreshTimer.Enabled)
                            _refreshTimer.Start();

                        // Keeps reload mode on while the response is empty, e.g. 0 rows leaves it
                        // true and the next tick calls SetData again, while 150 rows clears it so
                        // later ticks merge.
                        _isDataReload = indicatorsData.Count == 0;

                        // For bar periods, an empty first page means there is no history to scroll
                        // back into.
                        if (indicatorsData.Count == 0 && period != Periods.trend)
                        {
                            _chartContainer.DataManager.NotifyNoMoreHistory();
                        }
                    }
                    else
                    {
                        _chartContainer.DataManager?.UpdateData(chartData);
                    }
                }
            }
        }

        /// <summary>
        /// 历史数据请求回调（延迟加载 + 追加历史数据）
        /// </summary>
        private async void RequestHistoryData(object sender, HistoryRequestEventArgs e)
        {
            if (!IsVisible || Security.IsNullOrBad(security) || !security.Market.IsOption())
                return;

            try
            {
                // Reads the period from the combo's selected item, but the result is still
                // discarded below unless it equals _period.
                if (_cmdPeriod is not { } cmd)
                    return;
                if (cmd.SelectedItem is not ComboBoxItem item)
                    return;
                if (item.Tag is not Period period)
                    return;

                var curSecurity = security;
                var addFields = new List<QuoteField> { QuoteFields.ImpliedVolatilityField };

                List<Dictionary<Field, FieldValue>>? indicatorsData = null;
                // The trend view has no paging, so scrolling back never fetches anything.
                if (period == Periods.trend)
                {
                    // 分时模式不支持延迟加载
                    return;
                }
                else
                {
                    if (!PeriodEncoder.TryParsePeriodId(period, out var periodTuple))
                    {
                        _chartContainer.ShowEmptyState("当前周期无数据", BrushKeys.C2, 12);
                        return;
                    }
                    // The older page is anchored at the chart's earliest X value, cast to long.
                    long lastTime = (long)e.DataMinX;
                    indicatorsData = await OpsIndicatorManager.GetOpsHistoryWithJson(
                        curSecurity, periodTuple.Item1, periodTuple.Item2,
                        -HISTORYDATAAPPLYCOUNT, lastTime, addFields).ConfigureAwait(true);
                }

                // Same staleness check as in RequestData.
                if (indicatorsData != null && curSecurity.Equals(security) && period.Equals(_period))
                {
                    var chartData = OpsDataConverter.ConvertToChartData(
                        indicatorsData, QuoteFields.date_time);
                    _chartContainer.DataManager.Prepend(chartData);

                    // A page with exactly one row is treated as the end of the available history.
                    if (indicatorsData.Count == 1)
                    {
                        _chartContainer.DataManager.NotifyNoMoreHistory();
                    }
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "ImpliedVolatilityChartWidget.RequestHistoryData",
                    ex.ToString());
            }
        }

        private void RefreshElapsed(object? sender, ElapsedEventArgs e)
        {
            // Elapsed runs off the UI thread, so the request is queued on the widget's dispatcher.
            Dispatcher?.InvokeAsync(async () =>
            {
                // The flag is only read and written inside dispatcher callbacks, so a tick that
                // arrives while the previous request is still awaiting returns at once.
                if (_isRequesting)
                    return;
                _isRequesting = true;
                try
                {
                    await RequestData();
                }
                catch (Exception exception)
                {
                    APMLogger.AddTradeExceptionAndLocal(
                        exception, "ImpliedVolatilityChartWidget.RefreshElapsed",
                        exception.ToString());
                }
                finally
                {
                    // Reset in finally so a failed request does not block later ticks.
                    _isRequesting = false;
                }
            });
        }

        /// <summary>
        /// 切换合约后刷新切换周期
        /// </summary>
        public void ReloadPeriodCmb()
        {
            if (Security.IsNullOrBad(security) || _cmdPeriod == null)
                return;

            // Suppresses the selection handler while the items are cleared and rebuilt.
            _isLoadPeriodCmb = true;
            LoadPeriods();
            var curPeriod = Periods.trend;
            // Keeps the previously selected period unless it is second-based; without a usable
            // selection it falls back to trend.
            if (_cmdPeriod.SelectedItem is ComboBoxItem item &&
                item.Tag is Period period &&
                !period.IsSecond)
            {
                curPeriod = period;
            }
            _cmdPeriod.Items.Clear();
            InitComboBoxItem();
            _isLoadPeriodCmb = false;
            // Called after the flag is cleared, so selecting the new item runs the handler, which
            // sets _period and requests data; if the period is missing from the new list, nothing
            // is selected and no request is made.
            SetComboBoxPeriod(curPeriod);
        }

        private void LoadPeriods()
        {
            // Tick is removed and the list is sorted; trend is put at the front only when the list
            // lacks it.
            var list = Helpers.GetAllPeiods(true, true);
            list.Remove(Periods.tick);
            this._periodList = Helpers.sort_list_period(list);
            if (_periodList.IndexOf(Periods.trend) < 0)
                _periodList.Insert(0, Periods.trend);
        }

        private void SetComboBoxPeriod(Period period)
        {
            if (_cmdPeriod != null)
            {
                foreach (var item in _cmdPeriod.Items)
                {
                    if (item is ComboBoxItem combox)
                    {
                        if (combox.Tag is Period periodItem)
                        {
                            // Matches by Period equality; if there are duplicates, the last match
                            // stays selected.
                            if (periodItem == period)
                                _cmdPeriod.SelectedItem = item;
                        }
                    }
                }
            }
        }

        public override bool isLogicSealMember { get; set; }

        /// <summary>
        /// 启动数据接收
        /// </summary>
        public override void StartDataFeed()
        {
            // Restarts the feed: the timer is stopped, a request is started without being awaited,
            // and then the timer runs again.
            StopDataFeed();
            RequestDataLogged("ImpliedVolatilityChartWidget.StartDataFeed");
            if (!_refreshTimer.Enabled)
            {
                _refreshTimer.Start();
            }
        }

        public override void MarketChanged(string market)
        {
            // Reacts only to a two-character code found at index 1 of the security's market
            // string, e.g. "AB" matches "XAB" but not "ABX"; a trend view also rebuilds its
            // session axis.
            if (market.Length == 2 &&
                !Security.IsNullOrBad(_security) &&
                _security.Market.ToString().IndexOf(market) == 1)
            {
                if (_period.Equals(Periods.trend))
                {
                    _isDataReload = true;
                }
                RestartDataFeed();
            }
        }

        /// <summary>
        /// 暂停数据接收
        /// </summary>
        public override void StopDataFeed()
        {
            if (_refreshTimer.Enabled)
            {
                _refreshTimer.Stop();
            }
        }

        /// <summary>
        /// optioncalc 服务重连后刷新数据
        /// </summary>
        private void OnOpsIndicatorReconnected()
        {
            LogHelper.Quote.LogDebug("[ImpliedVolatilityChartWidget] optioncalc 服务重连，刷新数据");
            StartDataFeed();
        }

        public override void Dispose()
        {
            // Unhooks the static reconnect event, the combo handler and the chart and timer
            // handlers before disposing the chart and the timer.
            OpsIndicatorClientManager.OnReconnected -= OnOpsIndicatorReconnected;

            if (_cmdPeriod != null)
                _cmdPeriod.SelectionChanged -= PeriodMenu_SelectionChanged;
            _chartContainer.RequestHistoryData -= RequestHistoryData;
            _chartContainer.Dispose();
            _refreshTimer.Stop();
            _refreshTimer.Elapsed -= RefreshElapsed;
            _refreshTimer.Dispose();
            base.Dispose();
        }
    }
}
