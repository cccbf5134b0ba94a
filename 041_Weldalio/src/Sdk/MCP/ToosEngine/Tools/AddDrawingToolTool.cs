/*
 * Handles the agent tool "addDrawingTool": it validates a chart drawing request, reshapes it into
 * the drawing-info object the drawing service expects, and reports the outcome as JSON.
 * ExecuteAsync first checks drawing_type and then the required fields for that type with
 * GetMissingRequiredParam. It then builds the payload with BuildDrawingInfo, where colour strings
 * pass through NormalizeStyleColor. The payload goes to an IMcpDrawLine service, which is resolved
 * and awaited on the WPF UI dispatcher. Every failure path returns a JObject with success set to
 * false instead of throwing, and the message field says which check failed.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Logger = Weldalio.Core.Protocols.Logger;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    /// <summary>
    /// 绘图工具工具 - 添加画线（对应原 addDrawingTool）
    /// </summary>
    public class AddDrawingToolTool : AgentFunctionToolBase
    {
        public override string ToolName => "addDrawingTool";

        /// <summary>
        /// toolId is only written into debug logs. The checks run in a fixed order (type, required
        /// fields, payload build, service call), and the first one that fails returns early with
        /// its own message.
        /// </summary>
        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            // 最早的日志，用于诊断函数是否被调用
            LoggerAi.Info("---AddDrawingToolTool 入口");
            Logger.Debug($"[DEBUG] [AddDrawingToolTool] 入口方法调用 [toolId: {toolId}]", true);

            try
            {
                // If "parameters" is absent or is not an object, this is null, and the request is
                // then rejected as missing drawing_type. A null input throws here and is handled
                // by the outer catch.
                var parameters = input["parameters"] as JObject;
                // 兼容嵌套的 drawings 结构
                var drawingsWrapper = parameters?["drawings"] as JObject;
                // When a "drawings" object is present, every field, drawing_type included, is read
                // from it, and the other fields of the outer object are ignored.
                if (drawingsWrapper != null)
                {
                    parameters = drawingsWrapper;
                }

                var drawingType = parameters?["drawing_type"]?.ToString();
                Logger.Debug($"[DEBUG] [AddDrawingToolTool] 参数解析 - drawingType:{drawingType} [toolId: {toolId}]", true);

                // An empty string counts as missing, the same as an absent key. Because this check
                // passes only when parameters is non-null, the helpers below can index it without
                // null checks.
                if (string.IsNullOrEmpty(drawingType))
                {
                    LoggerAi.Error("[addDrawingTool] 缺少 drawing_type 参数");
                    return new JObject
                    {
                        ["success"] = false,
                        ["message"] = "缺少 drawing_type 参数"
                    };
                }

                // 验证必填参数
                var missingParam = GetMissingRequiredParam(drawingType, parameters);
                // GetMissingRequiredParam returns null for unknown types, so an unknown type
                // passes this check and is rejected below, when BuildDrawingInfo returns null.
                if (!string.IsNullOrEmpty(missingParam))
                {
                    LoggerAi.Error($"[addDrawingTool] 缺少必需参数: {missingParam}");
                    return new JObject
                    {
                        ["success"] = false,
                        ["message"] = $"缺少必需参数: {missingParam}"
                    };
                }

                LoggerAi.Step($"[addDrawingTool] 添加绘图工具: {drawingType}");
                LoggerAi.Info($"[addDrawingTool] 原始参数: {parameters?.ToString()}");

                // 构建绘图工具信息对象
                var drawingInfo = BuildDrawingInfo(drawingType, parameters);
                // Null comes only from the default case of BuildDrawingInfo's switch, which
                // matches type names case-sensitively, so for example "horizontalline" is reported
                // as unsupported.
                if (drawingInfo == null)
                {
                    LoggerAi.Error($"[addDrawingTool] BuildDrawingInfo 返回null，不支持的画线类型: {drawingType}");
                    return new JObject
                    {
                        ["success"] = false,
                        ["message"] = $"不支持的画线类型: {drawingType}"
                    };
                }
                LoggerAi.Info($"[addDrawingTool] 构建的drawingInfo: {drawingInfo?.ToString()}");

                // 在 UI 线程通过 McpBridge 获取 MCP 画线服务
                JObject resultJobj = null;
                // InvokeAsync with an async lambda yields a dispatcher operation whose result is
                // the lambda's Task. The first await gets that Task and the second waits for the
                // lambda to finish. Without the second await, resultJobj would be read before
                // AddDrawLineAsync had assigned it.
                await await System.Windows.Application.Current.Dispatcher.InvokeAsync(async () =>
                {
                    try
                    {
                        LoggerAi.Info($"McpBridge.Handler.AddDrawLine: {drawingType}");
                        // If the service cannot be resolved, resultJobj stays null and the caller
                        // gets the generic failure below.
                        if (McpBridge.TryResolve<IMcpDrawLine>(out var drawLine))
                        {
                            resultJobj = await drawLine.AddDrawLineAsync(drawingType, drawingInfo);
                            LoggerAi.Info($"McpBridge.Handler.AddDrawLine 完成, 结果: {resultJobj?.ToString()}");
                        }
                        else
                        {
                            LoggerAi.Error("[addDrawingTool] McpDrawLine 服务不可用");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from the service are only logged here. They never reach the
                        // outer catch, so the caller sees the generic failure message rather than
                        // ex.Message.
                        LoggerAi.Error($"[addDrawingTool] AddDrawLineAsync 执行异常: {ex.Message}, StackTrace: {ex.StackTrace}");
                    }
                });

                // Null covers three cases: the service was unresolved, the service threw, or the
                // service returned null.
                if (resultJobj == null)
                {
                    LoggerAi.Error($"[addDrawingTool] 添加画线失败, drawingType={drawingType}, drawingInfo={drawingInfo?.ToString()}");
                    return new JObject
                    {
                        ["success"] = false,
                        ["message"] = "添加画线失败"
                    };
                }

                // success mirrors the service's is_all_success flag and is false when that flag is
                // absent. The full service result is passed back under "result", and the message
                // defaults to an empty string.
                var response = new JObject
                {
                    ["success"] = resultJobj["is_all_success"]?.Value<bool>() ?? false,
                    ["result"] = resultJobj,
                    ["message"] = resultJobj["message"]?.ToString() ?? ""
                };

                // error and error_type are each copied to the top level when present. priceRange
                // is copied only when at least one of those two exists, so on a success without
                // errors it appears only inside "result".
                if (resultJobj["error"] != null || resultJobj["error_type"] != null)
                {
                    if (resultJobj["error"] != null) response["error"] = resultJobj["error"];
                    if (resultJobj["error_type"] != null) response["error_type"] = resultJobj["error_type"];
                    if (resultJobj["priceRange"] != null) response["priceRange"] = resultJobj["priceRange"];
                }

                return response;
            }
            catch (Exception ex)
            {
                // This catches failures outside the dispatcher call, such as a null input or a
                // Width that cannot be read as a double, and returns the exception message as
                // "error".
                LoggerAi.Error($"[addDrawingTool] AddDrawingToolTool 异常: {ex.Message}, StackTrace: {ex.StackTrace}");
                return new JObject
                {
                    ["success"] = false,
                    ["error"] = ex.Message,
                    ["message"] = "添加画线时发生异常"
                };
            }
        }

        /// <summary>
        /// 构建绘图工具信息对象
        /// </summary>
        private static JObject BuildDrawingInfo(string drawingType, JObject parameters)
        {
            // 通用样式参数处理
            // 只有颜色参数需要归一化处理
            var widthText = parameters["Width"]?.ToString();
            // Only the colours are normalized. TextSize, DWStyle and the opacities are passed on
            // as their raw string form, or null.
            string lineColor = NormalizeStyleColor(parameters["LineColor"]?.ToString());
            string fillColor = NormalizeStyleColor(parameters["fill_color"]?.ToString());
            var textColor = NormalizeStyleColor(parameters["TextColor"]?.ToString());
            var dwStyleValue = parameters["DWStyle"]?.ToString();
            var textSize = parameters["TextSize"]?.ToString();
            var lineOpacity = parameters["LineOpacity"]?.ToString();
            var fillOpacity = parameters["FillOpacity"]?.ToString();

            // 调试日志 - 显示原始参数值
            LoggerAi.Info($"[addDrawingTool] 参数解析: Width={widthText}(type:{parameters["Width"]?.Type}), LineColor={lineColor}, fill_color={fillColor}, TextColor={textColor}, DWStyle={dwStyleValue}(type:{parameters["DWStyle"]?.Type}), TextSize={textSize}(type:{parameters["TextSize"]?.Type}), LineOpacity={lineOpacity}(type:{parameters["LineOpacity"]?.Type}), FillOpacity={fillOpacity}(type:{parameters["FillOpacity"]?.Type})");

            // 将 Width 转换为 double（为了计算需要）
            double widthValue = parameters["Width"]?.Value<double>() ?? 3.0;
            // drawColor takes the line colour and falls back to the text colour, so it is null
            // only when both are missing or blank.
            string drawColor = lineColor ?? textColor;
            // DWStyle defaults to the string "0", not a number.
            var dwStyle = dwStyleValue ?? "0";

            switch (drawingType)
            {
                // The 0.0 fallback does not apply in practice, because validation already requires
                // point_price for this type.
                case "HorizontalLine":
                    return new JObject
                    {
                        ["type"] = "HorizontalLine",
                        ["price"] = parameters["point_price"]?.Value<double>() ?? 0.0,
                        ["Width"] = widthValue,  // 使用 double 类型
                        ["color"] = drawColor,
                        ["Style"] = dwStyle
                    };

                case "VerticalLine":
                    return new JObject
                    {
                        ["type"] = "VerticalLine",
                        ["date"] = parameters["point_time"]?.ToString(),
                        ["Width"] = widthValue,  // 使用 double 类型
                        ["color"] = drawColor,
                        ["Style"] = dwStyle
                    };

                // The two arrow markers and Text share one shape. label comes from "text", which
                // validation requires only for Text, so an arrow's label may be null.
                case "ArrowMarkUp":
                case "ArrowMarkDown":
                case "Text":
                    return new JObject
                    {
                        ["type"] = drawingType,
                        ["date"] = parameters["point_time"]?.ToString(),
                        ["price"] = parameters["point_price"]?.Value<double>() ?? 0.0,
                        ["label"] = parameters["text"]?.ToString(),
                        ["TextSize"] = textSize,  // 保持原样
                        ["TextColor"] = textColor,
                        ["LineColor"] = lineColor,
                        ["LineOpacity"] = lineOpacity,
                        ["Width"] = widthValue,
                        ["color"] = drawColor,
                        ["Style"] = dwStyle
                    };

                // These fifteen types match the two-point group in GetMissingRequiredParam, so all
                // four start and end fields are present by this point. The label and fill keys are
                // always emitted, with null when not given.
                case "StraightLine":
                case "RayLine":
                case "SegmentLine":
                case "ArrowLine":
                case "Rectangle":
                case "EquidistantCycle":
                case "GoldenSection":
                case "GannAngle":
                case "FibonacciCycle":
                case "AmplitudeRuler":
                case "TimeRuler":
                case "SpeedResistance":
                case "BoxLine":
                case "PercentageRetracement":
                case "Callout":
                    return new JObject
                    {
                        ["type"] = drawingType,
                        ["date"] = parameters["start_time"]?.ToString(),
                        ["price"] = parameters["start_price"]?.Value<double>() ?? 0.0,
                        ["date_end"] = parameters["end_time"]?.ToString(),
                        ["price_end"] = parameters["end_price"]?.Value<double>() ?? 0.0,
                        ["Width"] = widthValue,  // 使用 double 类型
                        ["label"] = parameters["text"]?.ToString(),
                        ["LineColor"] = lineColor,
                        ["color"] = drawColor,
                        ["LineOpacity"] = lineOpacity,
                        ["fill_color"] = fillColor,
                        ["FillOpacity"] = fillOpacity,
                        ["Style"] = dwStyle
                    };

                // The first vertex keeps the plain date and price keys, and the second and third
                // get the suffixes 2 and 3.
                case "Triangle":
                    return new JObject
                    {
                        ["type"] = "Triangle",
                        ["date"] = parameters["point1_time"]?.ToString(),
                        ["price"] = parameters["point1_price"]?.Value<double>() ?? 0.0,
                        ["date2"] = parameters["point2_time"]?.ToString(),
                        ["price2"] = parameters["point2_price"]?.Value<double>() ?? 0.0,
                        ["date3"] = parameters["point3_time"]?.ToString(),
                        ["price3"] = parameters["point3_price"]?.Value<double>() ?? 0.0,
                        ["Width"] = widthValue,  // 使用 double 类型
                        ["color"] = drawColor,
                        ["Style"] = dwStyle
                    };

                default:
                    return null;
            }
        }

        /// <summary>
        /// Converts a colour to either a hex string or a "Brush." name. Null or whitespace gives
        /// null, and a value starting with "#" is returned trimmed but otherwise unchanged.
        /// Anything else has an optional "Brush." prefix removed, in any letter case, before the
        /// name is normalized and the prefix is put back. For example, " brush.red " becomes
        /// "Brush.Red6" and "#FF0000" stays "#FF0000".
        /// </summary>
        private static string NormalizeStyleColor(string color)
        {
            if (string.IsNullOrWhiteSpace(color))
            {
                return null;
            }

            var normalized = color.Trim();
            if (normalized.StartsWith("#", StringComparison.Ordinal))
            {
                return normalized;
            }

            // The input "Brush." alone leaves an empty name, which NormalizeBrushName returns
            // unchanged, giving "Brush." as the result.
            var brushName = normalized.StartsWith("Brush.", StringComparison.OrdinalIgnoreCase)
                ? normalized.Substring("Brush.".Length)
                : normalized;

            brushName = NormalizeBrushName(brushName);
            return $"Brush.{brushName}";
        }

        private static string NormalizeBrushName(string brushName)
        {
            if (string.IsNullOrEmpty(brushName))
            {
                return brushName;
            }

            // Ten basic names are matched case-insensitively and mapped to their "6" variants, for
            // example "DARKBLUE" to "DarkBlue6". Any other name only has its first character
            // upper-cased, so "lightblue" becomes "Lightblue" and "darkRed" becomes "DarkRed".
            switch (brushName.ToLowerInvariant())
            {
                case "red":
                    return "Red6";
                case "green":
                    return "Green6";
                case "blue":
                    return "Blue6";
                case "yellow":
                    return "Yellow6";
                case "cyan":
                    return "Cyan6";
                case "orange":
                    return "Orange6";
                case "pink":
                    return "Pink6";
                case "gold":
                    return "Gold6";
                case "gray":
                    return "Gray6";
                case "darkblue":
                    return "DarkBlue6";
                default:
                    return char.ToUpperInvariant(brushName[0]) + brushName.Substring(1);
            }
        }

        /// <summary>
        /// 根据画线类型校验必传字段
        /// </summary>
        private static string GetMissingRequiredParam(string drawingType, JObject parameters)
        {
            // Returns the first missing field name for the type, or null. Null also covers unknown
            // types, so "nothing missing" and "unknown type" look the same to the caller.
            return drawingType switch
            {
                "HorizontalLine" => CheckParams(parameters, "point_price"),
                "VerticalLine" => CheckParams(parameters, "point_time"),
                "ArrowMarkUp" or "ArrowMarkDown" => CheckParams(parameters, "point_time", "point_price"),
                "Text" => CheckParams(parameters, "point_time", "point_price", "text"),
                "StraightLine" or "RayLine" or "SegmentLine" or "ArrowLine" or
                "Rectangle" or "BoxLine" or "EquidistantCycle" or "FibonacciCycle" or
                "GoldenSection" or "GannAngle" or "SpeedResistance" or
                "PercentageRetracement" or "AmplitudeRuler" or "TimeRuler" or "Callout"
                    => CheckParams(parameters, "start_time", "start_price", "end_time", "end_price"),
                "Triangle" => CheckParams(parameters, "point1_time", "point1_price", "point2_time", "point2_price", "point3_time", "point3_price"),
                _ => null
            };
        }

        /// <summary>
        /// Checks the names in the order given and reports only the first one missing, so a caller
        /// missing several fields learns of them one at a time. A JSON null or an empty string
        /// counts as missing, because either one converts to an empty string, while a numeric 0
        /// counts as present.
        /// </summary>
        private static string CheckParams(JObject parameters, params string[] requiredParams)
        {
            foreach (var param in requiredParams)
            {
                if (parameters[param] == null || string.IsNullOrEmpty(parameters[param]?.ToString()))
                {
                    return param;
                }
            }
            return null;
        }
    }
}
