/*
 * Drives the main price-pane indicator of a candle chart: it loads a script's source, preprocesses
 * it, runs it for its language, and turns the results into line series and title entries.
 * CalcPlotData is the central entry. When the security or period changes, it resets the cached
 * series and restarts the auto-refresh timer. It then either runs the formula synchronously or,
 * for PineScript, Pattern and Strategy, passes a request delegate to HandleSmartRequest, which
 * records the security that the timer tick later reuses. Pattern results are built on a worker
 * task and applied on the UI dispatcher, either plotted fresh or merged by series name. Title text
 * for a given bar and strategy results for the MCP service are read from the resulting state.
 */
using Weldalio.Context;
using Weldalio.Context.Interface.MCP;
using Weldalio.ContextImpl;
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization.Interface;
using Weldalio.Indicator;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Common;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// Main-chart variant of the candle formula handler: IsMainDicator returns true, and the extra
    /// interfaces expose source-editing flags and strategy data to the MCP service.
    /// </summary>
    public class CandleMainFormulaDataHandler : CandleFormulaDataHandler, IFormulaGettable, IMcpGetDataInterface
    {
        /// <summary>
        /// Forwards to the base field is_run_finish, so reading or writing either one affects the
        /// other.
        /// </summary>
        public bool isRunFinish { get => is_run_finish; set => is_run_finish = value; }

        /// <summary>
        /// One buffer reused by GetTitleInfoDataSet. It is cleared at the start of each call and
        /// returned, so a list a caller got earlier is overwritten by the next call; test mode
        /// returns a new empty list instead.
        /// </summary>
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        /// <summary>
        /// Backing store for the PackKey override; the constructor writes it after the base
        /// constructor has received the same key.
        /// </summary>
        private string _packKey = "";
        /// <summary>
        /// Period used by the last calculation. CalcPlotData compares it with the chart period to
        /// detect a change, and ClearData resets it to day. After a reset, a day chart is still
        /// treated as changed, because ClearData also sets security to BadSecurity and that
        /// comparison alone triggers the reset. The next field, _lastRefreshSecurity, is written
        /// only by HandleSmartRequest; the timer tick does nothing while it is still BadSecurity.
        /// </summary>
        private Period _cachedPeriod = Periods.day; 
        // 缓存上一次刷新请求的合约
        private Security _lastRefreshSecurity = Security.BadSecurity;
        /// <summary>
        /// When non-empty outside test mode, LoadSourceCode uses this text instead of fetching the
        /// stored source. During construction it is still empty, so the constructor always fetches;
        /// a later assignment takes effect only after isLoadedPythonCode is cleared.
        /// </summary>
        public string EditorPythonCode { get; set; } = "";
        /// <summary>
        /// Display label with a fixed default; no shown code changes or reads it.
        /// </summary>
        public string ComponentName { get; set; } = "策略";

        /// <summary>
        /// _isSystemIndicator has to be set before LoadSourceCode runs. LoadSourceCode reads Params
        /// and ExtraYAxisParams, whose lazy getters pass that flag when they fetch their strings.
        /// The system check here ignores case.
        /// </summary>
        public CandleMainFormulaDataHandler(ICandleInnerDataProvider candleDataHandler, string packKey, string packName, IndicatorLanguageType indicatorLanguageType, string parserInstanceUniqueName = null)
            : base(candleDataHandler, packKey, packName, parserInstanceUniqueName, indicatorLanguageType)  
        {
            PackKey = packKey;
            PackName = packName;
            displayName = packName;

            // 先更新状态标志
            _isSystemIndicator = Weldalio.Sdk.system_variable_instance.instance.list_system_packname_all.
                Contains(packName, StringComparer.OrdinalIgnoreCase);
            // Loads and preprocesses the source immediately, so the handler is ready to calculate
            // as soon as it is built.
            LoadSourceCode();
        }
        
        /// <summary>
        /// Overridden so the key is kept in this class's own field rather than in the base storage.
        /// </summary>
        public override string PackKey
        {
            get => _packKey;
            set => _packKey = value;
        }

        /// <summary>
        /// Runs at most once until isLoadedPythonCode is cleared. In test mode nothing is fetched,
        /// and whatever pythonCode already holds is preprocessed. Otherwise the editor text wins
        /// over the stored source.
        /// </summary>
        public void LoadSourceCode()
        {
            // Guard that makes repeated calls cheap; CalcPlotData clears the flag when the code
            // turned out empty, to force a new fetch.
            if (isLoadedPythonCode)
            {
                return;
            }

            // In test mode the code comes from outside this method, so only the preprocessing step
            // below runs.
            if (!IsTestMode)
            {
                if (!string.IsNullOrEmpty(EditorPythonCode))
                {
                    pythonCode = EditorPythonCode;
                }
                else
                {
                    // A pack counts as a system pack if it appears in the Python system list
                    // (exact match) or in the full system list (case-insensitive match). Exactly
                    // one of the four language flags passed below is true, or none of them for
                    // Python.
                    var bSys = Weldalio.Sdk.system_variable_instance.instance.list_system_packname_python.Contains(PackName)
                               || Weldalio.Sdk.system_variable_instance.instance.list_system_packname_all.
                                   Contains(PackName, StringComparer.OrdinalIgnoreCase);
                    pythonCode = GetCustomIndicatorSourceCode(
                        PackName, 
                        bSys, 
                        true, 
                        _indicatorLanguageType == IndicatorLanguageType.MyLanguage,
                        _indicatorLanguageType == IndicatorLanguageType.PineScript,
                        _indicatorLanguageType == IndicatorLanguageType.Strategy,
                        _indicatorLanguageType == IndicatorLanguageType.Pattern
                        );
                }
            }

            // Preprocessing runs in every mode. Params and ExtraYAxisParams are created lazily on
            // their first read here.
            pythonCode = PreProcessing(
                pythonCode, 
                AdditionFieldList, 
                _indicatorLanguageType == IndicatorLanguageType.MyLanguage, 
                Params,
                ExtraYAxisParams,
                false
                );

            // Set even when the fetched code is empty; CalcPlotData detects that case and clears
            // the flag again.
            isLoadedPythonCode = true;
        }

        /// <summary>
        /// For MyLanguage, any extra Y-axis script is appended to the end of the code. The native
        /// pre-parser then refreshes req_fields, and the appended code is returned; isPush plays no
        /// part in this branch. Every other language goes to the base implementation.
        /// </summary>
        public override string PreProcessing(string pythonCode, List<QuoteField> req_fields, bool isMyLanguageSyntax, string paramStr, string extraYAxisParams, bool isPush)
        {
            if (isMyLanguageSyntax)
            {
                //更新参数及表头
                if (TryComposeExtraYAxisParams(extraYAxisParams, out var extraYAxisScript))
                {
                    // Inserting at Length appends, so the extra Y-axis script always follows the
                    // user's code.
                    pythonCode = pythonCode.Insert(pythonCode.Length, extraYAxisScript);
                }

                // This call changes only req_fields; the text it sends to the native parser is not
                // written back into the returned code.
                PreProcessMylanguageInternal(pythonCode, paramStr, LineStyleStr, req_fields);

                return pythonCode;
            }


            return base.PreProcessing(pythonCode, req_fields, isMyLanguageSyntax, paramStr, extraYAxisParams, isPush);
        }


        /// <summary>
        /// Tells the native parser the current security and period, asks it to pre-parse the
        /// script, and reads back a JSON reply. Only when ErrCode is "0" is req_fields replaced
        /// with the reply's ExtraKLineFieldList. In every earlier return (empty script, missing or
        /// bad security, empty reply, nonzero or missing ErrCode) req_fields keeps its previous
        /// content.
        /// </summary>
        private void PreProcessMylanguageInternal(string scriptCode, string paramStr, string lineStyleStr, List<QuoteField> req_fields)
        {
            // Without a usable security there is no code or market to pass to SetSecurityInfoCpp,
            // so the method does nothing.
            if (string.IsNullOrEmpty(scriptCode) || Security.IsNullOrBad(_candleDataHandler.curSecurity))
            {
                return;
            }

            try
            {
                // Test mode always reports the tick period, whatever period the chart shows.
                int iPeriodId = IsTestMode ? Periods.tick.GetRealId() : _candleDataHandler.KlinePeriod.GetRealId();
                MyScriptParserDllImport.SetSecurityInfoCpp(FormulaParserUniqueName, iPeriodId, _candleDataHandler.curSecurity.Code.ToString(), _candleDataHandler.curSecurity.Market.ToString());

                //预处理公式内部
                IntPtr ptrRet = MyScriptParserDllImport.GetPreParserValueCpp(FormulaParserUniqueName, scriptCode, paramStr, lineStyleStr);
                // The Unicode string is copied into managed memory before the native buffer is
                // released; reading ptrRet after DeletePtrVal would access freed memory.
                String szRet = Marshal.PtrToStringUni(ptrRet);
                // Releases the native reply buffer at once, before parsing, so a JSON parse error
                // later on cannot leave it allocated.
                MyScriptParserDllImport.DeletePtrVal(ptrRet);
                
                //处理数据
                if (String.IsNullOrEmpty(szRet))
                {
                    return;
                }

                // An invalid JSON reply throws here and goes to the catch below, which logs it and
                // reports it to APM.
                JToken json = JToken.Parse(szRet);

                // ErrCode is compared as text. A missing key yields null, which also differs from
                // "0" and ends the method.
                if (json["ErrCode"]?.ToString() != "0")
                {
                    return;
                }
                // Cleared only after a successful reply. If the loop below throws part-way, the
                // list keeps just the fields added before the failure.
                req_fields.Clear();

                //更新数据类型
                var arrExtraKLineFields = json["ExtraKLineFieldList"]?.AsEnumerable();
                // A reply without ExtraKLineFieldList leaves req_fields empty after the Clear
                // above.
                if (arrExtraKLineFields != null)
                {
                    foreach (JToken value in arrExtraKLineFields)
                    {
                        // Each entry goes through its string form to an int, then to uint, and is
                        // mapped as a SPOT field. The Contains check stops an id listed twice from
                        // being added twice.
                        QuoteField extraField = DataModelConstants.GetQuoteField((uint)value.ToString().ValueAsInt32(), TradeClass.SPOT); ;
                        if (!req_fields.Contains(extraField))
                            req_fields.Add(extraField);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged with the pack name and also reported to APM under this
                // widget and method name; the caller sees no exception.
                Logger.Error("预处理麦语言内部逻辑时发生异常 [包名:" + PackName + "]: " + ex.Message, true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo()
                    {
                        WidgetName = "CandleMainFormulaDataHandler",
                        Business = "PreProcessMylanguageInternal"
                    }, ex);
            }
        }

        /// <summary>
        /// null means "not loaded yet"; an empty string is cached like any other value.
        /// </summary>
        private string _params;
        /// <summary>
        /// Lazily fetched parameter string for the MyLanguage preprocessor. Assigning null makes
        /// the next read fetch it again.
        /// </summary>
        public string Params
        {
            get
            {
                if (_params == null)
                {
                    _params = GetMyLanguageParamsStr(PackName, true, _isSystemIndicator);
                }
                return _params;
            }
            set
            {
                _params = value;
            }
        }

        /// <summary>
        /// null means "not loaded yet", as for _params.
        /// </summary>
        private string _extraYAxisParams;
        /// <summary>
        /// Lazily fetched extra Y-axis parameters. PreProcessing appends them as script to
        /// MyLanguage code; assigning null forces a new fetch.
        /// </summary>
        public string ExtraYAxisParams
        {
            get
            {
                if (_extraYAxisParams == null)
                {
                    _extraYAxisParams = GetMyLanguageExtraYAxisParams(PackName, _isSystemIndicator);
                }
                return _extraYAxisParams;
            }
            set
            {
                _extraYAxisParams = value;
            }
        }

        /// <summary>
        /// Guards LoadSourceCode. IsLoadedSourceCode exposes the same flag, as EditorSourceCode
        /// does for EditorPythonCode.
        /// </summary>
        public bool isLoadedPythonCode { get; set; }
        /// <summary>
        /// Test-mode editor that receives plot results and the output table. Every use checks it
        /// for null first.
        /// </summary>
        public IFuncEditor CurFuncEditor { get; set; }  

        // The interface's names for the editor's source and its load flag.
        public string EditorSourceCode { get => EditorPythonCode; set => EditorPythonCode = value; }

        /// <summary>
        /// Interface name for isLoadedPythonCode. Clearing it lets the next LoadSourceCode fetch
        /// the source again.
        /// </summary>
        public bool IsLoadedSourceCode { get => isLoadedPythonCode; set => isLoadedPythonCode = value; }

        
        /// <summary>
        /// Set only in the constructor and passed to the lazy fetches of Params and
        /// ExtraYAxisParams.
        /// </summary>
        private bool _isSystemIndicator;

        /// <summary>
        /// With no cached candles the plotted lines are cleared rather than left from an earlier
        /// security.
        /// </summary>
        public override void CalculateAllCustomIndicatorData(Security security)
        {
            var dic = _candleDataHandler.GetAllCandleCacheData(out int iXSeriesStartIndex, out int iXSeriesLength);
            if (dic == null || dic.Count == 0)
            {
                _lineDataList.Clear();
                return;
            }
             
            CalAllCustomIndicatorData(security,dic);
        }
        
        /// <summary>
        /// Recalculates the indicator for calSecurity. Push updates are ignored for languages other
        /// than MyLanguage and Python. A change of security or period clears the series and
        /// restarts the timer. PineScript, Pattern and Strategy go through HandleSmartRequest; any
        /// other language runs synchronously here. In test mode the editor gets a success or
        /// failure result at the end.
        /// </summary>
        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            // Push ticks are skipped for PineScript, Pattern and Strategy, which get their updates
            // from requests and the auto-refresh timer instead.
            if (isPush && _indicatorLanguageType != IndicatorLanguageType.MyLanguage && _indicatorLanguageType != IndicatorLanguageType.Python)
            {
                return;
            }
            
            var newPeriod = _candleDataHandler.KlinePeriod;

            // IsFirst makes the next pattern result replace the plot instead of merging into
            // series from the previous security or period.
            if (security != calSecurity || _cachedPeriod != newPeriod)
            {
                IsFirst = true;
                _lineDataList.Clear();
                _cachedPeriod = newPeriod;
                
                // Stop followed by Start restarts the timer's interval for the new context; the
                // null check covers a timer that was never created.
                _autoRefreshTimer?.Stop();
                _autoRefreshTimer?.Start();
            }
            // Assigned after the comparison above, so the comparison still sees the previous
            // security.
            security = calSecurity;

            // Empty code clears the loaded flag; otherwise LoadSourceCode would return at once
            // without fetching again.
            if (string.IsNullOrEmpty(pythonCode))
            {
                isLoadedPythonCode = false;
                LoadSourceCode();
            }
            var dic = _candleDataHandler.GetAllCandleCacheData(out int iXSeriesStartIndex, out int iXSeriesLength);
            if (dic == null || dic.Count == 0)
            {
                _lineDataList.Clear();
                return;
            }

            try
            {
                _candleDataHandler.GetXAxis();
                
                // Only PineScript, Pattern and Strategy get a delegate. The null from the default
                // arm selects the synchronous path below.
                Action<ScriptTimeRange> requestDataAction = _indicatorLanguageType switch
                {
                    IndicatorLanguageType.PineScript => scriptTimeRange => CalculateDataByPineScript(calSecurity, pythonCode,isPush, scriptTimeRange),
                    IndicatorLanguageType.Pattern => scriptTimeRange => CalculateDataByPattern(calSecurity, isPush, scriptTimeRange),
                    IndicatorLanguageType.Strategy => scriptTimeRange =>
                    {
                        // Only the strategy whose pack name equals the current strategy id draws
                        // anything; any other strategy handler clears its lines.
                        if (PackName != CurrentStrategyContext.CurrentStrategyId)
                        {
                            _lineDataList.Clear();
                            return;
                        }
                        // The Strategy arm passes false as the last argument, while the timer tick
                        // calls the same method with one argument fewer.
                        var mergedReturnedData = new List<SeriesListPoint>();
                        CalculateDataByStrategy(calSecurity, mergedReturnedData, pythonCode, isPush, scriptTimeRange ,false);
                    }
                    ,
                    _ => null
                };
                
                // The delegate receives the time range that HandleSmartRequest works out from the
                // number of cached candles.
                if (requestDataAction != null)
                {
                    HandleSmartRequest(calSecurity, dic.Count, requestDataAction);
                }
                else
                {
                    // Synchronous path: run the formula over the whole cache, widen the candle
                    // price range with the line extremes, then initialise the plot. The range
                    // update runs before OnPlotParameterInit.
                    ExecutePythonFormula(PackName, calSecurity, dic, iXSeriesStartIndex, iXSeriesLength,
                        pythonCode,
                        _indicatorLanguageType == IndicatorLanguageType.MyLanguage, isPush);
                    UpdateMinMaxPriceFromLineData();
                    OnPlotParameterInit(isPush);
                }
                
                // In test mode the output table is rebuilt only when the editor's button flag is
                // set. The flag is reset first, so one click yields one table.
                if (IsTestMode)
                {
                    // The null check comes first, so a missing editor skips the table without
                    // touching IsBtnClick.
                    if (CurFuncEditor != null && CurFuncEditor.IsBtnClick)
                    {
                        CurFuncEditor.IsBtnClick = false;
                        UpdateTest();
                    }
                }

            }
            catch (Exception ex)
            {
                // Outside test mode an exception is only logged. In test mode the editor gets the
                // failure and the success report below is skipped.
                Logger.Error("计算主图指标数据时发生异常 [包名:" + PackName + "]: " + ex.Message, true);
                if (IsTestMode && CurFuncEditor != null)
                {
                    CurFuncEditor.HandlePlotResult(false, ex.Message, 0);
                    return;
                }
            }

            // Also reached when the synchronous path, a request or UpdateTest finished without
            // throwing. The early return for an empty cache never gets here.
            if (IsTestMode && CurFuncEditor != null)
            {
                CurFuncEditor.HandlePlotResult(true, "", 0);
            }
        }

        /// <summary>
        /// 已有数据时刷新UI，需要时触发异步请求。
        /// </summary>
        private void HandleSmartRequest(Security calSecurity, int dataCount,
            Action<ScriptTimeRange> requestDataAction)
        {
            // GetScriptTimeRange decides from the candle count whether a request is needed and for
            // which range. The security is recorded so the auto-refresh tick can repeat the
            // request. Existing series are redrawn at once through Dispatcher.Invoke, which blocks
            // until the UI thread has run it, before any new request starts.
            var (needRequest, timeRange) = GetScriptTimeRange(dataCount);
    
            // Written even when no request follows, so the timer starts using this security on its
            // next tick.
            _lastRefreshSecurity = calSecurity;

            // With no series yet there is nothing to redraw; the plot waits for the request's
            // result.
            if (_lineDataList is { Count: > 0 })
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    OnPlotParameterInit(false);
                });
            }

            // When the range needs no new data, only the redraw above happens.
            if (needRequest)
                requestDataAction(timeRange);
        }
        
        /// <summary>
        /// Drops the current lines and recalculates with the current security as a non-push update.
        /// If this handler is not the new current strategy, the Strategy arm in CalcPlotData clears
        /// it again and draws nothing.
        /// </summary>
        public void OnStrategyIdChanged()
        {
            _lineDataList.Clear();
            IsFirst = true;
            CalcPlotData(security, false);
        }
        
        /// <summary>
        /// True only when every series has points and its earliest time is at or before the first
        /// axis scale. An empty series list, or any empty series, gives false. For example, with
        /// the axis starting at 09:30 and a series starting at 10:00, the result is false.
        /// </summary>
        private bool IsDataSufficientForMain(DateTimeDiscreteAxis xAxis)
        {
            if (_lineDataList == null || _lineDataList.Count == 0) return false;

            // With no axis scales this is DateTime.MinValue, so any series with a real timestamp
            // makes the check fail.
            var startTime = GetXAxisStartTimeForMain(xAxis);
            
            // 检查是否所有线条都已经"穿透"到了数据源的起始位置
            foreach (var series in _lineDataList)
            {
                // One empty series makes the whole set insufficient, even if the others reach the
                // start.
                if (series.ListData == null || series.ListData.Count == 0) return false;
                
                // 如果线条的最小时间比数据源的起始时间大，说明还没算完
                var seriesMinTime = series.ListData.Min(p => p.time);
                // The earliest point is found with a full Min scan, because the points are not
                // assumed to be in time order.
                if (seriesMinTime > startTime) 
                {
                    return false; 
                }
            }
            return true;
        }
        
        /// <summary>
        /// Returns the first scale entry, or DateTime.MinValue when the axis or its scales are
        /// missing or empty.
        /// </summary>
        private DateTime GetXAxisStartTimeForMain(DateTimeDiscreteAxis xAxis)
        {
            if (xAxis != null && xAxis.scales != null && xAxis.scales.Count > 0)
            {
                return xAxis.scales.First();
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Tells callers that this handler draws on the price pane and not in a sub-chart.
        /// </summary>
        public override bool IsMainDicator()
        {
            return true;
        }

        /// <summary>
        /// Replaces the "unset" sentinels crosswise with the candle range: an unset minimum becomes
        /// maxPrice and an unset maximum becomes minPrice. In UpdateMinMaxPriceFromLineData this
        /// leaves the candle range unchanged when no line contributed. For example, with candles
        /// from 10 to 20, min becomes 20 and max becomes 10, then Max(10, 20) keeps 20 and Min(20,
        /// 10) keeps 10.
        /// </summary>
        public override void ConvertMinMaxY(double minValue, double maxValue, out double minValueConvert, out double MaxValueConvert)
        {
            // NaN counts as unset as well, so a NaN extreme never reaches the price range.
            if (minValue == double.MaxValue || double.IsNaN(minValue))
            {
                minValue = _candleDataHandler.maxPrice;
            }

            if (maxValue == double.MinValue || double.IsNaN(maxValue))
            {
                maxValue = _candleDataHandler.minPrice;
            }
            minValueConvert = minValue;
            MaxValueConvert = maxValue;
        }
        
        /// <summary>
        /// Widens the candle price range to include every drawable line's high and low. Empty
        /// series and strategy buy/sell markers are skipped. Series with an infinite extreme are
        /// removed from the plot. With candles from 10 to 20 and one line from 15 to 22, the range
        /// becomes 10 to 22; the range never shrinks here.
        /// </summary>
        private void UpdateMinMaxPriceFromLineData()
        {
            double calcMax = double.MinValue;
            double calcMin = double.MaxValue;
            List<SeriesListPoint> removeSpoints = new List<SeriesListPoint>();
            // Series are collected and removed after the loop, because removing them while
            // enumerating _lineDataList would throw.
            foreach (var spoints in _lineDataList)
            {
                if (spoints.ListData.Count == 0)
                    continue;
                // Buy/sell markers are left out of the range, so their positions do not stretch
                // the price axis.
                if (spoints.type == LineType.StrategyBuy || spoints.type == LineType.StrategySell)
                    continue;
                // A series with an infinite extreme is removed completely, not just left out of
                // the range.
                if (double.IsInfinity(spoints.high) || double.IsInfinity(spoints.low))
                {
                    removeSpoints.Add(spoints);
                    continue;
                }
                if (calcMax < spoints.high)//有可能失效的全等线
                    calcMax = spoints.high;
                if (calcMin > spoints.low)//有可能失效的0线
                    calcMin = spoints.low;
            }
            // Removes the collected series only now, once enumeration is finished.
            foreach(var rs in removeSpoints)
            {
                _lineDataList.Remove(rs);
            }
            // When all series were skipped, the sentinels go through ConvertMinMaxY and the candle
            // range stays as it was.
            ConvertMinMaxY(calcMin, calcMax, out calcMin, out calcMax);
            _candleDataHandler.maxPrice = Math.Max(calcMax, _candleDataHandler.maxPrice);
            _candleDataHandler.minPrice = Math.Min(calcMin, _candleDataHandler.minPrice);
        }
        
        /// <summary>
        /// Runs the pattern script on the thread pool for the given range and builds one series per
        /// returned object. The objects are clipped to existing candle times and applied on the UI
        /// thread. The first result is plotted whole; later ones are merged by series name. Push
        /// updates, a hidden indicator or a null range skip it completely.
        /// </summary>
        private void CalculateDataByPattern(Security calSecurity, bool isPush, ScriptTimeRange timeRange)
        {
            // Returns before any task is started, so a push update never queues pattern work.
            if (isPush || !IsVisible || timeRange == null) return;

            // Fire-and-forget: the caller is not awaited. Errors inside are only logged, through
            // both the regular logger and the AI logger.
            Task.Run(async () =>
            {
                try
                {
                    _candleDataHandler.GetCandleSeriesData();

                    // The keys of this cache form the list of valid bar times. Every object
                    // coordinate must match one of them exactly, or the object is dropped.
                    var dataCache = _candleDataHandler?.GetPartialCacheData(0);

                    if (dataCache == null || dataCache.Count == 0)
                    {
                        Logger.Error("[Pattern] Data cache is null or empty", true);
                        return;
                    }

                    // The BinarySearch calls in the Process methods need this list in ascending
                    // time order, the order in which the cache enumerates its keys.
                    var listTimes = dataCache.Keys.ToList();

                    // A non-zero status or missing object list ends the run without touching the
                    // current plot.
                    var parseResult = await ExecutePatternAsync(calSecurity, pythonCode, timeRange);

                    if (parseResult?.StatusCode != 0 || parseResult.Objects == null)
                    {
                        return;
                    }

                    var returnData = new List<SeriesListPoint>();

                    double globalHigh = double.MinValue;
                    double globalLow = double.MaxValue;

                    // Lets fill objects find the two lines they refer to. Two objects with the
                    // same Id make ToDictionary throw; the catch below logs that and nothing is
                    // drawn.
                    var objectById = parseResult.Objects.ToDictionary(o => o.Id, o => o);

                    foreach (var obj in parseResult.Objects)
                    {
                        // Type matching ignores case. An unknown type leaves the series empty, so
                        // the check below drops it.
                        var type = (obj.Type ?? string.Empty).ToLowerInvariant();
                        var color = ParseColor(obj.Color);
                        // Objects without a width are drawn one unit wide.
                        var lineWidth = obj.LineWidth ?? 1;

                        var series = new SeriesListPoint
                        {
                            type = LineType.Curve,
                            color = color,
                            width = lineWidth,
                            name = obj.Id,
                            ListData = new List<SeriesPointItem>()
                        };

                        // Lines, polylines and fills add to the shared high/low; labels and
                        // horizontal lines do not.
                        switch (type)
                        {
                            case "line":
                                ProcessLineObject(obj, series, ref globalHigh, ref globalLow, listTimes);
                                break;
                            case "polyline":
                                ProcessPolylineObject(obj, series, ref globalHigh, ref globalLow, listTimes);
                                break;
                            case "label":
                                ProcessLabelObject(obj, series, listTimes);
                                break;
                            case "hline":
                                ProcessHLineObject(obj, series, dataCache, listTimes);
                                break;
                            case "fill":
                                ProcessFillObject(obj, series, objectById, ref globalHigh, ref globalLow, listTimes);
                                break;
                        }

                        // Objects that produced no points, for example because their times are not
                        // on the axis, are left out.
                        if (series.ListData.Count > 0)
                            returnData.Add(series);
                    }

                    // Every series gets the same overall high and low, but only if some object
                    // recorded a value. With a line from 10 to 12 and a polyline with 9 and 15,
                    // every series gets high 15 and low 9.
                    if (globalHigh > double.MinValue && globalLow < double.MaxValue)
                    {
                        foreach (var ret in returnData)
                        {
                            ret.high = globalHigh;
                            ret.low = globalLow;
                        }
                    }
                    
                    // Optional hook awaited before drawing; a null hook means nothing needs to
                    // finish first.
                    if (WaitForSyncBindingComplete != null)
                    {
                        await WaitForSyncBindingComplete();
                    }

                    // Checked before dispatching and again on the UI thread, because the handler
                    // can close or switch security while the script runs or while the dispatch
                    // waits.
                    if (IsClosed || !Equals(calSecurity, security))
                    {
                        return;
                    }
                    
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (IsClosed || !Equals(calSecurity, security))
                        {
                            return;
                        }
                        // IsFirst is set by CalcPlotData on a security or period change, so new
                        // context replaces the plot and later refreshes extend it.
                        if (IsFirst)
                            PlotStrategy(returnData);
                        else
                            MergePatternData(returnData);
                    });

                    // Set after Invoke has returned, also when the check inside the dispatched
                    // action returned early without drawing.
                    IsFirst = false;
                }
                catch (Exception ex)
                {
                    Logger.Error("计算Pattern数据时发生异常 [包名:" + PackName + "]: " + ex.Message, true);
                    LoggerAi.Error($"CalculateDataByPattern Error: {ex.Message}");
                }
            });
        }

        /// <summary>
        /// A line becomes two points: the left time carries Top and the right time carries Bottom.
        /// Both times must be existing bar times and not DateTime.MinValue. A missing Top or Bottom
        /// makes .Value throw, which the pattern task's catch logs.
        /// </summary>
        private void ProcessLineObject(IndicatorObject obj, SeriesListPoint series,
            ref double globalHigh, ref double globalLow, List<DateTime> listTimes)
        {
            var leftTime = ParseDrawLineHelper.ParseDateTime(obj.Left?.ToString() ?? "");
            var rightTime = ParseDrawLineHelper.ParseDateTime(obj.Right?.ToString() ?? "");

            // BinarySearch returns a negative index for a time that is not a bar, which drops the
            // whole line.
            if (listTimes.BinarySearch(leftTime) < 0 || listTimes.BinarySearch(rightTime) < 0)
                return;

            // Both times must differ from DateTime.MinValue; otherwise the line adds no points.
            if (leftTime != DateTime.MinValue && rightTime != DateTime.MinValue)
            {
                var top = obj.Top.Value;
                var bottom = obj.Bottom.Value;

                series.ListData.Add(new SeriesPointItem(leftTime, new List<double> { top }));
                series.ListData.Add(new SeriesPointItem(rightTime, new List<double> { bottom }));

                globalHigh = Math.Max(globalHigh, Math.Max(top, bottom));
                globalLow = Math.Min(globalLow, Math.Min(top, bottom));
            }
        }

        /// <summary>
        /// Each polyline point is a pair of [time, value]. Entries with fewer than two items, a
        /// time that is not a bar, or a value that double.TryParse rejects are skipped one by one.
        /// The remaining points still form the series.
        /// </summary>
        private void ProcessPolylineObject(IndicatorObject obj, SeriesListPoint series,
            ref double globalHigh, ref double globalLow, List<DateTime> listTimes)
        {
            if (obj.Points == null) return;

            foreach (var point in obj.Points)
            {
                // The null-conditional makes a null point fail the check, just like a short one.
                if (point?.Count >= 2)
                {
                    var leftTime = ParseDrawLineHelper.ParseDateTime(point[0]?.ToString() ?? "");
                    if (listTimes.BinarySearch(leftTime) < 0)
                        continue;

                    // double.TryParse uses the current culture, so the value text has to match
                    // that culture's number format.
                    if (leftTime != DateTime.MinValue &&
                        double.TryParse(point[1]?.ToString(), out double value))
                    {
                        series.ListData.Add(new SeriesPointItem(leftTime, new List<double> { value }));
                        globalHigh = Math.Max(globalHigh, value);
                        globalLow = Math.Min(globalLow, value);
                    }
                }
            }
        }

        /// <summary>
        /// A label is one text point at its left time, with Top as the price. The series type is
        /// switched to DrawText even when the time is rejected, but the caller then drops the empty
        /// series.
        /// </summary>
        private void ProcessLabelObject(IndicatorObject obj, SeriesListPoint series, List<DateTime> listTimes)
        {
            // The type is set before any check; an empty label series is still discarded by the
            // caller.
            series.type = LineType.DrawText;

            var leftTime = ParseDrawLineHelper.ParseDateTime(obj.Left?.ToString() ?? "");
            // A time that is not a bar adds no point, and the caller drops the empty series.
            if (listTimes.BinarySearch(leftTime) < 0)
                return;

            if (leftTime != DateTime.MinValue)
            {
                var value = obj.Top.Value;
                var item = new SeriesPointItem(leftTime, new List<double> { value })
                {
                    Text = obj.Text,
                    Color = obj.Color
                };
                series.ListData.Add(item);
            }
        }

        /// <summary>
        /// A horizontal line runs from the first to the last key of the data cache at the object's
        /// price and is marked full width. It does not change the shared high and low, so a price
        /// outside the other objects' range does not widen the pattern's range.
        /// </summary>
        private void ProcessHLineObject(IndicatorObject obj, SeriesListPoint series,
            Dictionary<DateTime, Dictionary<Field, FieldValue>> dataCache, List<DateTime> listTimes)
        {
            // An object without a value, or an empty cache, leaves the series empty.
            if (!obj.Value.HasValue || dataCache == null || dataCache.Count == 0) return;

            series.type = LineType.HorizontalStraightLine;
            series.IsFullWidthHorizontalLine = true;

            var price = obj.Value.Value;
            // First and last are taken in the dictionary's enumeration order, the same order as
            // listTimes.
            var firstTime = dataCache.Keys.First();
            var lastTime = dataCache.Keys.Last();

            // The check stays true as long as listTimes is built from the same cache's keys.
            if (listTimes.BinarySearch(firstTime) < 0 || listTimes.BinarySearch(lastTime) < 0)
                return;

            series.ListData.Add(new SeriesPointItem(firstTime, new List<double> { price }));
            series.ListData.Add(new SeriesPointItem(lastTime, new List<double> { price }));
        }

        /// <summary>
        /// A fill refers to two other objects by id. Both must be lines with all four coordinates,
        /// and all four times must be bar times. It becomes a four-point polygon in this order: A
        /// left/top, A right/bottom, B left/top, B right/bottom. Its extremes widen the shared
        /// range.
        /// </summary>
        private void ProcessFillObject(IndicatorObject obj, SeriesListPoint series,
            Dictionary<string, IndicatorObject> objectById, ref double globalHigh, ref double globalLow
            , List<DateTime> listTimes)
        {
            // Fills that are missing either reference, or that refer to unknown ids, produce
            // nothing.
            if (string.IsNullOrEmpty(obj.ObjAId) || string.IsNullOrEmpty(obj.ObjBId)) return;
            if (!objectById.TryGetValue(obj.ObjAId, out var lineSource1) ||
                !objectById.TryGetValue(obj.ObjBId, out var lineSource2)) return;
            // Only line objects can border a fill; a fill between polylines or labels is ignored.
            if (lineSource1.Type?.ToLowerInvariant() != "line" || lineSource2.Type?.ToLowerInvariant() != "line") return;

            // All eight coordinates must be present, because the code below reads them with
            // .Value.
            if (!lineSource1.Left.HasValue || !lineSource1.Right.HasValue || !lineSource1.Top.HasValue ||
                !lineSource1.Bottom.HasValue ||
                !lineSource2.Left.HasValue || !lineSource2.Right.HasValue || !lineSource2.Top.HasValue ||
                !lineSource2.Bottom.HasValue) return;

            // 解析时间范围
            var leftTime1 = ParseDrawLineHelper.ParseDateTime(lineSource1.Left.Value.ToString());
            var rightTime1 = ParseDrawLineHelper.ParseDateTime(lineSource1.Right.Value.ToString());
            var leftTime2 = ParseDrawLineHelper.ParseDateTime(lineSource2.Left.Value.ToString());
            var rightTime2 = ParseDrawLineHelper.ParseDateTime(lineSource2.Right.Value.ToString());

            // Every corner time must be an existing bar; one missing time drops the whole fill.
            if (listTimes.BinarySearch(leftTime1) < 0 ||
                listTimes.BinarySearch(rightTime1) < 0 ||
                listTimes.BinarySearch(leftTime2) < 0 ||
                listTimes.BinarySearch(rightTime2) < 0)
                return;

            if (leftTime1 == DateTime.MinValue || rightTime1 == DateTime.MinValue ||
                leftTime2 == DateTime.MinValue || rightTime2 == DateTime.MinValue) return;

            var top1 = lineSource1.Top.Value;
            var bottom1 = lineSource1.Bottom.Value;
            var top2 = lineSource2.Top.Value;
            var bottom2 = lineSource2.Bottom.Value;

            // The type is set only after all checks pass, so rejected fills stay empty curves and
            // are dropped.
            series.type = LineType.PolygonFill;
            series.ListData.Add(new SeriesPointItem(leftTime1, new List<double> { top1 }));
            series.ListData.Add(new SeriesPointItem(rightTime1, new List<double> { bottom1 }));
            series.ListData.Add(new SeriesPointItem(leftTime2, new List<double> { top2 }));
            series.ListData.Add(new SeriesPointItem(rightTime2, new List<double> { bottom2 }));

            // All four corner prices count toward the shared high and low, so the fill's vertical
            // span is never clipped.
            var values = new[] { top1, bottom1, top2, bottom2 };
            globalHigh = Math.Max(globalHigh, values.Max());
            globalLow = Math.Min(globalLow, values.Min());
        }

        /// <summary>
        /// Converts a colour string such as "#FF0000" or a WPF colour name. An empty string, null
        /// or text it cannot parse gives black instead of an exception.
        /// </summary>
        private static Color ParseColor(string hex)
        {
            if (string.IsNullOrEmpty(hex))
                return Colors.Black;
            try
            {
                return (Color)ColorConverter.ConvertFromString(hex);
            }
            catch
            {
                return Colors.Black;
            }
        }
        
        /// <summary>
        /// Merges a later pattern result into the plotted series: a series with a known name is
        /// extended and its high/low widened, and a new name is appended. Afterwards the axes are
        /// prepared again, the candle range is updated, and an async indicator is redrawn.
        /// </summary>
        private void MergePatternData(List<SeriesListPoint> newData)
        {
            if (newData == null || newData.Count == 0 || _lineDataList == null)
                return;

            // Series without a name are not matched, and when two series share a name the first
            // one is used.
            var idMap = _lineDataList
                .Where(s => !string.IsNullOrEmpty(s.name))
                .GroupBy(s => s.name)
                .ToDictionary(g => g.Key, g => g.First());
            
            // Unnamed new series are skipped, so they are never added to the plot during a merge.
            foreach (var newSeries in newData)
            {
                if (string.IsNullOrEmpty(newSeries.name))
                    continue;
                    
                // The points are merged by MergeSeriesPointItems; the range only grows, taking the
                // larger high and smaller low.
                if (idMap.TryGetValue(newSeries.name, out var existingSeries))
                {
                    MergeSeriesPointItems(existingSeries, newSeries);
                    existingSeries.high = Math.Max(existingSeries.high, newSeries.high);
                    existingSeries.low = Math.Min(existingSeries.low, newSeries.low);
                }
                else
                {
                    // A name not seen before is appended as is.
                    _lineDataList.Add(newSeries);
                }
            }
            
            // Runs after all series are merged, so the axes and price range take every change into
            // account.
            PreXYInit(security);
            UpdateMinMaxPriceFromLineData();
            
            if (IsAsyncIndicator)
                OnReplotOnly();
        }

        /// <summary>
        /// Besides the base data, resets the series, the security, IsFirst and the cached period.
        /// The next CalcPlotData then treats any security as a change and plots fresh.
        /// </summary>
        public override void ClearData()
        {
            base.ClearData();
            _lineDataList.Clear();
            
            // BadSecurity differs from every real security, so the next CalcPlotData comparison
            // always triggers a reset.
            security = Security.BadSecurity;
            IsFirst = true;
            _cachedPeriod = Periods.day;
        }

        /// <summary>
        /// Builds title entries for the bar at dateTime: the indicator name, optionally with its
        /// parameters, followed by one "name:value" entry per visible line. Each entry is coloured
        /// and marked as rising or falling against the previous bar. A PineScript error replaces
        /// all of this with the name and the error text.
        /// </summary>
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            // Test mode shows no title and returns a new list, leaving the shared buffer as it
            // was.
            if (IsTestMode)
                return new List<MainTitleArgs>();

            titleArgsList.Clear();
            try
            {
                // While PineScript reports an error, only the name in gray and the message in
                // orange are shown.
                if (_indicatorLanguageType == IndicatorLanguageType.PineScript && !string.IsNullOrEmpty(PineScriptErrorMessage))
                {
                    // 显示 PineScript 错误信息
                    var titleArgs = new MainTitleArgs(DisplayUtils.ProcessIndexNameForDisplay(displayName), BrushKeys.Gray8, null, ChartHelpers.DefaultThickness);
                    titleArgsList.Add(titleArgs);
                    titleArgsList.Add(new MainTitleArgs(PineScriptErrorMessage, BrushKeys.Orange6, null, ChartHelpers.DefaultThickness));
                    return titleArgsList;
                }

                // Without formula results, only the plain indicator name is shown, in the else
                // branch below.
                if (FormulaDic.Any())
                {
                    var curDateTime = dateTime;
                    // Previous bar time on the axis, used to work out the rising/falling flag.
                    var perDateTime = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);

                    bool? bRaise = null;
                    string strName = DisplayUtils.ProcessIndexNameForDisplay(displayName);
                    // Parameters are appended in brackets; for example, the parameters 12 and 26
                    // give "name(12,26)".
                    if (ListParam != null && ListParam.Count > 0)
                    {
                        strName += "(";
                        foreach (var paramInt in ListParam)
                        {
                            strName += paramInt + ",";
                        }

                        // Removes the comma left after the last parameter before the closing
                        // bracket.
                        strName = strName.Substring(0, strName.Length - 1);
                        strName += ")";
                    }


                    var titleArgs = new MainTitleArgs(strName, BrushKeys.Gray8, null, ChartHelpers.DefaultThickness);
                    titleArgsList.Add(titleArgs);
                    // bRaise is declared outside this loop. A line without a previous bar, or with
                    // an equal value, keeps the flag from the line before it.
                    foreach (var lineInfo in List_Line_info)
                    {
                        string colorIndex = lineInfo.Key;
                        LineInfo colorDic = lineInfo.Value;

                        if (FormulaDic.TryGetValue(colorIndex, out Dictionary<DateTime, line_with_base_info> lineDic))
                        {
                            // Lines without a value at this exact bar add no entry.
                            if (lineDic.TryGetValue(curDateTime, out line_with_base_info dicLineVal))
                            {
                                line_with_base_info preLine;
                                var basePointIndex =  0;
                                double showData = dicLineVal.ListData[basePointIndex];
                                // A NaN value ends the method: the entries collected so far are
                                // returned, and lines after this one are left out.
                                if (double.IsNaN(showData))
                                {
                                    //k线图标题不应该有nan数据
                                    return titleArgsList;
                                }
                                // Hidden lines still take part in the loop but add no entry.
                                if (colorDic.IsShow)//显示
                                {
                                    //显示颜色，源头是索引彩色变量
                                    string colorStr = colorDic.Color;
                                    //标题名称
                                    string strLineName = colorDic.LineName;
                                    string strChinese = "";
                                    if (DicNameToChinese.TryGetValue(strLineName, out strChinese))
                                        strLineName = strChinese;

                                    //数值小数位数
                                    var strDemical = colorDic.demical;
                                    string extraStr = "";
                                    // Without its own format the line uses the price precision; a
                                    // leading "#" means the number is shown with a "%" suffix but
                                    // is not scaled.
                                    if (string.IsNullOrEmpty(strDemical))
                                    {
                                        strDemical = PriceDecimal;
                                    }
                                    else if (strDemical.StartsWith("#"))
                                    {
                                        // The "#" is removed, so the rest is used as the numeric
                                        // format string.
                                        strDemical = strDemical.Substring(1);
                                        extraStr = "%";
                                    }
                                    //数值单位
                                    string strUnitType = "";
                                    // GetUnit is asked for right-axis units when the line type is
                                    // "Curve_Right". A unit of 10000 or 100000000 divides the
                                    // value and adds the matching Chinese unit; for example,
                                    // 123456 with unit 10000 shows as 12.3456 (before formatting)
                                    // with the ten-thousand unit.
                                    double unitNum = GetUnit(colorDic.Type == "Curve_Right");
                                    if (unitNum == (double)10000)
                                    {
                                        strUnitType = "万";
                                        showData = showData / unitNum;
                                    }
                                    else if (unitNum == 100000000)
                                    {
                                        strUnitType = "亿";
                                        showData = showData / unitNum;
                                    }

                                    // A "%" unit overrides any scaling above: the raw value is
                                    // multiplied by 100, so 0.0523 is shown as 5.23%.
                                    if (!string.IsNullOrEmpty(colorDic.UnitType) && colorDic.UnitType ==
                                        "%")   //有些指标数据来源是百分数,如MyLanguage
                                    {
                                        showData = dicLineVal.ListData[basePointIndex];
                                        showData = showData * 100;
                                        strUnitType = "%";
                                    }

                                    // Compares the (possibly scaled) value with the previous bar's
                                    // raw value: greater gives rising, smaller gives falling,
                                    // equal leaves bRaise unchanged.
                                    if (lineDic.TryGetValue(perDateTime, out preLine))
                                    {
                                        double dou = preLine.ListData[basePointIndex];
                                        if (showData > dou)
                                            bRaise = true;
                                        else if (showData < dou)
                                            bRaise = false;
                                    }

                                    // COLORSTICK lines are coloured by sign: a positive value gets
                                    // the rise brush, zero or negative the fall brush.
                                    if (colorDic.ColorSechm == "COLORSTICK")
                                    {
                                        //中国特色,如果是红绿柱子,分2种,
                                        string colorKey = showData > 0 ? BrushKeys.DataRise : BrushKeys.DataFall;
                                        var titleItem = new MainTitleArgs(
                                            strLineName + ":" + (double.IsNaN(showData) ? "0.00" : showData.ToString(strDemical)) + strUnitType + extraStr,
                                            colorKey, 
                                            bRaise,
                                            ChartHelpers.DefaultParamThickness
                                        );
                                        titleArgsList.Add(titleItem);
                                    }
                                    else if (colorDic.ColorSechm == "VOLSTICK")
                                    {
                                        //中国特色,如果是红绿柱子,分(量价同向关系2种)或(量价无关系,1种) 
                                        if (dicLineVal.ListOtherData.Count >= 5)
                                        {
                                            // With at least five extra values, the colour depends
                                            // on comparing the third and fifth extra values; with
                                            // fewer, it depends on the sign, and NaN counts as
                                            // rising.
                                            string colorKey = dicLineVal.ListOtherData[2] <= dicLineVal.ListOtherData[4] ? BrushKeys.DataRise : BrushKeys.DataFall;
                                            var titleItem = new MainTitleArgs(
                                                strLineName + ":" + (double.IsNaN(showData) ? "0.00" : showData.ToString(strDemical)) + strUnitType + extraStr,
                                                colorKey,
                                                bRaise,
                                                ChartHelpers.DefaultParamThickness
                                            );
                                            titleArgsList.Add(titleItem);
                                        }
                                        else
                                        {
                                            string colorKey;
                                            // This fallback treats zero as rising, unlike
                                            // COLORSTICK, where zero takes the fall brush.
                                            if (double.IsNaN(showData) || showData >= 0)
                                            {
                                                colorKey = BrushKeys.DataRise;
                                            }
                                            else
                                            {
                                                colorKey = BrushKeys.DataFall;
                                            }
                                            var titleItem = new MainTitleArgs(
                                                strLineName + ":" + (double.IsNaN(showData) ? "0.00" : showData.ToString(strDemical)) + strUnitType + extraStr,
                                                colorKey,
                                                bRaise,
                                                ChartHelpers.DefaultParamThickness
                                            );
                                            titleArgsList.Add(titleItem);
                                        }
                                    }
                                    else
                                    {
                                        //颜色索引处理
                                        if (colorStr.StartsWith("#"))
                                        {
                                            //如果使用16进制,此时无法取得颜色索引
                                            string curKey = Theme.GetTempBrushKeyFromColorStr(colorStr);
                                            var titleItem = new MainTitleArgs(
                                                strLineName + ":" + (double.IsNaN(showData) ? "0.00" : showData.ToString(strDemical)) + strUnitType + extraStr,
                                                curKey,
                                                bRaise,
                                                ChartHelpers.DefaultParamThickness
                                            );
                                            titleArgsList.Add(titleItem);
                                        }
                                        else
                                        {
                                            // A palette index is turned into a brush key. When no
                                            // colour is stored, the map entry for index 0 is used,
                                            // and when that is missing as well, the palette key
                                            // for "0".
                                            string key = IndexedPalette.IndexToBrushKey(colorDic.Color);
                                            // basePointIndex is always 0 here, so the fallback
                                            // always looks up the same entry.
                                            if (string.IsNullOrEmpty(colorStr))
                                            {
                                                //如果是麦语言策略,可能没有颜色索引,此时从颜色转回来
                                                if (DicColorIndexToBrushIndexKey.TryGetValue(basePointIndex, out colorStr))
                                                {
                                                    key = IndexedPalette.IndexToBrushKey(colorStr);
                                                }
                                                else
                                                {
                                                    key = IndexedPalette.IndexToBrushKey("0");
                                                }
                                            }

                                            //中国特色,nan情况
                                            var titleItem = new MainTitleArgs(
                                                strLineName + ":" + (double.IsNaN(showData) ? "0.00" : showData.ToString(strDemical)) + strUnitType + extraStr,
                                                key,
                                                bRaise,
                                                ChartHelpers.DefaultParamThickness
                                            );
                                            titleArgsList.Add(titleItem);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Returns the shared buffer, which also holds the header entry added above.
                    return titleArgsList;
                }
                else
                {
                    //增加一个指标名称
                    var titleArgs = new MainTitleArgs(DisplayUtils.ProcessIndexNameForDisplay(displayName), BrushKeys.Gray8, null, ChartHelpers.DefaultThickness);
                    titleArgsList.Add(titleArgs);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("获取标题信息数据集时发生异常 [包名:" + PackName + "]: " + ex.Message, true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo()
                    {
                        WidgetName = "CandleMainFormulaDataHandler",
                        Business = "GetTitleInfoDataSet"
                    }, ex);
            }
            
            return titleArgsList;
        }

        /// <summary>
        /// 指标/策略脚本更新测试状态
        /// </summary>
        private void UpdateTest()
        {
            // Builds a table of the script's outputs for the test editor. The first column holds
            // the row number, followed by one double column per output name. There is one row per
            // value of the longest output, each cell rounded to 7 decimals, and 0 where an output
            // is shorter. Cells are addressed by dictionary key while columns are named after each
            // entry's name, so the two must match.
            if (IsTestMode)
            {
                try
                {
                    var dicLine = DicNameToOutPutValue;
                    if (dicLine == null)
                    {
                        return;
                    }

                    // maxOrder ends up as the length of the longest output, which sets the number
                    // of rows.
                    var maxOrder = 0;
                    var dataTable = new DataTable();

                    //首次显示，进行表头列和表格创建行
                    dataTable.Columns.Add("行号");

                    // Two outputs with the same name make Columns.Add throw; the outer catch logs
                    // that and tells the editor the run failed.
                    foreach (var kvp in dicLine)
                    {
                        maxOrder = Math.Max(kvp.Value.ListData.Count, maxOrder);
                        if (kvp.Value.name != null)
                        {
                            dataTable.Columns.Add(kvp.Value.name);
                            dataTable.Columns[kvp.Value.name].DataType = typeof(double);
                        }
                    }
                    
                    // 创建测试数据
                    for (var i = 0; i < maxOrder; i++)
                    {
                        // A failure in one row is logged with its index, and the loop goes on with
                        // the next row.
                        var rowTemp = dataTable.Rows.Add();
                        rowTemp["行号"] = i;
                        
                        try
                        {
                            foreach (var dicVar in dicLine)
                            {
                                var calVarName = dicVar.Key;
                                // Only the first value of each point is shown, rounded to 7
                                // decimal places.
                                rowTemp[calVarName] = i < dicVar.Value.ListData.Count ? Math.Round(dicVar.Value.ListData[i].ListData[0], 7) : 0;
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Error($"处理表格数据时发生异常 [行索引:{i}]: {ex.Message}", true);
                        }
                    }
                    
                    // The finished table goes to the editor in one call, after all rows are
                    // filled.
                    if (CurFuncEditor != null)
                    {
                        CurFuncEditor.UpdateTestState(dataTable);
                    }

                }
                catch (Exception ex)
                {
                    Logger.Error("更新测试状态时发生异常 [包名:" + PackName + "]: " + ex.Message, true);
                    if (CurFuncEditor != null)
                    {
                        CurFuncEditor.HandlePlotResult(false, ex.Message, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Repeats the last request for PineScript, Pattern or Strategy against the security
        /// recorded by HandleSmartRequest. It waits until one has been recorded and until
        /// GetScriptTimeRange in request mode returns a range. Other languages do nothing, and
        /// exceptions are only logged.
        /// </summary>
        protected override void OnAutoRefreshTimerTick(object sender, EventArgs e)
        {
            try
            {
                // Before the first HandleSmartRequest there is no security, so ticks are ignored.
                if (_lastRefreshSecurity == Security.BadSecurity) return;
                // Only the range is used; the "needs request" flag from the tuple is ignored, so
                // every tick with a range sends a request.
                var timeRange = GetScriptTimeRange(requestMode:true).Item2;
                if (timeRange == null) return;
                // Same dispatch as in CalcPlotData, but always for the recorded security.
                Action<ScriptTimeRange> requestDataAction = _indicatorLanguageType switch
                {
                    IndicatorLanguageType.PineScript => scriptTimeRange =>
                    {
                        var dataCache = _candleDataHandler.GetAllCandleCacheData();
                        if (dataCache != null && dataCache.Count > 0)
                        {
                            CalculateDataByPineScript(_lastRefreshSecurity, pythonCode, false, scriptTimeRange);
                        }
                    },
                    IndicatorLanguageType.Pattern => scriptTimeRange => { CalculateDataByPattern(_lastRefreshSecurity, false, scriptTimeRange); }
                    ,
                    IndicatorLanguageType.Strategy => scriptTimeRange =>
                    {
                        // As in CalcPlotData, only the current strategy refreshes, but here
                        // nothing is cleared for other strategies.
                        if(PackName != CurrentStrategyContext.CurrentStrategyId)
                            return;
                        var mergedReturnedData = new List<SeriesListPoint>();
                        // Unlike the PineScript and Pattern arms, the strategy refresh passes true
                        // for the push flag.
                        CalculateDataByStrategy(_lastRefreshSecurity, mergedReturnedData, pythonCode, true, scriptTimeRange);
                    }
                    ,
                    _ => null
                };
                // For languages without a delegate the null-conditional skips the call.
                requestDataAction?.Invoke(timeRange);
            }
            catch (Exception ex)
            {
                Logger.Error($"[{_indicatorLanguageType}] 自动刷新时发生异常 [包名:{PackName}]: {ex.Message}", true);
            }
        }
        
        /// <summary>
        /// Lazily created identifier that stays the same for the whole life of this instance.
        /// </summary>
        private string _componentId;
        public string ComponentId
        {
            get
            {
                if (_componentId == null)
                {
                    _componentId = Guid.NewGuid().ToString();
                }
                return _componentId;
            }
        }
        /// <summary>
        /// Always true, whatever the indicator's actual visibility.
        /// </summary>
        public bool IsCanVisble { get => true; }
        
        
        /// <summary>
        /// Returns the cached strategy result as JSON for the MCP service. The body runs
        /// synchronously, and the awaited completed task only makes the signature asynchronous. The
        /// result is an empty array for non-strategy packs, for a missing or failed result, or when
        /// includeCurrentData is false; otherwise it holds one "data" item keyed by PackKey.
        /// includeDataConfig has no effect on the result.
        /// </summary>
        public async Task<JArray> GetDataToMcpServiceAsync(
            string moduleName = "strategy",
            bool includeDataConfig = false,
            bool includeCurrentData = false)
        {
            // Already completed, so the method continues at once on the calling thread.
            await Task.CompletedTask;

            var returnedVal =  new JArray();
            try
            {
                // Only strategy packs have results to report.
                if (_indicatorLanguageType != IndicatorLanguageType.Strategy)
                {
                    return returnedVal;
                }
                
                ApiResponse apiResponse = null;
                // The cached result is read under its lock; the building below works on that
                // snapshot reference outside the lock.
                lock (_strategyResultLock)
                {
                    apiResponse = _cachedStrategyResult;
                }

                // A non-zero status counts as no data, so failed runs are never reported.
                if (apiResponse == null || apiResponse.StatusCode != 0)
                {
                    return returnedVal;
                }

                // Only the first strategy in the response is reported.
                StrategyResponse strategyResponse = apiResponse.GetFirstStrategy();

                if (strategyResponse == null)
                {
                    return returnedVal;
                }                

                // Without includeCurrentData the array stays empty even when a result exists.
                if (includeCurrentData)
                {
                    // 获取策略名称
                    string strategyName = displayName;
                    // The name from the script manager wins; displayName is used when no script
                    // has this PackKey.
                    var ps = Singleton<PineScriptManagerImpl>.GetInstance().GetScriptByID(PackKey);
                    if (ps != null)
                    {
                        strategyName = ps.Name;
                    }

                    // 构建策略表现数据
                    var strategyPerformanceJson = StrategyDataHelper.BuildStrategyPerformanceData(
                        strategyResponse, 
                        strategyName);

                    // moduleName is always "strategy" here, whatever value the caller passed in.
                    var item = new JObject
                    {
                        ["type"] = "data",
                        ["moduleName"] = "strategy",
                        ["elementId"] = PackKey,
                        ["data"] = strategyPerformanceJson
                    };

                    returnedVal.Add(item);
                }
            }
            catch (Exception ex)
            {
                // The caller's moduleName appears only in this log line; on an exception, whatever
                // was added so far is returned.
                Logger.Error($"[MCP] 获取MCP服务数据时发生异常 [模块:" + moduleName + "]: " + ex.Message, true);
            }
            return returnedVal;
        }
        
    }
}
