/*
 * Runs a Pine Script indicator against the current candle series and turns its output into chart
 * lines, either drawn over the price pane when the handler is a main indicator or in its own pane.
 * CalcPlotData resets state when the security or K-line period changes, then starts GetResultAsync
 * on a worker task. That method converts each returned series into a SeriesListPoint and hands the
 * results to the UI thread, where SetData merges them into _lineDataList by name and
 * UpdatePineScriptDataCache stores per-time values for the title bar. A refresh timer reruns the
 * script for the last security used, and _isGettingResult keeps runs from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.Protocols;
using Weldalio.ContextImpl;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk.Common;
using Weldalio.UI;
using Weldalio.Context;
using Weldalio.Indicator;
using System.Threading.Tasks;
using Weldalio.Context.Interface;
using Google.Protobuf.Collections;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.Sdk;
using Weldalio.Util;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// Extends the candle formula handler for Pine Script output. Beyond the base behaviour, it
    /// keeps a name-and-time cache of values for titles and an error message shown in the title
    /// bar.
    /// </summary>
    public class CandlePineScriptFormulaDataHandler : CandleFormulaDataHandler
    {
        /// <summary>
        /// True while a script run is in progress. GetResultAsync returns at once when it is set,
        /// and CalcPlotData skips a new run while it is set and lines already exist.
        /// </summary>
        private bool _isGettingResult = false;
        /// <summary>
        /// Message from the last failed run. GetTitleInfoDataSet appends it in orange, and it is
        /// cleared on success, reset or a change of security or period.
        /// </summary>
        private string _errorMessage = null;
        /// <summary>
        /// Selects how BuildScriptTimeRangeWithFallback asks for data: a tail of the whole candle
        /// cache while true, or a window ending at the earliest drawn point once set to false. It
        /// is set to false after a run that throws nothing.
        /// </summary>
        private bool _isFirstRequest = true;
        /// <summary>
        /// Period used for the current lines. CalcPlotData compares it with the candle handler's
        /// period to detect a switch and discard old data.
        /// </summary>
        private Period _cachedPeriodForPineScript = Periods.day;
        private bool _isMainIndicator = false;
        /// <summary>
        /// Security from the latest CalcPlotData call. While it is still BadSecurity, the timer
        /// tick does nothing.
        /// </summary>
        private Security _lastRefreshSecurity = Security.BadSecurity;
        /// <summary>
        /// Series name, then point time, then that point's values. It only feeds the value shown
        /// next to each line name in the title and grows with each successful run.
        /// </summary>
        private Dictionary<string, Dictionary<DateTime, line_with_base_info>> _pineScriptDataCache = 
            new Dictionary<string, Dictionary<DateTime, line_with_base_info>>();
        /// <summary>
        /// Guards the merge of new series into _lineDataList inside SetData.
        /// </summary>
        private readonly object _lineDataLock = new object();

        /// <summary>
        /// isMain selects price-pane mode, in which the y range is shared with the candles and the
        /// title shows only the pack name. Only this constructor starts the refresh timer.
        /// </summary>
        public CandlePineScriptFormulaDataHandler(
            ICandleInnerDataProvider candleDataHandler,
            string packKey, 
            string packName, 
            string parserUniqueName,
            bool isMain = false)
            : base(candleDataHandler, packKey, packName, parserUniqueName, IndicatorLanguageType.PineScript)
        {
            _isMainIndicator = isMain;
            StartAutoRefreshTimer();
        }

        public CandlePineScriptFormulaDataHandler()
        {
            _isMainIndicator = false;
        }

        public override bool IsMainDicator()
        {
            return _isMainIndicator;
        }

        /// <summary>
        /// In main mode the script lines share the candles' price axis, so the candle handler's
        /// bounds are widened to cover both. For example, candles spanning 10 to 20 and script
        /// values of 8 to 18 give 8 to 20. A NaN bound leaves the axis unchanged.
        /// </summary>
        protected override void HandleYAxisRange(double min, double max)
        {
            if (_isMainIndicator)
            {
                if (double.IsNaN(min) || double.IsNaN(max))
                {
                    return;
                }
                _candleDataHandler.maxPrice = Math.Max(max, _candleDataHandler.maxPrice);
                _candleDataHandler.minPrice = Math.Min(min, _candleDataHandler.minPrice);
                base.HandleYAxisRange(_candleDataHandler.minPrice, _candleDataHandler.maxPrice);
            }
            else
            {
                base.HandleYAxisRange(min, max);
            }
        }

        public override void ConvertMinMaxY(double minValue, double maxValue, out double minValueConvert, out double MaxValueConvert)
        {
            if (_isMainIndicator)
            {
                if (minValue == double.MaxValue || double.IsNaN(minValue))
                    minValue = _candleDataHandler.maxPrice;
                if (maxValue == double.MinValue || double.IsNaN(maxValue))
                    maxValue = _candleDataHandler.minPrice;
            }
            minValueConvert = minValue;
            MaxValueConvert = maxValue;
        }

        /// <summary>
        /// In sub-pane mode each named line gets one "name:value" entry, with the value formatted
        /// to two decimals. Lines with no cached data or a NaN value are omitted.
        /// </summary>
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            List<MainTitleArgs> list;
            if (!_isMainIndicator)
            {
                list = new List<MainTitleArgs>();
                if (_pineScriptDataCache.Count > 0 && _lineDataList.Count > 0)
                {
                    foreach (var line in _lineDataList)
                    {
                        if(!string.IsNullOrEmpty(line.name) && _pineScriptDataCache.TryGetValue(line.name, out var series))
                        {
                            line_with_base_info lineInfo = null;
                            // When the hovered time has no point, the latest cached time is used
                            // instead, so hovering past the end still shows the last value.
                            if (!series.TryGetValue(dateTime, out lineInfo) && series.Count > 0)
                            {
                                var lastTime = series.Keys.Max();
                                lineInfo = series[lastTime];
                            }
                            if (lineInfo != null && lineInfo.ListData != null && lineInfo.ListData.Count > 0)
                            {
                                var firstValue = lineInfo.ListData[0];
                                if (!double.IsNaN(firstValue))
                                {
                                    string brushKey = BrushKeys.Gray8;
                                    try
                                    {
                                        Color color = line.color;
                                        if (color != default(Color))
                                        {
                                            // The brush key is built from RGB only and the alpha
                                            // channel is dropped. For example, R=255, G=128, B=0
                                            // gives "#FF8000".
                                            brushKey = Theme.GetTempBrushKeyFromColorStr($"#{color.R:X2}{color.G:X2}{color.B:X2}");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger.Error($"获取系列颜色时发生异常: {ex.Message}");
                                    }

                                    var valueStr = firstValue.ToString("F2");
                                    var mainTitleArgs = new MainTitleArgs(
                                        $"{line.name.ProcessIndexNameForDisplay()}:{valueStr}",
                                        brushKey,
                                        null,
                                        ChartHelpers.DefaultThickness
                                    );
                                    list.Add(mainTitleArgs);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                list = new List<MainTitleArgs>();
                var mainTitleArgs = new MainTitleArgs(
                    this.PackName.ProcessIndexNameForDisplay(), 
                    BrushKeys.Gray8, 
                    null, 
                    ChartHelpers.DefaultThickness);
                list.Add(mainTitleArgs);
            }

            if (!string.IsNullOrEmpty(_errorMessage))
            {
                list.Add(new MainTitleArgs(
                    _errorMessage ?? "", 
                    BrushKeys.Orange6,
                    null,
                    ChartHelpers.DefaultThickness));
            }

            return list;
        }

        /// <summary>
        /// A different security or period clears lines, cache and error and marks the next request
        /// as a first request. The timer is restarted so a tick does not fire right away against
        /// the new state.
        /// </summary>
        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            Period klinePeriod = _candleDataHandler.KlinePeriod;
            
            if (security != calSecurity || _cachedPeriodForPineScript != klinePeriod)
            {
                _lineDataList.Clear();
                _pineScriptDataCache.Clear();
                _errorMessage = null;
                _isFirstRequest = true;
                _cachedPeriodForPineScript = klinePeriod;

                security = calSecurity;

                if (_autoRefreshTimer != null)
                {
                    _autoRefreshTimer.Stop();
                    _autoRefreshTimer.Start();
                }
            }

            // Loads the indicator source only once. GetResultAsync prefers the managed script's
            // source when PineScriptManagerImpl has one for PackKey.
            if (string.IsNullOrEmpty(this.pythonCode))
            {
                pythonCode = GetCustomIndicatorSourceCode(PackName, false, true, false, true, false, false);
            }

            // Pushed ticks and calls made during a run redraw nothing new once lines exist. The
            // first load, when there are no lines, always gets through.
            if (_lineDataList.Count > 0 && (isPush || _isGettingResult))
            {
                return;
            }

            var (isSufficient, timeRange) = GetScriptTimeRange(_candleDataHandler.GetAllCandleCacheData()?.Count ?? 0, false);

            _lastRefreshSecurity = calSecurity;

            // Existing lines are redrawn and the title refreshed at once, before the async run
            // replaces them.
            if (_lineDataList != null && _lineDataList.Count > 0)
            {
                this.OnPlotParameterInit(false);
                OnTitleUpdateRequested();
            }

            // Nothing is requested when the time range reports insufficient data. PreXYInit is
            // called with DateTime.MinValue ahead of the run.
            if (isSufficient)
            {
                this.PreXYInit(calSecurity, DateTime.MinValue,false);
                Task.Run(async () => await GetResultAsync(calSecurity, timeRange));
            }
        }

        public override void ClearData()
        {
            base.ClearData();
            _pineScriptDataCache.Clear();
            _errorMessage = null;
            _isFirstRequest = true;
        }

        public Task<ValidateScriptResponse> TestPineScript(Security security, string sourceCode)
        {
            // Validates the source against the given security with a fixed version string, without
            // plotting anything.
            return this._indictorEngine.ValidateScript(security, sourceCode, "v1.0.0");
        }

        private async Task GetResultAsync(Security security, ScriptTimeRange timeRange)
        {
            if (_isGettingResult)
            {
                return;
            }
            _isGettingResult = true;

            var returnData = new List<SeriesListPoint>();
            string errorMsg = null;

            try
            {
                string scriptContent = pythonCode;
                string scriptId = PackKey;
                string scriptName = PackKey;

                // A script registered under PackKey overrides pythonCode and supplies the id and
                // name passed to the engine. Otherwise PackKey serves as both.
                var pineScript = PineScriptManagerImpl.GetInstance().GetScriptByID(PackKey);
                if (pineScript != null)
                {
                    scriptContent = pineScript.ScriptSourceCode;
                    scriptId = pineScript.ID;
                    scriptName = pineScript.Name;
                    Logger.Debug($"获取{PackKey} Pinescript脚本");
                }

                var indicatorResult = await this._indictorEngine.ExecuteIndicator(
                    this._candleDataHandler.curSecurity,
                    this._candleDataHandler.KlinePeriod,
                    scriptContent ?? "", 
                    timeRange,
                    scriptId,
                    scriptName
                );

                // A zero status code means success. Any other code keeps the engine's message for
                // the title bar and produces no lines.
                if (indicatorResult.StatusCode == 0)
                {
                    var aiIndexSeries = indicatorResult;
                    if (aiIndexSeries != null)
                    {
                        foreach (var item in aiIndexSeries.Data)
                        {
                            // A series without a title is named after its position in the result,
                            // such as "Series2", so a repeat run merges into the same line.
                            var uniqueName = string.IsNullOrEmpty(item.Title) ? "Series" + (returnData.Count + 1).ToString() : item.Title;
                            
                            var temp = new SeriesListPoint
                            {
                                name = uniqueName,
                                type = LineType.Curve, 
                                width = item.LineWidth
                            };

                            try
                            {
                                temp.color = (Color)ColorConverter.ConvertFromString(item.Color);
                            }
                            catch (Exception ex)
                            {
                                Logger.Error($"转换颜色字符串时发生异常: {ex.Message}");
                            }

                            // Maps Pine Script plot styles to chart line types. Unknown styles, or
                            // none, draw as a plain curve.
                            temp.type = item.Style switch
                            {
                                "histogram" => LineType.Little_Column,
                                "stepline" => LineType.StepLine,
                                "stepline_diamond" => LineType.DiamondStepLine,
                                "cross" => LineType.CrossPointLine,
                                "circles" => LineType.DottedLine,
                                "linebr" => LineType.BrokenLine,
                                "areabr" => LineType.BrokenAreaChart,
                                _ => LineType.Curve
                            };

                            // Bounds start at the opposite extremes so the first real value
                            // replaces both. A series whose values are all NaN keeps low =
                            // double.MaxValue and high = double.MinValue.
                            double lowest = double.MaxValue;
                            double highest = double.MinValue;

                            foreach (var point in item.Points)
                            {
                                // A null value becomes NaN, so the point keeps its time slot. It
                                // is then skipped by the bounds here and by the title.
                                var value = point.Value ?? double.NaN;

                                if (!double.IsNaN(value))
                                {
                                    lowest = Math.Min(lowest, value);
                                    highest = Math.Max(highest, value);
                                }

                                // The timestamp is read as UTC whatever its Kind, then shifted to
                                // local time before it is stored on the point.
                                var localTime = DateTime.SpecifyKind(point.Timestamp, DateTimeKind.Utc).ToLocalTime();
                                temp.ListData.Add(new SeriesPointItem(localTime,
                                    new List<double> { value }, item.Color));
                            }

                            temp.high = highest;
                            temp.low = lowest;

                            if (item.Color.StartsWith("#") && temp.color != default(Color))
                            {
                                temp.color = (Color)ColorConverter.ConvertFromString(item.Color);
                            }
                            returnData.Add(temp);
                        }
                    }
                }
                else
                {
                    errorMsg = indicatorResult.Message;
                    Logger.Error($"Status Code: {indicatorResult.StatusCode}, Message:{indicatorResult.Message}");
                }

                // Reached only when nothing above threw, so a failed call leaves the next request
                // still using the first-request range.
                _isFirstRequest = false;
            }
            catch (Exception ex)
            {
                Logger.Error($"PineScript执行异常: {ex.Message}");
            }
            finally
            {
                // The UI thread applies the outcome, so _lineDataList, the cache and the error are
                // changed there. When nothing came back and there was no error message, for
                // example after an exception, the existing lines are kept as they were.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (returnData.Count > 0)
                    {
                        _errorMessage = null;
                        this.SetData(returnData, security);
                        UpdatePineScriptDataCache(returnData);
                    }
                    else if (!string.IsNullOrEmpty(errorMsg))
                    {
                        // A script error removes all lines and cached values, so the title shows
                        // only the error instead of stale values.
                        _errorMessage = errorMsg;
                        _lineDataList.Clear();
                        _pineScriptDataCache.Clear();
                    }

                    this.OnPlotParameterInit(false);
                    OnTitleUpdateRequested();
                });

                // Cleared after the dispatcher call returns, so a new run cannot start while
                // results are still being applied.
                _isGettingResult = false;
            }
        }

        /// <summary>
        /// Returns without doing anything if the first series has no points. Otherwise series are
        /// matched by name: known names are merged point by point and new names are appended. The x
        /// axis is then set up at the last time of the first series.
        /// </summary>
        public void SetData(List<SeriesListPoint> returnData, Security security)
        {
            if (returnData == null || returnData.Count == 0 || returnData[0].ListData.Count == 0)
            {
                return;
            }

            lock (_lineDataLock)
            {
                // Names in _lineDataList must be unique, since ToDictionary throws on a duplicate
                // key.
                var existingSeriesMap = _lineDataList.ToDictionary(s => s.name, s => s);

                foreach (var newSeries in returnData)
                {
                    if (!string.IsNullOrEmpty(newSeries.name))
                    {
                        if (existingSeriesMap.TryGetValue(newSeries.name, out var existingSeries))
                        {
                            MergeSeriesPointItems(existingSeries, newSeries);
                        }
                        else
                        {
                            _lineDataList.Add(newSeries);
                            existingSeriesMap[newSeries.name] = newSeries;
                        }
                    }
                }
            }

            var lastDate = returnData[0].ListData.Last().time;
            this.PreXYInit(security, lastDate, false);
        }

        /// <summary>
        /// True only when every line has points reaching back to or before the first x-axis scale.
        /// For example, a line starting on the 5th against an axis that starts on the 3rd gives
        /// false. It is also false when there are no lines.
        /// </summary>
        private bool IsDataSufficient(DateTimeDiscreteAxis xAxis)
        {
            if (_lineDataList == null || _lineDataList.Count == 0)
            {
                return false;
            }

            DateTime xAxisStartTime = GetXAxisStartTime(xAxis);

            foreach (var series in _lineDataList)
            {
                if (series.ListData == null || series.ListData.Count == 0)
                {
                    return false;
                }

                var minTime = series.ListData.Min(p => p.time);

                if (minTime > xAxisStartTime)
                {
                    return false;
                }
            }

            return true;
        }

        private DateTime GetXAxisStartTime(DateTimeDiscreteAxis xAxis)
        {
            if (xAxis != null && xAxis.scales != null && xAxis.scales.Count > 0)
            {
                return xAxis.scales.First();
            }

            return DateTime.MinValue;
        }

        /// <summary>
        /// A timer run asks only for the last 3 bars. Otherwise the buffer is count + 100, capped
        /// at 9000.
        /// </summary>
        private ScriptTimeRange BuildScriptTimeRangeWithFallback(int count, Dictionary<DateTime, Dictionary<Field, FieldValue>> dataSet, bool isOnTimer)
        {
            if (isOnTimer)
            {
                return ScriptTimeRange.TailCount(3);
            }

            int bufferSize = Math.Min(count + 100, 9000);
            int tailCount;

            if (_isFirstRequest)
            {
                // The first request covers the whole candle cache plus 100, capped at 9000. For
                // example, a cache of 250 bars asks for a tail of 350, and one of 9500 bars asks
                // for 9000.
                tailCount = Math.Min((_candleDataHandler.GetAllCandleCacheData()?.Count ?? count) + 100, 9000);
                if (tailCount <= 0)
                {
                    Logger.Error($"[PineScript] No cache data found, use count parameter: {count}");
                    tailCount = Math.Min(count + 100, 9000);
                }
                Logger.Debug($"[PineScript] First request: TailCount({tailCount}) from all cache data (requested: {count}, buffer: {100})");
                return ScriptTimeRange.TailCount(tailCount);
            }
            else
            {
                // Later requests end at the earliest point already drawn, which is the first item
                // after the merge sorts by time. Failing that, the first key of dataSet is used,
                // and 0 remains when neither exists.
                long endTimestamp = 0;

                if (_lineDataList != null && _lineDataList.Count > 0)
                {
                    var firstValidSeries = _lineDataList.FirstOrDefault(s => s.ListData != null && s.ListData.Count > 0);
                    if (firstValidSeries != null)
                    {
                        endTimestamp = new DateTimeOffset(firstValidSeries.ListData.First().time).ToUnixTimeMilliseconds();
                    }
                }

                if (endTimestamp == 0 && dataSet != null && dataSet.Count > 0)
                {
                    endTimestamp = new DateTimeOffset(dataSet.Keys.First()).ToUnixTimeMilliseconds();
                }

                Logger.Debug($"[PineScript] Subsequent request: EndCount({endTimestamp}, {bufferSize}) (requested: {count}, buffer: {100})");
                return ScriptTimeRange.EndCount(endTimestamp, bufferSize);
            }
        }

        /// <summary>
        /// Points at a time the target already has are updated in place with the new values, colour
        /// and text. New times are appended, then the list is sorted by time.
        /// </summary>
        private void MergeSeriesPointItems(SeriesListPoint target, SeriesListPoint source)
        {
            // Removes duplicate times first, because ToDictionary throws on a repeated time key.
            RemoveDuplicateTimePoints(target);

            var existingItems = target.ListData.ToDictionary(p => p.time, p => p);

            foreach (var newItem in source.ListData)
            {
                if (existingItems.TryGetValue(newItem.time, out var existingItem))
                {
                    existingItem.ListData = newItem.ListData;
                    existingItem.ListOtherData = newItem.ListOtherData;
                    existingItem.Color = newItem.Color;
                    existingItem.Text = newItem.Text;
                }
                else
                {
                    target.ListData.Add(newItem);
                    existingItems[newItem.time] = newItem;
                }
            }

            target.ListData.Sort((x, y) => x.time.CompareTo(y.time));

            RemoveDuplicateTimePoints(target);
        }

        /// <summary>
        /// Scans from the end so that, for each repeated time, the last item in the list is kept
        /// and the earlier ones are dropped. For example, times [a, b, a2] where a2 equals a leave
        /// [b, a2].
        /// </summary>
        private void RemoveDuplicateTimePoints(SeriesListPoint series)
        {
            if (series?.ListData == null || series.ListData.Count <= 1)
                return;

            var seenTimes = new HashSet<DateTime>();
            var itemsToRemove = new List<SeriesPointItem>();

            for (int i = series.ListData.Count - 1; i >= 0; i--)
            {
                var item = series.ListData[i];

                if (seenTimes.Contains(item.time))
                {
                    itemsToRemove.Add(item);
                }
                else
                {
                    seenTimes.Add(item.time);
                }
            }

            foreach (var item in itemsToRemove)
            {
                series.ListData.Remove(item);
            }
        }

        /// <summary>
        /// Receives only the newly returned points. Times are added or overwritten, never removed,
        /// so older values stay available to the title. Null value lists are stored as empty lists.
        /// </summary>
        private void UpdatePineScriptDataCache(List<SeriesListPoint> data)
        {
            if (data == null || data.Count == 0)
            {
                return;
            }

            foreach (var series in data)
            {
                if (string.IsNullOrEmpty(series.name) || series.ListData == null || series.ListData.Count == 0)
                {
                    continue;
                }

                if (!_pineScriptDataCache.ContainsKey(series.name))
                {
                    _pineScriptDataCache[series.name] = new Dictionary<DateTime, line_with_base_info>();
                }

                var seriesCache = _pineScriptDataCache[series.name];

                foreach (var pointItem in series.ListData)
                {
                    if (!seriesCache.ContainsKey(pointItem.time))
                    {
                        seriesCache[pointItem.time] = new line_with_base_info();
                    }

                    var lineInfo = seriesCache[pointItem.time];
                    lineInfo.ListData = pointItem.ListData ?? new List<double>();
                    lineInfo.ListOtherData = pointItem.ListOtherData ?? new List<double>();
                }
            }
        }

        /// <summary>
        /// Reruns the script in the background for the security CalcPlotData last used. It first
        /// clears the in-progress flag, so GetResultAsync's guard does not block the refresh.
        /// </summary>
        protected override void OnAutoRefreshTimerTick(object sender, EventArgs e)
        {
            try
            {
                if (_lastRefreshSecurity == Security.BadSecurity)
                {
                    return;
                }

                Task.Run(async () =>
                {
                    _isGettingResult = false;
                    var (isSufficient, timeRange) = GetScriptTimeRange(0, true);
                    await GetResultAsync(_lastRefreshSecurity, timeRange);
                });
            }
            catch (Exception ex)
            {
                Logger.Error($"[PineScript] Auto refresh error: {ex.Message}");
            }
        }
    }
}
