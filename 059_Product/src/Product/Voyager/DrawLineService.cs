/*
 * Exposes static entry points that add, style, delete and list drawings on the main candlestick
 * chart through the draw-line manager singleton. Each public method first fetches the manager and
 * calls EnsureMainCandleChartActive. That call may switch manager.CurrentFunc to a visible,
 * non-deputy candle chart, and the switch stays in place after the call returns. All later work
 * then goes through that CurrentFunc and its GraphicsList, where drawings are matched by
 * McpInteractionId to apply style overrides, to delete, or to report them. Indicator objects can
 * also be converted into one pattern that a separate parser draws. Failures are logged and
 * returned as null, false or an empty array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.DrawLineLib;
using Weldalio.DrawLineLib.ConfigModels;
using Weldalio.DrawLineLib.Graphics;
using Weldalio.DrawLineLib.Interfaces;
using Weldalio.Indicator;
using Weldalio.Sdk;
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Newtonsoft.Json.Linq;
using ToolType = Weldalio.DrawLineLib.ConfigModels.ToolType;

namespace Product.Voyager
{
    /// <summary>
    /// Every method is static and reads the manager singleton on each call, so nothing is cached
    /// between calls.
    /// </summary>
    public class DrawLineService
    {
        /// <summary>
        /// 画线样式选项（对应画线图形的样式字段），未设置的项保持不变
        /// </summary>
        public class DrawingStyleOptions
        {
            /// <summary>线条颜色（字段 LineBrushKey）</summary>
            public string LineColor { get; set; }
            /// <summary>线条不透明度（字段 LineOpacity，范围 0~1）</summary>
            public double? LineOpacity { get; set; }
            /// <summary>填充/背景颜色（字段 BackgroundBrushKey）</summary>
            public string FillColor { get; set; }
            /// <summary>填充/背景不透明度（字段 BackgroundOpacity，范围 0~1）</summary>
            public double? FillOpacity { get; set; }
            /// <summary>文字颜色（字段 TextFontBrushKey）</summary>
            public string TextColor { get; set; }
            /// <summary>文字字号（字段 TextFontSize）</summary>
            public int? TextSize { get; set; }
        }

        /// <summary>
        /// 添加画线
        /// </summary>
        /// <param name="type">画线类型</param>
        /// <param name="list">画线点列表</param>
        /// <param name="lineThickness">线条粗细</param>
        /// <param name="dashLineType">虚线类型</param>
        /// <param name="styleOptions">画线样式（线条色、填充色、文字色等，可选）</param>
        /// <returns>画线结果</returns>
        public static async Task<DrawLineResult> AddDrawLineAsync(
            ToolType type,
            List<LinePointItem> list,
            int lineThickness,
            int dashLineType,
            DrawingStyleOptions styleOptions = null)
        {
            // A missing manager returns null, the same value the caller gets for an exception, so
            // only the log tells the two apart.
            var curInst = DrawlineManager.GetInstance();
            if (curInst == null)
            {
                LoggerAi.Error("AddDrawLineAsync DrawlineManager 实例不存在");
                return null;
            }

            // This must run before the CurrentFunc null check, because it may assign CurrentFunc
            // from the list of chart functions.
            if (!EnsureMainCandleChartActive(curInst))
            {
                LoggerAi.Error("AddDrawLineAsync CurrentFunc 为空或者不可见，无法添加画线");
                return null;
            }

            LoggerAi.Info($"AddDrawLineAsync ToolType={type}, 点位数量={list?.Count ?? 0}");

            // When EnsureMainCandleChartActive returns true, CurrentFunc has already been checked
            // or assigned, so this is a second guard.
            if (curInst.CurrentFunc == null)
            {
                LoggerAi.Error("AddDrawLineAsync CurrentFunc 为空，无法添加画线");
                return null;
            }

            try
            {
                // The drawing is added first, so its graphics exist in GraphicsList with the ids
                // that ApplyDrawingStyle looks up.
                var result = await curInst.CurrentFunc.AddDrawLineAsync(type, list, lineThickness, dashLineType);
                // The inner try keeps a style failure from discarding a successful add: the
                // drawing stays with its default style, and the result is still returned.
                try
                {
                    ApplyDrawingStyle(curInst, result, styleOptions);
                }
                catch (Exception styleEx)
                {
                    LoggerAi.Error("AddDrawLineAsync 应用画线样式异常: " + styleEx.Message);
                }
                return result;
            }
            catch (Exception ex)
            {
                LoggerAi.Error("AddDrawLineAsync 执行异常: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Only result items with IsSuccess and a non-empty LineId are styled, each matched to a
        /// graphics object by McpInteractionId. Each option that is set overwrites its field, and
        /// null or empty options leave the field as it was. For example, options with only
        /// FillOpacity = 0.3 set BackgroundOpacity to 0.3, turn BackgroundVisible on, leave the
        /// colours and font alone, then redraw and save.
        /// </summary>
        private static void ApplyDrawingStyle(
            DrawlineManager manager,
            DrawLineResult result,
            DrawingStyleOptions styleOptions)
        {
            // Without a graphics list, results or options, the method returns before any redraw or
            // save.
            if (manager?.CurrentFunc?.GraphicsList == null
                || result?.Results == null
                || styleOptions == null)
            {
                return;
            }

            bool anyApplied = false;
            foreach (var itemResult in result.Results.Where(item => item.IsSuccess
                && !string.IsNullOrEmpty(item.LineId)))
            {
                // FirstOrDefault styles only the first graphics object with this id. A result
                // whose id is not found is skipped.
                var graphics = manager.CurrentFunc.GraphicsList.FirstOrDefault(item =>
                    item.McpInteractionId == itemResult.LineId);
                if (graphics == null)
                {
                    continue;
                }

                bool graphicsChanged = false;
                if (!string.IsNullOrEmpty(styleOptions.LineColor))
                {
                    graphics.LineBrushKey = styleOptions.LineColor;
                    graphicsChanged = true;
                }
                if (styleOptions.LineOpacity.HasValue)
                {
                    graphics.LineOpacity = styleOptions.LineOpacity.Value;
                    graphicsChanged = true;
                }
                if (!string.IsNullOrEmpty(styleOptions.FillColor))
                {
                    graphics.BackgroundBrushKey = styleOptions.FillColor;
                    graphicsChanged = true;
                }
                if (styleOptions.FillOpacity.HasValue)
                {
                    graphics.BackgroundOpacity = styleOptions.FillOpacity.Value;
                    graphicsChanged = true;
                }
                // The background is made visible whenever a fill colour or fill opacity was given.
                // Without this, the new fill values could stay hidden.
                if (!string.IsNullOrEmpty(styleOptions.FillColor) || styleOptions.FillOpacity.HasValue)
                {
                    graphics.BackgroundVisible = true;
                }
                if (!string.IsNullOrEmpty(styleOptions.TextColor))
                {
                    graphics.TextFontBrushKey = styleOptions.TextColor;
                    graphicsChanged = true;
                }
                if (styleOptions.TextSize.HasValue)
                {
                    graphics.TextFontSize = styleOptions.TextSize.Value;
                    graphicsChanged = true;
                }

                // The OR keeps anyApplied true once any single graphics object has changed.
                anyApplied |= graphicsChanged;
            }

            // If every option was empty or no result matched a graphics object, nothing is redrawn
            // or saved.
            if (!anyApplied)
            {
                return;
            }

            // The drawing is refreshed before the whole CurrentFunc is written out, so the saved
            // state includes the new style values.
            manager.CurrentFunc.RefreshDrawing();
            DrawlineCloudStorageManager
                .GetInstance()
                .SaveDataToXml(manager.CurrentFunc, true, true, true);
        }

        /// <summary>
        /// The current function is kept if it is a non-deputy candle chart with a visible canvas.
        /// Otherwise the first qualifying entry in DrawLineChartFunctions becomes CurrentFunc. A
        /// null canvas counts as not visible, because null == true is false.
        /// </summary>
        private static bool EnsureMainCandleChartActive(DrawlineManager manager)
        {
            if (manager == null)
            {
                return false;
            }

            if (manager.CurrentFunc != null
                && !manager.CurrentFunc.IsDeputyChart
                && manager.CurrentFunc.IsCandle()
                && manager.CurrentFunc.CurrentCanvas?.IsVisible == true)
            {
                return true;
            }

            // The order of DrawLineChartFunctions decides which chart wins when several qualify.
            foreach (IDrawLineChartFunction item in manager.DrawLineChartFunctions)
            {
                if (item.IsCandle() && !item.IsDeputyChart && item.CurrentCanvas?.IsVisible == true)
                {
                    manager.CurrentFunc = item;
                    return true;
                }
            }

            LoggerAi.Error("EnsureMainCandleChartActive 未找到可用的主图K线");
            return false;
        }

        /// <summary>
        /// 删除画线
        /// </summary>
        /// <param name="name">画线名称</param>
        /// <param name="uuid">画线UUID</param>
        /// <returns>是否删除成功</returns>
        public static bool DeleteDrawLine(string name, string uuid)
        {
            // Returns true only if the delegated deletion reports success. A missing manager, no
            // usable chart, or empty name and uuid all give false.
            var curInst = DrawlineManager.GetInstance();
            if (curInst == null)
            {
                LoggerAi.Error("DeleteDrawLine DrawlineManager 实例不存在");
                return false;
            }

            if (!EnsureMainCandleChartActive(curInst))
            {
                LoggerAi.Error("DeleteDrawLine CurrentFunc 为空或者不可见，无法删除画线");
                return false;
            }

            // The uuid takes precedence. If it is given but matches nothing, the result is false,
            // and the name is not tried.
            if (!string.IsNullOrEmpty(uuid))
            {
                return DeleteDrawLineByUuid(curInst, uuid);
            }

            if (!string.IsNullOrEmpty(name))
            {
                return DeleteDrawLineByName(curInst, name);
            }

            LoggerAi.Error("DeleteDrawLine name 和 uuid 均为空，无法删除");
            return false;
        }

        /// <summary>
        /// Clears the selection of every graphics object, then selects each one whose
        /// McpInteractionId or CloudID text equals uuid, and finally calls DeleteGraphics. Several
        /// matches are all selected. The user's earlier selection is lost even when nothing
        /// matches.
        /// </summary>
        private static bool DeleteDrawLineByUuid(DrawlineManager manager, string uuid)
        {
            var list = manager.CurrentFunc?.GraphicsList;
            if (list == null)
            {
                LoggerAi.Error($"DeleteDrawLineByUuid GraphicsList 为空");
                return false;
            }

            bool hasSelect = false;
            foreach (var item in list)
            {
                // Resetting every flag first means only the matches are selected when
                // DeleteGraphics runs.
                item.IsSelected = false;
                if (item.McpInteractionId == uuid || item.CloudID.ToString() == uuid)
                {
                    item.IsSelected = true;
                    hasSelect = true;
                }
            }

            if (!hasSelect)
            {
                LoggerAi.Error($"DeleteDrawLineByUuid 未找到匹配的画线: uuid={uuid}");
                return false;
            }

            if (manager.CurrentFunc == null)
            {
                LoggerAi.Error("DeleteDrawLineByUuid CurrentFunc 为空");
                return false;
            }

            // DeleteGraphics is called only after the selection flags above are set, and its
            // return value is passed straight back to the caller.
            return manager.CurrentFunc.DeleteGraphics(false);
        }

        /// <summary>
        /// Deletion by name is passed to CurrentFunc.DeleteDrawLineAsync, and its bool result is
        /// returned as is.
        /// </summary>
        private static bool DeleteDrawLineByName(DrawlineManager manager, string name)
        {
            if (manager.CurrentFunc == null)
            {
                LoggerAi.Error("DeleteDrawLineByName CurrentFunc 为空");
                return false;
            }

            return manager.CurrentFunc.DeleteDrawLineAsync(name);
        }

        /// <summary>
        /// 根据 AI 模式数据添加画线
        /// </summary>
        /// <param name="indicatorObjects">当前 K 线上的全部指标对象（IndicatorObject），会在内部过滤掉不支持的类型</param>
        /// <param name="patternType">形态类型</param>
        /// <param name="startDate">形态起始时间</param>
        /// <param name="endDate">形态结束时间</param>
        /// <returns>画线结果</returns>
        public static async Task<DrawLineResult> AddDrawLineByDataAsync(
            List<IndicatorObject> indicatorObjects,
            string patternType,
            string startDate,
            string endDate)
        {
            // Builds one pattern whose Lines hold one group per usable indicator object, then
            // draws it with ParseDrawLine. A null indicatorObjects list throws inside the try, so
            // it yields null like any other exception.
            LoggerAi.Info($"AddDrawLineByDataAsync patternType={patternType}, startDate={startDate}, endDate={endDate}"); 
            try
            {
                // The tendency is fixed to "unknown", because the inputs carry no direction.
                var pattern = new JsonAiPattern
                {
                    PatternType = patternType,
                    StartDate = startDate,
                    EndDate = endDate,
                    Tendency = "unknown"
                };

                // 将全部指标对象过滤为与形态画线兼容的几何对象:
                // - 线段(Line)      : 使用其端点坐标(Left/Top, Right/Bottom)
                // - 折线(Polyline)  : 使用 Points 中的每一个 (时间, 数值) 点
                // - 文字(Label)     : 使用其 (Left, Top) 作为单个点
                // - 水平线(HLine)   : 在起止时间上使用其 Value
                // 其他类型将被忽略。
                foreach (var obj in indicatorObjects)
                {
                    // Matching ignores case. A null Type becomes an empty string and falls to the
                    // default branch, so the object is skipped.
                    var typeLower = (obj.Type ?? string.Empty).ToLowerInvariant();
                    var lineGroupPoints = new List<JsonAiPoint>();
                    switch (typeLower)
                    {
                        case "line":
                            // A line contributes both endpoints only when all four coordinates are
                            // present and both times parse. Otherwise it adds nothing.
                            if (TryParseLinePoints(obj, out var segPoints))
                            {
                                lineGroupPoints.AddRange(segPoints);
                            }
                            break;
                        case "polyline":
                            if (obj.Points != null)
                            {
                                foreach (var pt in obj.Points)
                                {
                                    // Each polyline point must hold at least two entries: a time
                                    // at index 0 and a number at index 1. A point that fails
                                    // either check is dropped, and the rest of the polyline is
                                    // kept.
                                    if (pt == null || pt.Count < 2) continue;
                                    if (!double.TryParse(pt[1]?.ToString(), out var value)) continue;

                                    var timeObj = pt[0];
                                    var timeStr = timeObj?.ToString() ?? string.Empty;
                                    // ParseDateTime returning DateTime.MinValue is treated as a
                                    // time that could not be parsed.
                                    if (ParseDrawLineHelper.ParseDateTime(timeStr) == DateTime.MinValue)
                                    {
                                        continue;
                                    }

                                    lineGroupPoints.Add(new JsonAiPoint
                                    {
                                        Timestamp = timeStr,
                                        Value = value
                                    });
                                }
                            }
                            break;
                        case "label":
                            if (obj.Left.HasValue && obj.Top.HasValue)
                            {
                                // A label uses Left as its time and Top as its value, and carries
                                // its Text with the point.
                                var t = obj.Left.Value.ToString();
                                if (ParseDrawLineHelper.ParseDateTime(t) != DateTime.MinValue)
                                {
                                    lineGroupPoints.Add(new JsonAiPoint
                                    {
                                        Timestamp = t,
                                        Value = obj.Top.Value,
                                        Text = obj.Text
                                    });
                                }
                            }
                            break;
                        // A horizontal line is stretched across the requested startDate and
                        // endDate, using the same Value at both ends. These dates are not checked
                        // here.
                        case "hline":
                            if (obj.Value.HasValue)
                            {
                                var v = obj.Value.Value;
                                lineGroupPoints.Add(new JsonAiPoint { Timestamp = startDate, Value = v });
                                lineGroupPoints.Add(new JsonAiPoint { Timestamp = endDate, Value = v });
                            }
                            break;
                        // continue skips the Lines.Add below, so unsupported types never create a
                        // group.
                        default:
                            continue;
                    }

                    // An object with no valid points adds nothing. Missing colour and width
                    // default to "#000000" and 2, and the group is named after the lower-cased
                    // type.
                    if (lineGroupPoints.Count > 0)
                    {
                        pattern.Lines.Add(new JsonAiPatternLine
                        {
                            Name = typeLower,
                            Color = obj.Color ?? "#000000",
                            Size = obj.LineWidth ?? 2,
                            Points = lineGroupPoints
                        });
                    }
                }

                var parser = new ParseDrawLine();
                // The same startDate and endDate are given both to the single pattern and to
                // DrawLines.
                var exResult = await parser.DrawLines(new List<JsonAiPattern> { pattern }, startDate, endDate); 
                LoggerAi.Info("AddDrawLineByDataAsync 完成");
                return exResult;
            }
            catch (Exception ex)
            {
                // Any failure, whether in conversion or in drawing, returns null and is logged
                // only by message.
                LoggerAi.Error("AddDrawLineByDataAsync 异常: " + ex.Message);
                return null;
            }
        }

        // ==================== 辅助方法 ====================

        private static bool TryParseLinePoints(IndicatorObject obj, out List<JsonAiPoint> points)
        {
            // points is never null after this call, even when the method returns false.
            points = new List<JsonAiPoint>();
            // Top pairs with Left, and Bottom pairs with Right. For example, Top = 10 and Bottom =
            // 12 give the points (Left, 10) and (Right, 12).
            if (!obj.Left.HasValue || !obj.Right.HasValue || !obj.Top.HasValue || !obj.Bottom.HasValue) return false;

            var leftDt = ParseDrawLineHelper.ParseDateTime(obj.Left.Value.ToString());
            var rightDt = ParseDrawLineHelper.ParseDateTime(obj.Right.Value.ToString());
            // Both times must parse. A line with one bad end is dropped entirely, not reduced to
            // one point.
            if (leftDt == DateTime.MinValue || rightDt == DateTime.MinValue) return false;

            points.Add(new JsonAiPoint { Timestamp = obj.Left.Value.ToString(), Value = obj.Top.Value });
            points.Add(new JsonAiPoint { Timestamp = obj.Right.Value.ToString(), Value = obj.Bottom.Value });
            return true;
        }

        /// <summary>
        /// 获取当前图表上的所有画线/图形元素，用于 AI 分析与后续放置
        /// </summary>
        /// <returns>每个元素包含: elementId/elementName/elementType/drawingType/LineColor/FillOpacity/keyPoints</returns>
        public static JArray GetListChartElements()
        {
            // Every failure returns this empty array, so an empty chart and a missing manager look
            // the same to the caller.
            var result = new JArray();

            var curInst = DrawlineManager.GetInstance();
            if (curInst == null)
            {
                LoggerAi.Error("GetListChartElements DrawlineManager 实例不存在");
                return result;
            }

            if (!EnsureMainCandleChartActive(curInst))
            {
                LoggerAi.Error("GetListChartElements CurrentFunc 为空或者不可见，无法获取画线列表");
                return result;
            }

            var list = curInst.CurrentFunc?.GraphicsList;
            if (list == null)
            {
                LoggerAi.Info("GetListChartElements GraphicsList 为空");
                return result;
            }

            foreach (var item in list)
            {
                // 提取几何顶点: XmlPointData 列表, 每个点含 RealTime 和 Price
                JArray keyPoints = BuildKeyPointsArray(item);

                // drawingType is the runtime class name of the graphics object. elementId is the
                // same McpInteractionId that ApplyDrawingStyle and DeleteDrawLineByUuid match on.
                var obj = new JObject
                {
                    ["elementId"] = item.McpInteractionId,
                    ["elementName"] = item.Name,
                    ["elementType"] = "drawing",
                    ["drawingType"] = item.GetType().Name,
                    ["LineColor"] = item.LineBrushKey,
                    ["FillOpacity"] = item.BackgroundOpacity,
                    ["keyPoints"] = keyPoints
                };
                result.Add(obj);
            }

            LoggerAi.Info($"GetListChartElements 获取到 {result.Count} 个画线元素");
            return result;
        }

        /// <summary>
        /// 从 Graphics.XmlPointData 提取 [{datetime, price}] 列表
        /// 若无 XmlPointData, 返回空数组
        /// </summary>
        private static JArray BuildKeyPointsArray(dynamic graphics)
        {
            // Because graphics is dynamic, XmlPointData, RealTime and Price are resolved at run
            // time on whatever type is passed in. Each point becomes {datetime, price}, in list
            // order.
            var arr = new JArray();
            if (graphics.XmlPointData == null) return arr;

            foreach (dynamic pd in graphics.XmlPointData)
            {
                var point = new JObject
                {
                    ["datetime"] = pd.RealTime,
                    ["price"] = pd.Price
                };
                arr.Add(point);
            }
            return arr;
        }
    }
}
