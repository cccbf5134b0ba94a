/*
 * Computes a scripted indicator over intraday trend data and turns its output into chart series,
 * title-bar text and drawing visuals. A native parser handle set by UpdateIndicatorHandle receives
 * the security and the indicator's source, parameters and line styles. Its pre-parse reply sets
 * the extra period count and the quote fields the calculation needs, or else an error text for the
 * title. CalcPlotData feeds each day's data to the indicator instance, collects visible series and
 * per-date title values into fresh collections, and swaps them into the fields at the end. Series
 * from the "0" day are also tracked apart, so a push can drop and rebuild just those and their
 * visuals.
 */
namespace Weldalio.DataVisualization
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Text.Json.Nodes;
    using System.Windows;
    using System.Windows.Media;
    using Weldalio.BusinessModule;
    using Weldalio.Core;
    using Weldalio.Core.Data;
    using Weldalio.Core.Extension;
    using Weldalio.Interface;
    using GalvoLin.Interface;
    using Weldalio.DataVisualization.Interface;
    using Weldalio.Sdk;
    using Weldalio.Sdk.Indicator;
    using Weldalio.Util;
    using Weldalio.UI;
    using static Weldalio.UI.Theme;

    class TrendFormulaDataHandler : TrendIndicatorsBaseDataHandler
    {
        /// <summary>
        /// Native parser handle, set by UpdateIndicatorHandle and passed to every native call in
        /// ProcessingSourceCodeMylanguage.
        /// </summary>
        private nint _parserHandle;
        /// <summary>
        /// Indicator instance that runs the calculation and hands back series and title data; it is
        /// created in the constructor and never replaced.
        /// </summary>
        private readonly IIndicatorInstance _trendIndicatorParser;
        // 缓存线型信息 并不线程安全 存储待绘制的线的基本信息
        private volatile Dictionary<string, LineInfo> _lineListInfoDic =
            new Dictionary<string, LineInfo>();
        // 缓存线型绘制时 的标题显示数据 线程安全 根据线型名和日期获取对应数据
        private volatile Dictionary<string, Dictionary<DateTime, IndicatorTitleData>> _lineWithBaseInfoDic =
            new Dictionary<string, Dictionary<DateTime, IndicatorTitleData>>();
        //缓存图形的原始数据
        private volatile List<SeriesListPoint> _allSeriesList = new List<SeriesListPoint>();
        //只存之前的趋势图（历史数据）
        private readonly List<SeriesListPoint> _latestTrendSeriesList = new List<SeriesListPoint>();
        //缓存当前趋势点（实时更新的）即一个图形集的 SeriesListPoint 和Visual1:1的映射来更新
        private readonly Dictionary<SeriesListPoint, IPaintDrawingVisual> _latestSeriesToDrawingVisualCache =
            new Dictionary<SeriesListPoint, IPaintDrawingVisual>();
        /// <summary>
        /// One reused list returned by GetTitleInfoDataSet; each call clears and refills it, so a
        /// caller holding an earlier result sees it change.
        /// </summary>
        private readonly List<MainTitleChartEventArgs> _titleArgsList = new List<MainTitleChartEventArgs>();
        /// <summary>
        /// 通过指定占位名称触发页面文本显示
        /// </summary>
        private static readonly string _emptyTitleReservedName = "EMPTY_LINE_NAME_RESERVED";
        /// <summary>
        /// Error text from the last pre-parse, or empty; it appears as a second title entry only
        /// while the indicator has no data.
        /// </summary>
        private string _emptyTitleText = "";
        /// <summary>
        /// Format string for title values, e.g. F2 shows 3.14159 as 3.14; UpdateCalculateResult may
        /// replace it from the indicator's Digit setting.
        /// </summary>
        private string _priceDecimal = "F2";
        /// <summary>
        /// These three strings are filled by LoadIndicatorResource; when no model matches PackId
        /// they keep their earlier values and are sent to the parser as they are.
        /// </summary>
        private string _sourceCode = string.Empty;
        private string _paramStr = string.Empty;
        private string _lineStyleStr = string.Empty;
        /// <summary>
        /// Maps a visual's hash code to the drawing level derived from its series ZIndex; visuals
        /// without an entry are added and removed as trend lines on Level6.
        /// </summary>
        private readonly Dictionary<int, VisualLevelType> _trendVisualLevelsMap = new Dictionary<int, VisualLevelType>();

        /// <summary>
        /// Only stores identifiers and creates the indicator instance; the parser handle and
        /// indicator resources arrive later, through UpdateIndicatorHandle or a full CalcPlotData.
        /// </summary>
        public TrendFormulaDataHandler(ITrendInnerDataProvider trendDataHandler, string windowId,
            string packName, string packId)
            : base(trendDataHandler, windowId)
        {
            PackName = packName;
            PackId = packId;
            _trendIndicatorParser = new BRITEZAIndicator();
        }

        /// <summary>
        /// Looks up the indicator by PackId and serializes its trend-period parameters and line
        /// styles to JSON for the native parser; if no model is found the previous strings are
        /// kept.
        /// </summary>
        private void LoadIndicatorResource()
        {
            var ret = IndicatorConfig.GetIndicatorModelById(PackId);
            if (ret != null)
            {
                _sourceCode = ret.SourceCode;
                var paramList = IndicatorParameterManager.Instance.GetIndicatorParamModels(ret.IndicatorId, Periods.trend);
                _paramStr = JsonHelper.SerializeObjectByModel(paramList);

                var lineList = IndicatorParameterManager.Instance.GetIndicatorLineInfoModels(ret.IndicatorId, Periods.trend);
                _lineStyleStr = JsonHelper.SerializeObjectByModel(lineList);
            }
        }

        /// <summary>
        /// Single entry point for pre-parsing, which forwards to the script-language path.
        /// </summary>
        private void ProcessingSourceCode()
        {
            ProcessingSourceCodeMylanguage();
        }

        /// <summary>
        /// Sends the security and the indicator's source, parameters and line styles to the native
        /// parser. It then reads the JSON reply to learn how many extra periods and which quote
        /// fields the calculation needs; an error reply is kept as title text instead.
        /// </summary>
        private void ProcessingSourceCodeMylanguage()
        {
            // Without a usable security nothing is sent, and ExtraRequestCount, AdditionFieldList
            // and the title text keep their previous values.
            if (Security.IsNullOrBad(TrendDataHandler.security))
            {
                return;
            }

            string returnMsg;
            // Handles start as default so the finally block can tell which ones were allocated
            // when an exception stops the sequence part way.
            GCHandle code = default, market = default, exchange = default, timeZone = default;
            GCHandle sourceCode = default, param = default, lineStyle = default;
            try
            {
                // 交易所 市场 证券 时区
                code = StringHelperClass.GetStrGCHandleWithLenUInt(TrendDataHandler.security.Code.ToString(),
                    out var codeLen);
                market = StringHelperClass.GetStrGCHandleWithLenUInt(TrendDataHandler.security.Market.ToString(),
                    out var marketLen);
                // The exchange is always sent as an empty string.
                exchange = StringHelperClass.GetStrGCHandleWithLenUInt(string.Empty,
                    out var exchangeLen);
                // TimeZoneInfo.Local.ToString() yields the local zone's display name, and that
                // text is what the parser receives.
                string defaultTimeZone = TimeZoneInfo.Local.ToString();
                timeZone = StringHelperClass.GetStrGCHandleWithLenUInt(defaultTimeZone, out var timeZoneLen);
                // Security details go to the parser handle first, ahead of the pre-parse call
                // below that uses the same handle.
                MyScriptParserDllImport.SetSecurityInfoCpp(_parserHandle, Periods.trend.GetRealId(),
                    code.AddrOfPinnedObject(), market.AddrOfPinnedObject(), exchange.AddrOfPinnedObject(),
                    timeZone.AddrOfPinnedObject(),
                    codeLen, marketLen, exchangeLen, timeZoneLen);


                sourceCode = StringHelperClass.GetStrGCHandleWithLenUInt(_sourceCode, out var sourceCodeLen);
                param = StringHelperClass.GetStrGCHandleWithLenUInt(_paramStr, out var paramLen);
                lineStyle = StringHelperClass.GetStrGCHandleWithLenUInt(_lineStyleStr, out var lineStyleLen);
                //int* 返回解析之后字符串的长度
                uint ptrLen = 0;
                // The native call writes the reply's length into ptrLen and returns a pointer to
                // the reply text.
                var ptr = MyScriptParserDllImport.GetPreParserValueCpp(_parserHandle, sourceCode.AddrOfPinnedObject(),
                    param.AddrOfPinnedObject(), lineStyle.AddrOfPinnedObject(),
                    sourceCodeLen, paramLen, lineStyleLen, ref ptrLen);
                // A zero length means there is no reply to read.
                if (ptrLen == 0)
                {
                    // The finally block releases the pinned handles on this return as on every
                    // other way out.
                    return;
                }

                // The reply is copied into a managed string before DeletePtrVal releases the
                // native buffer, so ptr must not be used after this point.
                returnMsg = StringHelperClass.GetStrFromHandle(ptr, (int)ptrLen);
                MyScriptParserDllImport.DeletePtrVal(ptr);
            }
            catch (Exception e)
            {
                // Any failure is logged and ends the method before any field has been changed.
                LogHelper.Quote.LogError($"PreParser Indicator error. {e}");
                return;
            }
            finally
            {
                // Each IsAllocated check skips a handle that was never reached because an
                // exception came earlier.
                if (code.IsAllocated) code.Free();
                if (market.IsAllocated) market.Free();
                if (exchange.IsAllocated) exchange.Free();
                if (timeZone.IsAllocated) timeZone.Free();
                if (sourceCode.IsAllocated) sourceCode.Free();
                if (param.IsAllocated) param.Free();
                if (lineStyle.IsAllocated) lineStyle.Free();
            }

            // An empty reply leaves all earlier settings untouched.
            if (string.IsNullOrEmpty(returnMsg))
            {
                return;
            }

            // The reply is expected to hold ErrCode, plus ExtraMsg and ErrLine on error, or
            // MaxPeriodCount and ExtraKLineFieldList on success.
            var jsonNode = JsonObject.Parse(returnMsg);
            var retCode = jsonNode!["ErrCode"]!.ToString();
            // Any code other than "0" is an error: the message is built from the code, extra text
            // and error line and stored for the title, while the field list keeps its earlier
            // contents.
            if (retCode != "0")
            {
                var errorMessage =
                    Sdk.ScriptParser.IndicatorErrorCodeParser.Instance.GetCompleteErrorMsg(retCode,
                        jsonNode["ExtraMsg"]!.ToString());
                ScriptParserErrMsg.AddErrLineToErrMsg(ref errorMessage, jsonNode["ErrLine"]!.ToString());
                int index = 0;
                ScriptParserErrMsg.SplitErrMsgAndLine(ref errorMessage, ref index, true);
                //显示提示到页面
                _emptyTitleText = errorMessage;
                return;
            }

            // Success clears any earlier error text.
            _emptyTitleText = string.Empty;
            // Number of extra periods the script needs, read from the reply.
            ExtraRequestCount = jsonNode["MaxPeriodCount"]!.ToString().ValueAsInt32();
            var paramStrList = jsonNode["ExtraKLineFieldList"]!.AsArray();

            // The field list is rebuilt from scratch, and a field listed twice in the reply is
            // added once.
            AdditionFieldList.Clear();
            foreach (var paramStr in paramStrList)
            {
                // Each entry is a numeric field id that is converted to a quote field.
                var field = DataModelConstants.GetQuoteField((uint)paramStr!.ToString().ValueAsInt32(), 1);
                if (!AdditionFieldList.Contains(field))
                {
                    AdditionFieldList.Add(field);
                }
            }
        }


        /// <summary>
        /// Runs the indicator and rebuilds the series and title caches. A full recalculation starts
        /// from empty line and title dictionaries and reloads and pre-parses the indicator first;
        /// otherwise it starts from copies of the current ones, so lines not produced this time
        /// keep their data. A push recomputes only the "0" day and keeps every other day's series,
        /// while a non-push recomputes all days. The new dictionaries and series list replace the
        /// fields only at the end.
        /// </summary>
        public override void CalcPlotData(Security calSecurity, bool isPush, bool isCalAllData, bool isFromChartLinkage, bool isReplay)
        {
            if (Security.IsNullOrBad(calSecurity))
            {
                return;
            }

            // With no trend data there is nothing to compute, and the existing caches stay as they
            // are.
            var dateToTrendRealTimeDataDic = TrendDataHandler.GetMultipleTrendDataCache();
            if (dateToTrendRealTimeDataDic == null || dateToTrendRealTimeDataDic.Count == 0)
            {
                return;
            }

            // Copies, not the live dictionaries, are filled, so the fields can be swapped in whole
            // at the end.
            var tLineListInfoDic = isCalAllData
                ? new Dictionary<string, LineInfo>()
                : new Dictionary<string, LineInfo>(_lineListInfoDic);

            var tLineWithBaseInfoDic = isCalAllData
                ? new Dictionary<string, Dictionary<DateTime, IndicatorTitleData>>()
                : new Dictionary<string, Dictionary<DateTime, IndicatorTitleData>>(_lineWithBaseInfoDic);

            // The order matters: ProcessingSourceCode sends the strings that LoadIndicatorResource
            // has just set.
            if (isCalAllData)
            {
                LoadIndicatorResource();
                ProcessingSourceCode();
            }

            if (isPush)
            {
                //拷贝影子变量
                var tAllSeriesFirstTempList = _allSeriesList;
                //初始化长度为当前影子变量长度
                var tAllSeriesTempList =
                    new List<SeriesListPoint>(tAllSeriesFirstTempList.Count);
                // 不能添加最后一个条历史数据 必须筛除掉
                foreach (var singleSeries in tAllSeriesFirstTempList)
                {
                    // Keeps every earlier series except those from the previous "0" day
                    // calculation, which are about to be recomputed; e.g. 30 cached series of
                    // which 4 came from day "0" leave 26.
                    if (!_latestTrendSeriesList.Contains(singleSeries))
                    {
                        tAllSeriesTempList.Add(singleSeries);
                    }
                }
                // UpdateCalculateResult refills this list with the new day "0" series, so it must
                // be empty before that call.
                _latestTrendSeriesList.Clear();//必须清空 否则 被拷贝了

                // Only the "0" entry is recalculated on a push; if it is missing, only the older
                // series remain.
                if (dateToTrendRealTimeDataDic.TryGetValue("0", out var latestTrendData))
                {
                    // Calculate loads this day's data into the indicator instance, and
                    // UpdateCalculateResult then reads results from that same instance, so the two
                    // calls must stay in this order.
                    _trendIndicatorParser.Calculate(Periods.one_min, GetCalNeededData(calSecurity, latestTrendData), false, isReplay);
                    // For the live day endIndex is Count, the same as the history loop below.
                    UpdateCalculateResult("0", calSecurity, 0, latestTrendData.data.Count, isPush,
                        tAllSeriesTempList, tLineListInfoDic, tLineWithBaseInfoDic);
                }

                //全量替换
                _allSeriesList = tAllSeriesTempList;
            }
            else
            {
                var tAllSeriesList = new List<SeriesListPoint>();
                // Full rebuild: every day's series goes into a new list, and the "0" day series
                // are collected again into _latestTrendSeriesList.
                _latestTrendSeriesList.Clear();//先清空

                foreach (var trendDataPair in dateToTrendRealTimeDataDic)
                {
                    var trendCachedData = trendDataPair.Value;
                    // Null day entries are skipped.
                    if (trendCachedData != null)
                    {
                        // Calculate and UpdateCalculateResult run once per day in dictionary
                        // order, and all days append to the same list.
                        _trendIndicatorParser.Calculate(Periods.one_min, GetCalNeededData(calSecurity, trendCachedData), false, isReplay);
                        UpdateCalculateResult(trendDataPair.Key, calSecurity, 0, trendCachedData.data.Count, isPush,
                            tAllSeriesList, tLineListInfoDic, tLineWithBaseInfoDic);
                    }
                }

                //全量替换
                _allSeriesList = tAllSeriesList;
            }

            // Both dictionaries are swapped in only after every day has been processed.
            _lineWithBaseInfoDic = tLineWithBaseInfoDic;
            _lineListInfoDic = tLineListInfoDic;
        }

        /// <summary>
        /// Pulls the plot series and per-date title values for indices beginIndex to endIndex out
        /// of the indicator instance. It appends the visible series to targetList and merges the
        /// title values into lineWithBaseInfoDic. It then refreshes the value format and recomputes
        /// the Y-axis range.
        /// </summary>
        private void UpdateCalculateResult(string dateKey, Security sec, int beginIndex, int endIndex, bool isPush,
            List<SeriesListPoint> targetList,
            Dictionary<string, LineInfo> lineListInfoDic,
            Dictionary<string, Dictionary<DateTime, IndicatorTitleData>> lineWithBaseInfoDic
        )
        {
            var plotColorStyleList = new Dictionary<string, List<SeriesListPoint>>();
            var plotTitleInfo = new Dictionary<string, Dictionary<DateTime, IndicatorTitleData>>();
            // PlotParameterDataInit fills the two new dictionaries, keyed by line name.
            _trendIndicatorParser.PlotParameterDataInit(beginIndex, endIndex, plotColorStyleList,
                plotTitleInfo, lineListInfoDic, Periods.one_min);

            //遍历所有线型线的绘制坐标点
            //线型对应的线列表，以及绘制数据
            foreach (var pair in plotColorStyleList)
            {
                var lineName = pair.Key;
                var seriesListPoints = pair.Value;
                // Entries without a line name or without points are skipped.
                if (string.IsNullOrEmpty(lineName))
                {
                    continue;
                }
                if (seriesListPoints == null || seriesListPoints.Count == 0)
                {
                    continue;
                }
                foreach (var item in seriesListPoints)
                {
                    // Hidden series, null entries and series of type None are dropped; the pattern
                    // check is false for null, so a null entry never reaches the Type test.
                    if (item is not { IsShow: true } || item.Type == LineType.None)
                    {
                        continue;
                    }
                    // Series of the "0" day are recorded as well, so the next push can take them
                    // out of the cached list and their visuals can be handled on their own.
                    if (dateKey == "0")
                    {
                        //为轮询数据构建影子变量 新历史数据组
                        _latestTrendSeriesList.Add(item);
                    }
                    //再将其他数据归类到影子变量中
                    targetList.Add(item);
                }
            }

            //更新标题头的缓存数据
            foreach (var pair in plotTitleInfo)
            {
                var lineName = pair.Key;
                // Existing dates are kept and new dates overwrite them, e.g. a stored line with
                // 09:30 and 09:31 merged with 09:31 and 09:32 ends up with three dates, and 09:31
                // takes the new value.
                if (lineWithBaseInfoDic.ContainsKey(lineName))
                {
                    //添加覆盖
                    var mergedDic = new Dictionary<DateTime, IndicatorTitleData>(lineWithBaseInfoDic[lineName]);
                    foreach (var plotPair in pair.Value)
                    {
                        mergedDic[plotPair.Key] = plotPair.Value;
                    }
                    lineWithBaseInfoDic[lineName] = mergedDic;
                }
                else
                {
                    //直接赋值
                    lineWithBaseInfoDic[lineName] = pair.Value;
                }
            }

            // A Digit of 0 or more gives that many decimals, e.g. 3 gives F3; -1 takes the
            // decimals of the security's variety; other negative values keep the current format.
            var indicatorModel = IndicatorConfig.GetIndicatorModelById(PackId);
            if (indicatorModel != null)
            {
                if (indicatorModel.Digit >= 0)
                {
                    _priceDecimal = $"F{indicatorModel.Digit}";
                }
                else if (indicatorModel.Digit == -1)
                {
                    var dec = IndicatorsBaseDataHandler.GetVarietyFormat(TrendDataHandler.security,
                        IndicatorConfig.IsSystemIndicator(indicatorModel.IndicatorType));
                    _priceDecimal = $"F{dec}";
                }
            }

            // Seeds the range with opposite extremes so the first real value replaces both;
            // SetYAxisValue works on the whole targetList built so far, not just this day's
            // series.
            var tempYMax = double.MinValue;
            var tempYMin = double.MaxValue;
            SetYAxisValue(sec, isPush, ref tempYMax, ref tempYMin, targetList, _priceDecimal, lineListInfoDic);
        }

        /// <summary>
        /// Builds the per-minute input for the indicator: for each item that has a latest price, a
        /// map from field id to value for every field in AdditionFieldList. A field missing from
        /// the item falls back to the latest price, and transaction volume is divided by shares per
        /// unit, e.g. 12,000 with 100 per unit becomes 120. Items without a latest price are
        /// skipped, and a later item with the same date replaces an earlier one.
        /// </summary>
        private SortedDictionary<DateTime, Dictionary<uint, double>> GetCalNeededData(Security sec, TrendReplyData trendCachedData)
        {
            var calNeededData = new SortedDictionary<DateTime, Dictionary<uint, double>>();
            // Null input gives an empty dictionary rather than an error.
            if (trendCachedData == null || trendCachedData.data == null)
            {
                return calNeededData;
            }

            foreach (var dataItem in trendCachedData.data)
            {
                if (dataItem.field_values.ContainsKey(QuoteFields.latest))
                {
                    var valueForFields = new Dictionary<uint, double>();
                    foreach (var field in AdditionFieldList)
                    {
                        if (dataItem.field_values.ContainsKey(field))
                        {
                            var val = dataItem.field_values[field].ValueAsDouble();
                            if (field == QuoteFields.transaction_volume)
                            {
                                val = val / sec.Market.Info.ShareCountPerUnit;
                            }
                            valueForFields[field.FieldID] = val;
                        }
                        else
                        {
                            var val = dataItem.field_values[QuoteFields.latest].ValueAsDouble();
                            valueForFields[field.FieldID] = val;
                        }
                    }
                    // With an empty AdditionFieldList no item is added, so the indicator receives
                    // no data at all.
                    if (valueForFields.Count > 0)
                    {
                        calNeededData[dataItem.date_time] = valueForFields;
                    }
                }
            }
            return calNeededData;
        }

        /// <summary>
        /// Clears the indicator's data, the cached series and the "0" day visual mapping; the line
        /// style and title dictionaries, the level map and visualList are left as they are.
        /// </summary>
        public override void ClearData()
        {
            _trendIndicatorParser.ClearData();
            _allSeriesList = new List<SeriesListPoint>();
            _latestTrendSeriesList.Clear();
            _latestSeriesToDrawingVisualCache.Clear();
        }

        /// <summary>
        /// Returns the chart point for date on the first line, in _lineListInfoDic order, that has
        /// title data. A date with no entry uses a default IndicatorTitleData, so its Value1 is 0,
        /// and with no title data at all the point is also at 0.
        /// </summary>
        public override Point GetMoveNextPoint(DateTime date)
        {
            if (_lineWithBaseInfoDic.Count > 0)
            {
                foreach (var lineInfo in _lineListInfoDic)
                {
                    //只显示第一条指标线的数据
                    var lineName = lineInfo.Key;
                    if (_lineWithBaseInfoDic.TryGetValue(lineName, out var timeToIndicatorData) &&
                        timeToIndicatorData.Count > 0)
                    {

                        var value = !timeToIndicatorData.ContainsKey(date) ? new IndicatorTitleData() : timeToIndicatorData[date];
                        var val = value.Value1;
                        return GetPoint(date, val);
                    }
                }
            }

            return GetPoint(date, 0);
        }

        /// <summary>
        /// Builds the title-bar entries for one moment: the indicator name with its parameters,
        /// then one value entry per line, coloured by that line's style.
        /// </summary>
        public override List<MainTitleChartEventArgs> GetTitleInfoDataSet(DateTime dateTime, bool isReplay)
        {
            var lastTime = TrendDataHandler.GetTradeLastTime();
            // An unset date, or one later than the last trade time, is clamped to the last trade
            // time.
            if (DateTime.MinValue == dateTime || dateTime > lastTime)
            {
                dateTime = lastTime;
            }

            _titleArgsList.Clear();
            // Once either cache has entries the flag is set; nothing in this method sets it back
            // to false.
            if (_lineWithBaseInfoDic.Count > 0 || _lineListInfoDic.Count > 0)
            {
                _isIndicatorHasData = true;
            }

            // Without data the title is just the name, plus the stored pre-parse error text when
            // there is one.
            if (!_isIndicatorHasData)
            {
                //初始化默认带参数的 标题栏
                _titleArgsList.Add(new MainTitleChartEventArgs(PackName, BrushKeys.SecurityName));
                if (!string.IsNullOrEmpty(_emptyTitleText))
                {
                    var emptyArgsChart = new MainTitleChartEventArgs(_emptyTitleText, BrushKeys.SecurityName);
                    _titleArgsList.Add(emptyArgsChart);
                }

                return _titleArgsList;
            }

            try
            {
                var stringBuilder = new StringBuilder();
                stringBuilder.Append(PackName);
                //指标的参数列表
                var paramList = IndicatorParameterManager.Instance.GetParamValList(PackId, Periods.trend);
                //构建参数
                if (paramList.Count > 0)
                {
                    // With parameter values 5 and 10 and pack name MA the text becomes MA(5,10);
                    // with no parameters only the name is shown.
                    stringBuilder.Append("(");
                    for (var index = 0; index < paramList.Count; index++)
                    {
                        if (index == paramList.Count - 1)
                        {
                            stringBuilder.Append(paramList[index]);
                        }
                        else
                        {
                            stringBuilder.Append(paramList[index] + ",");
                        }
                    }
                    stringBuilder.Append(")");
                }
                //历史数据的线型集合
                var titleArgsPack = new MainTitleChartEventArgs(stringBuilder.ToString(), BrushKeys.SecurityName);
                _titleArgsList.Add(titleArgsPack);
                //标题栏显示
                var index1 = 0;
                //只有历史数据 才遍历该集合
                if (_lineWithBaseInfoDic.Count > 0)
                {
                    foreach (var item in _lineWithBaseInfoDic)
                    {
                        // index1 counts lines from 1 and is used only to pick a fallback palette
                        // colour.
                        index1++;
                        var date = dateTime;
                        // preDate is the previous date on the X axis, used to decide whether the
                        // value rose.
                        var preDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, -1);

                        //根据现有样式字典判定对应的当前标题是否显示 和 颜色是否红色或绿色
                        var lineName = item.Key;
                        // A line appears only if it has a style entry and a value at exactly this
                        // date; otherwise it is left out of the title.
                        if (_lineListInfoDic.TryGetValue(lineName, out var lineInfo) && _lineWithBaseInfoDic.TryGetValue(lineName, out var dataItem) &&
                            dataItem.TryGetValue(date, out var timeToIndicatorData))
                        {
                            //通过当前周期显示的时间返回对应的数据
                            var timeCurr = timeToIndicatorData.Value1;
                            //通过2个界面显示的时间查找数据列表

                            var value = dataItem.TryGetValue(preDate, out var data1) ? data1.Value1 : double.MinValue;
                            // isUp compares with the previous date's value; with no previous value
                            // the comparison is against double.MinValue, so any non-NaN value
                            // counts as up, and NaN always gives false.
                            bool? isUp = (timeCurr > value) ? true : false;
                            // A NaN value shows the line name followed by -- in C1, regardless of
                            // the line's IsShow setting.
                            if (double.IsNaN(timeCurr))
                            {
                                if (!_isIndicatorHasData)
                                {
                                    return _titleArgsList;
                                }

                                // Names that start with the reserved placeholder show no name, so
                                // only the value part appears.
                                if (lineName.StartsWith(_emptyTitleReservedName))
                                {
                                    lineName = string.Empty;
                                }
                                else
                                {
                                    lineName += ":";
                                }

                                var titleArgsLine = new MainTitleChartEventArgs(lineName + "--",
                                    BrushKeys.C1, isUp);
                                _titleArgsList.Add(titleArgsLine);
                            }
                            else
                            {
                                // For a real value, lines marked hidden are skipped.
                                if (!lineInfo.IsShow)
                                {
                                    continue;
                                }
                                var color = lineInfo.Color;
                                string info = lineInfo.LineName + ":";
                                if (info.StartsWith(_emptyTitleReservedName))
                                {
                                    info = string.Empty;
                                }
                                // A line's own format takes precedence over _priceDecimal.
                                var demical = lineInfo.Demical;
                                if (string.IsNullOrEmpty(demical))
                                {
                                    demical = _priceDecimal;
                                }
                                // COLORSTICK colours by sign: above zero is rise, and zero or
                                // below is fall.
                                if (lineInfo.ColorSechm == "COLORSTICK")
                                {
                                    var brushKey1 = timeCurr > 0 ? BrushKeys.DataRise : BrushKeys.DataFall;
                                    var titleArgsLine = new MainTitleChartEventArgs(info + (
                                        double.IsNaN(timeCurr) ? "0.00" : timeCurr.ToString(demical)), brushKey1, isUp);
                                    _titleArgsList.Add(titleArgsLine);
                                }
                                else if (lineInfo.ColorSechm == "VOLSTICK")
                                {
                                    //判断红色绿色
                                    if (!double.IsNaN(timeToIndicatorData.Value2))
                                    {
                                        // VOLSTICK uses Value2 when it is present: 1 means rise
                                        // and any other value means fall.
                                        var brushKey1 = timeToIndicatorData.Value2 == 1
                                            ? BrushKeys.DataRise
                                            : BrushKeys.DataFall;
                                        var titleArgsLine =
                                            new MainTitleChartEventArgs(
                                                info + (double.IsNaN(timeCurr) ? "0.00" : timeCurr.ToString(demical)),
                                                brushKey1, isUp);
                                        _titleArgsList.Add(titleArgsLine);
                                    }
                                    else
                                    {
                                        // Without Value2, a value of zero or more is rise and a
                                        // negative one is fall.
                                        var brushKey1 = double.IsNaN(timeCurr) ||
                                                        timeCurr >= 0
                                            ? BrushKeys.DataRise
                                            : BrushKeys.DataFall;
                                        var titleArgsLine =
                                            new MainTitleChartEventArgs(
                                                info + (double.IsNaN(timeCurr) ? "0.00" : timeCurr.ToString(demical)),
                                                brushKey1, isUp);
                                        _titleArgsList.Add(titleArgsLine);
                                    }
                                }
                                //通过指示代码来转为颜色
                                else if (color.StartsWith("#"))
                                {
                                    // A colour starting with # is converted into a brush key.
                                    var brushKey = GetTempBrushKeyFromColorStr(color);
                                    var titleArgsLine =
                                        new MainTitleChartEventArgs(
                                            info + (double.IsNaN(timeCurr) ? "0.00" : timeCurr.ToString(demical)),
                                            brushKey, isUp);
                                    _titleArgsList.Add(titleArgsLine);
                                }
                                //通过资源名来显示颜色
                                else if (color.StartsWith("Brush.") || color.StartsWith("TempBrushKey."))
                                {
                                    // Resource-style names are passed through unchanged as the
                                    // brush key.
                                    var titleArgsLine =
                                        new MainTitleChartEventArgs(
                                            info + (double.IsNaN(timeCurr) ? "0.00" : timeCurr.ToString(demical)),
                                            color, isUp);
                                    _titleArgsList.Add(titleArgsLine);
                                }
                                else
                                {
                                    //取通用24色
                                    var brushKey = IndexedPalette.IndexToBrushKey(lineInfo.Color);
                                    //如果颜色没配
                                    if (string.IsNullOrEmpty(color))
                                    {
                                        // An empty colour falls back to palette index index1 mod
                                        // 19, e.g. the 21st line uses index 2.
                                        brushKey = IndexedPalette.IndexToBrushKey((index1 % 19).ToString());
                                    }
                                    var titleArgsLine2 =
                                        new MainTitleChartEventArgs(
                                            info + (double.IsNaN(timeCurr) ? "0.00" : timeCurr.ToString(demical)),
                                            brushKey, isUp);
                                    _titleArgsList.Add(titleArgsLine2);
                                }
                            }
                        }
                    }
                }

                return _titleArgsList;
            }
            catch (Exception)
            {
                // ignored
            }

            // Any exception returns whatever entries were built up to that point.
            return _titleArgsList;
        }

        /// <summary>
        /// Adds every visual in visualList to the chart: as a main visual at its mapped level when
        /// it has one, otherwise as a trend line on Level6. Removal uses the same rule, so the
        /// level map must still hold the same entries when the visual is removed.
        /// </summary>
        public override void InitVisual(IChartContainer chart)
        {
            foreach (var visual in visualList)
            {
                if (_trendVisualLevelsMap.TryGetValue(visual.GetHashCode(), out var visualLevel))
                {
                    chart.AdjustVisuals(visual, VisualType.MainVisual, visualLevel, CurdType.Add);
                }
                else
                {
                    chart.AdjustVisuals(visual, VisualType.TrendLine, VisualLevelType.Level6, CurdType.Add);
                }
            }
        }

        /// <summary>
        /// Adds only the "0" day visuals, using the same level rule as InitVisual.
        /// </summary>
        public void InitLatestTrendVisual(IChartContainer chart)
        {
            foreach (var visual in _latestSeriesToDrawingVisualCache)
            {
                if (_trendVisualLevelsMap.TryGetValue(visual.Value.GetHashCode(), out var visualLevel))
                {
                    chart.AdjustVisuals(visual.Value, VisualType.MainVisual, visualLevel, CurdType.Add);
                }
                else
                {
                    chart.AdjustVisuals(visual.Value, VisualType.TrendLine, VisualLevelType.Level6, CurdType.Add);
                }
            }
        }

        /// <summary>
        /// Removes all visuals from the chart, then clears the visual list, the "0" day mapping and
        /// the level map; the level map is cleared last because the loop needs it to remove each
        /// visual at the level it was added.
        /// </summary>
        public void RemoveVisual(IChartContainer bindChart)
        {
            foreach (var visual in visualList)
            {
                if (_trendVisualLevelsMap.TryGetValue(visual.GetHashCode(), out var visualLevel))
                {
                    bindChart.AdjustVisuals(visual, VisualType.MainVisual, visualLevel, CurdType.Remove);
                }
                else
                {
                    bindChart.AdjustVisuals(visual, VisualType.TrendLine, VisualLevelType.Level6, CurdType.Remove);
                }
            }
            visualList.Clear();
            _latestSeriesToDrawingVisualCache.Clear();
            _trendVisualLevelsMap.Clear();
        }

        /// <summary>
        /// Takes only the "0" day visuals off the chart and out of visualList and the level map,
        /// leaving the other days' visuals in place.
        /// </summary>
        public void RemoveLatestTrendVisual(IChartContainer chart)
        {
            foreach (var trendVisual in _latestSeriesToDrawingVisualCache)
            {
                if (trendVisual.Value != null)
                {
                    if (_trendVisualLevelsMap.TryGetValue(trendVisual.Value.GetHashCode(), out var visualLevel))
                    {
                        chart.AdjustVisuals(trendVisual.Value, VisualType.MainVisual, visualLevel, CurdType.Remove);
                    }
                    else
                    {
                        chart.AdjustVisuals(trendVisual.Value, VisualType.TrendLine, VisualLevelType.Level6, CurdType.Remove);
                    }
                    visualList.Remove(trendVisual.Value);
                    // The level entry is removed after the chart removal, which still needed it.
                    _trendVisualLevelsMap.Remove(trendVisual.Value.GetHashCode());
                }
            }
            //清空即可 下一次赋值会覆盖
            _latestSeriesToDrawingVisualCache.Clear();
        }

        /// <summary>
        /// Creates visuals for the current "0" day series, clips them to the chart area and records
        /// them in visualList, the "0" day mapping and the level map. Unlike InitVisualParameter,
        /// it keeps the level map's existing entries and sets no cache mode.
        /// </summary>
        public void InitLatestTrendVisualParameter()
        {
            var rectangleGeometry = GetClipRect();

            foreach (var sery in _latestTrendSeriesList)
            {
                var visualMain = GetVisual(sery);
                if (visualMain != null)
                {
                    visualList.Add(visualMain);
                    if (rectangleGeometry != null)
                    {
                        visualMain.AsDrawingVisual().Clip = rectangleGeometry;
                    }

                    _latestSeriesToDrawingVisualCache[sery] = visualMain;
                    _trendVisualLevelsMap[visualMain.GetHashCode()] = IndicatorsBaseDataHandler.GetVisualLevelType(sery.ZIndex);
                }
            }
        }

        /// <summary>
        /// Creates a visual for every cached series, clips it to the chart area and applies the
        /// cache mode; "0" day series are also mapped to their visuals so they can later be
        /// replaced on their own. The level map is cleared first, but visualList is appended to
        /// rather than cleared.
        /// </summary>
        public override void InitVisualParameter(bool isPush, bool isReplay)
        {
            var rectangleGeometry = GetClipRect();
            _trendVisualLevelsMap.Clear();
            foreach (var sery in _allSeriesList)
            {
                var visualMain = GetVisual(sery);
                if (visualMain != null)
                {
                    visualList.Add(visualMain);
                    (visualMain as DrawingVisual).SetCacheMode(TrendDataHandler.IsUseCacheMode);
                    if (rectangleGeometry != null)
                    {
                        visualMain.AsDrawingVisual().Clip = rectangleGeometry;
                    }

                    // Matching relies on _latestTrendSeriesList holding the same series that
                    // CalcPlotData put into _allSeriesList.
                    if (_latestTrendSeriesList.Contains(sery))
                    {
                        _latestSeriesToDrawingVisualCache[sery] = visualMain;
                    }
                    // Keyed by the visual's hash code, the same key that is looked up when adding
                    // and removing.
                    _trendVisualLevelsMap[visualMain.GetHashCode()] = IndicatorsBaseDataHandler.GetVisualLevelType(sery.ZIndex);
                }
            }
        }

        /// <summary>
        /// Picks the drawing routine from the series type: Curve draws a curve, StickLine draws
        /// sticks, and any other type returns null, so callers skip that series.
        /// </summary>
        private IPaintDrawingVisual? GetVisual(SeriesListPoint seriesListPoint)
        {
            IPaintDrawingVisual? visualMain = null;
            if (seriesListPoint.Type == LineType.Curve)
            {
                visualMain = DrawCurve(seriesListPoint, false, TrendDataHandler, false);
            }
            else if (seriesListPoint.Type == LineType.StickLine)
            {
                visualMain = DrawStickLine(seriesListPoint, false, TrendDataHandler);
            }

            return visualMain;
        }

        /// <summary>
        /// Takes a new native handle and passes it to the indicator instance as well, then reloads
        /// the resources and pre-parses against it, so ExtraRequestCount and AdditionFieldList
        /// match the new handle before the next calculation.
        /// </summary>
        public override void UpdateIndicatorHandle(nint indicatorHandle)
        {
            _parserHandle = indicatorHandle;
            _trendIndicatorParser.UpdateIndicatorHandle(indicatorHandle);
            LoadIndicatorResource();
            ProcessingSourceCode();
        }
    }
}
