/*
 * Defines the data shapes for an assistant's answers and helpers shared by tool services. A
 * two-level page tree (first-level pages holding second-level pages) is serialized under Chinese
 * JSON property names. A feature tree node carries a parent name, children, canvas coordinates and
 * a checked flag. McpServiceBase offers two static, self-contained helpers: one turns loosely
 * formatted date strings into DateTime, and one flattens a line-drawing result into a JObject.
 * Both helpers report failure through a fallback value rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Serialization;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Newtonsoft.Json.Linq;
using Weldalio.DrawLineLib;

namespace Product.Voyager
{
    /// <summary>一级页面节点（被序列化成JSON文本）</summary>
    /// 用于智能助手给出回答
    public class FirstPageNode
    {
        /// <summary>一级页面列表</summary>
        [JsonPropertyName("一级页面")]
        public List<FirstPage> ListFirstPages { get; set; } = new List<FirstPage>();
    }

    /// <summary>一级页面结构</summary>
    public class FirstPage
    {
        /// <summary>页面名称</summary>
        [JsonPropertyName("名称")]
        public string Name { get; set; } = string.Empty;

        /// <summary>页面描述</summary>
        [JsonPropertyName("描述")]
        public string Descirpt { get; set; } = string.Empty;

        /// <summary>二级页面列表</summary>
        [JsonPropertyName("二级页面")]
        public List<SecondPage> ListSecondPages { get; set; } = new List<SecondPage>();
    }

    /// <summary>二级页面结构</summary>
    public class SecondPage
    {
        /// <summary>页面名称</summary>
        [JsonPropertyName("名称")]
        public string Name { get; set; } = string.Empty;

        /// <summary>页面描述</summary>
        [JsonPropertyName("描述")]
        public string Descirpt { get; set; } = string.Empty;
    }

    /// <summary>
    /// Weldalio 功能节点
    /// </summary>
    public class WeldalioFeature
    {
        /// <summary>
        /// 功能名称
        /// </summary>
        public string Name { get; set; } = "";

        /// <summary>
        /// 父节点名称
        /// </summary>
        public string Parent { get; set; } = "";

        /// <summary>
        /// 子功能列表
        /// </summary>
        public List<WeldalioFeature> Children { get; set; } = new();

        /// <summary>
        /// 支持查询/调用所需的额外信息，比如上传参数，比如说代码还是指标等。
        /// </summary>
        [JsonIgnore]
        public string Tag { get; set; } = "";

        /// <summary>
        /// 节点X坐标
        /// </summary>
        public double X { get; set; } = 0;

        /// <summary>
        /// 节点Y坐标
        /// </summary>
        public double Y { get; set; } = 0;

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked { get; set; } = false;
    }

    /// <summary>
    /// Mcp服务基类，提取各工具共用的辅助方法
    /// </summary>
    public class McpServiceBase
    {
        /// <summary>
        /// 将字符串转换为 DateTime，支持多种日期时间格式
        /// </summary>
        /// <param name="strValue">待转换的字符串（如 2025-08-25 12:12:00）</param>
        /// <returns>转换后的 DateTime，如果解析失败返回 DateTime.MinValue</returns>
        public static DateTime ToDateTime(string strValue)
        {
            // Null or empty input returns DateTime.MinValue, the same value as a parse failure, so
            // callers cannot tell missing input from bad input.
            if (string.IsNullOrEmpty(strValue))
            {
                return DateTime.MinValue;
            }

            // The try covers the converter call and all parsing; any exception is logged and
            // mapped to DateTime.MinValue.
            try
            {
                // 尝试解析为时间戳（10位数字）
                if (long.TryParse(strValue, out var lngValue))
                {
                    // Only a numeric string exactly 10 characters long goes to the converter.
                    // Other numeric strings fall through, so "20250825" parses as a long but has 8
                    // characters and is then matched by "yyyyMMdd" as 2025-08-25 00:00.
                    if (strValue.Length == 10)
                    {
                        return converter.to_datetime(lngValue, 0, false);
                    }
                }

                // 尝试按多种格式解析
                if (DateTime.TryParseExact(strValue, "yyyyMMdd",
                        CultureInfo.CurrentCulture, DateTimeStyles.None, out var dt) ||
                    DateTime.TryParseExact(strValue, "yyyyMMdd HH:mm",
                        CultureInfo.CurrentCulture, DateTimeStyles.None, out dt) ||
                    DateTime.TryParseExact(strValue, "yyyy-MM-dd HH:mm:ss",
                        CultureInfo.CurrentCulture, DateTimeStyles.None, out dt) ||
                    DateTime.TryParse(strValue, out dt))
                {
                    // The || chain short-circuits, so dt holds the first match in this order:
                    // "yyyyMMdd", "yyyyMMdd HH:mm", "yyyy-MM-dd HH:mm:ss", then culture-dependent
                    // free-form parsing. For example, "2025-08-25 12:12:00" fails the first two
                    // formats and matches the third.
                    return dt;
                }

                // Reached when no format matches; this gives the same result as empty input.
                return DateTime.MinValue;
            }
            catch (Exception e)
            {
                // Only the exception message is logged, not the stack trace.
                LoggerAi.Error($"ToDateTime 异常: {e.Message}");
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// 将 DrawLineResult 转换为 JObject 对象
        /// </summary>
        /// <param name="result">画线结果</param>
        /// <returns>JObject 对象，如果转换失败返回空对象</returns>
        public static JObject ConvertDrawLineResultToJObject(DrawLineResult result)
        {
            // An exception at any step, including inside GetSuccessfulLines or GetFailedLines,
            // discards the partly built object and returns an empty one.
            try
            {
                // A null result gives an empty object with no count fields, which looks the same
                // as the exception case.
                if (result == null)
                {
                    return new JObject();
                }

                // The counts are copied as the result reports them; they are not recomputed from
                // the arrays below.
                var jObj = new JObject
                {
                    ["total_count"] = result.TotalCount,
                    ["success_count"] = result.SuccessCount,
                    ["failed_count"] = result.FailedCount,
                    ["is_all_success"] = result.IsAllSuccess
                };

                // 添加所有线条的结果（数组）
                var resultsArray = new JArray();
                // When Results is null, "results" is still written as an empty array, so the key
                // is always present.
                if (result.Results != null)
                {
                    foreach (var item in result.Results)
                    {
                        // Null strings become "", so every entry has all four keys.
                        resultsArray.Add(new JObject
                        {
                            ["is_success"] = item.IsSuccess,
                            ["message"] = item.Message ?? "",
                            ["error_type"] = item.ErrorType ?? "",
                            ["line_id"] = item.LineId ?? ""
                        });
                    }
                }
                jObj["results"] = resultsArray;

                // 添加成功的线条（数组）
                var successfulArray = new JArray();
                // Successful lines come from the result's own GetSuccessfulLines instead of being
                // filtered from Results here; their entries omit error_type.
                var successfulLines = result.GetSuccessfulLines();
                if (successfulLines != null)
                {
                    foreach (var item in successfulLines)
                    {
                        successfulArray.Add(new JObject
                        {
                            ["is_success"] = item.IsSuccess,
                            ["message"] = item.Message ?? "",
                            ["line_id"] = item.LineId ?? ""
                        });
                    }
                }
                jObj["successful_lines"] = successfulArray;

                // 添加失败的线条（数组）
                var failedArray = new JArray();
                var failedLines = result.GetFailedLines();
                if (failedLines != null)
                {
                    foreach (var item in failedLines)
                    {
                        // Failed-line entries omit line_id and keep error_type, the reverse of
                        // successful-line entries.
                        failedArray.Add(new JObject
                        {
                            ["is_success"] = item.IsSuccess,
                            ["message"] = item.Message ?? "",
                            ["error_type"] = item.ErrorType ?? ""
                        });
                    }
                }
                jObj["failed_lines"] = failedArray;

                // The object always has four counts plus "results", "successful_lines" and
                // "failed_lines", even when those arrays are empty.
                return jObj;
            }
            catch (Exception e)
            {
                LoggerAi.Error($"ConvertDrawLineResultToJObject 异常: {e.Message}");
                // Returning an empty object keeps the method's result non-null on failure.
                return new JObject();
            }
        }
    }
}
