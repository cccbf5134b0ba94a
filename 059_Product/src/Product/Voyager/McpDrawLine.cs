/*
 * Turns a drawing-type name plus a JSON description into chart anchor points, hands them to
 * DrawLineService, and returns the service result as a JObject with chart context added.
 * AddDrawLineAsync first reads Width and Style. It then picks a branch by drawingType that decides
 * how many anchors (one, two or three) are read from fixed JSON keys. A horizontal line takes its
 * time anchor from the last cached candle of a visible main chart. After the service call,
 * EnrichDrawLineResult adds cloud_id, market, code, period and security name from the
 * DrawlineManager singleton's current function, and AttachErrorMeta adds a readable error for
 * known time and price failures. The class keeps no fields, and most failures are logged and
 * turned into null or false.
 */
using Weldalio.DataVisualization;
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.DataVisualization.Interface;
using Weldalio.DrawLineLib;
using Weldalio.DrawLineLib.ConfigModels;
using Weldalio.DrawLineLib.Graphics;
using Weldalio.DrawLineLib.Interfaces;
using Weldalio.Sdk;
using Weldalio.Sdk.StockNameQuery;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.DataModel.Business;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Threading.Tasks;
using ToolType = Weldalio.DrawLineLib.ConfigModels.ToolType;

namespace Product.Voyager
{

    /// <summary>
    /// 画线绘制接口
    /// </summary>
    public class McpDrawLine : IMcpDrawLine
    {
		//K线中获取所在MainChartGroup
        private static MainChartGroup GetMainChartGroup(IDrawLineChartFunction drawLineChartFunction)
        {
            // Starts from the chart's canvas cast to DependencyObject. A null function, or a
            // canvas that is not a DependencyObject, gives null here, so the loop is skipped and
            // null is returned.
            var dependencyObject = drawLineChartFunction?.CurrentCanvas as DependencyObject;
            while (dependencyObject != null)
            {
                if (dependencyObject is MainChartGroup mainChartGroup)
                    return mainChartGroup;

                // Walks up the WPF visual tree one parent at a time. Reaching the root, where
                // GetParent returns null, ends the loop with no match.
                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
            }

            return null;
        }

        /// <summary>
        /// Finds the time of the last cached candle on a visible main chart, for use as the time
        /// anchor of a horizontal line, which carries only a price. Returns null when there is no
        /// manager, no visible main chart, no candle data or an empty cache. On any exception it
        /// logs and also returns null.
        /// </summary>
        private static DateTime? TryGetLastCandleDateTime()
        {
            try
            {
                DrawlineManager manager = DrawlineManager.GetInstance();
                if (manager == null)
                    return null;

                List<IDrawLineChartFunction> mainCandleFunctions = new List<IDrawLineChartFunction>();
                foreach (var item in manager.DrawLineChartFunctions)
                {
                    // Deputy charts and hidden canvases are skipped, so only a main chart the user
                    // can see supplies the anchor.
                    if (!item.IsDeputyChart && item.CurrentCanvas.IsVisible)
                        mainCandleFunctions.Add(item);
                }

                if (mainCandleFunctions == null || !mainCandleFunctions.Any())
                    return null;

                // Prefers a chart that sits inside a MainChartGroup, and otherwise takes the first
                // visible main chart. If the chosen item is not a DrawLineChartFunction, the cast
                // gives null and the data lookup below returns null.
                DrawLineChartFunction chartFunction = mainCandleFunctions.FirstOrDefault(item => GetMainChartGroup(item) != null) as DrawLineChartFunction
                                                   ?? mainCandleFunctions.First() as DrawLineChartFunction;
                var data = chartFunction?.DataProvider?.candleDataCollection;
                if (data == null)
                    return null;

                List<DateTime> keys = data.GetAllCandleCacheData().Keys.ToList();
                if (keys.Count == 0)
                    return null;

                // Takes the last key in the order the candle cache returns its keys.
                return keys.Last();
            }
            catch (Exception ex)
            {
                LoggerAi.Error("TryGetLastCandleDateTime 获取最后时间点失败: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Logs and forwards to DrawLineService.DeleteDrawLine. Any exception becomes false, so
        /// callers only ever see a boolean.
        /// </summary>
        public bool RemoveDrawLine(string name, string uuid)
        {
            try
            {
                LoggerAi.Step("RemoveDrawLine name=" + name);
                return DrawLineService.DeleteDrawLine(name, uuid);
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"RemoveDrawLine 异常: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Returns null for a null drawInfo, a missing required date, an unsupported type, a null
        /// service result or any exception. Only a horizontal line with no candle anchor gets an
        /// explicit failure object with success false and a message.
        /// </summary>
        public async Task<JObject> AddDrawLineAsync(string drawingType, JObject drawInfo)
        {
            try
            {
                LoggerAi.Step("AddDrawLineAsync " + drawingType);
                if (drawInfo == null)
                {
                    LoggerAi.Error("[addDrawingTool] drawInfo 参数为 null");
                    return null;
                }
                
                LoggerAi.Info($"[addDrawingTool] McpDrawLine 接收参数: {drawInfo}");
                
                // Defaults are width 2 and style 0 when the keys are absent. Value<int>() converts
                // numeric strings, so {"Width":"3"} gives 3, while "abc" throws. The inner catch
                // logs the raw values and rethrows, so the outer catch logs again and returns
                // null.
                int width = 2, style = 0;
                try
                {
                    var widthStr = drawInfo["Width"]?.ToString();
                    var styleStr = drawInfo["Style"]?.ToString();
                    
                    LoggerAi.Info($"[addDrawingTool] 参数原始值: Width={widthStr}(type:{drawInfo["Width"]?.Type}), Style={styleStr}(type:{drawInfo["Style"]?.Type})");
                    
                    width = drawInfo["Width"]?.Value<int>() ?? 2;
                    style = drawInfo["Style"]?.Value<int>() ?? 0;
                    
                    LoggerAi.Info($"[addDrawingTool] 参数解析成功: Width={width}, Style={style}");
                }
                catch (Exception ex)
                {
                    LoggerAi.Error($"[addDrawingTool] 参数解析异常: Width或Style格式错误. Width={drawInfo["Width"]?.ToString()}, Style={drawInfo["Style"]?.ToString()}, 异常: {ex.Message}");
                    throw;
                }
                
                // Anchors are added in order. Each branch adds the count its tool is built from:
                // one for markers and vertical or horizontal lines, two for the two-point tools
                // and three for the triangle.
                var points = new List<LinePointItem>();

                DrawLineResult result;
				if (drawingType == "HorizontalLine") // 与python模块对接的字段
                {
                    // A missing price becomes 0. The color string is passed as given, with no
                    // NormalizeStyleColor step and no style options.
                    double price = drawInfo["price"]?.ValueAsDouble() ?? 0;
                    string color = drawInfo["color"]?.ValueAsString(); // 获取颜色参数
                    DateTime? anchorDate = TryGetLastCandleDateTime();
                    if (anchorDate == null)
                    {
                        LoggerAi.Error("[addDrawingTool] 添加水平线失败：无法获取K线数据");
                        return new JObject { ["success"] = false, ["message"] = "添加水平线失败：无法获取K线数据" };
                    }
                    // The point width is fixed at 1 here, while the other point-and-price branches
                    // put the parsed width into each point. The parsed line width still goes to
                    // the service separately.
                    points.Add(new LinePointItem(anchorDate.Value, price, color, 1, "")); // 使用颜色参数
                    LoggerAi.Info(string.Format("AddDrawLine HorizontalLine \r\n dateTime={0:yyyyMMdd}, \r\n price={1}, \r\n color={2}\r\n ", anchorDate, price, color));
                    result = await DrawLineService.AddDrawLineAsync(ToolType.HorizonLine, points, width, style, null);
                }
                else if (drawingType == "VerticalLine")
                {
                    // A vertical line needs only a date. The price is set to 0, and an absent or
                    // empty date returns null with no message.
                    string dateStr = drawInfo["date"]?.ToString();
                    if (string.IsNullOrEmpty(dateStr)) return null;
                    var date = McpServiceBase.ToDateTime(dateStr);
                    string color = drawInfo["color"]?.ValueAsString();
                    points.Add(new LinePointItem(date, 0, color, 1, ""));
                    result = await DrawLineService.AddDrawLineAsync(ToolType.VerticalLine, points, width, style, null);
                }
                else if (drawingType == "ArrowMarkUp" || drawingType == "ArrowMarkDown" || drawingType == "Text")
                {
                    // Markers and text use one date and price anchor plus a label, defaulting to
                    // an empty string. TryBuildStyleOptions returns null on a parse error, so bad
                    // styling does not stop the add.
                    string dateStr = drawInfo["date"]?.ToString();
                    if (string.IsNullOrEmpty(dateStr)) return null;
                    var date = McpServiceBase.ToDateTime(dateStr);
                    double price = drawInfo["price"]?.ValueAsDouble() ?? 0;
                    string color = drawInfo["color"]?.ValueAsString();
                    string label = drawInfo["label"]?.ValueAsString() ?? "";
                    var styleOptions = TryBuildStyleOptions(drawInfo);
                    points.Add(new LinePointItem(date, price, color, width, label));
                    LoggerAi.Info($"AddDrawLine {drawingType} \r\n date={date:yyyyMMdd}, \r\n price={price},\r\n  color={color}, \r\n width={width}, \r\n label={label}");
                    result = await DrawLineService.AddDrawLineAsync(GetToolType(drawingType), points, width, style, styleOptions);
                }
                else if (drawingType == "StraightLine" || drawingType == "RayLine" ||
                         drawingType == "SegmentLine" || drawingType == "ArrowLine" || 
                         drawingType == "Rectangle" || drawingType == "EquidistantCycle" || 
                         drawingType == "GoldenSection" || drawingType == "GannAngle" || 
                         drawingType == "AmplitudeRuler" || drawingType == "FibonacciCycle" || 
                         drawingType == "TimeRuler" || drawingType == "SpeedResistance" || 
                         drawingType == "BoxLine" || drawingType == "PercentageRetracement" ||
                         drawingType == "Callout")
                {
                    // For two-point tools, date and price give the start anchor and date_end and
                    // price_end give the end anchor. Both dates are required. A missing price
                    // defaults to 0, so price 10.5 with no price_end gives an end price of 0.
                    string dateStartStr = drawInfo["date"]?.ToString();
                    string dateEndStr = drawInfo["date_end"]?.ToString();
                    if (string.IsNullOrEmpty(dateStartStr) || string.IsNullOrEmpty(dateEndStr)) return null;
                    var dateStart = McpServiceBase.ToDateTime(dateStartStr);
                    var dateEnd = McpServiceBase.ToDateTime(dateEndStr);
                    double priceStart = drawInfo["price"]?.ValueAsDouble() ?? 0;
                    double priceEnd = drawInfo["price_end"]?.ValueAsDouble() ?? 0;
                    string color = drawInfo["color"]?.ValueAsString();
                    string label = drawInfo["label"]?.ValueAsString() ?? "";
                    var styleOptions = TryBuildStyleOptions(drawInfo);

                    points.Add(new LinePointItem(dateStart, priceStart, color, width, label));
                    points.Add(new LinePointItem(dateEnd, priceEnd, color, width, label));
                    LoggerAi.Info($"AddDrawLine {drawingType} \r\n start={dateStart:yyyyMMdd}, \r\n end={dateEnd:yyyyMMdd}, \r\n price={priceStart}, \r\n price_end={priceEnd}, \r\n color={color}, \r\n width={width}, \r\n label={label}");
                    result = await DrawLineService.AddDrawLineAsync(GetToolType(drawingType), points, width, style, styleOptions);
                }
                else if (drawingType == "Triangle")
                {
                    // 三角形需要3个点
                    string date1Str = drawInfo["date"]?.ToString();
                    // The triangle reads date/price, date2/price2 and date3/price3, and all three
                    // dates must be present. It is added with null style options, so LineColor,
                    // fill and text keys are ignored for triangles.
                    string date2Str = drawInfo["date2"]?.ToString();
                    string date3Str = drawInfo["date3"]?.ToString();
                    if (string.IsNullOrEmpty(date1Str) || string.IsNullOrEmpty(date2Str) || string.IsNullOrEmpty(date3Str)) return null;
                    
                    var date1 = McpServiceBase.ToDateTime(date1Str);
                    var date2 = McpServiceBase.ToDateTime(date2Str);
                    var date3 = McpServiceBase.ToDateTime(date3Str);
                    double price1 = drawInfo["price"]?.ValueAsDouble() ?? 0;
                    double price2 = drawInfo["price2"]?.ValueAsDouble() ?? 0;
                    double price3 = drawInfo["price3"]?.ValueAsDouble() ?? 0;
                    string color = drawInfo["color"]?.ValueAsString();
                    string label = drawInfo["label"]?.ValueAsString() ?? "";

                    points.Add(new LinePointItem(date1, price1, color, width, label));
                    points.Add(new LinePointItem(date2, price2, color, width, label));
                    points.Add(new LinePointItem(date3, price3, color, width, label));
                    LoggerAi.Info($"AddDrawLine {drawingType} \r\n time1={date1:yyyyMMdd}, \r\n time2={date2:yyyyMMdd}, \r\n time3={date3:yyyyMMdd},\r\n price={price1}, \r\n price2={price2}, \r\n price3={price3}, \r\n color={color}, \r\n width={width}, \r\n label={label}");
                    result = await DrawLineService.AddDrawLineAsync(GetToolType(drawingType), points, width, style, null);
                }
                else
                {
                    // Unknown types are logged at Info level and return null, not an error object.
                    LoggerAi.Info("AddDrawLineAsync 不支持的 drawingType: " + drawingType);
                    return null;
                }

                // The typed result is kept alongside its JSON form. AttachErrorMeta reads
                // per-anchor error types from the typed results while checking is_all_success on
                // the JSON.
                if (result != null)
                {
                    var resultObject = await EnrichDrawLineResult(McpServiceBase.ConvertDrawLineResultToJObject(result));
                    AttachErrorMeta(resultObject, drawingType, result);
                    return resultObject;
                }
                return null;
            }
            catch (Exception ex)
            {
                LoggerAi.Error("AddDrawLineAsync 异常: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Adds error_type and a readable error text when the add was not fully successful. Only
        /// the first failure with INVALID_TIME_ANCHOR, TIME_OUT_OF_RANGE or PRICE_OUT_OF_RANGE is
        /// reported; other failures leave the object unchanged. Exceptions are logged and
        /// swallowed.
        /// </summary>
        private static void AttachErrorMeta(JObject jObject, string drawingType, DrawLineResult result)
        {
            try
            {
                // A missing is_all_success counts as false, so metadata can still be attached.
                if (jObject == null || result?.Results == null || (jObject["is_all_success"]?.Value<bool>() ?? false))
                    return;
                var first = result.Results.FirstOrDefault(r =>
                    !r.IsSuccess && (r.ErrorType == "INVALID_TIME_ANCHOR" || r.ErrorType == "TIME_OUT_OF_RANGE" || r.ErrorType == "PRICE_OUT_OF_RANGE"));
                if (first == null) return;

                var actionName = GetDrawLineTypeName(drawingType);
                // The display name comes from GetDrawLineTypeName, so "Rectangle" gives "添加矩形失败："
                // followed by the service message.
                string friendlyError = $"添加{actionName}失败：" + first.Message;
                jObject["error_type"] = first.ErrorType;

                // Only price failures get the visible range. For example, an axis range of 10.123
                // to 12.456 adds priceRange {low: 10.12, high: 12.46} and appends " 10.12 ~ 12.46"
                // to the message.
                if (first.ErrorType == "PRICE_OUT_OF_RANGE")
                {
                    var priceRange = TryGetVisiblePriceRange();
                    if (priceRange != null)
                    {
                        jObject["priceRange"] = priceRange;
                        friendlyError =
                            $"{friendlyError} {priceRange["low"]?.Value<double>():F2} ~ {priceRange["high"]?.Value<double>():F2}";
                    }
                }

                // Written last, so the range suffix is included when one was found.
                jObject["error"] = friendlyError;
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"AttachErrorMeta 异常: {ex.Message}");
            }
        }

        /// <summary>
        /// Reads the first Y-axis range of the current function. When there is no current function,
        /// or it is not a DrawLineChartFunction, it uses the first visible main candle chart
        /// instead. Low and high are rounded to two decimals. Returns null when there are no ranges
        /// or on an exception.
        /// </summary>
        private static JObject TryGetVisiblePriceRange()
        {
            try
            {
                var manager = DrawlineManager.GetInstance();
                var function = manager?.CurrentFunc as DrawLineChartFunction
                            ?? manager?.DrawLineChartFunctions.OfType<DrawLineChartFunction>().FirstOrDefault(item =>
                                item.IsCandle() && !item.IsDeputyChart && item.CurrentCanvas != null && item.CurrentCanvas.IsVisible);
                var axisRanges = function?.DataProvider?.candleDataCollection?.GetYAxis()?.ranges;
                if (axisRanges == null || axisRanges.Count == 0)
                    return null;

                return new JObject
                {
                    ["low"] = Math.Round(axisRanges[0].min, 2),
                    ["high"] = Math.Round(axisRanges[0].max, 2)
                };
            }
            catch (Exception ex)
            {
                LoggerAi.Error("TryGetVisiblePriceRange 异常: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Maps the wire names to the Chinese display names used in error messages. Any other name
        /// gives the generic "画线".
        /// </summary>
        private static string GetDrawLineTypeName(string drawingType)
        {
            switch (drawingType)
            {
                case "HorizontalLine": return "水平线";
                case "VerticalLine": return "垂直线";
                case "ArrowMarkUp": return "上箭头标记";
                case "ArrowMarkDown": return "下箭头标记";
                case "Text": return "文本";
                case "StraightLine": return "直线";
                case "RayLine": return "射线";
                case "SegmentLine": return "线段";
                case "ArrowLine": return "箭头线";
                case "Rectangle": return "矩形";
                case "EquidistantCycle": return "等周期线";
                case "GoldenSection": return "黄金分割";
                case "GannAngle": return "江恩角度线";
                case "AmplitudeRuler": return "幅度尺";
                case "FibonacciCycle": return "斐波那契周期";
                case "TimeRuler": return "时间尺";
                case "SpeedResistance": return "速度阻力线";
                case "BoxLine": return "箱体线";
                case "PercentageRetracement": return "百分比回撤";
                case "Callout": return "标注";
                case "Triangle": return "三角形";
                default: return "画线";
            }
        }

        /// <summary>
        /// Any type missing from this switch maps to ToolType.Pointer (no drawing tool); each name is the drawing library's tool of that kind. A type added to a two-point
        /// branch in AddDrawLineAsync also needs a case here.
        /// </summary>
        private ToolType GetToolType(string drawingType)
        {
            switch (drawingType)
            {
				case "ArrowMarkUp": return ToolType.ArrowMarkUp;
				case "ArrowMarkDown": return ToolType.ArrowMarkDown;
				case "Text": return ToolType.Text;
                case "StraightLine": return ToolType.StraightLine;
                // For this case and some below, the wire name differs from the library name:
                // RayLine maps to HalfLine, SegmentLine to Line and BoxLine to NewBoxLine.
                case "RayLine": return ToolType.HalfLine;
                case "SegmentLine": return ToolType.Line;
                case "ArrowLine": return ToolType.ArrowLine;
                case "Rectangle": return ToolType.Rectangle;
                case "EquidistantCycle": return ToolType.PeriodLine;
                case "GoldenSection": return ToolType.GoldenSectionLine;
                case "GannAngle": return ToolType.JiangEnAngleLine;
                case "AmplitudeRuler": return ToolType.AmplitudeRuler;
                case "FibonacciCycle": return ToolType.FibPeriodLine;
                case "TimeRuler": return ToolType.TimeRuler;
                case "SpeedResistance": return ToolType.SpeedResistance;
                case "BoxLine": return ToolType.NewBoxLine;
                case "PercentageRetracement": return ToolType.PercentageLine;
                case "Triangle": return ToolType.Triangle;
                case "Callout": return ToolType.Callout;
                default: return ToolType.Pointer;
            }
        }

        /// <summary>
        /// Wraps BuildStyleOptions so that a malformed style value is logged and yields null
        /// options, and the drawing is still sent to the service.
        /// </summary>
        private static DrawLineService.DrawingStyleOptions TryBuildStyleOptions(JObject drawInfo)
        {
            try
            {
                return BuildStyleOptions(drawInfo);
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"[addDrawingTool] 样式参数解析异常: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// LineColor is preferred, and color is used only when LineColor normalizes to null
        /// (absent). Fill and text colors have no fallback. Each color passes through
        /// NormalizeStyleColor.
        /// </summary>
        private static DrawLineService.DrawingStyleOptions BuildStyleOptions(JObject drawInfo)
        {
            string lineColor = NormalizeStyleColor(drawInfo["LineColor"]?.ValueAsString());
            if (lineColor == null)
                lineColor = NormalizeStyleColor(drawInfo["color"]?.ValueAsString());

            string fillColor = NormalizeStyleColor(drawInfo["fill_color"]?.ValueAsString());
            string textColor = NormalizeStyleColor(drawInfo["TextColor"]?.ValueAsString());
            // Non-numeric or blank opacities become null. Numeric ones are clamped to the range 0
            // to 1 below, so 1.5 becomes 1 and -0.2 becomes 0.
            double? lineOpacity = TryParseDouble(drawInfo["LineOpacity"]);
            double? fillOpacity = TryParseDouble(drawInfo["FillOpacity"]);

            return new DrawLineService.DrawingStyleOptions
            {
                LineColor = lineColor,
                LineOpacity = lineOpacity.HasValue ? Math.Max(0d, Math.Min(1d, lineOpacity.Value)) : null,
                FillColor = fillColor,
                FillOpacity = fillOpacity.HasValue ? Math.Max(0d, Math.Min(1d, fillOpacity.Value)) : null,
                TextColor = textColor,
                TextSize = ParseTextSize(drawInfo)
            };
        }

        /// <summary>
        /// Null, blank and "#"-prefixed colors pass through unchanged. The ten listed names, in any
        /// case and with or without a "Brush." prefix, map to the shade-6 brush key, so "Red" and
        /// "brush.red" both give "Brush.Red6". Any other value, such as "Brush.Purple", is returned
        /// exactly as given, prefix included.
        /// </summary>
        private static string NormalizeStyleColor(string color)
        {
            if (string.IsNullOrWhiteSpace(color) || color.StartsWith("#", StringComparison.Ordinal))
                return color;

            string name = color.StartsWith("Brush.", StringComparison.OrdinalIgnoreCase)
                ? color.Substring("Brush.".Length)
                : color;

            switch (name.ToLowerInvariant())
            {
                case "red": return "Brush.Red6";
                case "green": return "Brush.Green6";
                case "blue": return "Brush.Blue6";
                case "yellow": return "Brush.Yellow6";
                case "cyan": return "Brush.Cyan6";
                case "orange": return "Brush.Orange6";
                case "pink": return "Brush.Pink6";
                case "gold": return "Brush.Gold6";
                case "gray": return "Brush.Gray6";
                case "darkblue": return "Brush.DarkBlue6";
                default: return color;
            }
        }

        private static int? ParseTextSize(JObject drawInfo)
        {
            // TextSize must parse as an invariant-culture integer, so 14 or "14" gives 14. A value
            // of 14.5, or a missing key, gives null.
            string text = drawInfo["TextSize"]?.ToString();
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : null;
        }

        /// <summary>
        /// Invariant culture is tried first, so "0.5" parses on any machine. The current-culture
        /// retry accepts forms like "0,5" where the comma is the decimal separator; otherwise the
        /// result is null.
        /// </summary>
        private static double? TryParseDouble(JToken token)
        {
            string text = token?.ToString();
            if (string.IsNullOrWhiteSpace(text))
                return null;

            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                return value;

            return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value) ? value : null;
        }

        /// <summary>
        /// Adds context to every entry of the "results" and "successful_lines" arrays. cloud_id is
        /// matched by line_id against each graphic's McpInteractionId, and market, code, period and
        /// security_name come from the current drawing function. The input is returned unchanged
        /// when there is no current function or graphics list. On an exception the object is
        /// returned as far as it was enriched.
        /// </summary>
        private static async Task<JObject> EnrichDrawLineResult(JObject result)
        {
            if (result == null) return result;

            try
            {
                var drawingFunction = DrawlineManager.GetInstance()?.CurrentFunc;
                if (drawingFunction == null)
                    return result;

                var security = drawingFunction.CurrentSecurity;
                string market = security?.Market?.ToString();
                string code = security?.Code?.ToString();
                // Candle charts report their period's real id. Other charts report the fixed value
                // 8192.
                string period = drawingFunction.IsCandle()
                    ? drawingFunction.GetPeriod()?.GetRealId().ToString()
                    : 8192.ToString();
                string securityName = security != null
                    ? await TryGetSecurityName(security)
                    : null;
                var graphicsList = drawingFunction.GraphicsList;
                if (graphicsList == null)
                    return result;

                // Entries with an empty McpInteractionId are skipped, and when ids repeat the
                // first graphic in list order wins.
                var graphicsByMcpId = new Dictionary<string, GraphicsBase>(graphicsList.Count);
                foreach (var graphics in graphicsList)
                {
                    var mcpId = graphics.McpInteractionId;
                    if (!string.IsNullOrEmpty(mcpId) && !graphicsByMcpId.ContainsKey(mcpId))
                        graphicsByMcpId[mcpId] = graphics;
                }

                EnrichResultArray(result, "results", graphicsByMcpId, market, code, period, securityName);
                EnrichResultArray(result, "successful_lines", graphicsByMcpId, market, code, period, securityName);
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"EnrichDrawLineResult 异常: {ex.Message}");
            }

            return result;
        }

        private static void EnrichResultArray(JObject result, string arrayName,
            Dictionary<string, GraphicsBase> graphicsByMcpId,
            string market, string code, string period, string securityName)
        {
            // An absent or non-array key is skipped. A non-object element makes Cast throw, which
            // EnrichDrawLineResult catches and logs, leaving later items without context.
            if (!(result[arrayName] is JArray array))
                return;

            foreach (JObject item in array.Cast<JObject>())
            {
                string lineId = item["line_id"]?.ToString();
                // cloud_id is added only when line_id matches a graphic. Other entries keep
                // whatever the conversion produced.
                if (!string.IsNullOrEmpty(lineId) && graphicsByMcpId.TryGetValue(lineId, out var graphics))
                    item["cloud_id"] = graphics.CloudID.ToString();

                // Empty values are not written, so a missing market, code, period or name leaves
                // the item's existing keys as they were.
                if (!string.IsNullOrEmpty(market))
                    item["market"] = market;
                if (!string.IsNullOrEmpty(code))
                    item["code"] = code;
                if (!string.IsNullOrEmpty(period))
                    item["period"] = period;
                if (!string.IsNullOrEmpty(securityName))
                    item["security_name"] = securityName;
            }
        }

        /// <summary>
        /// Tries the StockNameCache localized Chinese-and-English name first. An empty name, or an
        /// exception from the cache, falls back to a realtime request for the name.
        /// </summary>
        private static async Task<string> TryGetSecurityName(Security security)
        {
            if (security == null)
                return null;

            try
            {
                var cache = StockNameCache.instance;
                string chineseName = cache.GetStockNameByType(security, Weldalio.Sdk.StockNameType.LocalizedChineseAndEnglishName);
                if (!string.IsNullOrEmpty(chineseName))
                    return chineseName;
            }
            catch (Exception ex)
            {
                LoggerAi.Error("TryGetSecurityName StockNameCache 获取失败: " + ex.Message);
            }

            return await GetSecurityNameFromDataAccessor(security);
        }

        private static async Task<string> GetSecurityNameFromDataAccessor(Security security)
        {
            try
            {
                // Requests only the security_name field, for this one security.
                var fields = new List<QuoteField> { QuoteFields.security_name };
                var param = WeldalioContextHelper.WeldalioContext.DataAccessor.ParameterFactory.Realtime.Create(
                    new List<Security> { security }, fields);
                var reply = await WeldalioContextHelper.WeldalioContext.DataAccessor.RequestRealtimeDataAsync(param);
                if (reply.IsExists(security))
                {
                    string name = reply.GetStringValue(security, QuoteFields.security_name);
                    // The placeholder "--" and empty strings count as no name, so null is returned
                    // for them.
                    if (!string.IsNullOrEmpty(name) && name != "--")
                        return name;
                }
            }
            catch (Exception ex)
            {
                LoggerAi.Error("TryGetSecurityName DataAccessor 获取失败: " + ex.Message);
            }
            return null;
        }
    }
}
