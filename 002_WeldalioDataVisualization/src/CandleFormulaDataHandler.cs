/*
 * Computes and draws indicator output for a candle chart. Formulas run either locally, through a
 * my-language parser or a per-run PythonFunction, or remotely, where an indicator engine executes
 * PineScript, strategy and pattern scripts. Local formulas flow from ExecutePythonFormula into
 * ProcessCalculateResult. Remote scripts run on a background task, are converted to
 * SeriesListPoint lists, and on the UI dispatcher are either plotted in full the first time or
 * merged into _lineDataList afterwards. PreXYInit derives y-axis ranges and number formats from
 * _lineDataList, and InitVisualParameter turns each series into a visual. FormulaDic and
 * List_Line_info feed the title and cursor-navigation code, while IsClosed and IsFirst decide how
 * late async results are handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization;
using GalvoLin.Interface;
using Newtonsoft.Json.Linq;
using System.Windows;
using Weldalio.UI;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Apm;
using System.Data;
using Weldalio.DataVisualization.Interface;
using Weldalio.Core.Extension;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;
using Weldalio.Context;
using Weldalio.ContextImpl;
using Weldalio.Indicator;
using Weldalio.Sdk;
using Weldalio.Util;
using Newtonsoft.Json;
using Formatting = Newtonsoft.Json.Formatting;
using Common = Weldalio.Sdk.Common;
using ApiResponse = Weldalio.Indicator.ApiResponse;
using IndexedPalette = Weldalio.Sdk.Controls.IndexedPalette;
using System.Threading;
using System.Windows.Threading;
using System.Windows.Media.Effects;
using System.IO;
using Weldalio.Widgets;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// Only the evaluator that matches the language passed to the constructor is created.
    /// _scriptParser is null for every non-my-language handler, and _indictorEngine is null for
    /// my-language and Python handlers, which is why parser calls use the null-conditional
    /// operator.
    /// </summary>
    public class CandleFormulaDataHandler : CandleIndicatorsBaseDataHandler
    {
        /// <summary>
        /// Passed unchanged to PythonFunction.RunAsync on each Python run; nothing in this class
        /// assigns it.
        /// </summary>
        protected int _preAddLineNumber;
        /// <summary>
        /// The PythonFunction created by the latest RunPythonCalculate call. While the language is
        /// Python and this is set, DicNameToOutPutValue reads this object's output dictionary
        /// instead of the handler's own.
        /// </summary>
        protected PythonFunction func = null;

        /// <summary>
        /// 指标动态参数列表
        /// </summary>
        protected List<int> ListParam;
        public List<SeriesListPoint> last_list_line;
        //是否有api请求的数据
        protected bool is_has_data;
        /// <summary>
        /// Created on the first InitVisualParameter call and reused after that, so it keeps the
        /// plot area, axis handlers and main-indicator flag it was built with.
        /// </summary>
        private FormulaVisualFactory _formulaVisualFactory;

        /// <summary>
        /// C#版指标解析器对象
        /// </summary>
        public readonly BRITEZAIndicator _scriptParser;


        /// <summary>
        /// Chart container remembered by InitVisual.
        /// </summary>
        protected IGetContainer _bindChart = null;

        /// <summary>
        /// BaseCalculateInit sets this to false at the start of a local calculation, and
        /// ProcessCalculateResult sets it to true once the result is stored. It therefore reads
        /// false while a formula run is in progress, or when a run stopped before finishing.
        /// </summary>
        public bool is_run_finish { get; set; }

        /// <summary>
        /// Remote script engine, taken from the application context only for PineScript, Strategy
        /// and Pattern handlers. CalculateDataByPineScript, CalcStrategy and ExecutePatternAsync
        /// use it.
        /// </summary>
        protected IndictorEngine _indictorEngine;

        /// <summary>
        /// 两次脚本请求之间的最小间隔（毫秒）
        /// </summary>
        protected const int REQUEST_INTERVAL_MS = 500;

        /// <summary>
        /// 自动刷新定时器
        /// </summary>
        protected DispatcherTimer _autoRefreshTimer;

        /// <summary>
        /// 自动刷新间隔（分钟）
        /// </summary>
        protected const int AUTO_REFRESH_INTERVAL_MINUTES = 1;

        /// <summary>
        /// Last ApiResponse from CalcStrategy, failed runs included. It is written on the worker
        /// task under _strategyResultLock, so readers on other threads should take the same lock.
        /// </summary>
        protected ApiResponse _cachedStrategyResult;

        /// <summary>
        /// True while a PineScript task runs. It is set before Task.Run and cleared in that task's
        /// finally block, so each handler has at most one PineScript request in progress.
        /// </summary>
        private bool _isGettingPineResult;

        /// <summary>
        /// Counts the slow full calculations already reported to APM. CalAllCustomIndicatorData
        /// stops reporting after 20, so even a formula that is always slow sends at most 20 metrics
        /// per handler.
        /// </summary>
        private int apmUploadCount;

        /// <summary>
        /// Candle time of the data last passed to ProcessCalculateResult. PreXYInit compares each
        /// push against it to decide whether the left-axis range starts over or keeps growing.
        /// </summary>
        private DateTime _lastPushedDateTime;

        /// <summary>
        /// Set only for my-language handlers. GetTitleInfoDataSet uses an empty value to decide
        /// whether a NaN value may be shown as a notice about the latest day's data.
        /// </summary>
        protected string FormulaParserUniqueName;

        /// <summary>
        /// Passed as it is to the trade-time lookup in GetIsInTradeTime. Because it is static,
        /// every handler shares it.
        /// </summary>
        private static ConvertTimeArg _currentSecConvertTimeArgs;

        /// <summary>
        /// In test mode, my-language runs always recalculate in ExecutePythonFormula, Python runs
        /// receive the flag, and GetTitleInfoDataSet returns an empty list.
        /// </summary>
        public bool IsTestMode { get; set; }

        /// <summary>The line styles handed to the my-language pre-parse with the source (the formula editor's).</summary>
        public string LineStyleStr { get; set; } = string.Empty;

        /// <summary>The name a test run's error title carries in place of PackName (the formula editor's indicator).</summary>
        public string TestModeIndicatorName { get; set; } = string.Empty;

        /// <summary>The lines the formula drew last, by name.</summary>
        public Dictionary<string, LineInfo> IndicatorLineInfos => List_Line_info;
        /// <summary>
        /// Output series by name from the last local calculation.
        /// </summary>
        public virtual Dictionary<string, SeriesListPoint> DicNameToOutPutValue
        {
            get
            {
                // A Python handler that has run at least once exposes its PythonFunction's
                // dictionary, so Clear and Add through this property act on that object. Every
                // other case uses the private dictionary.
                if (_indicatorLanguageType == IndicatorLanguageType.Python && func != null)
                {
                    return func.DicNameToOutPutValue;
                }
                return _dicNameToOutPutValue;
            }
        }

        /// <summary>
        /// 五大行情/指标绘制请求事件，通过事件解耦转发至 Strategy，
        /// 由 Strategy 统一调用 PlotParameterDataInit，保证线程安全
        /// </summary>
        public event Action<bool> PlotParameterInitEvent;
        /// <summary>
        /// Raises PlotParameterInitEvent with the push flag. This class calls it on the UI thread,
        /// going through Dispatcher.Invoke whenever the work runs elsewhere.
        /// </summary>
        protected virtual void OnPlotParameterInit(bool isPush)
        {
            PlotParameterInitEvent?.Invoke(isPush);
        }

        /// <summary>
        /// 请求更新主图标题事件，通过事件解耦转发至 Strategy，
        /// 由 Strategy 统一调用 CandleStrategy_HeadUpdateEvent
        /// </summary>
        public event Action TitleUpdateRequestedEvent;
        /// <summary>
        /// Raises TitleUpdateRequestedEvent; nothing happens when there are no subscribers.
        /// </summary>
        protected virtual void OnTitleUpdateRequested()
        {
            TitleUpdateRequestedEvent?.Invoke();
        }

        /// <summary>
        /// 重绘当前指标图事件，用于 MultiAxisDeputyWindow 等非 Strategy 管理的场景
        /// </summary>
        public event Action ReplotOnlyEvent;
        /// <summary>
        /// Raises ReplotOnlyEvent. This class uses it instead of OnPlotParameterInit whenever
        /// IsAsyncIndicator is set.
        /// </summary>
        protected virtual void OnReplotOnly()
        {
            ReplotOnlyEvent?.Invoke();
        }

        /// <summary>
        /// 同步绑定完成回调，用于等待K线批量加载完成
        /// </summary>
        public Func<Task> WaitForSyncBindingComplete { get; set; }
        
        /// <summary>
        /// 表示当前指标是否是同步绑定指标（五大行情类：北向资金、主力资金、龙虎榜、微观结构；
        /// 以及涨跌热力图）。同步绑定指标会阻塞UI渲染，需要等待K线绘制完成后再绘制。
        /// </summary>
        public bool IsAsyncIndicator { get; set; }
        
        /// <summary>
        /// 表示当前指标是否已被销毁（个股切换、关闭等场景）。
        /// 异步回调中检查此标志以避免对已销毁对象操作。
        /// </summary>
        public bool IsClosed { get; set; }

        /// <summary>
        /// Name of the last EmptyTitle series seen by InitVisualParameter. Such series produce no
        /// visual; they only leave their name here.
        /// </summary>
        protected string _emptyTitleText = "";

        /// <summary>
        /// Each handler owns its y-axis handler. PreXYInit and SetXYHandler write ranges, digit
        /// formats and axis value types into it, and GetUnit reads its unit back.
        /// </summary>
        public override YAxisHandler BaseYAxisHandler { get; } = new DeputyChartFormulaYAxisHandler();

        /// <summary>
        /// True until the first remote result is plotted. While it is set, a result replaces the
        /// drawn series and the time range asks for the whole cached history; after that, results
        /// are merged. ClearData sets it back to true.
        /// </summary>
        public bool IsFirst = true;
        /// <summary>
        /// Security the handler currently shows. A PineScript result computed for any other
        /// security is dropped before plotting.
        /// </summary>
        public Security security { get; set; } = Security.BadSecurity;
        /// <summary>
        /// Language chosen at construction. It selects the evaluator, decides whether StartDataFeed
        /// starts a timer, and drives several title and formatting branches.
        /// </summary>
        public IndicatorLanguageType _indicatorLanguageType { get; set; } = IndicatorLanguageType.Python;
        /// <summary>
        /// 缓存的策略数据
        /// 调用策略前的证券代码
        /// </summary>
        private Security _cachedSecurity = Security.BadSecurity;

        /// <summary>
        /// 缓存的策略数据
        /// 调用策略前的K线周期
        /// </summary>
        private Period _cachedPeriod = Periods.day;

        /// <summary>
        /// 缓存的策略数据
        /// 调用策略前的代码
        /// </summary>
        private string _cachedCode = string.Empty;

        /// <summary>
        /// Times the full my-language calculation in CalAllCustomIndicatorData.
        /// </summary>
        private readonly Stopwatch stopWatch = new Stopwatch();

        /// <summary>
        /// Left-axis bounds built by PreXYInit. MinValue and MaxValue act as "nothing seen yet"
        /// markers, and PreXYInit turns them into NaN when no series widened them.
        /// </summary>
        private double _leftAxisMaxValue = double.MinValue;

        private double _leftAxisMinValue = double.MaxValue;

        /// <summary>
        /// Per-line dictionaries keyed by name and then by time. BaseCalculateInit clears them, and
        /// they are handed to each new PythonFunction.
        /// </summary>
        protected System.Collections.Generic.Dictionary<
            string, System.Collections.Generic.Dictionary<DateTime, formula_item_data>>
            dic_name_to_local_dic = new System.Collections.Generic.Dictionary<
                string, System.Collections.Generic.Dictionary<DateTime, formula_item_data>>();

        /// <summary>
        /// 这两个字段申明单用于存储指数信息并计算涨跌幅
        /// </summary>
        protected System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<DateTime, line_with_base_info>> FormulaDic = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<DateTime, line_with_base_info>>();
        /// <summary>
        /// Display names by line name; GetTitleInfoDataSet shows the mapped name whenever one
        /// exists.
        /// </summary>
        protected System.Collections.Generic.Dictionary<string, string> DicNameToChinese = new System.Collections.Generic.Dictionary<string, string>();
        /// <summary>
        /// Number format for axis labels and title values. SetXYHandler rewrites it as F followed
        /// by at least two digits.
        /// </summary>
        protected string PriceDecimal = "F3";

        /// <summary>
        /// Maps a palette color index to a brush index key for title entries whose line has no
        /// color. Index 3 and anything above 5 have no entry, and GetTitleInfoDataSet then falls
        /// back to key "0".
        /// </summary>
        protected System.Collections.Generic.Dictionary<int, string> DicColorIndexToBrushIndexKey =
            new System.Collections.Generic.Dictionary<int, string>()
            {
                {0, "7"},
                {1, "15"},
                {2, "13"},
                {4, "3"},
                {5, "6"},
            };
        protected System.Collections.Generic.Dictionary<Security, System.Collections.Generic.Dictionary<uint, QuoteField>> SecurityRealtimeDic
        { get; set; } = new Dictionary<Security, System.Collections.Generic.Dictionary<uint, QuoteField>>();

        protected System.Collections.Generic.Dictionary<Security, System.Collections.Generic.Dictionary<uint, IwencaiField>> WencaiRealtimeDic
        { get; set; } = new Dictionary<Security, System.Collections.Generic.Dictionary<uint, IwencaiField>>();

        /// <summary>
        /// Style and metadata of each drawn line by name; together with FormulaDic it drives the
        /// title values and cursor navigation. BaseCalculateInit replaces it with a new instance,
        /// so a reference taken earlier through IndicatorLineInfos keeps the old contents.
        /// </summary>
        protected System.Collections.Generic.Dictionary<string, LineInfo> List_Line_info = new System.Collections.Generic.Dictionary<string, LineInfo>();

        /// <summary>
        /// Every GetTitleInfoDataSet call reuses and clears this list. A caller that keeps the
        /// returned list will see it change on the next call.
        /// </summary>
        private readonly System.Collections.Generic.List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();

        private System.Collections.Generic.Dictionary<string, SeriesListPoint> _dicNameToOutPutValue = new System.Collections.Generic.Dictionary<string, SeriesListPoint>();

        /// <summary>
        /// Base title text. GetTitleInfoDataSet appends the parameter list when ListParam has
        /// values.
        /// </summary>
        public string displayName = "";

        /// <summary>
        /// Series currently drawn. InitVisualParameter builds visuals from it, PreXYInit derives
        /// ranges from it, and the merge methods update it in place.
        /// </summary>
        protected List<SeriesListPoint> _lineDataList = new List<SeriesListPoint>();

        /// <summary>
        /// Filled orders from the last successful strategy run; CalcStrategy turns them into buy
        /// and sell marker series.
        /// </summary>
        protected List<FilledOrder> _filledOrdersCache = new List<FilledOrder>();

        /// <summary>
        /// Time of the last request that passed throttling in GetScriptTimeRange or
        /// BuildScriptTimeRange. Both compare the current time against it using
        /// REQUEST_INTERVAL_MS.
        /// </summary>
        protected DateTime _lastRequestTime = DateTime.MinValue;

        public CandleFormulaDataHandler(ICandleInnerDataProvider candleDataHandler, string packKey, string packName, string parserUniqueName, IndicatorLanguageType indicatorLanguageType) : base(candleDataHandler)
        {
            // PackKey identifies the script for engine and script-manager lookups. PackName is
            // checked against the current strategy id in StartDataFeed and named in APM metrics.
            PackKey = packKey;
            PackName = packName;
            // MyLanguage gets a parser under the unique name, and the remote script types get the
            // shared engine. Python gets neither, because RunPythonCalculate creates a
            // PythonFunction per run. _scriptParser is readonly, so this is the only place it can
            // be set.
            if (indicatorLanguageType == IndicatorLanguageType.MyLanguage)
            {
                FormulaParserUniqueName = parserUniqueName;
                _scriptParser = new BRITEZAIndicator(parserUniqueName);
            }
            else if (indicatorLanguageType == IndicatorLanguageType.PineScript || 
                     indicatorLanguageType == IndicatorLanguageType.Strategy ||
                     indicatorLanguageType == IndicatorLanguageType.Pattern)
            {
                _indictorEngine = WeldalioContextHelper.IndictorEngine;
            }
            _indicatorLanguageType = indicatorLanguageType;
        }

        /// <summary>
        /// Leaves both evaluators null and passes a null candle provider to the base class.
        /// </summary>
        public CandleFormulaDataHandler() : base(null)
        {
        }

        /// <summary>
        /// 开始数据推送：脚本类指标启动自动刷新定时器
        /// </summary>
        public void StartDataFeed()
        {
            // Clearing IsClosed lets async results be plotted again after ClearData. Only the
            // remote script types refresh on a timer. A strategy handler starts it only when its
            // PackName is the current strategy id, and StartAutoRefreshTimer ignores repeated
            // calls.
            IsClosed = false;
            if (_indicatorLanguageType == IndicatorLanguageType.PineScript ||
                _indicatorLanguageType == IndicatorLanguageType.Pattern ||
                _indicatorLanguageType == IndicatorLanguageType.Strategy)
            {
                if (_indicatorLanguageType == IndicatorLanguageType.Strategy && PackName != CurrentStrategyContext.CurrentStrategyId)
                {
                    return;
                }
                StartAutoRefreshTimer();
            }
        }

        public void StopDataFeed()
        {
            // Stops and drops the timer; it does nothing when no timer is running.
            StopAutoRefreshTimer();
        }

        protected void ExecutePythonFormula(string packName, Security security, System.Collections.Generic.SortedDictionary<DateTime, System.Collections.Generic.Dictionary<Field, FieldValue>> data, int beginIndex, int endIndex, string py_code, bool isMyLanguageSyntax, bool isPush)
        {
            // Runs a local formula over the candle data, stores the drawable series and axis
            // ranges, and asks the owner to replot on non-push calls. Empty data returns before
            // any state is reset, so the previous result stays drawn.
            if (0 == data.Count)
            {
                return;
            }
            
            BaseCalculateInit();
            // A negative end index is clamped to 0 before it reaches either evaluator.
            if (endIndex < 0)
            {
                endIndex = 0;
            }
            Dictionary<string, SeriesListPoint> dic = new Dictionary<string, SeriesListPoint>();
            bool tempIsRunFinish = false;
            if (isMyLanguageSyntax)
            {
                // Outputs are rebuilt from scratch for my-language runs. For a Python handler that
                // has already run, this clears the PythonFunction's dictionary through the
                // property.
                DicNameToOutPutValue.Clear();
                //先加载所有总的数据，计算一次 只推送算一次
                if (isPush || IsTestMode)
                {
                    // Full recalculation happens only for pushes and in test mode. Otherwise
                    // Calculate is not called here and the parser is used as it stands, for
                    // example after CalAllCustomIndicatorData has run.
                    SortedDictionary<DateTime, Dictionary<uint, double>> sortedValues = TransformAllData(data);
                    _scriptParser?.Calculate(_candleDataHandler.KlinePeriod, sortedValues, isPush);
                }

                //再对Plot值进行处理
                _scriptParser?.PlotParameterDataInit(beginIndex, endIndex, ref dic, ref FormulaDic, ref List_Line_info);

                // Copies the parser output into the name dictionary; a name that is already
                // present keeps its first value.
                foreach (KeyValuePair<string, SeriesListPoint>  item in dic)
                {
                    if (!DicNameToOutPutValue.ContainsKey(item.Key))
                        DicNameToOutPutValue.Add(item.Key, item.Value);
                }
            }
            else
            {
                RunPythonCalculate(packName, data, security, beginIndex, endIndex, py_code, ref dic, ref tempIsRunFinish);
            }
            //处理计算结果
            ProcessCalculateResult(dic, data, security, isMyLanguageSyntax, isPush);
            // Non-push runs ask for a full replot on the UI thread, and Dispatcher.Invoke blocks
            // this thread until the handlers return. Pushes raise no event here.
            if (!isPush)
                Application.Current.Dispatcher.Invoke(() => OnPlotParameterInit(isPush));
        }

        /// <summary>
        /// Flattens each candle's field map to field id → double and keeps the time order. Example:
        /// a bar with close 10.5 and volume 2000 becomes {close id: 10.5, volume id: 2000}. If two
        /// fields share an id, the last one wins.
        /// </summary>
        private SortedDictionary<DateTime, Dictionary<uint, double>> TransformAllData(SortedDictionary<DateTime, Dictionary<Field, FieldValue>> data)
        {
            SortedDictionary<DateTime, Dictionary<uint, double>> sortedValues = new SortedDictionary<DateTime, Dictionary<uint, double>>();
            foreach (var item in data)
            {
                Dictionary<uint, double> subdic = new Dictionary<uint, double>();
                foreach (var subitem in item.Value)
                {
                    subdic[subitem.Key.FieldID] = subitem.Value.ValueAsDouble();
                }

                sortedValues.Add(item.Key, subdic);
            }

            return sortedValues;
        }

        /// <summary>
        /// Resets per-run state before a local calculation: the line dictionaries, display names
        /// and data flag are cleared, and the run is marked unfinished.
        /// </summary>
        protected void BaseCalculateInit()
        {
            dic_name_to_local_dic.Clear();
            FormulaDic.Clear();
            is_has_data = false;
            List_Line_info = new Dictionary<string, LineInfo>();
            DicNameToChinese.Clear();
            is_run_finish = false;

        }

        protected void RunPythonCalculate(string packName, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> data, Security security, int beginIndex, int endIndex, string py_code, ref Dictionary<string, SeriesListPoint> dic, ref bool tempIsRunFinish)
        {
            // Each Python run gets a new PythonFunction with the candle data and the shared
            // dictionaries. List_Line_info and DicNameToChinese are passed by ref, so the call may
            // replace the fields themselves.
            func = new PythonFunction(packName, data, dic_name_to_local_dic, ref List_Line_info, ref DicNameToChinese);
            func.SetDic(FormulaDic);
            // The returned dictionary replaces dic; _preAddLineNumber and IsTestMode are forwarded
            // unchanged.
            dic = func.RunAsync(security, beginIndex, endIndex, py_code, _preAddLineNumber, ref tempIsRunFinish,IsTestMode);
            // Parameter values that GetTitleInfoDataSet appends to the display name.
            ListParam = func.GetParam();
        }

        /// <summary>
        /// Keeps only shown, non-Book series as the drawable list, resolves palette colors,
        /// recomputes the axis ranges and marks the run finished.
        /// </summary>
        protected void ProcessCalculateResult(Dictionary<string, SeriesListPoint> dic, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> data, Security security, bool isMyLanguageSyntax, bool isPush)
        {
            List<SeriesListPoint> lineData = new List<SeriesListPoint>();
            foreach (var item in dic)
            {
                SeriesListPoint data_value = item.Value;
                string name = item.Key;
                // Palette-colored series keep their own color in my-language mode. For Python, the
                // color string of the LineInfo with the same name goes through
                // IndexedPalette.IndexToBrush, using an empty string when that name has no
                // LineInfo. The SeriesListPoint is changed in place, so the caller's dictionary
                // sees the new color.
                if (data_value.IsShow && data_value.type != LineType.Book)
                {
                    //需要用颜色编号
                    if (data_value.schemes == Color_Schemes.Palette
                        || data_value.schemes == Color_Schemes.Palette_Without_Brush)
                    {
                        //使用颜色方案 取全局颜色
                        data_value.color = isMyLanguageSyntax ? item.Value.color : IndexedPalette.IndexToBrush(GerLineColor(name, List_Line_info)).Color;
                    }
                    lineData.Add(data_value);
                }
            }
            // The new list replaces the drawn series wholesale, unlike the merge paths that remote
            // scripts use.
            _lineDataList = lineData;
            // Time of the newest candle, or default(DateTime) when data is empty. PreXYInit
            // compares it with _lastPushedDateTime before it is stored, so a second push for the
            // same candle keeps widening the previous range. Example: two pushes at 10:00
            // accumulate, while a push at 10:01 starts over.
            DateTime currentPushedTime = data.LastOrDefault().Key;
            PreXYInit(security, currentPushedTime, isPush);
            _lastPushedDateTime = currentPushedTime;
            is_run_finish = true;
        }

        /// <summary>
        /// 自定义指标的计算Plot，全量计算输出指标值，目前对比老的不准，先保留测试看看性能
        /// </summary>
        /// <param name="security"></param>
        /// <param name="data"></param>
        /// <summary>
        /// Computes the indicator over every cached candle.
        /// </summary>
        public virtual void CalculateAllCustomIndicatorData(Security security)
        {
            // Runs the my-language parser over the whole candle cache. Other languages have no
            // parser, so for them the call only converts the data.
            CalAllCustomIndicatorData(security, _candleDataHandler.GetAllCandleCacheData());
        }

        public void CalAllCustomIndicatorData(Security security, System.Collections.Generic.SortedDictionary<DateTime, System.Collections.Generic.Dictionary<Field, FieldValue>> data)
        {
            // The timing covers the data conversion and Calculate. A run longer than 300 ms is
            // reported to APM, up to 20 times per handler; for example, a 450 ms run sends 450 as
            // the metric.
            stopWatch.Restart();
            SortedDictionary<DateTime, Dictionary<uint, double>> sortedValues = TransformAllData(data);
            _scriptParser?.Calculate(_candleDataHandler.KlinePeriod, sortedValues, false);
            stopWatch.Stop();
            if (apmUploadCount < 20 && stopWatch.ElapsedMilliseconds > 300)
            {
                ++apmUploadCount;
                FormulaApmMonitor.PostFormulaStageMetricToApm(PackName, (int)stopWatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// 预处理计算需要的数据；主要是避免无效的data参与计算，其中用于计算的均价需要处理 均价/上一个总数=均价的总和 这么分析的
        /// </summary>
        /// <param name="data">原始数据</param>
        /// <param name="sec"></param>
        public SortedDictionary<DateTime, Dictionary<uint, double>> GetCalNeededData(SortedDictionary<DateTime, Dictionary<Field, FieldValue>> data, Security sec)
        {
            // Builds a field id → double map per candle from AdditionFieldList only, and drops
            // candles that have none of those fields. The average price is divided by the candle's
            // 1-based position, with dropped candles still counted. Example: a value of 30 on the
            // third candle becomes 10.
            SortedDictionary<DateTime, Dictionary<uint, double>> dataCalculateNeeded = new SortedDictionary<DateTime, Dictionary<uint, double>>();
            if (data == null || data.Count == 0) return dataCalculateNeeded;
            int index = 1;
            foreach (var item in data)
            {
                Dictionary<uint, double> temp = new Dictionary<uint, double>();
                foreach (QuoteField qf in AdditionFieldList)
                {
                    if (item.Value.TryGetValue(qf, out var fv))
                    {
                        var value = fv.ValueAsDouble();
                        //均价处理
                        if (qf.Equals(QuoteFields.average_price) && index != 0)
                        {
                            value /= index;
                        }
                        temp[qf.FieldID] = value;
                    }
                }
                if (temp.Count > 0)
                    dataCalculateNeeded[item.Key] = temp;
                index++;
            }
            return dataCalculateNeeded;
        }

        /// <summary>
        /// Returns the LineInfo color string for a line name, or an empty string when the name is
        /// unknown.
        /// </summary>
        private string GerLineColor(string name, Dictionary<string, LineInfo> lineInfoList)
        {
            LineInfo lineInfo = null;
            if (!lineInfoList.TryGetValue(name, out lineInfo))
            {
                return "";
            }
            return lineInfo.Color;
        }

        public override void ClearData()
        {
            // IsClosed makes PineScript and strategy tasks still in progress drop their results
            // instead of plotting onto the cleared handler. IsFirst and the cached security,
            // period and code return to their starting values. The next result is then plotted in
            // full, and the next time range asks for the whole history.
            IsClosed = true;
            _scriptParser?.ClearData();
            _lineDataList.Clear();
            security = Security.BadSecurity;
            IsFirst = true;
            _cachedSecurity = Security.BadSecurity;
            _cachedPeriod = Periods.day;
            _cachedCode = string.Empty;
            PineScriptErrorMessage = null;
        }

        /// <summary>
        /// PineScript 脚本错误信息，用于在UI上显示红色错误提示
        /// </summary>
        protected string PineScriptErrorMessage { get; set; }

        /// <summary>
        /// PineScript 脚本结果的计算Plot
        /// 需要在异步线程中执行，避免主线程阻塞
        /// </summary>
        /// <param name="calSecurity"></param>
        /// <param name="pythonCode"></param>
        /// <param name="IsPush"></param>
        /// <param name="timeRange"></param>
        public void CalculateDataByPineScript(Security calSecurity, string pythonCode, bool IsPush, ScriptTimeRange timeRange)
        {
            // Only one PineScript request may be in flight at a time. Push updates, hidden
            // indicators and a refused time range return immediately. The flag is set before the
            // task starts, so a second call cannot pass this check while one is running.
            if (IsPush || _isGettingPineResult || !IsVisible || timeRange == null)
                return;
            _isGettingPineResult = true;
            // The task resolves the script, runs it and then plots on the dispatcher. Every exit
            // passes through finally, which clears _isGettingPineResult.
            Task.Run(async () =>
            {
                try
                {
                    var scriptContnet = pythonCode;
                    var scriptID = PackKey;
                    var scriptName = PackKey;
                    // When the script manager finds a copy by PackKey, that copy's source replaces
                    // pythonCode and supplies the id and name sent to the engine. Otherwise
                    // PackKey serves as both id and name.
                    var scriptObj =
                        Util.Singleton<PineScriptManagerImpl>.GetInstance().GetScriptByID(PackKey);
                    if (scriptObj != null)
                    {
                        scriptContnet = scriptObj.ScriptSourceCode;
                        scriptID = scriptObj.ID;
                        scriptName = scriptObj.Name;
                        Logger.Debug("获取" + PackKey + " Pinescript脚本");
                    }

                    // 调用新的统一结果结构体方法获取完整结果
                    var result = await _indictorEngine.ExecuteIndicator(calSecurity,
                        _candleDataHandler.KlinePeriod,
                        scriptContnet, 
                        timeRange, 
                        scriptID, 
                        scriptName);
                    
                    // A null result counts as a compile error. The UI is still asked to replot so
                    // that PineScriptErrorMessage is shown.
                    if (result == null)
                    {
                        PineScriptErrorMessage = "！编译错误";
                        Logger.Error($"[PineScript] ExecuteIndicator returned null result");
                        Application.Current.Dispatcher.Invoke(() => OnPlotParameterInit(IsPush));
                        return;
                    }
                    
                    // 检查指标计算结果的状态码
                    if (result.StatusCode != 0)
                    {
                        // A non-zero status shows the engine's message as the error and requests a
                        // replot without changing the drawn series.
                        PineScriptErrorMessage = result.Message;
                        Logger.Error($"[PineScript] Status Code: {result.StatusCode}, Message:{result.Message}");
                        Application.Current.Dispatcher.Invoke(() => OnPlotParameterInit(IsPush));
                        return;
                    }

                    // 清除错误状态
                    PineScriptErrorMessage = null;

                    // 处理绘图数据
                    if (result.Data == null)
                        return;
                    
                    // When Data is null the task returns after the error has been cleared, but
                    // without a replot. Converted series carry local times and their own high and
                    // low.
                    var returnData = ConvertAiIndexSeriesToSeriesListPoint(result.Data);

                    // ========== 调试日志：打印返回数据摘要 ==========
                    StringBuilder debugLog = new StringBuilder();
                    debugLog.AppendLine(new string('=', 80));
                    int seriesIndex = 1;
                    foreach (var series in returnData)
                    {
                        debugLog.AppendLine($"[{seriesIndex}] 系列名称: {series.name}");
                        debugLog.AppendLine($"    类型: {series.type}");
                        debugLog.AppendLine($"    颜色: {series.color}");
                        debugLog.AppendLine($"    线宽: {series.width}");
                        debugLog.AppendLine($"    最高值: {series.high:F4}");
                        debugLog.AppendLine($"    最低值: {series.low:F4}");
                        debugLog.AppendLine($"    数据点数: {series.ListData.Count}");

                        // 显示全部数据点
                        if (series.ListData.Count > 0)
                        {
                            var pointsToShow = series.ListData.ToList();
                            debugLog.AppendLine($"    最后{pointsToShow.Count}个数据点:");
                            foreach (var pt in pointsToShow)
                            {
                                var values = pt.ListData != null ? string.Join(", ", pt.ListData.Select(v => v.ToString("F4"))) : "N/A";
                                debugLog.AppendLine($"      {pt.time:yyyy-MM-dd HH:mm:ss} -> [{values}]");
                            }
                        }

                        debugLog.AppendLine(new string('-', 40));
                        seriesIndex++;
                    }
                    // ========== 调试日志结束 ==========

                    // 缓存PineScript结果
                    _cachedSecurity = calSecurity;
                    // The security, period and source of this result are cached before the sync
                    // wait, so they record what was requested even if the result is dropped later.
                    _cachedPeriod = _candleDataHandler.KlinePeriod;
                    _cachedCode = pythonCode;

                    // 等待同步绑定完成(异步指标需要等待)
                    if (WaitForSyncBindingComplete != null)
                    {
                        // Async indicators wait here until the candle batch has been bound, so the
                        // indicator is not drawn before the candles.
                        await WaitForSyncBindingComplete();
                    }

                    // 检查对象是否已被销毁 或 证券已切换
                    if (IsClosed || !Equals(calSecurity, security)) return;

                    // The handler can be cleared or switched to another security while Invoke
                    // waits its turn, so the check runs again inside. The first result rebuilds
                    // FormulaDic and List_Line_info and plots in full; later results are merged by
                    // series name.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // 再次检查（Invoke 排队期间对象可能已被关闭或证券已切换）
                        if (IsClosed || !Equals(calSecurity, security)) return;

                        if (IsFirst)
                        {
                            UpdateFormulaDicFromPineResult(returnData);
                            PlotStrategy(returnData);
                        }
                        else
                        {
                            MergePineScriptData(returnData);
                        }
                    });
                    // Runs after the synchronous Invoke returns, so the next result for this
                    // handler takes the merge path.
                    IsFirst = false;
                }
                catch (Exception ex)
                {
                    // Errors are only logged; the finally block still frees the handler for the
                    // next request.
                    LoggerAi.Error("CandleMainFormulaDataHandler CalculateDataByPineScript Error: " + ex.Message);
                }
                finally
                {
                    _isGettingPineResult = false;
                }
            });
        }

        /// <summary>
        /// 将AI指数系列转换为SeriesListPoint列表
        /// 用于PineScript输出的Plot系列转换为屏幕绘制时使用的SeriesListPoint
        /// </summary>
        private List<SeriesListPoint> ConvertAiIndexSeriesToSeriesListPoint(List<AiIndexSeries> aiSeriesList)
        {
            // Turns each engine series into a SeriesListPoint. The title becomes the name, the
            // color is parsed, the style string picks a line type, and every engine point becomes
            // one point item.
            var result = new List<SeriesListPoint>();

            foreach (var aiSeries in aiSeriesList)
            {
                // 图例名（直接用指数名称）
                var displayName = aiSeries.Title;

                var seriesPoint = new SeriesListPoint()
                {
                    name = displayName,
                    type = LineType.Curve,
                    width = aiSeries.LineWidth,
                };

                // 解析颜色
                try
                {
                    // An unparsable color is logged and the series keeps its default color; the
                    // point items still carry the raw color string.
                    seriesPoint.color = (Color)System.Windows.Media.ColorConverter.ConvertFromString(aiSeries.Color);
                }
                catch
                {
                    Logger.Error($"[Plot] 无法解析颜色: {aiSeries.Color}");
                }

                // 设置线型类型
                switch (aiSeries.Style)
                {
                    // Styles map to the chart's own line types; any other or missing style draws
                    // as a plain curve.
                    case "histogram":
                        seriesPoint.type = LineType.Little_Column;
                        break;
                    case "stepline":
                        seriesPoint.type = LineType.StepLine;
                        break;
                    case "stepline_diamond":
                        seriesPoint.type = LineType.DiamondStepLine;
                        break;
                    case "cross":
                        seriesPoint.type = LineType.CrossPointLine;
                        break;
                    case "circles":
                        seriesPoint.type = LineType.DottedLine;
                        break;
                    case "linebr":
                        seriesPoint.type = LineType.BrokenLine;
                        break;
                    case "areabr":
                        seriesPoint.type = LineType.BrokenAreaChart;
                        break;
                    default:
                        seriesPoint.type = LineType.Curve;
                        break;
                }

                // NaN values are left out of the bounds. If every point is NaN, high stays
                // MinValue and low stays MaxValue, so this series does not change PreXYInit's left
                // range.
                double min = double.MaxValue, max = double.MinValue;

                // 转换数据点
                // 把UTC时间转换为当前时区的时间
                foreach (var pt in aiSeries.Points)
                {
                    // A missing value becomes NaN but still gets a point, so every engine
                    // timestamp is kept.
                    double value = pt.Value ?? double.NaN;
                    if (!double.IsNaN(value))
                    {
                        min = Math.Min(min, value);
                        max = Math.Max(max, value);
                    }

                    // Timestamps are treated as UTC whatever their Kind, then turned into local
                    // time. Example: 01:30 UTC becomes 09:30 on a UTC+8 machine.
                    DateTime time = DateTime.SpecifyKind(pt.Timestamp, DateTimeKind.Utc).ToLocalTime();
                    seriesPoint.ListData.Add(new SeriesPointItem(time, new List<double>() { value }, aiSeries.Color));
                }

                seriesPoint.high = max;
                seriesPoint.low = min;

                result.Add(seriesPoint);
            }

            return result;
        }

        /// <summary>
        /// 更新 FormulaDic(SeriesListPoint) 和 List_Line_info(LineInfo)
        /// </summary>
        private void UpdateFormulaDicFromPineResult(List<SeriesListPoint> returnData)
        {
            // 清空现有数据
            FormulaDic.Clear();
            // Rebuilds FormulaDic and List_Line_info from the given series, so the title and
            // navigation code see the PineScript values. Null, unnamed or empty series and points
            // without values are skipped, and is_has_data records whether anything remained.
            List_Line_info.Clear();
            is_has_data = false;

            if (returnData == null || returnData.Count == 0)
                return;

            // 遍历每个指标 系列
            foreach (var serie in returnData)
            {
                if (serie == null || string.IsNullOrEmpty(serie.name) || serie.ListData == null || serie.ListData.Count == 0)
                    continue;

                // 构建 FormulaDic 中的数据结构：Dictionary<DateTime, line_with_base_info>
                var lineDataDic = new Dictionary<DateTime, line_with_base_info>();
                // Each point copies its value lists into a line_with_base_info keyed by time; a
                // repeated time keeps the last point.
                foreach (var item in serie.ListData)
                {
                    if (item == null || item.ListData == null || item.ListData.Count == 0)
                        continue;

                    var lineInfo = new line_with_base_info();
                    lineInfo.ListData.AddRange(item.ListData);

                    if (item.ListOtherData != null && item.ListOtherData.Count > 0)
                    {
                        lineInfo.ListOtherData.AddRange(item.ListOtherData);
                    }

                    lineDataDic[item.time] = lineInfo;
                }

                if (lineDataDic.Count > 0)
                {
                    // A later series with the same name replaces the values here, while the
                    // LineInfo below keeps the first series' style.
                    FormulaDic[serie.name] = lineDataDic;

                    // 构建 List_Line_info
                    if (!List_Line_info.ContainsKey(serie.name))
                    {
                        // Color.ToString gives a "#AARRGGBB" string, so the title code treats
                        // these lines as fixed colors. The empty UnitType makes SetXYHandler use
                        // price axes, and the empty decimal makes the title fall back to
                        // PriceDecimal.
                        List_Line_info[serie.name] = new LineInfo
                        {
                            LineName = serie.name,
                            ColorSechm = string.Empty,
                            Color = serie.color.ToString(),
                            Type = serie.type.ToString(),
                            Width = serie.width,
                            IsShow = serie.IsShow,
                            UnitType = string.Empty,
                            demical = string.Empty
                        };
                    }
                }
            }

            // 检查是否有数据
            if (FormulaDic.Count > 0 || List_Line_info.Count > 0)
            {
                is_has_data = true;
            }
        }

        public string pythonCode { get; set; }

        protected Task<IndicatorParseResult> ExecutePatternAsync(Security sec,
            string indicatorID, ScriptTimeRange timeRange, string indicatorTitle = "")
        {
            // Asks the engine for pattern objects over the time range at the handler's current
            // period. When _indictorEngine is null, the expression yields null instead of a Task.
            return _indictorEngine?.ExecuteIndicatorWithObjects(sec,
                _candleDataHandler.KlinePeriod, timeRange, indicatorID, indicatorTitle);
        }
        public virtual void CalculateDataByStrategy(Security calSecurity, List<SeriesListPoint> lineData, string pythonCode, bool isOnTimer,
            ScriptTimeRange timeRange, bool isPush = false)
        {
            // A null range, meaning throttled or invalid, skips the run. The candle set fetched
            // here is passed on, and CalcStrategy reads the candles again itself before matching
            // orders.
            if (timeRange == null)
                return;
            var candleSeriesData = _candleDataHandler.GetCandleSeriesData();
            CalcStrategy(calSecurity, _indictorEngine, candleSeriesData, lineData, isOnTimer,
                timeRange);
        }

        public virtual void CalculateDataByFormula(string packName, Security security, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> data, int beginIndex, int endIndex, string pyCode, bool isMyLanguageSyntax, bool isPush)
        {
        }

        public void CalcStrategy(Security calSecurity, IndictorEngine indictorEngine,
            CandleLineDataSet CandleSeriesData, List<SeriesListPoint> returnData, bool isOnTimer,
            ScriptTimeRange timeRange)
        {
            // Runs the strategy on a worker task and turns its plot series and filled orders into
            // series appended to returnData. These are then plotted or merged on the UI thread.
            // Unlike the PineScript path there is no in-progress flag here, so overlapping calls
            // each run to completion.
            if (timeRange == null)
            {
                return;
            }

            CancellationTokenSource cts = new CancellationTokenSource();
            Task.Run(async () =>
            {
                try
                {
                    cts.Token.ThrowIfCancellationRequested();
                    // 调用新的统一API（ExecutScript 现在返回 ApiResponse 结构体，自动检查 StatusCode）
                    ApiResponse result = await indictorEngine?.ExecutScript(_candleDataHandler.curSecurity,
                        _candleDataHandler.KlinePeriod,
                        PackKey, timeRange);
                    // The request uses the candle provider's current security and period, not
                    // calSecurity. The response is cached under the lock before any status check,
                    // so a failed run also replaces the previously cached result.
                    lock (_strategyResultLock)
                    {
                        _cachedStrategyResult = result;
                    }
                    // 检查是否已取消
                    if (cts.Token.IsCancellationRequested) return;
                    if (result == null)
                    {
                        Logger.Error($"[Strategy] ExecutScript returned null result");
                        return;
                    }

                    // ExecutScript 现在返回 ApiResponse 结构体，错误在内部已处理
                    var jsonResult = result.RawJsonResponse;

                    // Status 0 takes the orders from the first strategy in the response, or an
                    // empty list when there is none, and appends that strategy's plot series. Any
                    // other status is only logged, so the orders cached from the previous run are
                    // used below.
                    if (result.StatusCode == 0)
                    {
                        // 新的统一API结构：从第一个策略中获取交易订单
                        var tradeOrder = result.GetFirstStrategy();

                        // 缓存填充订单数据
                        _filledOrdersCache = tradeOrder?.FilledOrders ?? new List<FilledOrder>();

                        // ========== 详细记录策略订单日志 ==========
                        if (Helpers.IsIndicatorLogEnabled && _filledOrdersCache != null && _filledOrdersCache.Count > 0)
                        {
                            StringBuilder filledOrderLog = new StringBuilder();
                            filledOrderLog.AppendLine($"策略订单缓存 - 共 {_filledOrdersCache.Count} 笔订单:");
                            foreach (var order in _filledOrdersCache)
                            {
                                var time = DateTimeOffset.FromUnixTimeMilliseconds(order.Timestamp).DateTime.ToLocalTime();
                                filledOrderLog.AppendLine(
                                    $"  时间: {time:yyyy-MM-dd HH:mm:ss}, " +
                                    $"方向: {(order.Buy ? "买入" : "卖出")}, " +
                                    $"价格: {order.Price:F3}, " +
                                    $"数量: {order.Quantity}, " +
                                    $"入场: {(order.HasEntry ? "是" : "否")}, " +
                                    $"备注: {order.Comment}");
                            }

                            // ========== 打印全部策略订单 ==========
                            StringBuilder allOrdersLog = new StringBuilder();
                            allOrdersLog.AppendLine($"全部策略订单 - 共 {_filledOrdersCache.Count} 笔:");
                            allOrdersLog.AppendLine(new string('=', 80));
                            int orderIndex = 1;
                            foreach (var order in _filledOrdersCache)
                            {
                                var time = DateTimeOffset.FromUnixTimeMilliseconds(order.Timestamp).DateTime.ToLocalTime();
                                allOrdersLog.AppendLine($"[{orderIndex}] 时间: {time:yyyy-MM-dd HH:mm:ss}");
                                allOrdersLog.AppendLine($"    方向: {(order.Buy ? "买入" : "卖出")}");
                                allOrdersLog.AppendLine($"    价格: {order.Price:F3}");
                                allOrdersLog.AppendLine($"    数量: {order.Quantity}");
                                allOrdersLog.AppendLine($"    入场: {(order.HasEntry ? "是" : "否")}");
                                allOrdersLog.AppendLine($"    备注: {order.Comment}");
                                allOrdersLog.AppendLine(new string('-', 40));
                                orderIndex++;
                            }
                        }
                        // ========== 策略订单日志结束 ==========

                        // 处理绘图数据（可能为空）
                        if (result.ParsedPlotData is {Count: > 0 })
                        {
                            // Plot series are appended to the caller's returnData in engine order,
                            // ahead of the buy and sell series added later.
                            foreach (var item in ConvertAiIndexSeriesToSeriesListPoint(result.ParsedPlotData))
                            {
                                returnData.Add(item);
                            }
                        }
                    }
                    else
                    {
                        Logger.Error($"CalcStrategy:{result.StatusCode}-{result.Msg}");
                    }

                    // 缓存策略数据
                    _cachedSecurity = calSecurity;
                    // calSecurity and the period are cached even when the status was not 0.
                    _cachedPeriod = _candleDataHandler.KlinePeriod;
                    
                    if (cts.Token.IsCancellationRequested) return;

                    var syncData = _candleDataHandler.GetCandleSeriesData();
                    // With no candles, no order can be matched, so nothing is drawn or merged for
                    // this run.
                    if (syncData == null || syncData.points == null || syncData.points.Count == 0)
                    {
                        Logger.Error("[Strategy] Current candle data is empty, skip plotting");
                        return;
                    }

                    // Each run adds exactly one buy and one sell series, even when they are empty.
                    // MergeStrategyData relies on _lineDataList holding at most one of each.
                    SeriesListPoint buyPoints = new SeriesListPoint { type = LineType.StrategyBuy };
                    SeriesListPoint sellPoints = new SeriesListPoint { type = LineType.StrategySell };
                    returnData.Add(buyPoints);
                    returnData.Add(sellPoints);

                    double minBuy = double.MaxValue;
                    double maxBuy = double.MinValue;
                    double minSell = double.MaxValue;
                    double maxSell = double.MinValue;

                    foreach (var order in _filledOrdersCache)
                    {
                        // Order timestamps are Unix milliseconds. The resulting DateTime has
                        // Unspecified kind, which ToLocalTime treats as UTC. BinarySearch needs
                        // syncData.points sorted the way CandlePointComparer orders them, and an
                        // order without an exact match gets a negative index and is left out.
                        var dateTime = DateTimeOffset.FromUnixTimeMilliseconds(order.Timestamp).DateTime.ToLocalTime();

                        // 使用二分法高效查询：利用已排序的K线数据
                        int pointIndex = syncData.points.BinarySearch(
                            new CandlePoint(dateTime, order.Price, 0, 0, 0, 0),
                            new CandlePointComparer());

                        //找到对应的K线点
                        if (pointIndex >= 0)
                        {
                            var foundPoint = syncData.points[pointIndex];
                            // Values are stored as order price, candle high, open, low and close,
                            // then quantity, then 1 or 0 for HasEntry. The order's comment becomes
                            // the point's Text.
                            var candlePoint = new SeriesPointItem(dateTime,
                                new List<double> { order.Price, foundPoint.high, foundPoint.open, foundPoint.low, foundPoint.close, order.Quantity, order.HasEntry ? 1 : 0 })
                            {
                                Text = order.Comment
                            };
                            if (order.Buy)
                            {
                                buyPoints.ListData.Add(candlePoint);
                                // NaN prices still get a marker but do not move the series bounds.
                                if (!double.IsNaN(order.Price))
                                {
                                    minBuy = Math.Min(minBuy, order.Price);
                                    maxBuy = Math.Max(maxBuy, order.Price);
                                }
                            }
                            else
                            {
                                sellPoints.ListData.Add(candlePoint);
                                if (!double.IsNaN(order.Price))
                                {
                                    minSell = Math.Min(minSell, order.Price);
                                    maxSell = Math.Max(maxSell, order.Price);
                                }
                            }
                        }
                    }

                    // If a side has no matched orders, its high stays MinValue and its low stays
                    // MaxValue.
                    buyPoints.high = maxBuy;
                    buyPoints.low = minBuy;
                    sellPoints.high = maxSell;
                    sellPoints.low = minSell;

                    // 等待同步绑定完成(异步指标Strategy需要等待)
                    if (WaitForSyncBindingComplete != null)
                    {
                        // Waits for the candle batch binding like the PineScript path does. Only
                        // IsClosed is checked afterwards; the security is not compared here.
                        await WaitForSyncBindingComplete();
                    }

                    // 检查对象是否已被销毁
                    if (IsClosed) return;

                    // The first run plots the whole returnData. Later runs merge buy, sell and
                    // named series into the existing list.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (IsClosed) return;

                        if (IsFirst)
                            PlotStrategy(returnData);
                        else
                            MergeStrategyData(returnData);
                        // Cleared only after plotting, so the first strategy result is fully
                        // plotted and later ones are merged.
                        IsFirst = false;
                    });
                }
                catch (OperationCanceledException)
                {
                    // 任务被取消，正常情况
                    Logger.Debug("[Strategy] Task cancelled");
                }
                catch (Exception ex)
                {
                    // Any other failure is logged and nothing is plotted.
                    Logger.Error("计算策略时发生异常: " + ex.Message);
                }
            }, cts.Token);
        }

        /// <summary>
        /// 异步线程中会写入，主线程会读取，需要加锁同步
        /// </summary>
        protected readonly object _strategyResultLock = new object();

        public virtual void PlotStrategy(List<SeriesListPoint> lineData)
        {
            // Stores lineData by reference as the drawn series, recomputes the ranges and asks for
            // a redraw. Async indicators also push their left range into the candle provider's max
            // and min price before replotting.
            _lineDataList = lineData;

            PreXYInit(security, default(DateTime), false);
            if(IsAsyncIndicator)
            {
                // NaN and marker bounds are ignored. PreXYInit seeded the range from the candle
                // prices, so the result can only widen the candle range. Example: candles at 10–20
                // and an indicator at 8–18 give 8–20.
                if (!double.IsNaN(_leftAxisMaxValue) && _leftAxisMaxValue != double.MinValue)
                {
                    _candleDataHandler.maxPrice = Math.Max(_leftAxisMaxValue, _candleDataHandler.maxPrice);
                }

                if (!double.IsNaN(_leftAxisMinValue) && _leftAxisMinValue != double.MaxValue)
                {
                    _candleDataHandler.minPrice = Math.Min(_leftAxisMinValue, _candleDataHandler.minPrice);
                }

                OnReplotOnly();
            }
            else
                OnPlotParameterInit(false);
        }

        /// <summary>
        /// 将增量的 PineScript 结果按系列名称合并到当前绘制数据中
        /// </summary>
        protected void MergePineScriptData(List<SeriesListPoint> newData)
        {
            // With nothing to merge, the method returns without a redraw.
            if (newData == null || newData.Count == 0)
                return;

            // Series are matched by name. Series without a name are not matched, and when two
            // series share a name the first one is used.
            var existingByName = _lineDataList
                .Where(s => !string.IsNullOrEmpty(s.name))
                .GroupBy(s => s.name)
                .ToDictionary(g => g.Key, g => g.First());
            foreach (var series in newData)
            {
                if (string.IsNullOrEmpty(series.name))
                    continue;

                // A matching series takes the new points by time and widens its bounds; an unknown
                // name is appended as a new series.
                if (existingByName.TryGetValue(series.name, out var existing))
                {
                    MergeSeriesPointItems(existing, series);
                    existing.high = Math.Max(existing.high, series.high);
                    existing.low = Math.Min(existing.low, series.low);
                }
                else
                {
                    _lineDataList.Add(series);
                }
            }

            // FormulaDic and List_Line_info are rebuilt from the merged list, so the title shows
            // values for the merged points too.
            UpdateFormulaDicFromPineResult(_lineDataList);
            PreXYInit(security, default(DateTime), false);
            if (IsAsyncIndicator)
            {
                OnReplotOnly();
                return;
            }
            OnPlotParameterInit(false);
        }

        /// <summary>
        /// 计算脚本请求的时间范围，返回值表示是否允许发起请求
        /// </summary>
        protected (bool, ScriptTimeRange) GetScriptTimeRange(int count = 0, bool requestMode = false)
        {
            // Timer refreshes (requestMode) skip throttling and only ask for the last 3 bars. These
            // are merged into the existing series afterwards.
            if (requestMode)
                return (true, ScriptTimeRange.TailCount(3));

            // Calls within REQUEST_INTERVAL_MS of the last accepted request are refused without
            // updating _lastRequestTime, so a burst of calls does not keep pushing the window
            // forward. Example: accepted at t, refused at t+300 ms, accepted at t+600 ms.
            TimeSpan elapsed = DateTime.Now - _lastRequestTime;
            if (elapsed.TotalMilliseconds < REQUEST_INTERVAL_MS)
                return (false, null);

            // count is checked after the throttle, so an invalid count is reported only for calls
            // that got past it.
            if (count <= 0)
            {
                Logger.Error($"[{_indicatorLanguageType}] Invalid count: {count}, count must be > 0");
                return (false, null);
            }

            try
            {
                _lastRequestTime = DateTime.Now;
                if (IsFirst)
                {
                    // The first request covers the whole cached candle history, falling back to
                    // count when the cache is null or empty. For example, 1200 cached candles give
                    // TailCount(1200).
                    int tailCount = _candleDataHandler.GetAllCandleCacheData()?.Count ?? count;
                    if (tailCount <= 0)
                    {
                        Logger.Error($"[{_indicatorLanguageType}] No cache data found, use count parameter: {count}");
                        tailCount = count;
                    }
                    return (true, ScriptTimeRange.TailCount(tailCount));
                }

                long endTime = 0;
                // Later requests take the earliest time of the first non-empty drawn series. It is
                // converted to Unix milliseconds using the local offset and passed with count to
                // EndCount.
                if (_lineDataList != null && _lineDataList.Count > 0)
                {
                    var firstSeries = _lineDataList.FirstOrDefault(s => s.ListData != null && s.ListData.Count > 0);
                    if (firstSeries != null && firstSeries.ListData.Count > 0)
                    {
                        endTime = new DateTimeOffset(firstSeries.ListData.First().time).ToUnixTimeMilliseconds();
                    }
                }

                // Without drawn points there is no anchor time, so the request falls back to a
                // tail of count bars.
                if (endTime == 0)
                {
                    Logger.Error($"[{_indicatorLanguageType}] No cache found, fallback to TailCount");
                    return (true, ScriptTimeRange.TailCount(count));
                }

                return (true, ScriptTimeRange.EndCount(endTime, count));
            }
            catch (Exception ex)
            {
                Logger.Error($"[{_indicatorLanguageType}] 构建脚本时间范围时发生异常: {ex.Message}");
                return (false, null);
            }
        }

        /// <summary>
        /// 构建脚本请求的时间范围，请求过于频繁或参数无效时返回 null
        /// </summary>
        protected ScriptTimeRange BuildScriptTimeRange(int count, bool isOnTimer)
        {
            // Follows the same rules as GetScriptTimeRange. It returns null where that method
            // returns false, and logs each decision at debug level.
            if (isOnTimer)
                return ScriptTimeRange.TailCount(3);

            TimeSpan elapsed = DateTime.Now - _lastRequestTime;
            if (elapsed.TotalMilliseconds < REQUEST_INTERVAL_MS)
            {
                Logger.Debug($"[{_indicatorLanguageType}] Request too frequent, interval: {elapsed.TotalMilliseconds}ms, required: {REQUEST_INTERVAL_MS}ms");
                return null;
            }

            if (count <= 0)
            {
                Logger.Error($"[{_indicatorLanguageType}] Invalid count: {count}, count must be > 0");
                return null;
            }

            try
            {
                _lastRequestTime = DateTime.Now;
                if (IsFirst)
                {
                    int tailCount = _candleDataHandler.GetAllCandleCacheData()?.Count ?? count;
                    if (tailCount <= 0)
                    {
                        Logger.Error($"[{_indicatorLanguageType}] No cache data found, use count parameter: {count}");
                        tailCount = count;
                    }
                    Logger.Debug($"[{_indicatorLanguageType}] First request: TailCount({tailCount}) from all cache data");
                    return ScriptTimeRange.TailCount(tailCount);
                }

                long endTime = 0;
                if (_lineDataList != null && _lineDataList.Count > 0)
                {
                    var firstSeries = _lineDataList.FirstOrDefault(s => s.ListData != null && s.ListData.Count > 0);
                    if (firstSeries != null && firstSeries.ListData.Count > 0)
                    {
                        DateTime firstTime = firstSeries.ListData.First().time;
                        endTime = new DateTimeOffset(firstTime).ToUnixTimeMilliseconds();
                        Logger.Debug($"[{_indicatorLanguageType}] Subsequent request: EndCount from {firstTime}");
                    }
                }

                if (endTime == 0)
                {
                    Logger.Error($"[{_indicatorLanguageType}] No cache found, fallback to TailCount");
                    return ScriptTimeRange.TailCount(count);
                }

                return ScriptTimeRange.EndCount(endTime, count);
            }
            catch (Exception ex)
            {
                Logger.Error($"[{_indicatorLanguageType}] 构建脚本时间范围时发生异常: {ex.Message}");
                return null;
            }
        }

        protected void StartAutoRefreshTimer()
        {
            // The timer is created only once, so repeated StartDataFeed calls do not stack Tick
            // handlers. Ticks arrive on the dispatcher of the thread that creates the timer.
            if (_autoRefreshTimer != null)
                return;

            _autoRefreshTimer = new DispatcherTimer();
            _autoRefreshTimer.Interval = TimeSpan.FromMinutes(AUTO_REFRESH_INTERVAL_MINUTES);
            _autoRefreshTimer.Tick += OnAutoRefreshTimerTick;
            _autoRefreshTimer.Start();
        }

        protected void StopAutoRefreshTimer()
        {
            if (_autoRefreshTimer != null)
            {
                // Unhooking the handler and dropping the reference lets StartAutoRefreshTimer
                // build a fresh timer later.
                _autoRefreshTimer.Stop();
                _autoRefreshTimer.Tick -= OnAutoRefreshTimerTick;
                _autoRefreshTimer = null;
            }
        }

        /// <summary>
        /// Empty here, so the timer has no effect unless a subclass overrides this method.
        /// </summary>
        protected virtual void OnAutoRefreshTimerTick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 将增量的策略结果（买卖点与绘图系列）合并到当前绘制数据中
        /// </summary>
        private void MergeStrategyData(List<SeriesListPoint> newData)
        {
            // When there is no new data or no drawn list, nothing is done, not even a redraw.
            if (newData == null || newData.Count == 0 || _lineDataList == null)
                return;

            // ToDictionary throws on a repeated key, so _lineDataList may hold at most one buy
            // series and one sell series. The merge keeps that true, because a new one is added
            // only when its type is missing.
            var strategyPoints = _lineDataList
                .Where(s => s.type == LineType.StrategyBuy || s.type == LineType.StrategySell)
                .ToDictionary(s => s.type, s => s);
            // Named series are matched by name, and the first occurrence wins. Buy and sell series
            // are excluded, so a named strategy series is never matched here.
            var namedSeries = _lineDataList
                .Where(s => s.type != LineType.StrategyBuy && s.type != LineType.StrategySell && !string.IsNullOrEmpty(s.name))
                .GroupBy(s => s.name)
                .ToDictionary(g => g.Key, g => g.First());

            foreach (var series in newData)
            {
                if (series == null)
                    continue;

                if (series.type == LineType.StrategyBuy || series.type == LineType.StrategySell)
                {
                    if (strategyPoints.TryGetValue(series.type, out var existing))
                    {
                        MergeSeriesPointItems(existing, series);
                        existing.high = Math.Max(existing.high, series.high);
                        existing.low = Math.Min(existing.low, series.low);
                    }
                    else
                    {
                        _lineDataList.Add(series);
                        strategyPoints[series.type] = series;
                    }
                }
                else if (string.IsNullOrEmpty(series.name))
                {
                    // Unnamed series cannot be matched, so every run appends them again.
                    _lineDataList.Add(series);
                }
                else
                {
                    if (namedSeries.TryGetValue(series.name, out var existing))
                    {
                        MergeSeriesPointItems(existing, series);
                        existing.high = Math.Max(existing.high, series.high);
                        existing.low = Math.Min(existing.low, series.low);
                    }
                    else
                    {
                        _lineDataList.Add(series);
                        namedSeries[series.name] = series;
                    }
                }
            }

            PreXYInit(security, default(DateTime), false);
            if (IsAsyncIndicator)
            {
                OnReplotOnly();
                return;
            }
            OnPlotParameterInit(false);
        }

        /// <summary>
        /// 按时间合并数据点：相同时间覆盖，新时间追加，最后按时间排序并去重
        /// </summary>
        protected void MergeSeriesPointItems(SeriesListPoint target, SeriesListPoint source)
        {
            // Existing points take the source's values, color and text in place, new times are
            // appended, and the list is then sorted by time. Example: target times 1 and 2 with
            // source times 2 and 3 give 1, 2 (holding the source values) and 3.
            if (source?.ListData == null || target?.ListData == null)
                return;

            // Duplicates are removed first because ToDictionary throws on a repeated time.
            RemoveDuplicateTimePoints(target);
            var pointsByTime = target.ListData.ToDictionary(p => p.time, p => p);
            foreach (var point in source.ListData)
            {
                if (pointsByTime.TryGetValue(point.time, out var existing))
                {
                    existing.ListData = point.ListData;
                    existing.ListOtherData = point.ListOtherData;
                    existing.Color = point.Color;
                    existing.Text = point.Text;
                }
                else
                {
                    target.ListData.Add(point);
                    pointsByTime[point.time] = point;
                }
            }

            target.ListData.Sort((x, y) => x.time.CompareTo(y.time));
            RemoveDuplicateTimePoints(target);
        }

        /// <summary>
        /// 移除时间重复的数据点，保留同一时间中最后出现的点
        /// </summary>
        private void RemoveDuplicateTimePoints(SeriesListPoint series)
        {
            // Walks backwards, so the last point for each time is the one kept. Example: times 1,
            // 2, 1 keep the second and third points.
            if (series?.ListData == null || series.ListData.Count <= 1)
                return;

            var seenTimes = new HashSet<DateTime>();
            var duplicates = new List<SeriesPointItem>();
            for (int i = series.ListData.Count - 1; i >= 0; i--)
            {
                var point = series.ListData[i];
                if (seenTimes.Contains(point.time))
                    duplicates.Add(point);
                else
                    seenTimes.Add(point.time);
            }

            foreach (var point in duplicates)
            {
                series.ListData.Remove(point);
            }
        }

        /// <summary>
        /// Returns an empty array; this handler exports no pack data.
        /// </summary>
        public override JArray GetPackJsonData()
        {
            return new JArray();
        }

        /// <summary>
        /// Derives left and right y ranges from _lineDataList and hands them, with the type of the
        /// leading series, to SetXYHandler. Curve_Right series feed the right range only when more
        /// than one series is drawn; every other series widens the left range.
        /// </summary>
        protected virtual void PreXYInit(Security security, DateTime currentPushedTime = default, bool isPush = false)
        {
            try
            {
                double max = double.NaN;
                double min = double.NaN;
                // The left range restarts unless this is a push for the same candle as the last
                // one. Async indicators start from the candle provider's max and min so the axis
                // also covers the candles; others start from the markers.
                if (!isPush || currentPushedTime != _lastPushedDateTime)
                {
                    if (IsAsyncIndicator)
                    {
                        _leftAxisMaxValue = _candleDataHandler.maxPrice;
                        _leftAxisMinValue = _candleDataHandler.minPrice;
                    }
                    else
                    {
                        _leftAxisMaxValue = double.MinValue;
                        _leftAxisMinValue = double.MaxValue;
                    }
                    
                }
                foreach (SeriesListPoint pv in _lineDataList)
                {
                    // Series without points affect neither range.
                    if (pv.ListData.Count == 0) continue;
                    if (pv.type == LineType.Curve_Right && _lineDataList.Count > 1)
                    {
                        if (double.IsNaN(max) || pv.high > max)
                        {
                            max = pv.high;
                        }

                        if (double.IsNaN(min) || pv.low < min)
                        {
                            min = pv.low;
                        }
                    }
                    else
                    {
                        if (_leftAxisMaxValue < pv.high)
                        {
                            _leftAxisMaxValue = pv.high;
                        }
                        if (_leftAxisMinValue > pv.low)
                        {
                            _leftAxisMinValue = pv.low;
                        }
                    }
                }

                // A bound still at its marker was never widened by any series, so it becomes NaN.
                if (_leftAxisMaxValue == double.MinValue)
                {
                    _leftAxisMaxValue = double.NaN;
                }
                if (_leftAxisMinValue == double.MaxValue)
                {
                    _leftAxisMinValue = double.NaN;
                }
                // Infinite bounds set both values to NaN and return before any axis is updated.
                if (double.IsInfinity(_leftAxisMaxValue) || double.IsInfinity(_leftAxisMinValue))
                {
                    _leftAxisMaxValue = double.NaN;
                    _leftAxisMinValue = double.NaN;
                    return;
                }

                // The axis style comes from the first YAxisRange series, otherwise the first
                // Column series, otherwise the first series. With no series at all, a plain curve
                // is assumed.
                SeriesListPoint SeriesListPoint = _lineDataList.FirstOrDefault(f => f.type == LineType.YAxisRange);
                //设置坐标轴时候 腾讯纽交所指数和科创50是上下居中的 寻找一个line作为参考
                if (SeriesListPoint != null)
                {
                    SetXYHandler(security, LineType.YAxisRange, _leftAxisMinValue, _leftAxisMaxValue, min, max, SeriesListPoint.YAxisRangeStyle);
                }
                else
                {
                    SeriesListPoint SeriesListPoint2 = _lineDataList.FirstOrDefault(f => f.type == LineType.Column);
                    if (SeriesListPoint2 != null)
                    {
                        SetXYHandler(security, LineType.Column, _leftAxisMinValue, _leftAxisMaxValue, min, max, SeriesListPoint2.YAxisRangeStyle);
                    }
                    else if (_lineDataList.Count == 0)
                    {
                        SetXYHandler(security, LineType.Curve, _leftAxisMinValue, _leftAxisMaxValue, min, max, 0);
                    }
                    else
                    {
                        SetXYHandler(security, _lineDataList[0].type, _leftAxisMinValue, _leftAxisMaxValue, min, max, _lineDataList[0].YAxisRangeStyle);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are reported to APM instead of reaching the caller.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = "CandleFormulaDataHandler",
                    Business = "PreXYInit",
                }, ex);
            }
        }

        /// <summary>
        /// NaN bounds are ignored here; SetXYHandler also passes its ranges to SetYaSingleRange
        /// directly.
        /// </summary>
        protected virtual void HandleYAxisRange(double min, double max)
        {
            if (double.IsNaN(min) || double.IsNaN(max)) return;
            BaseYAxisHandler.SetYSingleRange(min, max);
        }

        //设置坐标轴相关范围信息
        private void SetXYHandler(Security security, LineType type, double min, double max, double rightMin, double rightMax, int axisStyle)
        {
            (BaseXAxisHandler as CandleXAxisHandler).StickInterval = _candleDataHandler.stickInterval;
            (BaseXAxisHandler as CandleXAxisHandler).StickWidth = _candleDataHandler.stickWidth;

            // A flat range is widened by 5% each way so the axis has height, and for negative
            // values the factors swap so min stays below max. Examples: 10 and 10 become 9.5 and
            // 10.5; -10 and -10 become -10.5 and -9.5; 0 and 0 stay 0.
            if (min == max)
            {
                if (min < 0)
                {
                    min *= 1.05;
                    max *= 0.95;
                }
                else
                {
                    min *= 0.95;
                    max *= 1.05;
                }
            }
            // val is the larger magnitude of the two bounds, and only Column axes use it.
            double val = Math.Max(Math.Abs(max), Math.Abs(min));
            // A NaN bound makes val NaN. HandleYAxisRange ignores the NaN range, SetYaSingleRange
            // receives it, and the digit format is left unchanged.
            if (double.IsNaN(val))
            {
                HandleYAxisRange(-val, val);
                BaseYAxisHandler.SetYaSingleRange(-val, val);
                return;
            }
            // Foreign markets pad by 10%, all others by 0.001. Example: a magnitude of 50 becomes
            // 55 or 50.001.
            if (security.Market.IsOneOfForeign())
                val += val / 10.0;
            else
                val += 0.001;
            // Column charts are anchored at zero. All-positive data runs from 0 to val.
            // All-negative data runs from -val to 0. Mixed signs give a range that is symmetric
            // around zero, using the unpadded magnitude.
            if (type == LineType.Column)
            {
                if (max >= 0 && min >= 0)
                {
                    HandleYAxisRange(0, val);
                    BaseYAxisHandler.SetYaSingleRange(0, val);
                }
                else if (max <= 0 && min <= 0)
                {
                    HandleYAxisRange(-val, 0);
                    BaseYAxisHandler.SetYaSingleRange(-val, 0);
                }
                else
                {
                    double r = Math.Max(Math.Abs(max), Math.Abs(min));
                    HandleYAxisRange(-r, r);
                    BaseYAxisHandler.SetYaSingleRange(-r, r);
                }
            }
            else if (type == LineType.YAxisRange)
            {
                // Style 0 and any unlisted style use the raw bounds. Style 1 fixes the axis at 0
                // to 100, and style 2 centers it on zero using the larger magnitude.
                if (axisStyle == 0)
                {
                    HandleYAxisRange(min, max);
                    BaseYAxisHandler.SetYaSingleRange(min, max);
                }
                else if (axisStyle == 1)
                {
                    HandleYAxisRange(0, 100);
                    BaseYAxisHandler.SetYaSingleRange(0, 100);
                }
                else if (axisStyle == 2)
                {
                    double r = Math.Max(Math.Abs(max), Math.Abs(min));
                    HandleYAxisRange(-r, r);
                    BaseYAxisHandler.SetYaSingleRange(-r, r);
                }
                else
                {
                    HandleYAxisRange(min, max);
                    BaseYAxisHandler.SetYaSingleRange(min, max);
                }
            }
            else
            {
                HandleYAxisRange(min, max);
                BaseYAxisHandler.SetYaSingleRange(min, max);
            }
            // A right range exists only when PreXYInit saw a Curve_Right series drawn alongside
            // others.
            if (!double.IsNaN(rightMin))
            {
                BaseYAxisHandler.SetYaSingleRange(rightMin, rightMax);
            }
            // Label precision comes from formatting max with the security's decimal count, never
            // fewer than two digits. Examples: 3 digits and max 12.5 give "12.500", so F3. With 1
            // digit, "12.5" is raised to F2. With 0 digits, "13" has no point, so F2.
            uint decimalDigit = security.GetCodeDecimal();
            string maxText = max.ToString($"F{decimalDigit}");
            int index = maxText.IndexOf(".");
            int trailingLength = 0;
            if (index > 0)
            {
                string trailingText = maxText.Substring(index + 1);
                trailingLength = trailingText.Length < 2 ? 2 : trailingText.Length;
            }
            else
            {
                trailingLength = 2;
            }
            PriceDecimal = $"F{trailingLength}";
            BaseYAxisHandler.SetDigit(PriceDecimal);

            // Each line's UnitType sets the axis value types. "%" sets percent of index on the
            // right for Curve_Right lines and on the left otherwise; "unit" sets both axes to
            // Unit; an empty type resets both to Price. Lines are visited in turn, so where they
            // disagree the last one visited wins.
            if (List_Line_info.Count > 0)
            {
                foreach (var item in List_Line_info)
                {
                    if (!string.IsNullOrEmpty(item.Value.UnitType))
                    {
                        var unitType = item.Value.UnitType;
                        if (item.Value.Type == "Curve_Right")
                        {
                            if (unitType == "%")
                            {
                                BaseYAxisHandler.YRightAxisType = YAxisValueType.PercentOfIndex;
                            }
                            else if (unitType == "unit")
                            {
                                BaseYAxisHandler.YLeftAxisType = YAxisValueType.Unit;
                                BaseYAxisHandler.YRightAxisType = YAxisValueType.Unit;
                            }
                        }
                        else
                        {
                            if (unitType == "%")
                            {
                                BaseYAxisHandler.YLeftAxisType = YAxisValueType.PercentOfIndex;
                            }
                            else if (unitType == "unit")
                            {
                                BaseYAxisHandler.YLeftAxisType = YAxisValueType.Unit;
                                BaseYAxisHandler.YRightAxisType = YAxisValueType.Unit;
                            }
                        }
                    }
                    else
                    {
                        BaseYAxisHandler.YLeftAxisType = YAxisValueType.Price;
                        BaseYAxisHandler.YRightAxisType = YAxisValueType.Price;
                    }

                    // A line's own decimal format replaces PriceDecimal for the axis after a
                    // leading "#" is stripped. As with the value types, the last such line wins.
                    if (!string.IsNullOrEmpty(item.Value.demical))
                    {
                        string tempStr = item.Value.demical;
                        if (string.IsNullOrEmpty(tempStr))
                        {
                            tempStr = PriceDecimal;
                        }
                        else if (tempStr.IndexOf("#") == 0)
                        {
                            tempStr = tempStr.Substring(1);
                        }
                        BaseYAxisHandler.SetDigit(tempStr);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds visualList from _lineDataList, creating one visual per series through the
        /// factory, and then plots them all. Line types without a case produce no visual.
        /// </summary>
        public override void InitVisualParameter()
        {
            if (_formulaVisualFactory == null)
                _formulaVisualFactory = new FormulaVisualFactory(_candleDataHandler, plotAreaData, BaseYAxisHandler, BaseXAxisHandler, IsMainDicator());

            visualList.Clear();
            var backgroundVisuals = new List<IPaintDrawingVisual>();

            foreach (var line in _lineDataList)
            {
                var visual = line.type switch
                {
                    LineType.EmptyTitle => HandleEmptyTitle(line),
                    LineType.KLine => _formulaVisualFactory.DrawKLine(line.ListData,line.color,line.CandleBodyFilled),
                    LineType.AmericanKline => _formulaVisualFactory.DrawAmericanKLine(line.ListData,line.color),
                    LineType.Curve => _formulaVisualFactory.DrawCurve(line, false, false),
                    LineType.AreaChart => _formulaVisualFactory.DrawCurve(line, true, false),
                    LineType.BrokenLine => _formulaVisualFactory.DrawCurve(line, false, true),
                    LineType.BrokenAreaChart => _formulaVisualFactory.DrawCurve(line, true, true),
                    LineType.Curve_Right => _formulaVisualFactory.DrawCurveRight(line),
                    LineType.StepLine => _formulaVisualFactory.DrawStepLine(line),
                    LineType.DiamondStepLine => _formulaVisualFactory.DrawStepLine(line, true),
                    LineType.Column => _formulaVisualFactory.DrawColumn(line.ListData, line.schemes,line.color),
                    LineType.Little_Column => _formulaVisualFactory.DrawColumn(line.ListData, line.schemes,line.color, true),
                    LineType.Straight_Dot_Line => _formulaVisualFactory.DrawStraightDotLine(line),
                    LineType.Straight_Line => _formulaVisualFactory.DrawStraightLine(line),
                    LineType.DrawText => _formulaVisualFactory.DrawText(line),
                    LineType.StickLine => _formulaVisualFactory.DrawStickLine(line),
                    LineType.Logger => _formulaVisualFactory.DrawLogger(line),
                    LineType.Polygon => _formulaVisualFactory.DrawPolygon(line),
                    LineType.PolygonFill => _formulaVisualFactory.DrawPolygonFill(line),
                    LineType.Dot_Rectangle => _formulaVisualFactory.DrawDotRectangle(line),
                    LineType.VertLine => _formulaVisualFactory.DrawVertLineVisual(line),
                    LineType.RectBackground => _formulaVisualFactory.DrawRectBackground(line),
                    LineType.ImageBkgShape => _formulaVisualFactory.DrawImageBkgShape(line),
                    LineType.CrossPointLine => _formulaVisualFactory.DrawPointLine(line, true),
                    LineType.DottedLine => _formulaVisualFactory.DrawPointLine(line, false),
                    LineType.HorizontalStraightLine => _formulaVisualFactory.DrawHorizontalLineVisual(line),
                    LineType.SlopeStraightLine_Type1 or LineType.AngleLineStraightLine
                        or LineType.TrendStraightLine or LineType.GoldenStraightLine
                        or LineType.WaveRulerStraightLine =>
                        _formulaVisualFactory.DrawStraightLineVisual2(line),
                    LineType.SlopeStraightLine_Type2 => _formulaVisualFactory.DrawSlopeStraightLine_Type2(line),
                    LineType.StrategyBuy or LineType.StrategySell => 
                        _formulaVisualFactory.DrawStrategyPoint(line, line.type == LineType.StrategyBuy),
                    _ => null
                };

                if (visual == null)
                    continue;

                // Background visuals are held back and inserted at the front of visualList after
                // the loop. They do not get the single-indicator Z index that other visuals get.
                if (IsBackgroundType(line.type))
                {
                    backgroundVisuals.Add(visual);
                    continue;
                }

                visualList.Add(visual);
                CanvasLayered.SetZIndex(visual.AsDrawingVisual(), TrendCandleZIndexValue._8_SingleIndicator);
            }
            
            visualList.InsertRange(0, backgroundVisuals);

            foreach (var visual in visualList)
            {
                visual.DoPlot();
            }
        }

        private IPaintDrawingVisual HandleEmptyTitle(SeriesListPoint line)
        {
            // EmptyTitle series draw nothing; only their name is kept.
            _emptyTitleText = line.name;
            return null;
        }

        /// <summary>
        /// 背景类指标类型
        /// </summary>
        private static bool IsBackgroundType(LineType type) =>
            type == LineType.RectBackground || type == LineType.ImageBkgShape;

        /// <summary>
        /// Read once, when the visual factory is first created.
        /// </summary>
        public virtual bool IsMainDicator()
        {
            return false;
        }

        public override void InitVisual(IGetContainer chart)
        {
            // Remembers the chart and adds the current visuals to it as main visuals. Visuals
            // built later by InitVisualParameter are not added here.
            _bindChart = chart;
            foreach (var item in visualList)
            {
                chart.AdjustVisuals(item, VisualType.MainVisual, CurdType.Add);
            }
        }

        public override void RemoveVisual(IGetContainer chart)
        {
            // Removes the visuals from the chart and then forgets them, so a following InitVisual
            // adds nothing until InitVisualParameter builds new ones.
            foreach (var item in visualList)
            {
                chart.AdjustVisuals(item, VisualType.MainVisual, CurdType.Remove);
            }
            visualList.Clear();
        }

        /// <summary>
        /// 判断指定时间是否处于该证券当日最后一个交易时段结束之前，是返回1，否则返回0
        /// </summary>
        public static int GetIsInTradeTime(long currTime, string marketStr, string codeStr)
        {
            // Returns 0 for an unconvertible time, an invalid security, a missing session or no
            // trading spans. Otherwise it returns 1 when the time is at or before the stop of the
            // last span.
            DateTime time = WeldalioHelper.UnixTimeStampToDateTime(currTime);
            if (time == DateTime.MinValue || time == DateTime.MaxValue)
                return 0;

            Security sec = new Security(marketStr, codeStr);
            if (!Security.IsGood(sec))
                return 0;

            string session = time_zone_market_info_service.instance.GetSession(sec);
            if (string.IsNullOrEmpty(session))
                return 0;

            TradeTimeSpanCollection tradeTimes = TradeTimeSpanCollectionHelper.GetTradeTime(sec.Market, session, _currentSecConvertTimeArgs);
            if (tradeTimes.Count > 0)
            {
                TradeTimeSpan lastSpan = tradeTimes.LastOrDefault();
                if (time <= lastSpan.stop)
                    return 1;
            }
            return 0;
        }

        /// <summary>
        /// 获取证券所在市场的附加数据（每手股数、最小价格变动单位）
        /// </summary>
        public static double GetExtraData(string fieldName, string marketStr, string codeStr)
        {
            // Field names match case-insensitively. UNIT and SHARECOUNTPERUNIT both return the
            // market's shares per unit. MINPRICE returns the smallest price step from the market's
            // decimal digits: 2 digits give 0.01, and 0 or fewer give 1. Unknown names and invalid
            // securities give NaN.
            Security sec = new Security(marketStr, codeStr);
            if (!Security.IsGood(sec))
                return double.NaN;

            if (fieldName.Equals("UNIT", StringComparison.OrdinalIgnoreCase))
                return sec.Market.Info.ShareCountPerUnit;

            if (fieldName.Equals("MINPRICE", StringComparison.OrdinalIgnoreCase))
            {
                double digits = sec.Market.Info.DecimalDigits;
                if (digits <= 0)
                    return 1;
                return 1 / Math.Pow(10, digits);
            }

            if (fieldName.Equals("SHARECOUNTPERUNIT", StringComparison.OrdinalIgnoreCase))
                return sec.Market.Info.ShareCountPerUnit;

            return double.NaN;
        }

        /// <summary>
        /// The function pack has no source of its own and yields an empty string. My-language
        /// source comes from the indicator model looked up as non-system. Script types search the
        /// script manager by id, then by name. Anything else is read from the formula file path,
        /// and any failure is reported to APM and returns an empty string.
        /// </summary>
        public string GetCustomIndicatorSourceCode(string packName, bool isSystem, bool isMainPack, bool isMyLanguageSyntax, bool isPineScript, bool isStrategy = false, bool isPattern = false)
        {
            try
            {
                if (packName == system_variable_instance.instance.DicKeyToPackName[IndicatorKeys.CandleFunctionPack])
                {
                    return string.Empty;
                }
                if (isMyLanguageSyntax)
                {
                    var model = IndicatorConfig.GetIndicatorModel(packName, false);
                    if (model != null)
                        return model.SourceCode;
                    return string.Empty;
                }
                else if (isPineScript || isStrategy || isPattern)
                {
                    var instance = Util.Singleton<PineScriptManagerImpl>.GetInstance();
                    if (instance != null)
                    {
                        var script = instance.GetScriptByID(packName);
                        if (script != null)
                        {
                            return script.ScriptSourceCode;
                        }
                        else
                        {
                            script = instance.GetScriptByName(packName);
                            if (script != null)
                                return script.ScriptSourceCode;
                        }
                    }
                    return string.Empty;
                }
                string fullname = IndicatorFileHelper.GetFormulaIndicatorPath(packName, true, isSystem,
                        isMainPack, false, isMyLanguageSyntax, false);
                return GetOriginalPythonSourceCode(fullname);
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = "CandleFormulaDataHandler",
                    Business = "GetCustomIndicatorSourceCode",
                }, ex);
            }
            return "";
        }
        private string GetOriginalPythonSourceCode(string path)
        {
            // The file is opened with read-write sharing, so it can be read while another handle
            // has it open for writing. Its contents are decoded as GB2312.
            using (FileStream sr = new FileStream(path, FileMode.Open, FileAccess.Read,FileShare.ReadWrite))
            {
                using (StreamReader reader = new StreamReader(sr, Encoding.GetEncoding("GB2312")))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        public virtual string PreProcessing(string pythonCode, List<QuoteField> req_fields, bool isMyLanguageSyntax, 
            string paramStr,string extraYAxisParams, bool isPush)
        {
            // Returns the code unchanged; a subclass can override this to adapt the code to the
            // required fields and parameters.
            return pythonCode;
        }

        /// <summary>
        /// Does nothing in this class.
        /// </summary>
        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
        }

        /// <summary>
        /// 加载 Python / PineScript / Strategy 脚本类型的指标代码
        /// </summary>
        /// <param name="isSystem">是否为系统定义的指标（系统指标不可编辑）</param>
        /// <param name="isMain">是否为主图指标</param>
        /// <param name="paramStr">指标参数（如周期等的数字参数值）</param>
        /// <param name="extraYAxisParams">用于设置指标的第二/第三/第四y轴计算参数值</param>
        public virtual void LoadScriptCode(bool isSystem, bool isMain, string paramStr = "", string extraYAxisParams = "")
        {
            try
            {
                // Fetches the source for PackKey and stores the preprocessed result in pythonCode.
                // An exception is logged and reported, and pythonCode keeps its previous value.
                bool isMyLanguageSyntax = _indicatorLanguageType == IndicatorLanguageType.MyLanguage;
                var code = GetPythonCode(PackKey, isSystem, isMain, isMyLanguageSyntax);
                pythonCode = PreProcessing(code, AdditionFieldList, isMyLanguageSyntax, paramStr,extraYAxisParams, false);
            }
            catch (Exception ex)
            {
                Logger.Error("加载脚本代码时发生异常 [包名:" + PackKey + "]: " + ex.Message);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = nameof(CandleFormulaDataHandler),
                    Business = nameof(LoadScriptCode)
                }, ex);
            }
        }

        public string GetPythonCode(string packName, bool isSystem, bool isMainPack, bool isMyLanguageSyntax)
        {
            try
            {
                // The three script flags come from the handler's language, so at most one of them
                // is true.
                return GetCustomIndicatorSourceCode(packName, isSystem, isMainPack, isMyLanguageSyntax,
                    _indicatorLanguageType == IndicatorLanguageType.PineScript,
                    _indicatorLanguageType == IndicatorLanguageType.Strategy,
                    _indicatorLanguageType == IndicatorLanguageType.Pattern);
            }
            catch (Exception ex)
            {
                Logger.Error("获取Python代码时发生异常 [包名:" + packName + "]: " + ex.Message);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = nameof(CandleFormulaDataHandler),
                    Business = nameof(GetPythonCode)
                }, ex);
            }
            return "";
        }

        public override Tuple<System.Windows.Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            // Moves the cursor point by offset bars. It finds the target date on the x axis, takes
            // the value from the first line in List_Line_info that has data in FormulaDic, and
            // converts that value to screen coordinates. Without such a line, the given date is
            // returned at (0, 0).
            DateTime preNextDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            if (FormulaDic.Any())
            {
                foreach (var line in List_Line_info)
                {
                    string key = line.Key;
                    Dictionary<DateTime, line_with_base_info> tempDic = null;
                    if (FormulaDic.TryGetValue(key, out tempDic))
                    {
                        List<DateTime> dates = tempDic.Keys.ToList();
                        DateTime firstDate = dates.FirstOrDefault();
                        DateTime lastDate = dates.LastOrDefault();
                        // These lookups fail only when the line has no dates, because
                        // FirstOrDefault then gives default(DateTime); the point falls back to (0,
                        // 0).
                        if (!tempDic.ContainsKey(firstDate) || !tempDic.ContainsKey(lastDate))
                        {
                            return new Tuple<System.Windows.Point, DateTime>(new System.Windows.Point(0, 0), date);
                        }
                        //找到指定日期坐标信息 没找到设置为上一个有数据的点 如果是右右移动 偏移取后一个 如果是交易日末尾 取向后的最近一天
                        var pritem = tempDic.ContainsKey(preNextDate) ? tempDic[preNextDate] : null;
                        // For either end key, the last date is taken when offset is 100 and the
                        // first date otherwise.
                        if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
                        {
                            preNextDate = offest == 100 ? lastDate : firstDate;
                            pritem = offest == 100 ? tempDic[lastDate] : tempDic[firstDate];
                        }
                        // A target date without a value snaps to the last date when offset is
                        // positive and to the first date otherwise.
                        if (pritem == null)
                        {
                            preNextDate = offest > 0 ? lastDate : firstDate;
                            pritem = offest > 0 ? tempDic[lastDate] : tempDic[firstDate];
                            if (pritem == null) return new Tuple<System.Windows.Point, DateTime>(new System.Windows.Point(0, 0), date);
                        }

                        System.Windows.Point startPoint = plotAreaData.GetPlotArea().TopLeft;
                        int index = BaseXAxisHandler.GetXAxis().value_to_index(preNextDate);
                        //技术指标和K线使用同一个chart，会导致Xaxis公用，所以不能使用源头的Xaxis获取头部长度
                        CandleLineDataSet candleLineDataSet = _candleDataHandler.GetCandleSeriesData();
                        // x uses the candle set's stick width and interval instead of the shared x
                        // axis's own margins. Example: index 10, width 7, interval 3, left 0 and
                        // margin 5 give 100 + 5 + 3 = 108.
                        double x = (index * (candleLineDataSet.stickWidth + candleLineDataSet.stickInterval)) + startPoint.X + candleLineDataSet.leftDefaultMargin + (candleLineDataSet.stickWidth - 1) / 2;
                        // y comes from the line's first value as a ratio of the y axis, flipped
                        // because screen y grows downward. Example: height 200, ratio 0.25 and top
                        // 0 give 150.
                        double y = plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(pritem.ListData[0])) + startPoint.Y;
                        return new Tuple<System.Windows.Point, DateTime>(new System.Windows.Point(x, y), preNextDate);
                    }
                }
            }
            return new Tuple<System.Windows.Point, DateTime>(new System.Windows.Point(0, 0), date);
        }
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            // 测试模式下，标题数据在测试方法的截图中保存
            if (IsTestMode)
            {
                return new List<MainTitleArgs>();
            }
            // The first entry is the indicator name, with parameters appended when present. For
            // example, ListParam holding 5 and 10 gives the processed display name followed by
            // "(5,10)".
            titleArgsList.Clear();
            string text = displayName;
            if (ListParam != null && ListParam.Count > 0)
            {
                text = Weldalio.Sdk.Common.DisplayUtils.ProcessIndexNameForDisplay(displayName) + "(" + String.Join(",", ListParam) + ")";
            }
            if (!string.IsNullOrEmpty(text))
            {
                MainTitleArgs _mainTitleArgsKL1 = new MainTitleArgs(text, BrushKeys.Gray8);
                titleArgsList.Add(_mainTitleArgsKL1);
            }
            // Any line data marks the handler as having data. Without data, a Gold8 placeholder
            // entry ends the title; it is blank for PineScript handlers.
            if (FormulaDic.Count > 0 || List_Line_info.Count > 0)
            {
                is_has_data = true;
            }
            if (!is_has_data)
            {
                MainTitleArgs _mainTitleArgs = new MainTitleArgs(_indicatorLanguageType == IndicatorLanguageType.PineScript ? "" : "暂无该个股相关数据。", BrushKeys.Gold8);
                titleArgsList.Add(_mainTitleArgs);
                return titleArgsList;
            }
            else
            {
                try
                {
                    if (FormulaDic.Any())
                    {
                        DateTime currentTime = dateTime;
                        // Each line needs values at both the hovered date and the bar before it; a
                        // line missing either is left out of the title.
                        DateTime prevDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
                        // IsUpOrDown is declared outside the loop. When a line's two values are
                        // equal, it keeps the direction set by an earlier line, or null.
                        bool? IsUpOrDown = null;
                        foreach (var item in List_Line_info)
                        {
                            string key = item.Key;
                            LineInfo line = item.Value;
                            //上下界线LIINEORGIN 在标题中不显示 隐藏
                            //fuquan都不显示历史值。
                            if (line.Type == "MACD_Dbl" || line.Type == "KLINE" || line.Type == "AmericanKLine" || line.Type == "Polygon" || line.Type == "DrawText" || line.Type == "Straight_Dot_Line" || line.Type == "Straight_Line" || line.Type == "Dot_Rectangle" || line.Type == "BackGround" || line.Type == "9Zhuan")
                                continue;
                            Dictionary<DateTime, line_with_base_info> tempDic = null;
                            if (FormulaDic.TryGetValue(key, out tempDic))
                            {
                                string __color = line.Color;
                                string name = line.LineName;
                                string tmpName = "";
                                if (DicNameToChinese.TryGetValue(name, out tmpName))
                                {
                                    name = tmpName;
                                }
                                if (tempDic.TryGetValue(currentTime, out line_with_base_info currentItem) && tempDic.TryGetValue(prevDate, out line_with_base_info prevItem))
                                {
                                    int index = 0;
                                    double currentPrice = currentItem.ListData[index];
                                    double prevPrice = prevItem.ListData[index];
                                    if (currentPrice != prevPrice)
                                    {
                                        IsUpOrDown = currentPrice > prevPrice;
                                    }

                                    // A NaN value shows as "name:--". For non-my-language handlers
                                    // whose hovered date is the latest cached candle, a notice
                                    // about the latest day's data is added instead and the title
                                    // ends there.
                                    if (double.IsNaN(currentPrice))
                                    {
                                        if (!is_has_data)
                                            return titleArgsList;
                                        //如果没有计算，取当天收盘价的时候先判断数据是最新的，
                                        if (string.IsNullOrEmpty(FormulaParserUniqueName))
                                        {
                                            var closePriceItemLast = _candleDataHandler.GetPartialCacheData(0).Last();
                                            if (!closePriceItemLast.IsNull())
                                            {
                                                if (closePriceItemLast.Key.CompareTo(currentTime) == 0)
                                                {
                                                    MainTitleArgs curupdatetimeinfo = new MainTitleArgs($"当日最新数据，次日9:00更新", BrushKeys.DataUnchanged);
                                                    titleArgsList.Add(curupdatetimeinfo);
                                                    return titleArgsList;
                                                }
                                            }
                                        }
                                        MainTitleArgs mainTitleArgs1 = new MainTitleArgs($"{name}:--", BrushKeys.C1, IsUpOrDown);
                                        titleArgsList.Add(mainTitleArgs1);
                                    }
                                    else
                                    {
                                        // Hidden lines get no entry.
                                        if (line.IsShow)
                                        {
                                            string tempDecimla = line.demical;
                                            string suffix = "";
                                            // Without a decimal format the value falls back to
                                            // PriceDecimal. A leading "#" is stripped and adds a
                                            // "%" suffix, so "#F2" formats as F2 followed by %.
                                            if (string.IsNullOrEmpty(tempDecimla))
                                            {
                                                tempDecimla = PriceDecimal;
                                            }
                                            else if (tempDecimla.IndexOf("#") == 0)
                                            {
                                                tempDecimla = tempDecimla.Substring(1);
                                                suffix = "%";
                                            }

                                            string sufUnit = "";
                                            if (!(_indicatorLanguageType == IndicatorLanguageType.MyLanguage))
                                            {
                                                // Non-my-language values are scaled to the axis
                                                // unit: 10000 divides the value and appends 万, and
                                                // 100000000 divides it and appends 亿. A "%" UnitType
                                                // then replaces that with the raw first value times
                                                // 100, so 0.0123 becomes 1.23%.
                                                double index_unit = GetUnit(line.Type == "Curve_Right" ? true : false);
                                                if (index_unit == 10000)
                                                {
                                                    sufUnit = "万";
                                                    currentPrice = currentPrice / index_unit;
                                                }
                                                else if (index_unit == 100000000)
                                                {
                                                    sufUnit = "亿";
                                                    currentPrice = currentPrice / index_unit;
                                                }
                                                if (!string.IsNullOrEmpty(line.UnitType) && line.UnitType == "%")
                                                {
                                                    currentPrice = currentItem.ListData[0];
                                                    currentPrice = currentPrice * 100;
                                                    sufUnit = "%";
                                                }
                                            }

                                            // This applies to every language, so my-language lines
                                            // with a "%" UnitType are also multiplied by 100,
                                            // without the unit suffix.
                                            if (!string.IsNullOrEmpty(line.UnitType) && line.UnitType == "%")
                                            {
                                                currentPrice = currentItem.ListData[0];
                                                currentPrice = currentPrice * 100;
                                            }

                                            string tempNewText = currentPrice.ToString(tempDecimla);
                                            // COLORSTICK entries use the rise brush for positive
                                            // values and the fall brush otherwise; a zero or NaN
                                            // value prints as "0.00".
                                            if (line.ColorSechm == "COLORSTICK")
                                            {
                                                string keyname = currentPrice > 0
                                                    ? BrushKeys.CandleRise
                                                    : BrushKeys.CandleFall;
                                                MainTitleArgs mainTitleArgs = new MainTitleArgs($"{name}:{(double.IsNaN(currentPrice) || currentPrice == (double)0 ? "0.00" : tempNewText)}{sufUnit}{suffix}", keyname, IsUpOrDown);
                                                titleArgsList.Add(mainTitleArgs);
                                                continue;
                                            }

                                            if (line.ColorSechm == "VOLSTICK" || line.ColorSechm == "VOLSTICK_WIDE")
                                            {
                                                //有一类成交量颜色 要按照另一个Pricecurve的收盘开盘价决定 主要针对 要计算涨跌幅的指标：
                                                if (currentItem.ListOtherData.Count >= 5)
                                                {
                                                    // With at least five extra values, the rise brush is
                                                    // used when the third is at most the fifth. With
                                                    // fewer, the value's sign decides, and NaN and zero
                                                    // count as rise.
                                                    string bardrawZchmFlag = currentItem.ListOtherData[2] <= currentItem.ListOtherData[4]
                                                        ? BrushKeys.CandleRise
                                                        : BrushKeys.CandleFall;
                                                    MainTitleArgs mainTitleArgs = new MainTitleArgs($"{name}:{(double.IsNaN(currentPrice) || currentPrice == (double)0 ? "0.00" : tempNewText)}{sufUnit}{suffix}", bardrawZchmFlag, IsUpOrDown);
                                                    titleArgsList.Add(mainTitleArgs);
                                                }
                                                else
                                                {
                                                    //成交量 和成交额都是一样 和当前K线图蜡烛柱子涨跌有关
                                                    string keyname = double.IsNaN(currentPrice) || currentPrice >= 0
                                                        ? BrushKeys.CandleRise
                                                        : BrushKeys.CandleFall;
                                                    MainTitleArgs mainTitleArgs = new MainTitleArgs($"{name}:{(double.IsNaN(currentPrice) || currentPrice == (double)0 ? "0.00" : tempNewText)}{sufUnit}{suffix}", keyname, IsUpOrDown);
                                                    titleArgsList.Add(mainTitleArgs);
                                                }
                                            }
                                            else if (__color.IndexOf("#") >= 0)
                                            {
                                                //固定颜色，说明不走调色板
                                                string brushKey = Theme.GetTempBrushKeyFromColorStr(__color);
                                                // Fixed "#" colors map to a theme brush key. Here
                                                // only NaN prints as "0.00", so a zero value is
                                                // formatted normally.
                                                MainTitleArgs mainTitleArgs = new MainTitleArgs($"{name}:{(double.IsNaN(currentPrice) ? "0.00" : tempNewText)}{sufUnit}{suffix}", brushKey, IsUpOrDown);
                                                titleArgsList.Add(mainTitleArgs);
                                            }
                                            else
                                            {
                                                // Palette colors map through IndexedPalette. A line
                                                // without a color looks up
                                                // DicColorIndexToBrushIndexKey with index, which is
                                                // always 0 at this point, so it gets the key stored
                                                // for 0.
                                                string keyname = IndexedPalette.IndexToBrushKey(line.Color);
                                                if (string.IsNullOrEmpty(__color))
                                                {
                                                    if (DicColorIndexToBrushIndexKey.TryGetValue(index, out __color))
                                                    {
                                                        keyname = IndexedPalette.IndexToBrushKey(__color);
                                                    }
                                                    else
                                                    {
                                                        keyname = IndexedPalette.IndexToBrushKey("0");
                                                    }
                                                }

                                                MainTitleArgs mainTitleArgs = new MainTitleArgs($"{name}:{(double.IsNaN(currentPrice) || currentPrice == (double)0 ? "0.00" : tempNewText)}{sufUnit}{suffix}", keyname, IsUpOrDown);
                                                titleArgsList.Add(mainTitleArgs);
                                            }
                                        }
                                    }

                                }

                            }
                        }
                        // Returns once the lines are processed. The final return is reached only
                        // when FormulaDic is empty or an exception was reported.
                        return titleArgsList;
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are reported to APM, and the entries built so far are still
                    // returned.
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                    {
                        WidgetName = nameof(CandleFormulaDataHandler),
                        Business = nameof(GetTitleInfoDataSet)
                    }, ex);
                }
            }
            return titleArgsList;
        }

        /// <summary>
        /// The unit (1, 万, 亿, 万亿) that the y axis shows a line's values in: a right-axis line
        /// ("Curve_Right") reads the right axis, any other the left.
        /// </summary>
        protected double GetUnit(bool isRightAxis)
        {
            return BaseYAxisHandler.GetYValueUnit(isRightAxis ? AxisPosition.Right : AxisPosition.Left);
        }

        /// <summary>
        /// Returns the model's Params, or an empty string when no model exists; isMain does not
        /// affect the lookup.
        /// </summary>
        public static string GetMyLanguageParamsStr(string indicatorName, bool isMain, bool isSystem)
        {
            var model = IndicatorConfig.GetIndicatorModel(indicatorName, isSystem);
            if (model == null)
                return String.Empty;
            return model.Params;
        }
        
        public static string GetMyLanguageExtraYAxisParams(string indicatorName, bool isSystemIndicator)
        {
            // Returns the model's extra y-line settings, or an empty string when no model exists.
            var model = IndicatorConfig.GetIndicatorModel(indicatorName, isSystemIndicator);
            if (model == null)
                return String.Empty;
            return model.ExtraYLines;
        }
        protected static bool TryComposeExtraYAxisParams(string original,out string paramStr)
        {
            // Accepts exactly four comma-separated values. Each non-empty value becomes a numbered
            // extra-y-axis assignment, and empty values are skipped but keep their numbers.
            // Example: "5,,8," yields entries 1 and 3, while "5,8" fails and sets paramStr to
            // null.
            string[] paramValues = original.Split(',');
            if (paramValues.Length != 4)
            {
                paramStr = null;
                return false;
            }
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < paramValues.Length; i++)
            {
                if (!String.IsNullOrEmpty(paramValues[i]))
                {
                    stringBuilder.Append($"\n额外Y轴{i + 1}:{paramValues[i]};\n");
                }
            }
            paramStr = stringBuilder.ToString();
            return true;
        }

        /// <summary>
        /// Maps two field ids to display labels.
        /// </summary>
        protected static readonly Dictionary<uint,string> WENCAI_FIELD_STR_DIC = new Dictionary<uint, string>()
        {
            {30001,"周涨幅" },{30002,"月涨幅"},
        };
    }
}
