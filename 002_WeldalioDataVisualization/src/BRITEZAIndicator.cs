/*
 * Feeds candle rows into an external script parser identified by _parserUniqueName, runs the
 * indicator script, and turns the shapes it reports into chart series. Calculate must run first:
 * it rebuilds the time lists and either reloads every row (CalculateScriptParserData) or sends
 * only the newest rows on a push (CalculateLatestData). Either way the per-field value columns end
 * up cached in _localCalculateFeildValDic. PlotParameterDataInit then reads the parser's shape
 * list and clamps the index range. It sends each shape, by its "Style", to a builder that fills
 * three name-keyed dictionaries: points, base-line info and line descriptions. Builders use the
 * same row index i for _timeList and for the value columns.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.Extension;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.ScriptParser;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Weldalio.Widgets;
using BrushKeys = Weldalio.UI.BrushKeys;
using Theme = Weldalio.UI.Theme;
using JsonHelper = Weldalio.Util.JsonHelper;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// All state here belongs to one parser instance. That covers the cached columns, the time
    /// lists, the shape-name counters and the sound bookkeeping, so one object should not serve two
    /// parser names.
    /// </summary>
    public class BRITEZAIndicator
    {
        /// <summary>
        /// Maps a parser row index to its candle time. Rebuilt from candleData's sorted keys on
        /// every Calculate, and indexed by every builder with the same i used for the value
        /// columns.
        /// </summary>
        private List<DateTime> _timeList;
        private readonly MediaPlayer _mediaPlayer = new MediaPlayer(); // 指标关联的媒体播放器
        /// <summary>
        /// The end index at which a sound last played. Together with _isTheSamePeriod, it stops
        /// HandleSoundFunction from replaying the sound on repeated redraws of the same last bar.
        /// ClearData resets it to 0.
        /// </summary>
        private int _lastEndIndex;
        private Period _lastPeriod;
        /// <summary>
        /// Set in Calculate before _lastPeriod is replaced. It is true only when the previous
        /// period is valid and equal to the new one.
        /// </summary>
        private bool _isTheSamePeriod;
        /// <summary>
        /// The last numeric suffix GetShapeName handed out for each base name. It is cleared at the
        /// start of every PlotParameterDataInit, so numbering restarts with each build.
        /// </summary>
        private readonly Dictionary<string, int> _shapeNameLastIndexDic = new Dictionary<string, int>();
        private static readonly int INVISIBLE = -10000; // 不显示数值大小为-10000
        /// <summary>
        /// GetNearestCondition returns the current index unchanged for this id.
        /// GetLocalTempSeriesData returns an all-zero column for it. The TextShape branch skips its
        /// number lookup when NumberFieldId equals it.
        /// </summary>
        private static readonly int INVALID_FIELD_ID = -1; // 当传入字段不存在时
        /// <summary>
        /// Passed to every parser call, so it selects the parser data source this instance reads
        /// and writes.
        /// </summary>
        public readonly string _parserUniqueName;

        /// <summary>
        /// Maps a shape style string to a chart LineType; several styles share Curve. Lookups use
        /// TryGetValue, so an unlisted style yields the enum's default value, and the builders only
        /// assign type when it differs from LineType.Unknown.
        /// </summary>
        private static readonly Dictionary<string, LineType> LineTypeDic = new Dictionary<string, LineType>
        {
            {"SOLIDLINE", LineType.Curve},
            {"Line", LineType.StickLine},
            {"Rect", LineType.KLine},
            {"CYCLE", LineType.DrawText},
            {"TextShape", LineType.DrawText},
            {"DOTLINE", LineType.Curve},
            {"DOT", LineType.Curve},
            {"DASHLINE", LineType.Curve},
            {"DASH", LineType.Curve},
            {"DASHDOTDOT", LineType.Curve},
            {"DASHDOT",LineType.Curve},
            {"Polygon", LineType.Polygon},
            {"American", LineType.AmericanKline},
            {"StraightLine", LineType.Straight_Line},
            {"Polyline", LineType.Curve},
            {"CurveLine", LineType.Curve},
            {"VertLine", LineType.VertLine},
            {"PartLine", LineType.Curve},
            {"ColorPolyline", LineType.Curve},
            {"RectShape", LineType.RectBackground},
            {"DoubleRect", LineType.StickLine},
            {"SlopeStraightLine", LineType.SlopeStraightLine_Type1},
            {"SlopeStraightLine2", LineType.SlopeStraightLine_Type2},
            {"AngleLineCurve", LineType.Curve},
            {"AngleLineStraightLine", LineType.AngleLineStraightLine},
            {"HorizontalCurve", LineType.Curve},
            {"HorizontalStraightLine", LineType.HorizontalStraightLine},
            {"TrendLineCurve", LineType.Curve},
            {"TrendLineStraightLine", LineType.TrendStraightLine},
            {"GoldenLineCurve", LineType.Curve},
            {"GoldenStraightLine", LineType.GoldenStraightLine},
            {"WaveRulerCurve", LineType.Curve},
            {"WaveRulerStraightLine", LineType.WaveRulerStraightLine},
            {"YAxisRange", LineType.YAxisRange},
            {"ImageShape", LineType.ImageBkgShape},
        };

        /// <summary>
        /// Maps a style to a colour scheme. Only "Rect" maps to Palette; every other listed style
        /// is Custom. GetKLineSeriesPoint applies the scheme only when it is not Custom, so "Rect"
        /// candles get Palette while "American" candles keep their default scheme.
        /// </summary>
        private static readonly Dictionary<string, Color_Schemes> BarSchemes = new Dictionary<string, Color_Schemes>
        {
            {"SOLIDLINE", Color_Schemes.Custom},
            {"Line", Color_Schemes.Custom},
            {"Rect", Color_Schemes.Palette},
            {"DOTLINE", Color_Schemes.Custom},
            {"DOT", Color_Schemes.Custom},
            {"DASHLINE", Color_Schemes.Custom},
            {"DASH", Color_Schemes.Custom},
            {"DASHDOTDOT", Color_Schemes.Custom},
            {"DASHDOT",Color_Schemes.Custom},
            {"American", Color_Schemes.Custom},
            {"StraightLine", Color_Schemes.Custom},
            {"CurveLine", Color_Schemes.Custom},
            {"Polyline", Color_Schemes.Custom},
            {"VertLine", Color_Schemes.Custom},
            {"PartLine", Color_Schemes.Custom},
            {"ColorPolyline", Color_Schemes.Custom},
            {"RectShape", Color_Schemes.Custom},
            {"DoubleRect", Color_Schemes.Custom},
            {"SlopeStraightLine", Color_Schemes.Custom},
            {"SlopeStraightLine2", Color_Schemes.Custom},
            {"AngleLineCurve",Color_Schemes.Custom},
            {"AngleLineStraightLine",Color_Schemes.Custom},
            {"HorizontalCurve",Color_Schemes.Custom},
            {"HorizontalStraightLine",Color_Schemes.Custom},
            {"TrendLineCurve",Color_Schemes.Custom},
            {"TrendLineStraightLine",Color_Schemes.Custom},
            {"GoldenLineCurve",Color_Schemes.Custom},
            {"GoldenStraightLine",Color_Schemes.Custom},
            {"WaveRulerCurve",Color_Schemes.Custom},
            {"WaveRulerStraightLine",Color_Schemes.Custom},
        };
        /// <summary>
        /// The JSON key of a shape's second value field, read by the Line, Polygon, StraightLine,
        /// angle, trend, golden and wave-ruler branches.
        /// </summary>
        private static readonly string FIELD2ID_STR = "Field2Id";
        /// <summary>
        /// Returned by GetDashStyle for "POINTDOT". Its dash lengths are 2 on and 4 off, with
        /// offset 5, in units of pen thickness.
        /// </summary>
        private static readonly DashStyle PointDotDashStyle = new DashStyle(new[] { 2.0d, 4.0d }, 5);

        /// <summary>
        /// Maps a field id to its full value column, one entry per parser row. GetScriptParserData
        /// replaces it on a full calculation, UpdateLocalSeriesData refreshes it in place on a
        /// push, and GetLocalTempSeriesData adds columns lazily. It stays null until the first full
        /// calculation.
        /// </summary>
        private ConcurrentDictionary<int, List<double>> _localCalculateFeildValDic;
        /// <summary>
        /// A read-only snapshot of the candle times, handed to the builders as dateTimeList.
        /// </summary>
        private ReadOnlyCollection<DateTime> _localDateTimeList;

        /// <summary>
        /// Only stores the parser name; no parser call happens until Calculate.
        /// </summary>
        public BRITEZAIndicator(string parserUniqueName)
        {
            _parserUniqueName = parserUniqueName;
        }

        #region Invoke FormulaParserDll
        /// <summary>
        /// 使用公式计算参数
        /// </summary>
        private void CalculateScriptParserData(SortedDictionary<DateTime, Dictionary<uint, double>> candleData)
        {
            // Clears the parser's rows first because AddRowCpp appends, so rows from an earlier
            // data set would otherwise remain.
            MyScriptParserDllImport.ClearDataSourceCpp(_parserUniqueName);
            MyScriptParserDllImport.AddRowCpp(_parserUniqueName, GetTransformedJsonStr(candleData));
            ExecCalcScript(0);
            // Replaces the whole cache with fresh columns for every variable field the parser
            // reports.
            _localCalculateFeildValDic = GetScriptParserData();
        }

        /// <summary>
        /// Incremental update for pushed candles. It restarts at the parser's last row, so the last
        /// known candle is sent again along with any newer ones. Example: parser has 100 rows and
        /// candleData has 101 entries, so firstShowIndex is 99 and Skip(99) yields entries 99 and
        /// 100. Entry 99 is found by time and overwritten field by field; entry 100 is new and
        /// appended. The script then reruns from 99, and rows 99 and 100 are refreshed in every
        /// cached column. This relies on candleData's order matching the parser's rows.
        /// </summary>
        private void CalculateLatestData(SortedDictionary<DateTime, Dictionary<uint, double>> candleData)
        {
            // A push that arrives before any full calculation is ignored.
            if (_localCalculateFeildValDic == null)
            {
                return;
            }
            // With zero parser rows this is -1, and LINQ Skip with a negative count yields every
            // entry.
            var firstShowIndex = MyScriptParserDllImport.GetRowsCountCpp(_parserUniqueName) - 1;
            var latestData = candleData.Skip(firstShowIndex);
            var latestTransformedArray = new JArray();
            var hasNewField = false;
            foreach (var item in latestData)
            {
                var formatTime = ToParserFormatTime(item.Key);
                // A row with this time already exists, so its values are overwritten in place
                // instead of being appended.
                if (MyScriptParserDllImport.GetRowIndex(_parserUniqueName, formatTime) != -1)
                {
                    foreach (var valPair in item.Value)
                    {
                        // Set even for an overwrite, so an updated last candle still triggers
                        // recalculation.
                        hasNewField = true;
                        MyScriptParserDllImport.SetDataSourceCpp(_parserUniqueName, formatTime, (int)valPair.Key, valPair.Value);
                    }
                    continue;
                }
                // Same row shape as GetTransformedJsonStr: key "1" carries the formatted time and
                // every other key is a field id.
                var latestTransformedItem = new JObject {{"1", formatTime}};
                foreach (var valPair in item.Value)
                {
                    // Key 1 is skipped because "1" already holds the time, and JObject.Add throws
                    // on a duplicate property.
                    if (valPair.Key == 1)
                    {
                        continue;
                    }
                    latestTransformedItem.Add(valPair.Key.ToString(), valPair.Value);
                }
                hasNewField = true;
                latestTransformedArray.Add(latestTransformedItem);
            }
            // New rows are batched into a single AddRowCpp call.
            if (latestTransformedArray.HasValues)
            {
                var tempStr = latestTransformedArray.ToString();
                MyScriptParserDllImport.AddRowCpp(_parserUniqueName, tempStr);
            }
            // Nothing was sent, so the script is not rerun and the cache is left as is.
            if (!hasNewField)
            {
                return;
            }
            // Reruns the script only from the first resent row; earlier rows keep their results.
            ExecCalcScript(firstShowIndex);
            var rowCount = MyScriptParserDllImport.GetRowsCountCpp(_parserUniqueName);

            // Columns added lazily by GetLocalTempSeriesData live in the same dictionary, so they
            // are refreshed here too.
            foreach (var pair in _localCalculateFeildValDic)
            {
                UpdateLocalSeriesData(pair.Key, firstShowIndex, rowCount);
            }
        }

        /// <summary>
        /// Runs the script from row index. An empty result, the literal "null", or an empty JSON
        /// object counts as success, as does ErrCode "0". Any other code is turned into a type and
        /// message by IndicatorErrorCodeParser and thrown, which propagates out through Calculate.
        /// </summary>
        private void ExecCalcScript(int index)
        {
            var resultStrPtr = MyScriptParserDllImport.ExecCalc(_parserUniqueName, index, false);
            var resultString = Marshal.PtrToStringUni(resultStrPtr);
            // The native buffer is freed right after it is copied into a managed string, before
            // any early return.
            MyScriptParserDllImport.DeletePtrVal(resultStrPtr);
            if (string.IsNullOrEmpty(resultString) || "null" == resultString)
            {
                return;
            }
            var jObj = NewtonJsonHelper.GetJObjectByString(resultString);
            if (!jObj.HasValues)
            {
                return;
            }
            var errCode = jObj["ErrCode"].ToString();
            if (errCode != "0")
            {
                var errMsg = IndicatorErrorCodeParser.GetErrorMsg(errCode);
                var errType = IndicatorErrorCodeParser.GetErrorType(errCode);
                // Concatenates the error type, ExtraMsg and the message with no separators.
                throw new Exception($"{errType}{jObj["ExtraMsg"]}{errMsg}");
            }
        }

        /// <summary>
        /// 颜色字符串转换为Color
        /// </summary>
        private static Color GetPlotColor(string colorStr)
        {
            // A string starting with "#" is parsed by ColorConverter. Any other name is prefixed
            // with "Brush." and looked up among the theme brushes; for example "Red" is looked up
            // as "Brush.Red". An empty string or any failure gives default(Color), whose channels
            // are all zero and which is therefore transparent. Failures are reported to APM and
            // not rethrown.
            try
            {
                if (string.IsNullOrEmpty(colorStr))
                {
                    return new Color();
                }
                if (colorStr.StartsWith("#"))
                {
                    return (Color) ColorConverter.ConvertFromString(colorStr);
                }
                var brushName = "Brush." + colorStr;
                return Theme.SolidColorBrushes[brushName].Color;
            }
            catch (Exception e)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo{ WidgetName = "BRITEZAIndicator", Business = "GetPlotColor"}, e);
                return new Color();
            }
        }

        /// <summary>
        /// Builds a unique series name by appending a number. On the first request for a base name
        /// it probes the dictionary from suffix 1 upward until a name is free, then records that
        /// suffix. Later requests just increment the recorded suffix without checking the
        /// dictionary. Example: with "DOT1" and "DOT2" present, the first call returns "DOT3" and
        /// stores 3, and the next returns "DOT4".
        /// </summary>
        private string GetShapeName(string shapeName, Dictionary<string, SeriesListPoint> seriesListPointDic)
        {
            if (_shapeNameLastIndexDic.ContainsKey(shapeName))
            {
                return $"{shapeName}{++_shapeNameLastIndexDic[shapeName]}";
            }
            var i = 1;
            var preName = shapeName;
            shapeName = $"{shapeName}{i}";
            while (seriesListPointDic.ContainsKey(shapeName))
            {
                shapeName = $"{preName}{++i}";
            }
            // The counter is keyed by the base name (preName), not the suffixed result.
            _shapeNameLastIndexDic[preName] = i;
            return shapeName;
        }

        /// <summary>
        /// Plays the shape's sound when its condition allows. It then registers an empty
        /// SeriesListPoint under a unique name, so the sound shape still occupies an entry in the
        /// result.
        /// </summary>
        private void CreateSoundShape(JObject item, int endIndex, string shapeName,
            ref Dictionary<string, SeriesListPoint> seriesListPointDic)
        {
            // Field1Text is the sound file name; Field1VisibleId is the id of the condition field,
            // passed as a string.
            var soundName = item["Field1Text"].ToString();
            var styleFieldVal = item["Field1VisibleId"].ToString();
            HandleSoundFunction(soundName, styleFieldVal, endIndex);
            var seriesListPoint = new SeriesListPoint();
            var name = GetShapeName(shapeName, seriesListPointDic);
            seriesListPointDic.Add(name, seriesListPoint);
        }

        /// <summary>
        /// Maps a line-style name to a WPF dash style. Both short and long spellings are accepted,
        /// so "DOT" and "DOTLINE" both give Dot. Any unrecognised name, including "SOLIDLINE",
        /// gives Solid.
        /// </summary>
        private static DashStyle GetDashStyle(string lineStyle)
        {
            return lineStyle == "DOT" || lineStyle == "DOTLINE" ? DashStyles.Dot
                : lineStyle == "DASH" || lineStyle == "DASHLINE" ? DashStyles.Dash
                : lineStyle == "DASHDOT" ? DashStyles.DashDot
                : lineStyle == "POINTDOT" ? PointDotDashStyle
                : lineStyle == "DASHDOTDOT" ? DashStyles.DashDotDot : DashStyles.Solid;
        }

        /// <summary>
        /// Base-line entry holding the same single value in both ListData and ListOtherData.
        /// </summary>
        private static line_with_base_info GetBaseLineInfo(double val)
        {
            return new line_with_base_info { ListOtherData = new List<double> { val }, ListData = new List<double> { val } };
        }

        /// <summary>
        /// 生成绘图图形
        /// </summary>
        private void GeneratePlotShapeByTypeName(
            JObject item,
            int beginIndex,
            int endIndex,
            string shapeType,
            string lineTypeName,
            ref Dictionary<string, SeriesListPoint> seriesListPointDic,
            ref Dictionary<string, Dictionary<DateTime, line_with_base_info>> lineWithBaseInfoDic,
            ref Dictionary<string, LineInfo> lineInfoDic,
            Dictionary<DateTime, line_with_base_info> dicLineInfo,
            ConcurrentDictionary<int, List<double>> seriesData,
            ReadOnlyCollection<DateTime> dateTimeList)
        {
            // Each JSON field id is a string converted with ValueAsInt32 and resolved to a cached
            // column. The Field1VisibleId column acts as a per-bar condition: in most builders a
            // value of INVISIBLE or NaN hides that bar. Every branch except the default "Polyline"
            // path falls through to the shared naming code at the end of this method.
            var val1Field = item["Field1Id"].ToString().ValueAsInt32();
            var valList1 = GetLocalTempSeriesData(seriesData, val1Field);
            var styleField = item["Field1VisibleId"].ToString();
            var styleFieldArr = GetLocalTempSeriesData(seriesData, styleField.ValueAsInt32());
            // When TitleVisible is 1, this shape's dicLineInfo is published into
            // lineWithBaseInfoDic under the series name.
            var filled = item["TitleVisible"].ToString().ValueAsInt32();
            // Digit is the number of decimal places. -1 means no fixed format, both for TextShape
            // numbers and for LineInfo.demical.
            var demical = item["Digit"].ToString().ValueAsInt32();

            // Colour precedence is LineColor, then FilledColor, then TextColor, then the theme's
            // SecurityName brush. Only the first key present is used, even when its string is
            // empty, in which case GetPlotColor returns a transparent colour.
            var filledColor = item.ContainsKey("LineColor") ? GetPlotColor(item["LineColor"].ToString()) :
                item.ContainsKey("FilledColor") ? GetPlotColor(item["FilledColor"].ToString()) :
                    item.ContainsKey("TextColor") ? GetPlotColor(item["TextColor"].ToString()) :
                        Theme.SolidColorBrushes[BrushKeys.SecurityName].Color;

            // -1 marks a shape with no LineWidth.
            var lineWidth = item.ContainsKey("LineWidth") ? item["LineWidth"].ToString().ValueAsInt32() : -1;

            SeriesListPoint seriesListPoint = null;
            var shouldUpdateColor = true;
            // Candles built from four separate OHLC field columns.
            if (lineTypeName == "RectAmerican")
            {
                var closeField = item["CloseField"].ToString().ValueAsInt32();
                var openField = item["OpenField"].ToString().ValueAsInt32();
                var lowField = item["LowField"].ToString().ValueAsInt32();
                var highField = item["HighField"].ToString().ValueAsInt32();

                var closeArr = GetLocalTempSeriesData(seriesData, closeField);
                var openArr = GetLocalTempSeriesData(seriesData, openField);
                var lowArr = GetLocalTempSeriesData(seriesData, lowField);
                var highArr = GetLocalTempSeriesData(seriesData, highField);

                seriesListPoint = GetKLineSeriesPoint(shapeType, beginIndex, endIndex, styleFieldArr, closeArr, openArr, lowArr, highArr);
                seriesListPoint.CandleBodyFilled = item["IsFilled"].ToString().ValueAsInt32();
                // Only an explicit IsColorKLine of 0 keeps the builder's colour. An absent key
                // still lets the shared tail overwrite color with filledColor.
                if (item.ContainsKey("IsColorKLine") && item["IsColorKLine"].ToString().ValueAsInt32() == 0)
                {
                    shouldUpdateColor = false;
                }
            }
            else if (lineTypeName == "Line")
            {
                // Sticks span from Field1 to Field2 and default to the shadow colours. When
                // IsColorStick or IsVolStick is 1, the colours are replaced by the rise and fall
                // brushes from the chart's normal candle settings.
                var upColor = GetPlotColor(item["UpperShadowColor"].ToString());
                var downColor = GetPlotColor(item["LowerShadowColor"].ToString());
                var filledFlag = item["IsFilled"].ToString();
                var closeField = item[FIELD2ID_STR].ToString().ValueAsInt32();
                var closeArr = GetLocalTempSeriesData(seriesData, closeField);
                var isColorStick = item["IsColorStick"].ToString().ValueAsInt32();
                var isVolStick = item["IsVolStick"].ToString().ValueAsInt32();

                if (isColorStick == 1 || isVolStick == 1)
                {
                    upColor = Theme.SolidColorBrushes[
                        ChartConfig.Instance.ChartOperation.CandleLineParameter.NormalCandleLine
                            .BorderRiseBrushKey].Color;
                    downColor = Theme.SolidColorBrushes[
                        ChartConfig.Instance.ChartOperation.CandleLineParameter.NormalCandleLine
                            .BodyFallBrushKey].Color;
                }
                seriesListPoint = GetLineSeriesPoint(valList1, closeArr, shapeType, upColor, downColor, beginIndex, endIndex, lineWidth, styleFieldArr, dicLineInfo, filledFlag, isColorStick, isVolStick);
            }
            else if (lineTypeName == "Polygon")
            {
                var value2Field = item[FIELD2ID_STR].ToString().ValueAsInt32();
                var valList2 = GetLocalTempSeriesData(seriesData, value2Field);
                seriesListPoint = GetPolygonSeriesPoint(valList1, valList2, shapeType, filledColor, beginIndex, endIndex, styleFieldArr);
            }
            else if (lineTypeName == "StraightLine")
            {
                // Segments run from a bar satisfying the Field1 condition to the next bar
                // satisfying the Field2 condition. The offsets and IsExpand are stored on the
                // series for the renderer.
                var value2Field = item[FIELD2ID_STR].ToString().ValueAsInt32();
                var valList2 = GetLocalTempSeriesData(seriesData, value2Field);
                var styleField2 = item["Field2VisibleId"].ToString().ValueAsInt32();
                var styleField2Arr = GetLocalTempSeriesData(seriesData, styleField2);
                var isCheckLast = item["IsLastCandle"].ToString().ValueAsInt32();
                seriesListPoint = GetStraightLineSeriesPoint(valList1, valList2, shapeType, filledColor, beginIndex, endIndex, styleFieldArr, lineWidth, styleField2, isCheckLast, styleField2Arr);
                seriesListPoint.Expand = item["IsExpand"].ToString().ValueAsInt32();
                seriesListPoint.StraightPrice1HorizontalOffset = item["HorizontalPrice1Offset"].ToString().ValueAsInt32();
                seriesListPoint.StraightPrice2HorizontalOffset = item["HorizontalPrice2Offset"].ToString().ValueAsInt32();
            }
            else if (lineTypeName == "Slope")
            {
                // Only visible points are built here; the Slope value and the horizontal offset
                // are carried on the series for drawing.
                seriesListPoint = GetSlopeStraightLineSeriesPoint(valList1, shapeType, filledColor, beginIndex, endIndex, styleFieldArr, lineWidth);
                seriesListPoint.Expand = item["IsExpand"].ToString().ValueAsInt32();
                seriesListPoint.Slope = item["Slope"].ToString().ValueAsDouble();
                seriesListPoint.StraightPrice1HorizontalOffset = item["HorizontalPrice1Offset"].ToString().ValueAsDouble();
            }
            else if (lineTypeName == "VertLine")
            {
                seriesListPoint = GetVertLineSeriesPoint(shapeType, filledColor, beginIndex, endIndex, styleFieldArr, lineWidth);
            }
            else if (lineTypeName == "RectShape")
            {
                var isCheckLast = item["IsLastCandle"].ToString().ValueAsInt32();
                seriesListPoint = GetRectShapeSeriesPoint(shapeType, beginIndex, endIndex, styleFieldArr, isCheckLast);
                // The gradient runs from the resolved shape colour to GradientColor, in the
                // direction given by GradientDirection.
                seriesListPoint.GradientColor1 = filledColor;
                seriesListPoint.GradientColor2 = GetPlotColor(item["GradientColor"].ToString());
                seriesListPoint.GradientDirection = item["GradientDirection"].ToString().ValueAsInt32();
            }
            else if (lineTypeName == "DoubleRect")
            {
                // The second condition column picks each bar's rise or fall colour; the first
                // picks the stick's orientation.
                var styleField2 = item["Field2VisibleId"].ToString();
                var styleField2Arr = GetLocalTempSeriesData(seriesData, styleField2.ValueAsInt32());
                seriesListPoint = GetDoubleRectLineSeriesPoint(valList1, shapeType, beginIndex, endIndex, lineWidth, styleFieldArr, styleField2Arr, dateTimeList);
            }
            else if (lineTypeName == "AngleLineCurve" || lineTypeName == "AngleLineStraightLine")
            {
                var value2Field = item[FIELD2ID_STR].ToString().ValueAsInt32();
                var valList2 = GetLocalTempSeriesData(seriesData, value2Field);
                var styleField2 = item["Field2VisibleId"].ToString().ValueAsInt32();
                var ratio = item["Ratio"].ToString().ValueAsDouble();
                var styleField2Arr = GetLocalTempSeriesData(seriesData, styleField2);
                // Straight variants use the Draw builder, which shifts end points one bar right.
                // Curve variants fill the bars between segments and write dicLineInfo.
                if (lineTypeName == "AngleLineStraightLine")
                {
                    seriesListPoint = GetCustomDrawSeriesLinePoint(valList1, valList2, shapeType, filledColor,
                        beginIndex, endIndex, styleFieldArr, lineWidth, styleField2, styleField2Arr, ratio, false);
                }
                else
                {
                    seriesListPoint = GetCustomSeriesLinePoint(valList1, valList2, shapeType, filledColor,
                        beginIndex, endIndex, styleFieldArr, lineWidth, styleField2, styleField2Arr, dicLineInfo, ratio, false);
                }
            }
            else if (lineTypeName == "HorizontalCurve")
            {
                seriesListPoint = GetHorizontalCurveSeriesPoint(valList1, shapeType, filledColor, beginIndex, endIndex, styleFieldArr, lineWidth, dicLineInfo);
            }
            else if (lineTypeName == "HorizontalStraightLine")
            {
                seriesListPoint = GetDrawHorizontalStraightLineSeriesPoint(valList1, shapeType, filledColor, beginIndex,
                    endIndex, styleFieldArr, lineWidth, styleField.ValueAsInt32());
            }
            else if (lineTypeName == "TrendLineCurve" || lineTypeName == "TrendLineStraightLine")
            {
                var value2Field = item[FIELD2ID_STR].ToString().ValueAsInt32();
                var valList2 = GetLocalTempSeriesData(seriesData, value2Field);
                var styleField2 = item["Field2VisibleId"].ToString().ValueAsInt32();
                var styleField2Arr = GetLocalTempSeriesData(seriesData, styleField2);
                if (lineTypeName == "TrendLineStraightLine")
                {
                    // A NaN ratio means no scaling: the Draw builder skips the multiply and the
                    // curve builder adds the plain per-bar step.
                    seriesListPoint = GetCustomDrawSeriesLinePoint(valList1, valList2, shapeType, filledColor,
                        beginIndex, endIndex, styleFieldArr, lineWidth, styleField2, styleField2Arr, double.NaN,
                        false);
                }
                else
                {
                    seriesListPoint = GetCustomSeriesLinePoint(valList1, valList2, shapeType, filledColor,
                        beginIndex, endIndex, styleFieldArr, lineWidth, styleField2, styleField2Arr, dicLineInfo,
                        double.NaN, false);
                }
            }
            else if (lineTypeName == "GoldenLineCurve" || lineTypeName == "GoldenStraightLine")
            {
                var value2Field = item[FIELD2ID_STR].ToString().ValueAsInt32();
                var valList2 = GetLocalTempSeriesData(seriesData, value2Field);
                var styleField2 = item["Field2VisibleId"].ToString().ValueAsInt32();
                var styleField2Arr = GetLocalTempSeriesData(seriesData, styleField2);
                var ratio = item["Ratio"].ToString().ValueAsDouble();
                // With the golden flag set, both builders draw a level at val2 - (val2 - val1) *
                // ratio instead of a slope. Example: val1 10, val2 16, ratio 0.5 gives 13.
                if (lineTypeName == "GoldenStraightLine")
                {
                    seriesListPoint = GetCustomDrawSeriesLinePoint(valList1, valList2, shapeType, filledColor,
                        beginIndex, endIndex, styleFieldArr, lineWidth, styleField2, styleField2Arr, ratio, true);
                }
                else
                {
                    seriesListPoint = GetCustomSeriesLinePoint(valList1, valList2, shapeType, filledColor,
                        beginIndex, endIndex, styleFieldArr, lineWidth, styleField2, styleField2Arr, dicLineInfo,
                        ratio, true);
                }
            }
            else if (lineTypeName == "WaveRulerCurve" || lineTypeName == "WaveRulerStraightLine")
            {
                // Wave rulers use three fields and draw a level at val3 + (val2 - val1) * ratio,
                // spanning from the Field1 bar to the Field3 bar.
                var value2Field = item[FIELD2ID_STR].ToString().ValueAsInt32();
                var valList2 = GetLocalTempSeriesData(seriesData, value2Field);
                var styleField2 = item["Field2VisibleId"].ToString().ValueAsInt32();
                var styleField3 = item["Field3VisibleId"].ToString().ValueAsInt32();
                var ratio = item["Ratio"].ToString().ValueAsDouble();
                var value3Field = item["Field3Id"].ToString().ValueAsInt32();
                var valList3 = GetLocalTempSeriesData(seriesData, value3Field);
                var styleField2Arr = GetLocalTempSeriesData(seriesData, styleField2);
                var styleField3Arr = GetLocalTempSeriesData(seriesData, styleField3);
                if (lineTypeName == "WaveRulerStraightLine")
                {
                    seriesListPoint = GetDrawWaveRulerSeriesPoint(valList1, valList2, valList3, shapeType, filledColor,
                        beginIndex, endIndex, styleFieldArr, lineWidth, styleField2, styleField3, ratio, styleField2Arr,
                        styleField3Arr);
                }
                else
                {
                    seriesListPoint = GetWaveRulerSeriesPoint(valList1, valList2, valList3, shapeType, filledColor,
                        beginIndex, endIndex, styleFieldArr, lineWidth, styleField2, styleField3,
                        dicLineInfo, ratio, styleField2Arr, styleField3Arr);
                }
            }
            else if (lineTypeName == "ImageShape")
            {
                var checkLast = item["IsLastCandle"].ToString().ValueAsInt32();
                seriesListPoint = GetImageShapeSeriesPoint(valList1, shapeType, beginIndex, endIndex, styleFieldArr, checkLast);

                var imageName = item["Field1Text"].ToString();

                // Image files are resolved under the application base directory, in modules\Image,
                // by the name in Field1Text.
                seriesListPoint.ImageSourceName = AppDomain.CurrentDomain.BaseDirectory + @"modules\Image\" + imageName;
                seriesListPoint.CheckLastIndex = checkLast;
            }
            else
            {
                // The default path builds generic curve-style series. It splits one shape into
                // several SeriesListPoint segments when a ColorPolyline condition changes value,
                // when NaN runs begin and end, or for hidden PartLine bars, which become NaN gaps.
                LineTypeDic.TryGetValue(shapeType, out var type); // 图形类型
                BarSchemes.TryGetValue(shapeType, out var schemes); // 专家曲线是自定义样式点字符串
                // The series takes its name from Field1Text when set, otherwise from a generated
                // unique name.
                var tempName = item["Field1Text"].ToString();
                if (string.IsNullOrEmpty(tempName))
                {
                    tempName = GetShapeName(shapeType, seriesListPointDic);
                }
                // first means the next point starts a new segment; autoColor means the loop is
                // inside a NaN run. base1 is the previous bar's value, seeded so the first bar
                // never counts as following a NaN. styleFieldArrTemp is the previous condition
                // value, used for ColorPolyline.
                var first = true;
                var autoColor = false;
                var base1 = double.MinValue;
                double styleFieldArrTemp = 0;
                var listName = tempName;
                SeriesPointItem lastPoint = null;
                for (var i = beginIndex; i <= endIndex; i++)
                {
                    var val = filledColor;
                    var temp = valList1[i];
                    // Every bar in range gets a base-line entry holding its raw value, even bars
                    // the visibility check then skips.
                    dicLineInfo[_timeList[i]] = GetBaseLineInfo(temp);
                    if (styleField != "")
                    {
                        var styleFieldVal = styleFieldArr[i];
                        // On a hidden bar, PartLine keeps the bar as a NaN gap and ColorPolyline
                        // draws it in ConditionColor. Every other style drops the bar entirely.
                        if (styleFieldVal == INVISIBLE || double.IsNaN(styleFieldVal))
                        {
                            if (shapeType == "PartLine")
                            {
                                temp = double.NaN;
                            }
                            else if (shapeType == "ColorPolyline")
                            {
                                val = GetPlotColor(item["ConditionColor"].ToString());
                            }
                            else
                            {
                                continue;
                            }
                        }
                        // A change of condition value starts a new ColorPolyline segment, so each
                        // run keeps one colour. Example: condition values 1, 1, INVISIBLE,
                        // INVISIBLE, 1 start segments at bars 0, 2 and 4.
                        if (shapeType == "ColorPolyline" && styleFieldVal != styleFieldArrTemp)
                        {
                            first = true;
                        }
                        styleFieldArrTemp = styleFieldVal;
                    }
                    // The first NaN after a number starts a new segment and marks a gap.
                    if (double.IsNaN(temp) && !double.IsNaN(base1))
                    {
                        autoColor = true;
                        first = true;
                    }
                    // A NaN after another NaN stays in the gap segment.
                    if (double.IsNaN(temp) && double.IsNaN(base1))
                    {
                        autoColor = true;
                        first = false;
                    }
                    // The first number after a gap starts a fresh segment; comparing with a NaN
                    // base1 is always unequal, so this fires on every return from a gap.
                    if (!double.IsNaN(temp) && temp != base1 && autoColor)
                    {
                        first = true;
                        autoColor = false;
                    }
                    if (first)
                    {
                        if (seriesListPoint != null)
                        {
                            lastPoint = seriesListPoint.ListData.LastOrDefault();
                        }
                        seriesListPoint = new SeriesListPoint { width = lineWidth, color = val };
                        // Type and scheme are assigned only when the style was found in the lookup
                        // tables.
                        if (type != 0)
                        {
                            seriesListPoint.type = type;
                        }
                        if (schemes != 0)
                        {
                            seriesListPoint.schemes = schemes;
                        }
                        //专家曲线属性二条线样式
                        if (item.ContainsKey("LineShapeStyle"))
                        {
                            seriesListPoint.CurrentDashStyle = GetDashStyle(item["LineShapeStyle"].ToString());
                        }
                        if (shapeType == "TextShape")
                        {
                            // Alignment values arrive as integers and are cast straight to the
                            // enum types.
                            seriesListPoint.TextAlign = (HorizonalTextAlign)item["HorizontalAlign"].ToString().ValueAsInt32();
                            seriesListPoint.VTextAlign = (VerticalTextAlign)item["VerticalAlign"].ToString().ValueAsInt32();
                            seriesListPoint.TextHorizontalOffset = item["HorizontalOffset"].ToString().ValueAsDouble();
                            seriesListPoint.TextVerticalOffset = item["VerticalOffset"].ToString().ValueAsDouble();
                            seriesListPoint.TextFontSize = item["FontSize"].ToString().ValueAsInt32();
                        }
                    }
                    SeriesPointItem curBarItem;
                    if (shapeType == "TextShape")
                    {
                        var strVal = item["Text"].ToString();
                        curBarItem = new SeriesPointItem(_timeList[i], new List<double> { temp }, strVal, val.ToString(), 1);
                        // When NumberFieldId is a real field, the text is replaced by that field's
                        // value at row i, read directly from the parser. It is formatted with
                        // Digit decimals; for example Digit 2 and 3.14159 give "3.14".
                        var val1FieldId = item["NumberFieldId"].ToString().ValueAsInt32();
                        if (val1FieldId != INVALID_FIELD_ID)
                        {
                            var floatVal = MyScriptParserDllImport.GetDataSourceCpp(_parserUniqueName, i, val1FieldId); //文字标注数字变量
                            curBarItem.Text = demical != -1 ? floatVal.ToString($"F{demical}") : floatVal.ToString();
                        }
                    }
                    else
                    {
                        curBarItem = new SeriesPointItem(_timeList[i], new List<double> { temp }, val.ToString());
                    }
                    curBarItem.ListOtherData = new List<double> { temp };

                    SetSeriesPointHighLowValue(temp, seriesListPoint);

                    seriesListPoint.ListData.Add(curBarItem);
                    // A segment is registered only after its first point exists. A name already in
                    // use is swapped for a generated unique one.
                    if (first)
                    {
                        if (seriesListPointDic.ContainsKey(listName))
                        {
                            listName = GetShapeName(listName, seriesListPointDic);
                        }
                        if (lastPoint != null)
                        {
                            seriesListPoint.ListData.Insert(0, lastPoint);
                        }
                        seriesListPoint.name = listName;
                        seriesListPointDic[listName] = seriesListPoint;
                        first = false;
                    }
                    base1 = temp;
                }
                // If the last segment never received a known LineType, no LineInfo is recorded for
                // this shape.
                if (seriesListPoint != null && seriesListPoint.type == LineType.Unknown)
                {
                    return;
                }
                // When no bar produced a segment, an empty series is still registered under the
                // shape's name.
                if (seriesListPoint == null && !seriesListPointDic.ContainsKey(tempName))
                {
                    seriesListPointDic.Add(tempName, new SeriesListPoint());
                }
                // One LineInfo is stored per shape, keyed by the base name, however many segments
                // were produced.
                if (!string.IsNullOrEmpty(tempName))
                {
                    if (filled == 1)
                    {
                        lineWithBaseInfoDic[tempName] = dicLineInfo;
                    }

                    var lineInfo = new LineInfo();
                    if (type != LineType.Unknown)
                    {
                        lineInfo.Type = type.ToString();
                    }
                    if (schemes != Color_Schemes.Custom)
                    {
                        lineInfo.ColorSechm = schemes.ToString();
                    }
                    lineInfo.Width = lineWidth;
                    lineInfo.LineName = tempName;
                    lineInfo.Color = filledColor.ToString();
                    if (demical != -1)
                    {
                        lineInfo.demical = $"F{demical}";
                    }

                    lineInfoDic[tempName] = lineInfo;
                }
                return;
            }
            // Shared tail for every non-default branch: it applies the colour and dash style,
            // picks a unique name, and records a LineInfo that mirrors the final series.
            if (shouldUpdateColor)
            {
                seriesListPoint.color = filledColor;
            }
            if (item.ContainsKey("LineShapeStyle"))	//专家曲线属性二条线样式
            {
                seriesListPoint.CurrentDashStyle = GetDashStyle(item["LineShapeStyle"].ToString());
            }
            // Uses Field1Text when present and non-empty. If that name is already taken, a
            // generated name based on shapeType replaces it. Example: two shapes both named "A"
            // yield "A" and then shapeType plus a number.
            var temStr = string.Empty;
            if (item.ContainsKey("Field1Text") && !string.IsNullOrEmpty(item["Field1Text"].ToString()))
            {
                temStr = item["Field1Text"].ToString();
            }
            else
            {
                temStr = GetShapeName(shapeType, seriesListPointDic);
            }
            if (seriesListPointDic.ContainsKey(temStr))
            {
                temStr = GetShapeName(shapeType, seriesListPointDic);
            }
            seriesListPoint.name = temStr;
            // Overwrites any width the builder set, including the fixed 1 from
            // GetKLineSeriesPoint.
            seriesListPoint.width = lineWidth;
            seriesListPointDic[temStr] = seriesListPoint;

            var lastLineInfo = new LineInfo();
            lastLineInfo.LineName = seriesListPoint.name;
            lastLineInfo.IsShow = seriesListPoint.IsShow;
            lastLineInfo.Type = seriesListPoint.type.ToString();
            lastLineInfo.Width = seriesListPoint.width;
            lastLineInfo.ColorSechm = seriesListPoint.schemes.ToString();
            lastLineInfo.Color = seriesListPoint.color.ToString();

            lineInfoDic[temStr] = lastLineInfo;
            if (filled == 1)
            {
                lineWithBaseInfoDic[temStr] = dicLineInfo;
            }
        }

        /// <summary>
        /// Widens the series' high and low to include val. NaN values are ignored, and a NaN high
        /// or low is treated as unset and seeded with val. Example: feeding 5, NaN, 2 leaves high 5
        /// and low 2.
        /// </summary>
        private static void SetSeriesPointHighLowValue(double val, SeriesListPoint seriesListPoint)
        {
            if (double.IsNaN(val))
            {
                return;
            }
            if (double.IsNaN(seriesListPoint.high))
            {
                seriesListPoint.high = val;
            }
            if (double.IsNaN(seriesListPoint.low))
            {
                seriesListPoint.low = val;
            }

            if (val > seriesListPoint.high)
            {
                seriesListPoint.high = val;
            }
            if (val < seriesListPoint.low)
            {
                seriesListPoint.low = val;
            }
        }

        /// <summary>
        /// Only the first value of the Field1 column is used. It is truncated to an int as the axis
        /// range style, so 2.7 becomes 2, and an empty column gives 0.
        /// </summary>
        private void CreateYAxisRangeShape(JObject item, string shapeName, ref Dictionary<string, SeriesListPoint> seriesListPointDic, ConcurrentDictionary<int, List<double>> seriesData)
        {
            var val1Field = item["Field1Id"].ToString().ValueAsInt32();
            var valList1 = GetLocalTempSeriesData(seriesData, val1Field);
            var seriesListPoint = new SeriesListPoint();
            var yAxisRangeValue = valList1.FirstOrDefault();
            seriesListPoint.YAxisRangeStyle = (int)yAxisRangeValue;
            seriesListPoint.type = LineType.YAxisRange;
            var name = GetShapeName(shapeName, seriesListPointDic);
            seriesListPointDic.Add(name, seriesListPoint);
        }

        /// <summary>
        /// Public entry point for building plot data. The three ref dictionaries are replaced with
        /// new ones before anything else, so callers always receive fresh, possibly empty,
        /// dictionaries, even on an early return.
        /// </summary>
        public void PlotParameterDataInit(int beginIndex, int endIndex,
            ref Dictionary<string, SeriesListPoint> seriesListPointDic,
            ref Dictionary<string, Dictionary<DateTime, line_with_base_info>> lineWithBaseInfoDic,
            ref Dictionary<string, LineInfo> lineInfoDic)
        {
            seriesListPointDic = new Dictionary<string, SeriesListPoint>();
            lineWithBaseInfoDic = new Dictionary<string, Dictionary<DateTime, line_with_base_info>>();
            lineInfoDic = new Dictionary<string, LineInfo>();

            _shapeNameLastIndexDic.Clear();
            // No calculated columns yet, so there is nothing to plot.
            if (_localCalculateFeildValDic == null || _localCalculateFeildValDic.Count == 0)
            {
                return;
            }
            // The shape list is copied out of the native buffer, which is then freed.
            var jsonPtr = MyScriptParserDllImport.GetShapesCpp(_parserUniqueName);
            var jsonStrShapes = Marshal.PtrToStringUni(jsonPtr); // 图形集合字符串
            MyScriptParserDllImport.DeletePtrVal(jsonPtr);
            if (string.IsNullOrEmpty(jsonStrShapes) || "null" == jsonStrShapes)
            {
                return;
            }
            // Parsing happens outside the try block, so a malformed shape list propagates to the
            // caller.
            var shape = JToken.Parse(jsonStrShapes);
            try
            {
                // Clamps the range to the cached data: a negative begin becomes 0, and an end past
                // the column length becomes the last index. Example: 500 rows and endIndex 520
                // give 499.
                if (beginIndex < 0)
                {
                    beginIndex = 0;
                }
                if (_localCalculateFeildValDic.Count > 0)
                {
                    var totalCount = _localCalculateFeildValDic.FirstOrDefault().Value.Count;
                    if (endIndex >= totalCount)
                    {
                        endIndex = totalCount - 1;
                    }
                }
                // Each shape gets its own dicLineInfo, so base-line data is never shared between
                // shapes.
                foreach (var thisShape in shape)
                {
                    var item = JObject.Parse(thisShape.ToString());
                    var shapeType = item["Style"].ToString();
                    var dicLineInfo = new Dictionary<DateTime, line_with_base_info>();
                    switch (shapeType)
                    {
                        // Rect and American map to the candle builder, and the two slope styles
                        // map to "Slope". Sound and axis-range shapes have their own handlers. The
                        // listed styles pass their own name. Anything else, including SOLIDLINE,
                        // DOT, TextShape, PartLine and ColorPolyline, takes the default "Polyline"
                        // path.
                        case "Rect":
                        case "American":
                            GeneratePlotShapeByTypeName(item, beginIndex, endIndex, shapeType, "RectAmerican", ref seriesListPointDic, ref lineWithBaseInfoDic, ref lineInfoDic, dicLineInfo, _localCalculateFeildValDic, _localDateTimeList);
                            break;
                        case "SlopeStraightLine":
                        case "SlopeStraightLine2":
                            GeneratePlotShapeByTypeName(item, beginIndex, endIndex, shapeType, "Slope", ref seriesListPointDic, ref lineWithBaseInfoDic, ref lineInfoDic, dicLineInfo, _localCalculateFeildValDic, _localDateTimeList);
                            break;
                        case "SoundShape":
                            CreateSoundShape(item, endIndex, shapeType, ref seriesListPointDic);
                            break;
                        case "YAxisRange":
                            CreateYAxisRangeShape(item, shapeType, ref seriesListPointDic, _localCalculateFeildValDic);
                            break;
                        case "Line":
                        case "Polygon":
                        case "StraightLine":
                        case "VertLine":
                        case "RectShape":
                        case "DoubleRect":
                        case "AngleLineCurve":
                        case "AngleLineStraightLine":
                        case "HorizontalCurve":
                        case "HorizontalStraightLine":
                        case "TrendLineCurve":
                        case "TrendLineStraightLine":
                        case "GoldenLineCurve":
                        case "GoldenStraightLine":
                        case "WaveRulerCurve":
                        case "WaveRulerStraightLine":
                        case "ImageShape":
                            GeneratePlotShapeByTypeName(item, beginIndex, endIndex, shapeType, shapeType, ref seriesListPointDic, ref lineWithBaseInfoDic, ref lineInfoDic, dicLineInfo, _localCalculateFeildValDic, _localDateTimeList);
                            break;
                        default:
                            GeneratePlotShapeByTypeName(item, beginIndex, endIndex, shapeType, "Polyline", ref seriesListPointDic, ref lineWithBaseInfoDic, ref lineInfoDic, dicLineInfo, _localCalculateFeildValDic, _localDateTimeList);
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception stops processing of the remaining shapes. It is reported to APM,
                // and the dictionaries keep whatever was built before the failure.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "BRITEZAIndicator", Business = "PlotParameterDataInit"}, e);
            }
        }

        /// <summary>
        /// Reads the condition field at endIndex directly from the parser and plays the sound
        /// unless the value is INVISIBLE. It does not replay for the same endIndex within the same
        /// period, so repeated redraws at bar 99 play once and a new bar 100 plays again.
        /// </summary>
        private void HandleSoundFunction(string soundName, string styleFieldVal, int endIndex)
        {
            if (styleFieldVal == "")
            {
                return;
            }
            var styleField = styleFieldVal.ValueAsInt32();
            var styleFieldData = MyScriptParserDllImport.GetDataSourceCpp(_parserUniqueName, endIndex, styleField);
            if (styleFieldData == INVISIBLE)
            {
                return;
            }
            if (_lastEndIndex == endIndex && _isTheSamePeriod)
            {
                return;
            }
            // Stop, Open, rewind and Play restart the sound even when the same file is already
            // playing.
            _mediaPlayer.Stop();
            _mediaPlayer.Open(GetSoundUri(soundName));
            _mediaPlayer.Position = TimeSpan.Zero;
            _mediaPlayer.Play();
            _lastEndIndex = endIndex;
        }

        /// <summary>
        /// Sound names are resolved as files under the Windows Media folder.
        /// </summary>
        private static Uri GetSoundUri(string soundName)
        {
            return new Uri("C://Windows//Media//" + soundName);
        }

        /// <summary>
        /// 折线类型的Bar点数据
        /// </summary>
        private SeriesListPoint GetLineSeriesPoint(
            List<double> valList1,
            List<double> valList2,
            string lineType,
            Color upColor,
            Color downColor,
            int beginIndex,
            int endIndex,
            int width,
            List<double> styleFieldArr,
            Dictionary<DateTime, line_with_base_info> lineInfo,
            string filled,
            int isColorStick,
            int isVolStick)
        {
            // Builds stick bars as (val1, val2) pairs, one per bar. Null or differently sized
            // columns give an empty series. The loop ends at endIndex, which PlotParameterDataInit
            // has already clamped to the column length.
            var listLine = new SeriesListPoint();
            if (valList1 == null || valList2 == null || (valList1.Count != valList2.Count))
            {
                return listLine;
            }
            var length = valList1.Count;
            for (var i = beginIndex; i <= length; i++)
            {
                if (i > endIndex)
                {
                    break;
                }
                // Hidden bars are skipped, except in volume-stick mode, which keeps them and
                // colours them with the fall colour.
                if (styleFieldArr[i] == INVISIBLE && isVolStick != 1)
                {
                    continue;
                }
                var val1 = valList1[i];
                var val2 = valList2[i];
                SeriesPointItem curBarItem;
                // Colour-stick mode colours each bar by the sign of val1: -0.5 uses downColor and
                // 2.0 uses upColor.
                if (isColorStick == 1)
                {
                    curBarItem = new SeriesPointItem(_timeList[i], new List<double> { val1, val2 }, "1",
                        val1 > 0 ? upColor.ToString() : downColor.ToString(), width);
                    listLine.schemes = Color_Schemes.COLORSTICK;
                }
                else if (isVolStick == 1)
                {
                    // Volume-stick bars carry "1" with upColor when the condition is visible and
                    // "0" with downColor when hidden, in place of the IsFilled flag.
                    if (styleFieldArr[i] != INVISIBLE)
                    {
                        curBarItem = new SeriesPointItem(_timeList[i], new List<double> { val1, val2 }, "1", upColor.ToString(), width);
                    }
                    else
                    {
                        curBarItem = new SeriesPointItem(_timeList[i], new List<double> { val1, val2 }, "0", downColor.ToString(), width);
                    }
                }
                else
                {
                    curBarItem = new SeriesPointItem(_timeList[i], new List<double> { val1, val2 }, filled, upColor.ToString(), width);
                }

                // The base line takes val2 unless it is zero, in which case it takes val1: (10, 4)
                // gives 4 and (10, 0) gives 10. Add is used because each candle time comes from a
                // SortedDictionary key and appears only once.
                lineInfo.Add(_timeList[i], GetBaseLineInfo(val2 != 0 ? val2 : val1));
                listLine.ListData.Add(curBarItem);



                listLine.width = width;

                SetSeriesPointHighLowValue(val1, listLine);
                SetSeriesPointHighLowValue(val2, listLine);
            }
            LineTypeDic.TryGetValue(lineType, out var type);
            if (type != LineType.Unknown)
            {
                listLine.type = type;
            }
            return listLine;
        }

        private SeriesListPoint GetDoubleRectLineSeriesPoint(
            List<double> valList1,
            string lineType,
            int beginIndex,
            int endIndex,
            int width,
            List<double> styleFieldArr,
            List<double> styleField2Arr,
            ReadOnlyCollection<DateTime> timeList)
        {
            // Each bar becomes one stick. The second condition picks the theme's fall colour when
            // hidden and the rise colour otherwise. The first condition picks the orientation:
            // hidden gives (-val1, 0) and visible gives (0, val1), so val1 3 on a hidden bar
            // becomes (-3, 0). High and low track the signed value.
            var listLine = new SeriesListPoint();
            for (var i = beginIndex; i <= valList1.Count; i++)
            {
                if (i > endIndex)
                {
                    break;
                }
                var val1 = valList1[i];
                var styleFiledVal = styleFieldArr[i];
                Color backgroundColor;
                if (styleField2Arr[i] == INVISIBLE)
                {
                    backgroundColor = Theme.SolidColorBrushes[BrushKeys.CandleFall].Color;
                }
                else
                {
                    backgroundColor = Theme.SolidColorBrushes[BrushKeys.CandleRise].Color;
                }
                SeriesPointItem curBarItem;
                if (styleFiledVal == INVISIBLE)
                {
                    val1 = -val1;
                    curBarItem = new SeriesPointItem(_timeList[i], new List<double> { val1, 0 }, "0", backgroundColor.ToString(), width);
                }
                else
                {
                    curBarItem = new SeriesPointItem(_timeList[i], new List<double> { 0, val1 }, "0", backgroundColor.ToString(), width);
                }

                listLine.ListData.Add(curBarItem);



                listLine.width = width;
                SetSeriesPointHighLowValue(val1, listLine);
            }
            LineTypeDic.TryGetValue(lineType, out var type);
            if (type != LineType.Unknown)
            {
                listLine.type = type;
            }
            return listLine;
        }

        /// <summary>
        /// Scans from currentIndex, or the next bar when overlap is not allowed, leftward or
        /// rightward within [beginIndex, lastIndex]. It returns the first index whose condition
        /// value is neither INVISIBLE nor NaN, or INVISIBLE when none exists. Example: current 3,
        /// no overlap, arr[4] INVISIBLE and arr[5] 1 returns 5.
        /// </summary>
        private static int GetNearestCondition(int currentIndex, int styleField, int beginIndex, int lastIndex, bool leftDirection, bool canIndexOverlap, List<double> styleFieldArr)
        {
            if (styleField == INVALID_FIELD_ID)
            {
                return currentIndex;
            }
            if (!canIndexOverlap)
            {
                currentIndex++;
            }
            for (; currentIndex <= lastIndex && currentIndex >= beginIndex; currentIndex = leftDirection ? currentIndex - 1 : currentIndex + 1)
            {
                var styleFieldVal2 = styleFieldArr[currentIndex];
                if (styleFieldVal2 != INVISIBLE && !double.IsNaN(styleFieldVal2))
                {
                    return currentIndex;
                }
            }
            return INVISIBLE;
        }

        /// <summary>
        /// For each visible start bar, adds a point at val1 and a point at the next bar meeting the
        /// Field2 condition, taking val2 there. i then jumps to that end bar, so segments never
        /// overlap. Example: start 2 and end 5 produce (2, val1[2]) to (5, val2[5]), and scanning
        /// resumes at 6. Start points carry their condition value in the third argument; end points
        /// carry their index.
        /// </summary>
        private SeriesListPoint GetStraightLineSeriesPoint(List<double> valList1,
            List<double> valList2,
            string lineType,
            Color filledColor,
            int beginIndex,
            int endIndex,
            List<double> styleFieldArr,
            int lineWidth,
            int styleField2,
            int isCheckLast,
            List<double> styleFieldArr2)
        {
            var listLine = new SeriesListPoint();
            if (valList1 == null || valList2 == null || (valList1.Count != valList2.Count))
            {
                return listLine;
            }
            var length = valList1.Count;
            for (var i = beginIndex; i <= length; i++)
            {
                if (i > endIndex)
                {
                    break;
                }
                // With IsLastCandle, i is forced to the parser's last row, so only the final bar
                // can start a segment. Its end search allows the same bar.
                if (isCheckLast == 1)
                {
                    i = MyScriptParserDllImport.GetRowsCountCpp(_parserUniqueName) - 1;
                    if (i > endIndex)
                    {
                        break;
                    }
                }
                var styleFieldVal = styleFieldArr[i];
                if (styleFieldVal == INVISIBLE || double.IsNaN(styleFieldVal))
                {
                    continue;
                }
                var val1 = valList1[i];
                var temp1 = new SeriesPointItem(_timeList[i], new List<double> { val1 }, styleFieldVal.ToString(), filledColor.ToString(), lineWidth);
                listLine.ListData.Add(temp1);
                var midIndex = GetNearestCondition(i, styleField2, beginIndex, endIndex, false, false, styleFieldArr2);
                if (isCheckLast == 1)
                {
                    midIndex = GetNearestCondition(i, styleField2, beginIndex, endIndex, false, true, styleFieldArr2);
                }
                if (midIndex == INVISIBLE || double.IsNaN(midIndex))
                {
                    continue;
                }
                i = midIndex;
                var val2 = valList2[midIndex];
                var temp2 = new SeriesPointItem(_timeList[midIndex], new List<double> { val2 }, midIndex.ToString(), filledColor.ToString(), lineWidth);
                listLine.ListData.Add(temp2);
                SetSeriesPointHighLowValue(val1, listLine);
                SetSeriesPointHighLowValue(val2, listLine);
            }
            LineTypeDic.TryGetValue(lineType, out var type);
            if (type != LineType.Unknown)
            {
                listLine.type = type;
            }
            return listLine;
        }

        /// <summary>
        /// Draws start and end point pairs for each segment and extends earlier segments across the
        /// gaps between them. The scan starts at 0 rather than beginIndex, so a segment beginning
        /// off-screen still sets the state that extends into view. Trend and angle lines use a
        /// per-bar step valGap, times ratio when not NaN. Example: 10 at bar 2 and 16 at bar 5 give
        /// valGap 2, and the end point moves to bar 6 with value 18. Golden lines draw a flat
        /// level.
        /// </summary>
        private SeriesListPoint GetCustomDrawSeriesLinePoint(List<double> valList1, List<double> valList2, string lineType, Color filledColor, int beginIndex,
            int endIndex, List<double> styleFieldArr, int lineWidth, int styleFieldVal2, List<double> styleFieldArr2, double ratio, bool isDrawGoldenLine)
        {
            var listLine = new SeriesListPoint();
            if (valList1 == null || valList2 == null || (valList1.Count != valList2.Count))
            {
                return listLine;
            }
            var length = valList1.Count;
            // The value one below int.MaxValue lets leftIndex + 1 reach int.MaxValue without
            // overflow, so the gap loop does not run before the first segment.
            var leftIndex = int.MaxValue - 1;
            double valGap = 0;
            double lastVal2 = 0;
            for (var i = 0; i <= length; i++)
            {
                if (i > endIndex)
                {
                    break;
                }
                var styleFieldVal = styleFieldArr[i];
                if (styleFieldVal == INVISIBLE || double.IsNaN(styleFieldVal))
                {
                    continue;
                }
                var rightIndex = GetNearestCondition(i, styleFieldVal2, i, endIndex, false, false, styleFieldArr2);
                if (rightIndex == INVISIBLE || double.IsNaN(rightIndex))
                {
                    continue;
                }
                // Each gap bar removes the last point and re-adds it one bar further right,
                // stepped by valGap. This grows the previous line up to the next start. It needs
                // at least two points, and golden lines stay at their level.
                for (var j = leftIndex + 1; j < i; j++)
                {
                    if (j < beginIndex || listLine.ListData.Count < 2)
                    {
                        continue;
                    }
                    listLine.ListData.RemoveAt(listLine.ListData.Count - 1);
                    var time = _timeList[j];
                    if (j + 1 < endIndex)
                    {
                        lastVal2 += valGap;
                        time = _timeList[j + 1];
                    }
                    if (isDrawGoldenLine)
                    {
                        lastVal2 = valGap;
                    }
                    listLine.ListData.Add(new SeriesPointItem(time, new List<double> { lastVal2 }, styleFieldVal.ToString(), filledColor.ToString(), lineWidth));
                    SetSeriesPointHighLowValue(lastVal2, listLine);
                }
                var val1 = valList1[i];
                var val2 = valList2[rightIndex];
                if (isDrawGoldenLine)
                {
                    valGap = val2 - (val2 - val1) * ratio;
                    val1 = valGap; val2 = valGap;
                }
                else
                {
                    valGap = (val2 - val1) / (rightIndex - i);
                    if (!double.IsNaN(ratio))
                    {
                        valGap *= ratio;
                    }
                }
                // A segment that starts before the visible range is not drawn. Its end value and
                // index are kept so gap extension can carry the line into view.
                if (i < beginIndex)
                {
                    leftIndex = rightIndex;
                    lastVal2 = val2;
                    i = rightIndex;
                    continue;
                }

                var temp1 = new SeriesPointItem(_timeList[i], new List<double> { val1 }, styleFieldVal.ToString(), filledColor.ToString(), lineWidth);
                listLine.ListData.Add(temp1);
                var time2 = _timeList[rightIndex];
                // The end point is moved one bar right and extended by one step, but only while
                // that bar is still before endIndex.
                if (rightIndex + 1 < endIndex)
                {
                    time2 = _timeList[rightIndex + 1];
                    if (!isDrawGoldenLine)
                    {
                        val2 += valGap;
                    }
                }
                var temp2 = new SeriesPointItem(time2, new List<double> { val2 }, rightIndex.ToString(), filledColor.ToString(), lineWidth);
                listLine.ListData.Add(temp2);
                lastVal2 = val2;
                i = rightIndex;
                leftIndex = rightIndex;
                if (isDrawGoldenLine)
                {
                    SetSeriesPointHighLowValue(val1, listLine);
                }
                else
                {
                    SetSeriesPointHighLowValue(val1, listLine);
                    SetSeriesPointHighLowValue(val2, listLine);
                }
            }
            LineTypeDic.TryGetValue(lineType, out var type);
            if (type != LineType.Unknown)
            {
                listLine.type = type;
            }
            return listLine;
        }

        /// <summary>
        /// Curve form of the custom line. Each segment adds points at its start and end bars. Every
        /// visible bar between the previous end and the next start also gets a point, so the line
        /// continues there, and every point is mirrored into lineInfo. Unlike the Draw version,
        /// ratio is applied at fill time rather than stored in valGap. Example: a segment ending at
        /// 16 with valGap 2 and the next start at bar 8 gives 18 at bar 6 and 20 at bar 7.
        /// </summary>
        private SeriesListPoint GetCustomSeriesLinePoint(
            List<double> valList1,
            List<double> valList2,
            string lineType,
            Color filledColor,
            int beginIndex,
            int endIndex,
            List<double> styleFieldArr,
            int lineWidth,
            int styleFieldVal2,
            List<double> styleFieldArr2,
            Dictionary<DateTime, line_with_base_info> lineInfo, double ratio, bool isGoldenLine)
        {
            var listLine = new SeriesListPoint();
            if (valList1 == null || valList2 == null || (valList1.Count != valList2.Count))
            {
                return listLine;
            }
            var length = valList1.Count;
            var leftIndex = int.MaxValue - 1;
            double valGap = 0;
            double lastVal2 = 0;
            for (var i = 0; i <= length; i++)
            {
                if (i > endIndex)
                {
                    break;
                }
                var styleFieldVal = styleFieldArr[i];
                if (styleFieldVal == INVISIBLE || double.IsNaN(styleFieldVal))
                {
                    continue;
                }
                var rightIndex = GetNearestCondition(i, styleFieldVal2, i, endIndex, false, false, styleFieldArr2);
                if (rightIndex == INVISIBLE || double.IsNaN(rightIndex))
                {
                    continue;
                }
                for (var j = leftIndex + 1; j < i; j++)
                {
                    if (j < beginIndex)
                    {
                        continue;
                    }
                    if (isGoldenLine)
                    {
                        lastVal2 = valGap;
                    }
                    else if (double.IsNaN(ratio))
                    {
                        lastVal2 += valGap;
                    }
                    else
                    {
                        lastVal2 += valGap * ratio;
                    }
                    listLine.ListData.Add(new SeriesPointItem(_timeList[j], new List<double> { lastVal2 }, styleFieldVal.ToString(), filledColor.ToString(), lineWidth));
                    lineInfo[_timeList[j]] = new line_with_base_info { ListOtherData = new List<double> { lastVal2 }, ListData = new List<double> { lastVal2 } };
                    SetSeriesPointHighLowValue(lastVal2, listLine);
                }
                var val1 = valList1[i];
                var val2 = valList2[rightIndex];
                if (isGoldenLine)
                {
                    valGap = val2 - (val2 - val1) * ratio;
                    val1 = valGap; val2 = valGap;
                }
                else
                {
                    valGap = (val2 - val1) / (rightIndex - i);
                }
                // Off-screen segments only record their end, so gap filling can continue into the
                // visible range.
                if (i < beginIndex)
                {
                    lastVal2 = val2;
                    leftIndex = rightIndex;
                    i = rightIndex;
                    continue;
                }
                var temp1 = new SeriesPointItem(_timeList[i], new List<double> { val1 }, styleFieldVal.ToString(), filledColor.ToString(), lineWidth);
                listLine.ListData.Add(temp1);
                lineInfo[_timeList[i]] = new line_with_base_info { ListOtherData = new List<double> { val1 }, ListData = new List<double> { val1 } };
                var temp2 = new SeriesPointItem(_timeList[rightIndex], new List<double> { val2 }, rightIndex.ToString(), filledColor.ToString(), lineWidth);
                listLine.ListData.Add(temp2);
                lineInfo[_timeList[rightIndex]] = new line_with_base_info { ListOtherData = new List<double> { val2 }, ListData = new List<double> { val2 } };
                leftIndex = rightIndex;
                lastVal2 = val2;
                i = rightIndex;
                SetSeriesPointHighLowValue(val1, listLine);
                SetSeriesPointHighLowValue(val2, listLine);
            }
            LineTypeDic.TryGetValue(lineType, out var type);
            if (type != LineType.Unknown)
            {
                listLine.type = type;
            }
            return listLine;
        }

        /// <summary>
        /// Finds three bars per segment: the Field1 start i, the next Field2 bar after i, and the
        /// next Field3 bar after that. It draws a flat level val4 = val3 + (val2 - val1) * ratio
        /// from i to the third bar. Example: 10, 14, 12 and ratio 1.618 give 18.472. Gap bars and
        /// bars after the last segment repeat the latest level, which is 0 before the first
        /// segment.
        /// </summary>
        private SeriesListPoint GetWaveRulerSeriesPoint(List<double> valList1, List<double> valList2,
            List<double> valList3,
            string lineType, Color filledColor, int beginIndex, int endIndex, List<double> styleFieldArr,
            int lineWidth, int styleFieldVal2, int styleFieldVal3, Dictionary<DateTime, line_with_base_info> lineInfo, double ratio,
            List<double> styleFieldArr2, List<double> styleFieldArr3)
        {
            var listLine = new SeriesListPoint();
            if (valList1 == null || valList2 == null || valList3 == null || (valList1.Count != valList2.Count) || (valList1.Count != valList3.Count))
            {
                return listLine;
            }
            var length = valList1.Count;
            var leftIndex = int.MaxValue - 1;
            double tmpVal = 0;
            for (var i = 0; i <= length; i++)
            {
                if (i > endIndex)
                {
                    break;
                }
                var styleFieldVal = styleFieldArr[i];
                if (styleFieldVal == INVISIBLE || double.IsNaN(styleFieldVal))
                {
                    continue;
                }
                var rightIndex = GetNearestCondition(i, styleFieldVal2, i, endIndex, false, false, styleFieldArr2);
                if (rightIndex == INVISIBLE || double.IsNaN(rightIndex))
                {
                    continue;
                }
                // The Field3 search starts after the Field2 bar, since overlap is not allowed.
                var rightIndex2 = GetNearestCondition(rightIndex, styleFieldVal3, i, endIndex, false, false, styleFieldArr3);
                if (INVISIBLE == rightIndex2 || double.IsNaN(rightIndex2))
                {
                    continue;
                }
                for (var j = leftIndex + 1; j < i; j++)
                {
                    if (j < beginIndex)
                    {
                        continue;
                    }

                    listLine.ListData.Add(new SeriesPointItem(_timeList[j], new List<double> { tmpVal }, styleFieldVal.ToString(), filledColor.ToString(), lineWidth));
                    lineInfo[_timeList[j]] = new line_with_base_info
                    {
                        ListOtherData = new List<double> { tmpVal },
                        ListData = new List<double> { tmpVal }
                    };
                    SetSeriesPointHighLowValue(tmpVal, listLine);
                }
                var val1 = valList1[i];
                var val2 = valList2[rightIndex];
                var val3 = valList3[rightIndex2];

                var valGap = (val2 - val1);
                var val4 = val3 + valGap * ratio;
                tmpVal = val4;
                // tmpVal is updated before this check, so an off-screen segment's level still
                // carries into the visible gap and tail fills.
                if (i < beginIndex)
                {
                    leftIndex = rightIndex2;
                    i = rightIndex2;
                    continue;
                }
                var temp1 = new SeriesPointItem(_timeList[i], new List<double> { val4 }, styleFieldVal.ToString(), filledColor.ToString(), lineWidth);
                listLine.ListData.Add(temp1);
                lineInfo[_timeList[i]] = new line_with_base_info
                {
                    ListOtherData = new List<double> { val4 },
                    ListData = new List<double> { val4 }
                };
                var temp2 = new SeriesPointItem(_timeList[rightIndex2], new List<double> { val4 }, rightIndex2.ToString(), filledColor.ToString(), lineWidth);
                listLine.ListData.Add(temp2);
                lineInfo[_timeList[rightIndex2]] = new line_with_base_info
                {
                    ListOtherData = new List<double> { val4 },
                    ListData = new List<double> { val4 }
                };
                leftIndex = rightIndex2;
                i = rightIndex2;
                SetSeriesPointHighLowValue(val4, listLine);
            }

            // Continues the last level through endIndex. If no segment was found, leftIndex + 1
            // equals int.MaxValue and this loop does not run.
            for (var j = leftIndex + 1; j <= endIndex; j++)
            {
                listLine.ListData.Add(new SeriesPointItem(_timeList[j], new List<double> { tmpVal }, "1", filledColor.ToString(), lineWidth));
                lineInfo[_timeList[j]] = new line_with_base_info
                {
                    ListOtherData = new List<double> { tmpVal },
                    ListData = new List<double> { tmpVal }
                };
                SetSeriesPointHighLowValue(tmpVal, listLine);
            }
            LineTypeDic.TryGetValue(lineType, out var type);
            if (type != LineType.Unknown)
            {
                listLine.type = type;
            }
            return listLine;
        }

        /// <summary>
        /// Straight form of the wave ruler: two points per segment, with the end moved one bar
        /// right while still before endIndex. Gaps and the tail extend the line by replacing its
        /// last point with one further right at the current level. Unlike the curve form, val4 is
        /// computed after the off-screen check, so off-screen segments leave the level unchanged.
        /// </summary>
        private SeriesListPoint GetDrawWaveRulerSeriesPoint(List<double> valList1, List<double> valList2, List<double> valList3,
            string lineType, Color filledColor, int beginIndex, int endIndex, List<double> styleFieldArr,
            int lineWidth, int styleFieldVal2, int styleFieldVal3, double ratio,
            List<double> styleFieldArr2, List<double> styleFieldArr3)
        {
            var listLine = new SeriesListPoint();
            if (valList1 == null || valList2 == null || valList3 == null || (valList1.Count != valList2.Count) || (valList1.Count != valList3.Count))
            {
                return listLine;
            }
            var length = valList1.Count;
            var leftIndex = int.MaxValue - 1;
            double tmpVal = 0;
            for (var i = 0; i <= length; i++)
            {
                if (i > endIndex)
                {
                    break;
                }
                var styleFieldVal = styleFieldArr[i];
                if (styleFieldVal == INVISIBLE || double.IsNaN(styleFieldVal))
                {
                    continue;
                }
                var rightIndex = GetNearestCondition(i, styleFieldVal2, i, endIndex, false, false, styleFieldArr2);
                if (rightIndex == INVISIBLE || double.IsNaN(rightIndex))
                {
                    continue;
                }
                var rightIndex2 = GetNearestCondition(rightIndex, styleFieldVal3, i, endIndex, false, false, styleFieldArr3);
                if (INVISIBLE == rightIndex2 || double.IsNaN(rightIndex2))
                {
                    continue;
                }
                for (var j = leftIndex + 1; j < i; j++)
                {
                    if (j < beginIndex)
                    {
                        continue;
                    }
                    var time = _timeList[j];
                    if (j + 1 < endIndex)
                    {
                        time = _timeList[j + 1];
                    }
                    if (listLine.ListData.Count >= 2)
                    {
                        listLine.ListData.RemoveAt(listLine.ListData.Count - 1);
                        listLine.ListData.Add(new SeriesPointItem(time, new List<double> { tmpVal }, styleFieldVal.ToString(), filledColor.ToString(), lineWidth));
                        SetSeriesPointHighLowValue(tmpVal, listLine);
                    }
                }
                var val1 = valList1[i];
                var val2 = valList2[rightIndex];
                var val3 = valList3[rightIndex2];

                if (i < beginIndex)
                {
                    leftIndex = rightIndex2;
                    i = rightIndex2;
                    continue;
                }
                var val4 = val3 + (val2 - val1) * ratio;
                tmpVal = val4;
                var temp1 = new SeriesPointItem(_timeList[i], new List<double> { val4 }, styleFieldVal.ToString(), filledColor.ToString(), lineWidth);
                listLine.ListData.Add(temp1);
                var time2 = _timeList[rightIndex2];
                if (rightIndex2 + 1 < endIndex)
                {
                    time2 = _timeList[rightIndex2 + 1];
                }
                var temp2 = new SeriesPointItem(time2, new List<double> { val4 }, rightIndex.ToString(), filledColor.ToString(), lineWidth);
                listLine.ListData.Add(temp2);
                leftIndex = rightIndex2;
                i = rightIndex2;
                SetSeriesPointHighLowValue(val4, listLine);
            }
            // Each step moves the last point toward endIndex. Example: leftIndex 7 and endIndex 10
            // place it at bar 9, then at bar 10, then again at bar 10, because bar 11 would be
            // past the end.
            for (var j = leftIndex + 1; j <= endIndex; j++)
            {
                if (listLine.ListData.Count < 2)
                {
                    break;
                }
                var time = _timeList[j];
                if (j + 1 <= endIndex)
                {
                    time = _timeList[j + 1];
                }
                listLine.ListData.RemoveAt(listLine.ListData.Count - 1);
                listLine.ListData.Add(new SeriesPointItem(time, new List<double> { tmpVal }, "1", filledColor.ToString(), lineWidth));
                SetSeriesPointHighLowValue(tmpVal, listLine);
            }
            LineTypeDic.TryGetValue(lineType, out var type);
            if (type != LineType.Unknown)
            {
                listLine.type = type;
            }
            return listLine;
        }

        /// <summary>
        /// Holds the last visible value across hidden bars, giving a stepped horizontal curve.
        /// Hidden bars before the first visible one are skipped. Example: visible at bar 3 with
        /// value 7 and hidden at bars 4 and 5 gives 7 at all three bars. Low and high start at
        /// double.MaxValue and double.MinValue, so they stay there when nothing is visible.
        /// </summary>
        private SeriesListPoint GetHorizontalCurveSeriesPoint(List<double> valList1, string lineType, Color filledColor,
            int beginIndex, int endIndex, List<double> styleFieldArr, int lineWidth, Dictionary<DateTime, line_with_base_info> lineInfo)
        {
            var listLine = new SeriesListPoint();
            var length = valList1.Count;
            var curValue = double.NaN;
            if (double.IsNaN(listLine.low))
            {
                listLine.low = double.MaxValue;
            }
            if (double.IsNaN(listLine.high))
            {
                listLine.high = double.MinValue;
            }
            for (var i = beginIndex; i <= length; i++)
            {
                if (i > endIndex)
                {
                    break;
                }
                var styleFieldVal = styleFieldArr[i];
                if (styleFieldVal == INVISIBLE || double.IsNaN(styleFieldVal))
                {
                    if (!double.IsNaN(curValue))
                    {
                        lineInfo[_timeList[i]] = new line_with_base_info
                        {
                            ListOtherData = new List<double> { curValue },
                            ListData = new List<double> { curValue }
                        };
                        var temp1 = new SeriesPointItem(_timeList[i], new List<double> { curValue }, styleFieldVal.ToString(), filledColor.ToString(), lineWidth);
                        listLine.ListData.Add(temp1);
                    }
                    continue;
                }
                var val1 = valList1[i];
                curValue = val1;
                var temp = new SeriesPointItem(_timeList[i], new List<double> { val1 }, styleFieldVal.ToString(), filledColor.ToString(), lineWidth);
                listLine.ListData.Add(temp);
                lineInfo[_timeList[i]] = new line_with_base_info
                {
                    ListOtherData = new List<double> { val1 },
                    ListData = new List<double> { val1 }
                };
                SetSeriesPointHighLowValue(val1, listLine);
            }

            LineTypeDic.TryGetValue(lineType, out var type);
            if (type != LineType.Unknown)
            {
                listLine.type = type;
            }
            return listLine;
        }

        /// <summary>
        /// Each visible bar starts a horizontal segment at its own value, ending at the next
        /// visible bar of the same condition column. i is not advanced, so consecutive segments
        /// chain. Example: visible at 2 and 6 gives a segment from 2 to 6 at val1[2]; bar 6 gets no
        /// segment unless another visible bar follows it.
        /// </summary>
        private SeriesListPoint GetDrawHorizontalStraightLineSeriesPoint(List<double> valList1, string lineType, Color filledColor,
            int beginIndex, int endIndex, List<double> styleFieldArr, int lineWidth, int styleField)
        {
            var listLine = new SeriesListPoint();
            var length = valList1.Count;
            for (var i = 0; i <= length; i++)
            {
                if (i > endIndex)
                {
                    break;
                }
                var styleFieldVal = styleFieldArr[i];
                if (styleFieldVal == INVISIBLE || double.IsNaN(styleFieldVal))
                {
                    continue;
                }
                var rightIndex = GetNearestCondition(i, styleField, i, endIndex, false, false, styleFieldArr);
                if (rightIndex == INVISIBLE || double.IsNaN(rightIndex))
                {
                    continue;
                }
                var val1 = valList1[i];
                // Bars before the visible range are skipped only after the search, so their end
                // bars are still free to start their own segments.
                if (i < beginIndex)
                {
                    continue;
                }
                var temp = new SeriesPointItem(_timeList[i], new List<double> { val1 }, styleFieldVal.ToString(), filledColor.ToString(), lineWidth);
                listLine.ListData.Add(temp);
                temp = new SeriesPointItem(_timeList[rightIndex], new List<double> { val1 }, rightIndex.ToString(), filledColor.ToString(), lineWidth);
                listLine.ListData.Add(temp);
                SetSeriesPointHighLowValue(val1, listLine);
            }
            LineTypeDic.TryGetValue(lineType, out var type);
            if (type != LineType.Unknown)
            {
                listLine.type = type;
            }
            return listLine;
        }

        /// <summary>
        /// One point per visible bar at its Field1 value. Slope and offset are applied from
        /// properties set by the caller.
        /// </summary>
        private SeriesListPoint GetSlopeStraightLineSeriesPoint(List<double> valList1, string lineType, Color filledColor,
           int beginIndex, int endIndex, List<double> styleFieldArr, int lineWidth)
        {
            var listLine = new SeriesListPoint();
            var length = valList1.Count;
            for (var i = beginIndex; i <= length; i++)
            {
                if (i > endIndex)
                {
                    break;
                }
                var styleFieldVal = styleFieldArr[i];
                if (styleFieldVal == INVISIBLE || double.IsNaN(styleFieldVal))
                {
                    continue;
                }
                var val1 = valList1[i];
                var temp = new SeriesPointItem(_timeList[i], new List<double> { val1 }, styleFieldVal.ToString(), filledColor.ToString(), lineWidth);
                listLine.ListData.Add(temp);
                SetSeriesPointHighLowValue(val1, listLine);
            }
            LineTypeDic.TryGetValue(lineType, out var type);
            if (type != LineType.Unknown)
            {
                listLine.type = type;
            }
            return listLine;
        }

        /// <summary>
        /// Each visible bar adds two identical zero-valued points at that bar's time.
        /// </summary>
        private SeriesListPoint GetVertLineSeriesPoint(string lineType, Color filledColor,
            int beginIndex, int endIndex, List<double> styleFieldArr, int lineWidth)
        {
            var listLine = new SeriesListPoint();
            // only current user visible range [_beginTime, _endTime] is drawing
            for (var i = beginIndex; i <= endIndex; i++)
            {
                var styleFieldVal = styleFieldArr[i];

                if (styleFieldVal == INVISIBLE || double.IsNaN(styleFieldVal))
                {
                    continue;
                }
                var temp = new SeriesPointItem(_timeList[i], new List<double> { 0 }, styleFieldVal.ToString(),
                    filledColor.ToString(), lineWidth);
                listLine.ListData.Add(temp);
                temp = new SeriesPointItem(_timeList[i], new List<double> { 0 }, styleFieldVal.ToString(),
                    filledColor.ToString(), lineWidth);
                listLine.ListData.Add(temp);
            }
            LineTypeDic.TryGetValue(lineType, out var type);
            if (type != LineType.Unknown)
            {
                listLine.type = type;
            }
            return listLine;
        }

        /// <summary>
        /// Each visible bar adds two zero-valued points carrying the condition value, with no
        /// colour or width. With isCheckLast, only the parser's last row is considered.
        /// </summary>
        private SeriesListPoint GetRectShapeSeriesPoint(string lineType,
            int beginIndex, int endIndex, List<double> styleFieldArr, int isCheckLast)
        {
            var listLine = new SeriesListPoint();
            for (var i = beginIndex; i <= endIndex; i++)
            {
                if (isCheckLast == 1)
                {
                    i = MyScriptParserDllImport.GetRowsCountCpp(_parserUniqueName) - 1;
                }
                var styleFieldVal = styleFieldArr[i];

                if (styleFieldVal == INVISIBLE || double.IsNaN(styleFieldVal))
                {
                    continue;
                }
                var temp = new SeriesPointItem(_timeList[i], new List<double> { 0 }, styleFieldVal.ToString());
                listLine.ListData.Add(temp);
                temp = new SeriesPointItem(_timeList[i], new List<double> { 0 }, styleFieldVal.ToString());
                listLine.ListData.Add(temp);
            }
            LineTypeDic.TryGetValue(lineType, out var type);
            if (type != LineType.Unknown)
            {
                listLine.type = type;
            }
            return listLine;
        }

        /// <summary>
        /// One point per visible bar. The value comes from valList1, or 0 when the index is past
        /// its end. With checkLast, only the parser's last row is used.
        /// </summary>
        private SeriesListPoint GetImageShapeSeriesPoint(List<double> valList1, string lineType,
            int beginIndex, int endIndex, List<double> styleFieldArr, int checkLast)
        {
            var listLine = new SeriesListPoint();
            if (valList1 == null)
            {
                return listLine;
            }

            for (var i = beginIndex; i <= endIndex; i++)
            {
                if (checkLast == 1)
                {
                    i = MyScriptParserDllImport.GetRowsCountCpp(_parserUniqueName) - 1;
                }
                var styleFieldVal = styleFieldArr[i];

                if (styleFieldVal == INVISIBLE || double.IsNaN(styleFieldVal))
                {
                    continue;
                }
                var temp = 0d;
                if (i <= valList1.Count - 1)
                {
                    temp = valList1[i];
                }

                var temp2 = new SeriesPointItem(_timeList[i], new List<double> { temp }, styleFieldVal.ToString());
                listLine.ListData.Add(temp2);
            }
            LineTypeDic.TryGetValue(lineType, out var type);
            if (type != LineType.Unknown)
            {
                listLine.type = type;
            }
            return listLine;
        }

        /// <summary>
        /// Builds (val1, val2) band points for every bar not marked INVISIBLE. Whenever the
        /// condition value changes between neighbouring bars, it records the pair of points at
        /// those two bars in CrossList, both labelled with the new value. lastVal starts at
        /// double.MinValue, so the first bar never counts as a change. Example: conditions 1, 1,
        /// INVISIBLE, 1 record changes at bars 2 and 3.
        /// </summary>
        private SeriesListPoint GetPolygonSeriesPoint(List<double> valList1,
            List<double> valList2,
            string lineType,
            Color filledColor,
            int beginIndex,
            int endIndex,
            List<double> styleFieldArr)
        {
            var listLine = new SeriesListPoint();
            if (valList1 == null || valList2 == null || (valList1.Count != valList2.Count))
            {
                return listLine;
            }
            var length = valList1.Count;
            double lastVal = double.MinValue;
            for (var i = beginIndex; i <= length; i++)
            {
                if (i > endIndex)
                {
                    break;
                }

                var styleFieldVal = styleFieldArr[i];
                if (lastVal != double.MinValue && styleFieldVal != lastVal)
                {
                    var lastPoint = new SeriesPointItem(_timeList[i - 1], new List<double> { valList1[i - 1], valList2[i - 1] }, styleFieldVal.ToString(), filledColor.ToString(), 1);
                    var curPoint = new SeriesPointItem(_timeList[i], new List<double> { valList1[i], valList2[i] }, styleFieldVal.ToString(), filledColor.ToString(), 1);
                    listLine.CrossList.Add(new Tuple<SeriesPointItem, SeriesPointItem>(lastPoint, curPoint));
                }
                // Hidden bars still update lastVal, so leaving a hidden run is also recorded as a
                // change.
                lastVal = styleFieldVal;
                if (styleFieldVal == INVISIBLE)
                {
                    continue;
                }
                var val1 = valList1[i];
                var val2 = valList2[i];
                var temp = new SeriesPointItem(_timeList[i], new List<double> { val1, val2 }, styleFieldVal.ToString(), filledColor.ToString(), 1);
                listLine.ListData.Add(temp);
                SetSeriesPointHighLowValue(val1, listLine);
                SetSeriesPointHighLowValue(val2, listLine);
            }
            LineTypeDic.TryGetValue(lineType, out var type);
            if (type != LineType.Unknown)
            {
                listLine.type = type;
            }
            return listLine;
        }

        /// <summary>
        /// Candle points store high, open, low and close in that order, in both ListData and
        /// ListOtherData. The series range from highs and lows is then passed through
        /// calc_candle_axis_info, whose min and max prices become the final low and high.
        /// </summary>
        private SeriesListPoint GetKLineSeriesPoint(
            string lineType,
            int beginIndex,
            int endIndex,
            List<double> styleFieldArr,
            List<double> closeArr,
            List<double> openArr,
            List<double> lowArr,
            List<double> highArr)
        {
            var listLine = new SeriesListPoint();
            // only current user visible range [_beginTime, _endTime] is drawing
            for (var i = beginIndex; i <= endIndex; i++)
            {
                var styleFieldVal = styleFieldArr[i];
                if (styleFieldVal == INVISIBLE)
                {
                    continue;
                }
                var high = highArr[i];
                var low = lowArr[i];
                var open = openArr[i];
                var close = closeArr[i];
                var temp = new SeriesPointItem(_timeList[i], new List<double> { high, open, low, close })
                {
                    ListOtherData = new List<double> { high, open, low, close }
                };
                listLine.ListData.Add(temp);
                SetSeriesPointHighLowValue(high, listLine);
                SetSeriesPointHighLowValue(low, listLine);
            }
            BarSchemes.TryGetValue(lineType, out var schemes);
            if (schemes != Color_Schemes.Custom)
            {
                listLine.schemes = schemes;
            }
            LineTypeDic.TryGetValue(lineType, out var type);
            if (type != LineType.Unknown)
            {
                listLine.type = type;
            }
            var low1 = listLine.low;
            var high1 = listLine.high;

            var calcRange = new calc_candle_axis_info(low1, high1);
            listLine.low = calcRange.m_minprice;
            listLine.high = calcRange.m_maxprice;
            listLine.width = 1;
            return listLine;
        }

        /// <summary>
        /// Asks the parser for every variable field id as a JSON int array and loads each column in
        /// parallel into a concurrent dictionary. An empty string or "[]" gives an empty
        /// dictionary, which makes PlotParameterDataInit return early. A column that fails to load
        /// is stored as null.
        /// </summary>
        private ConcurrentDictionary<int, List<double>> GetScriptParserData()
        {
            var dic = new ConcurrentDictionary<int, List<double>>();
            var count = MyScriptParserDllImport.GetRowsCountCpp(_parserUniqueName);
            var ptr = MyScriptParserDllImport.GetAllVariableFieldIdList(_parserUniqueName);
            var idListStr = Marshal.PtrToStringUni(ptr);
            MyScriptParserDllImport.DeletePtrVal(ptr);
            if (string.IsNullOrEmpty(idListStr) || "[]" == idListStr)
            {
                return dic;
            }

            var idList = JsonHelper.DeserializeObjectByString<List<int>>(idListStr);
            if (idList != null)
            {
                Parallel.ForEach(idList, (item) =>
                {
                    if (dic.ContainsKey(item))
                    {
                        return;
                    }
                    dic[item] = GetDataArrayList(item, count - 1, count);
                });
            }
            return dic;
        }

        /// <summary>
        /// Deserializes the parser's JSON array response into IndicatorDataResp and turns missing
        /// entries into NaN. Any exception gives null, as does a response with no Data.
        /// </summary>
        private List<double> GetDataArrayList(int fieldId, int startIndex, int count)
        {
            try
            {
                var ptr = MyScriptParserDllImport.GetDataArrayCpp(_parserUniqueName, fieldId, startIndex, count);
                var dataStr = Marshal.PtrToStringUni(ptr);
                MyScriptParserDllImport.DeletePtrVal(ptr);
                // The using declarations dispose the stream and readers when the try block ends.
                using var stream = new MemoryStream(Encoding.UTF8.GetBytes(dataStr));
                using var textReader = new StreamReader(stream);
                using var reader = new JsonTextReader(textReader);
                var res = new JsonSerializer().Deserialize<IndicatorDataResp>(reader);
                if (res == null || res.Data == null)
                {
                    return null;
                }
                var resCount = res.Data.Count;
                res.RealData = new List<double>(resCount);
                for (var i = 0; i < resCount; i++)
                {
                    if (!res.Data[i].HasValue)
                    {
                        res.RealData.Add(double.NaN);// 超出序列返回NaN
                        continue;
                    }
                    res.RealData.Add(res.Data[i].Value);
                }
                return res.RealData;
            }
            catch (Exception)
            {
                // ignored
            }
            return null;
        }

        /// <summary>
        /// Returns a cached column or loads and caches it. Negative ids are not read as arrays:
        /// INVALID_FIELD_ID gives an all-zero column of the current row count, and other negative
        /// ids are read value by value. Non-negative ids go through GetDataArrayList and are cached
        /// even when null. Because seriesData is the shared cache, columns loaded here are later
        /// refreshed on pushes.
        /// </summary>
        private List<double> GetLocalTempSeriesData(ConcurrentDictionary<int, List<double>> seriesData,
            int field)
        {
            if (seriesData.TryGetValue(field, out var resVals))
            {
                return resVals;
            }
            var count = MyScriptParserDllImport.GetRowsCountCpp(_parserUniqueName);
            if (field < 0)
            {
                resVals = new List<double>(new double[count]);
                if (field != INVALID_FIELD_ID)
                {
                    for (var i = 0; i < count; i++)
                    {
                        var val = MyScriptParserDllImport.GetValueCpp(_parserUniqueName, field, i);
                        resVals[i] = val;
                    }
                }
                seriesData.TryAdd(field, resVals);
                return resVals;
            }
            resVals = GetDataArrayList(field, count - 1, count);
            seriesData[field] = resVals;
            return resVals;
        }

        /// <summary>
        /// Rewrites rows from beginIndex up to rowsCount - 1 and appends rows past the column's
        /// end. Example: a 100-entry column with beginIndex 99 and rowsCount 101 replaces index 99
        /// and appends index 100. An uncached field is left alone.
        /// </summary>
        private void UpdateLocalSeriesData(int field, int beginIndex, int rowsCount)
        {
            if (_localCalculateFeildValDic.TryGetValue(field, out var curVals))
            {
                var curCount = curVals.Count;
                for (var i = beginIndex; i < rowsCount; i++)
                {
                    var val = MyScriptParserDllImport.GetValueCpp(_parserUniqueName, field, i);
                    if (i < curCount)
                    {
                        curVals[i] = val;
                        continue;
                    }
                    curVals.Add(val);
                }
            }
        }

        /// <summary>
        /// Formats the time as 14 digits (year, month, day, hour, minute, second) and parses them
        /// as a long, giving the parser's time key; parse failure gives -1.
        /// </summary>
        public static long ToParserFormatTime(DateTime time)
        {
            if (!long.TryParse(time.ToString("yyyyMMddHHmmss"), out var transformedTime))
            {
                return -1;
            }
            return transformedTime;
        }

        /// <summary>
        /// Builds a JSON array with one object per candle, in sorted time order. Key "1" holds the
        /// formatted time and every other key holds a field id and its value. Source key 1 is
        /// skipped so it cannot collide with the time.
        /// </summary>
        private static string GetTransformedJsonStr(SortedDictionary<DateTime, Dictionary<uint, double>> historyData)
        {
            var jItems = new JArray();
            foreach (var item in historyData)
            {
                var dataItem = new JObject { { "1", ToParserFormatTime(item.Key) } };
                foreach (var valPair in item.Value)
                {
                    if (valPair.Key == 1)
                    {
                        continue;
                    }
                    dataItem.Add(valPair.Key.ToString(), valPair.Value);
                }
                jItems.Add(dataItem);
            }
            return jItems.ToString();
        }
        #endregion

        /// <summary>
        /// An empty candle set returns immediately and leaves every earlier result in place. The
        /// period check runs before _lastPeriod is replaced, and the time lists are rebuilt before
        /// either calculation path reads them. If the script throws, _lastPeriod keeps its old
        /// value while the time lists already hold the new candles.
        /// </summary>
        public void Calculate(Period period,
            SortedDictionary<DateTime, Dictionary<uint, double>> candleData,
            bool isPush)
        {
            if (candleData.Count == 0)
            {
                return;
            }
            _isTheSamePeriod = !_lastPeriod.IsBad() && period == _lastPeriod;
            _timeList = candleData.Keys.ToList();
            _localDateTimeList = new ReadOnlyCollection<DateTime>(candleData.Keys.ToArray());
            if (isPush)
            {
                CalculateLatestData(candleData);
            }
            else
            {
                CalculateScriptParserData(candleData);
            }
            _lastPeriod = period;
        }

        /// <summary>
        /// Resets the period and sound bookkeeping and empties the cached columns. The dictionary
        /// is emptied rather than set to null, so PlotParameterDataInit returns empty results,
        /// while a later push still passes CalculateLatestData's null check.
        /// </summary>
        public void ClearData()
        {
            _lastPeriod = null;
            _isTheSamePeriod = false;
            _lastEndIndex = 0;
            _localDateTimeList = null;
            _localCalculateFeildValDic?.Clear();
        }
    }
}
