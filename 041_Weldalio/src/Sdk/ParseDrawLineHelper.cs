/*
 * Static helpers that turn AI pattern-recognition output into chart line data and run pattern
 * indicators. LoadPatterns deserializes a JSON root and flattens each output item's info and lines
 * into JsonAiPattern objects, optionally filtered by pattern type. ParseDateTime turns timestamp
 * or date text into a DateTime, with DateTime.MinValue meaning failure. CallPatternApiAsync passes
 * a pattern identifier through ExecutePatternAsync to the indicator engine taken from
 * WeldalioContextHelper. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Indicator;
using Weldalio.Sdk.Misc;
using Newtonsoft.Json;

namespace Weldalio.Sdk
{
    public class ParseDrawLineHelper
    {
        /// <summary>
        /// 按线型类型直接从 JSON 获取指定线型数据
        /// </summary>
        /// <param name="jsonData">JSON 数据</param>
        /// <param name="patternType">线型类型</param>
        /// <returns>指定线型的标准化数据</returns>
        public static List<JsonAiPattern> LoadPatterns(string jsonData, string patternType = "")
        {
            LoggerAi.Info($"【【【 LoadPatterns jsonData={jsonData} patternType={patternType}");

            List<JsonAiPattern> patterns = new List<JsonAiPattern>();

            JsonAiDataRoot dataRoot;
            // A malformed payload is logged and gives an empty list rather than an exception, so
            // callers can always iterate the result.
            try
            {
                // 使用 Newtonsoft.Json
                dataRoot = JsonConvert.DeserializeObject<JsonAiDataRoot>(jsonData);
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"JSON 解析失败: {ex.Message}");
                return patterns;
            }

            // Missing input or a root without Output also yields the empty list.
            if (dataRoot?.Output == null)
                return patterns;

            foreach (var outputItem in dataRoot.Output)
            {
                var pattern = new JsonAiPattern
                {
                    PatternType = outputItem.Info.PatternType,
                    Tendency = outputItem.Info.Tendency,
                    StartDate = outputItem.Info.StartDate,
                    EndDate = outputItem.Info.EndDate
                };

                // An empty filter or "all_patterns" keeps every item. Any other value keeps only
                // exact, case-sensitive matches; with "head_shoulders", an item typed "triangle"
                // is skipped along with all its lines.
                if (!string.IsNullOrEmpty(patternType) && pattern.PatternType != patternType && patternType !="all_patterns")
                {
                    LoggerAi.Info($"【【【 LoadPatterns 过滤了线型 patternType={patternType} Tendency={pattern.Tendency} StartDate={pattern.StartDate} EndDate={pattern.EndDate}");
                    continue;
                }
    
                foreach (var lineItem in outputItem.Lines)
                {
                    string lineColor = null;
                    // These defaults (no color, width 2) stand unless the template's style map has
                    // a "line" entry, which overrides both.
                    int lineSize = 2;

                    if (lineItem.Template?.Styles != null &&
                        lineItem.Template.Styles.TryGetValue("line", out var lineStyle))
                    {
                        lineColor = lineStyle.Color;
                        lineSize = lineStyle.Size;
                    }

                    // Points fall back to an empty list, so consumers never get a null point
                    // collection from this method.
                    var patternLine = new JsonAiPatternLine
                    {
                        Name = lineItem.Name,
                        Color = lineColor,
                        Size = lineSize,
                        Points = lineItem.Template?.Points ?? new List<JsonAiPoint>()
                    };

                    pattern.Lines.Add(patternLine);
                }

                patterns.Add(pattern);
            }

            return patterns;
        }


        /// <summary>
        /// 解析时间戳为 DateTime，支持 10 位和 13 位
        /// </summary>
        public static DateTime ParseDateTime(string timestamp)
        {
            // DateTime.MinValue is the failure sentinel for every path of this method.
            if (string.IsNullOrEmpty(timestamp))
                return DateTime.MinValue;

            // Attempts run in a fixed order: a 10-digit number as seconds, a 13-digit number as
            // milliseconds divided by 1000 (dropping the sub-second part), then three exact
            // formats under the current culture, then a general parse. A numeric string of another
            // length, such as 8 digits, fails both length checks and falls through to the
            // "yyyyMMdd" format.
            try
            {
                // 如果是纯数字，尝试作为时间戳解析
                if (long.TryParse(timestamp, out long ts) && timestamp.Length == 10)
                {
                    // 10位时间戳（秒级）
                    return converter.to_datetime(ts, -28800, false);
                }
                else if (long.TryParse(timestamp, out ts) && timestamp.Length == 13)
                {
                    // 13位时间戳（毫秒转换为秒）
                    return converter.to_datetime(ts / 1000, -28800, false);
                }


                // 尝试解析日期格式
                if (DateTime.TryParseExact(timestamp, "yyyyMMdd",
                    CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime dt))
                    return dt;

                // 尝试解析日期格式
                if (DateTime.TryParseExact(timestamp, "yyyyMMdd HH:mm",
                    CultureInfo.CurrentCulture, DateTimeStyles.None, out dt))
                    return dt;

                // 尝试解析标准日期格式
                if (DateTime.TryParseExact(timestamp, "yyyy-MM-dd HH:mm:ss",
                    CultureInfo.CurrentCulture, DateTimeStyles.None, out dt))
                    return dt;

                // 尝试直接解析
                if (DateTime.TryParse(timestamp, out dt))
                    return dt;

                // Text that matches none of the attempts ends here.
                return DateTime.MinValue;
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"时间解析失败: {timestamp}, 错误: {ex.Message}");
                return DateTime.MinValue;
            }
        }


        /// <summary>
        /// 调用线型 API
        /// </summary>
        /// <param name="pattern"></param>
        public static async System.Threading.Tasks.Task<IndicatorParseResult> CallPatternApiAsync(Security sec, object pattern, Period period, int count)
        {
            LoggerAi.Info($"CallPatternApiAsync 开始 {pattern}");

            try
            {
                //传入的线型枚举，无需转换
                var indicatorResult = await ExecutePatternAsync(sec, period, pattern.ToString(), count, "");
                // A null result also takes this branch, because a null StatusCode compares unequal
                // to 0, so null is returned unchanged.
                if (indicatorResult?.StatusCode != 0 || indicatorResult.Objects == null)
                {
                    return indicatorResult;
                }

                LoggerAi.Info("CallPatternApiAsync 完成");
                return indicatorResult;
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"CallPatternApiAsync 异常: {ex.Message}");
                // Any failure becomes null, so callers must check for null as well as a nonzero
                // status.
                return null;
            }
        }


        /// <summary>
        /// The caller's pattern object becomes indicatorID through ToString, and the time range is
        /// built from count.
        /// </summary>
        protected static Task<IndicatorParseResult> ExecutePatternAsync(Security sec, Period period, string indicatorID, int count, string indicatorTitle = "")
        {
            // 执行指标
            IndictorEngine IH = WeldalioContextHelper.IndictorEngine;
            ScriptTimeRange TimeRange = ScriptTimeRange.TailCount(count);
            // With no engine this returns a null Task. Awaiting it in CallPatternApiAsync throws
            // NullReferenceException, which that method's catch turns into a null result.
            return IH==null?null: IH.ExecuteIndicatorWithObjects(sec, period, TimeRange, indicatorID, indicatorTitle);
        }
    }
}
