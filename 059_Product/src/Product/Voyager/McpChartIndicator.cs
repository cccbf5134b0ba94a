/*
 * Exposes chart controls to an AI assistant as operations that return booleans or JSON, working on
 * the candle (K-line) and trend chart groups that IndicatorService returns on each call rather
 * than on any cached reference. Most operations first check that the needed chart group exists and
 * is visible, and return false, null or an error entry when it does not. Element listing takes
 * IndicatorService.GetElements output through CategorizeIndicators, which flattens nested arrays
 * and sorts each simplified element into a type bucket. It then merges IndicatorManager candidates
 * into the "other" bucket, and names already on the chart win over candidates. Adding, deleting,
 * period switching, replotting and zooming are handed to IndicatorService, NavigationService or
 * the chart group itself, and the chip indicator is switched off through its toolbar button. The
 * class keeps no instance state, only constants.
 */
using Weldalio.ContextImpl;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization;
using Weldalio.Sdk;
using Weldalio.Sdk.Common;
using Weldalio.Util;
using Newtonsoft.Json.Linq;

namespace Product.Voyager
{
    /// <summary>
    /// MCP图表指标控制类
    /// 用于AI助手控制图表指标的添加和删除
    /// </summary>
    public class McpChartIndicator : IMcpChartIndicator
    {
        // 筹码指标名称（特殊处理）
        // 筹码是特殊处理的指标，使用点击按钮控制
        private const string CHIP_NAME = "筹码";

        // 页面状态信息
        // 当前不在个股页面的提示信息
        private const string CURRENT_PAGE_MESSAGE = "当前不在个股页面";

        // 系统指标元素类型常量
        // 绘图工具元素类型
        private const string ELEMENT_TYPE_DRAWING = "drawing";
        // 周期元素类型
        private const string ELEMENT_TYPE_PERIODS = "periods";
        // PineScript指标元素类型
        private const string ELEMENT_TYPE_PINESCRIPT = "PineScript";
        // 策略指标元素类型
        private const string ELEMENT_TYPE_STRATEGY = "Strategy";
        // 其他指标元素类型
        private const string ELEMENT_TYPE_OTHER_INDICATOR = "otherIndicator";

        /// <summary>
        /// 添加系统指标（非PineScript指标）
        /// </summary>
        /// <param name="indicatorName">指标名称</param>
        /// <param name="indicatorType">指标类型</param>
        /// <returns>添加是否成功</returns>
        public bool OpenSystemIndicator(string indicatorName, string indicatorType)
        {
            LoggerAi.Step($"AddSystemIndicator indicatorName={indicatorName} indicatorType={indicatorType}");
            // Only the candle group is accepted here: on the trend page, or with no stock chart at
            // all, the call fails before any indicator lookup.
            var candleChartGroup = IndicatorService.GetCandleChartGroup();
            if (candleChartGroup == null || !candleChartGroup.IsVisible)
            {
                LoggerAi.Error("AddSystemIndicator 当前不在个股K线页面");
                return false;
            }
            
            // Resolves the requested name to a candidate known to the indicator manager. A false
            // return aborts. A candidate that is already loaded reports success without a second
            // open call.
            if (!IndicatorService.EnsureIndicatorManagerCandidateInstalledAndLoaded(
                indicatorName, out var candidateName, out bool alreadyLoaded))
            {
                return false;
            }

            if (alreadyLoaded)
            {
                return true;
            }

            // Opens by the resolved candidate name rather than the caller's indicatorName, so the
            // name actually opened may differ from the one requested.
            return NavigationService.OpenQuoteIndex(candidateName, indicatorType);
        }

        /// <summary>
        /// 添加PineScript指标
        /// </summary>
        /// <param name="indexName">PineScript指标名称</param>
        /// <param name="isMain">是否主图叠加</param>
        /// <param name="sourceCode">指标源码</param>
        /// <returns>返回添加结果</returns>
        public Task<string> AddPineScripIndicator(string indexName, bool isMain, string sourceCode)
        {
            LoggerAi.Step($"AddPineScripIndicator indicatorName={indexName} isMain={isMain} sourceCode={sourceCode}");
            // The service's task is returned as is. Unlike OpenSystemIndicator, no chart-group
            // visibility check is made here.
            return IndicatorService.AddPineScripIndicatorAsync(indexName, isMain, sourceCode);
        }

        /// <summary>
        /// 切换K线图周期
        /// 支持各种周期的切换，包括日线、周线、分钟线等
        /// </summary>
        /// <param name="periodName">周期名称，如"日线"、"15分"等</param>
        /// <returns>切换是否成功</returns>
        public bool SwitchPeriod(string periodName)
        {
            LoggerAi.Step($"SwitchPeriod periodName={periodName}");
            // No page check is made here; the result is whatever NavigationService reports for the
            // given period name.
            return NavigationService.SwitchPeriod(periodName);
        }

        /// <summary>
        /// 查看所有图表元素的基本信息
        /// 从图表面板和工具菜单获取所有元素的ID、名称、类型等信息
        /// </summary>
        /// <param name="elementType">元素类型筛选，只返回指定类型的元素</param>
        /// <returns>返回所有图表元素信息，包括指标、策略、PineScript等</returns>
        public JArray GetListChartElements(string elementType)
        {
            LoggerAi.Step("GetListChartElements");
            // Every path adds exactly one object to this array, either an error entry or a success
            // entry, so callers read its single element.
            var result = new JArray();
            var candleChartGroup = IndicatorService.GetCandleChartGroup();
            var trendGroup = IndicatorService.GetTrendChartGroup();
            // Fails only when both groups are missing or hidden. A visible trend group alone is
            // enough to continue with trend-page data.
            if (candleChartGroup == null || !candleChartGroup.IsVisible)
            {
                if (trendGroup == null || !trendGroup.IsVisible)
                {
                    var tempResult = new JObject
                    {
                        ["success"] = false,
                        ["message"] = CURRENT_PAGE_MESSAGE
                    };
                    result.Add(tempResult);
                    return result;
                }
            }

            var chartInfo = new JObject();
            // The candle group's period takes precedence whenever that group is visible. The trend
            // group's period is used only when the candle group is null or hidden.
            if (candleChartGroup != null && candleChartGroup.IsVisible)
            {
                chartInfo = new JObject
                {
                    ["period"] = candleChartGroup.module_period.Key,
                    ["periodName"] = candleChartGroup.module_period.name,
                    [ELEMENT_TYPE_PERIODS] = IndicatorService.GetPeriods()
                };
            }
            else
            {
                // Reached only when the candle group is null or hidden. The earlier check already
                // returned when the trend group was also unusable, so trendGroup is non-null and
                // visible here.
                chartInfo = new JObject
                {
                    ["period"] = trendGroup.module_period.Key,
                    ["periodName"] = trendGroup.module_period.name,
                    [ELEMENT_TYPE_PERIODS] = IndicatorService.GetPeriods()
                };
            }

            // A periods request short-circuits: it returns the filtered period list from
            // GetChartPeriods and never queries elements. The chartInfo built above, which holds
            // the unfiltered periods, is not used on this path.
            if (IsPeriodsElementType(elementType))
            {
                var periods = GetChartPeriods();
                var periodsResult = new JObject
                {
                    ["success"] = true,
                    ["data"] = new JObject
                    {
                        [ELEMENT_TYPE_PERIODS] = periods
                    },
                    ["count"] = periods.Count
                };
                result.Add(periodsResult);
                return result;
            }

            LoggerAi.Info($"GetListChartElements 接收到 elementType: '{elementType}'");

            // elementType is passed on exactly as received, while the local Is*ElementType checks
            // trim it and ignore case, so the service may see " Strategy " where this class sees
            // "strategy".
            var elements = IndicatorService.GetElements(elementType);
            // This counts only top-level tokens. A nested array counts as one, so the figure can
            // differ from the bucket total computed after categorizing.
            LoggerAi.Info($"GetListChartElements 从IndicatorService获取到 {elements.Count} 个原始元素");

            // 记录每个元素的详细信息
            foreach (var element in elements.Children<JObject>())
            {
                var debugType = element["elementType"]?.ToString();
                var debugName = element["elementName"]?.ToString();
                LoggerAi.Info($"元素详情 - Name: {debugName}, Type: {debugType}");
            }

            // 分类指标数据
            var categorizedIndicators = CategorizeIndicators(elements);
            // For every request except otherIndicator, installable IndicatorManager candidates are
            // folded into the "other" bucket, so "indicators" mixes items on the chart
            // (isCandidate false) with candidates (isCandidate true).
            if (!IsOtherIndicatorElementType(elementType))
            {
                // Can turn a null categorization into a populated object when candidates exist, so
                // totalCount may be positive even when the chart has no elements.
                categorizedIndicators = MergeAvailableOtherIndicators(
                    categorizedIndicators,
                    IndicatorService.GetIndicatorManagerAvailableOtherIndicators());
            }

            // 在分类后计算总数
            int totalCount = 0;
            if (categorizedIndicators != null)
            {
                // Sums the lengths of every bucket array, e.g. 2 strategy plus 3 other gives 5. On
                // the otherIndicator path it counts only categorized chart elements, not
                // availableIndicators.
                totalCount = categorizedIndicators.Properties()
                    .Sum(p => (p.Value as JArray)?.Count ?? 0);
                LoggerAi.Info($"GetListChartElements 分类后总计数: {totalCount}");
            }
            else
            {
                LoggerAi.Info($"GetListChartElements 分类后结果为null");
            }

            var data = new JObject
            {
                { "chart", chartInfo },
                { "functions", new JArray(CHIP_NAME, "筹码分布") }
            };

            // For strategy, PineScript, otherIndicator and drawing requests only element data is
            // kept. Chart info and the chip function names survive only for an empty or
            // unrecognized type, and periods already returned above.
            if (ShouldReturnOnlyElements(elementType))
            {
                data.Remove("chart");
                data.Remove("functions");
            }

            // When nothing is found the "indicators" key is left out entirely. A filtered request
            // with no matches can therefore return an empty data object with count 0.
            if (!IsOtherIndicatorElementType(elementType) && categorizedIndicators != null && totalCount > 0)
            {
                data["indicators"] = categorizedIndicators;
            }

            // On the otherIndicator path the categorized buckets are not returned under
            // "indicators". Instead the merged existing-plus-candidate list goes under
            // availableIndicators.other, and availableCount is that list's length, which is
            // separate from count.
            if (IsOtherIndicatorElementType(elementType))
            {
                var availableOtherIndicators = BuildAvailableOtherIndicators(
                    categorizedIndicators,
                    IndicatorService.GetIndicatorManagerAvailableOtherIndicators());

                data["availableIndicators"] = new JObject
                {
                    ["other"] = availableOtherIndicators
                };
                data["availableCount"] = availableOtherIndicators.Count;
            }

            var tempResult2 = new JObject
            {
                ["success"] = true,
                ["data"] = data,
                ["count"] = totalCount
            };

            result.Add(tempResult2);
            return result;

        }

        /// <summary>
        /// 检查是否为策略元素类型
        /// </summary>
        private static bool IsStrategyElementType(string elementType)
        {
            // This and the three checks below share one rule: the input is trimmed and compared
            // ignoring case, and a null input never matches because its trimmed value stays null.
            return string.Equals(
                elementType?.Trim(),
                ELEMENT_TYPE_STRATEGY,
                StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsDrawingElementType(string elementType)
        {
            return string.Equals(
                elementType?.Trim(),
                ELEMENT_TYPE_DRAWING,
                StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsPeriodsElementType(string elementType)
        {
            return string.Equals(
                elementType?.Trim(),
                ELEMENT_TYPE_PERIODS,
                StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsOtherIndicatorElementType(string elementType)
        {
            return string.Equals(
                elementType?.Trim(),
                ELEMENT_TYPE_OTHER_INDICATOR,
                StringComparison.OrdinalIgnoreCase);
        }

        private static JArray GetChartPeriods()
        {
            // Entries are filtered by periodName. An entry with no periodName yields null, which
            // the set does not contain, so that entry is kept.
            var excludedPeriodNames = new HashSet<string> { "多周期图", "个股资料", "诊股" };
            var allPeriods = IndicatorService.GetPeriods();
            var filteredPeriods = new JArray();
            foreach (var period in allPeriods.OfType<JObject>())
            {
                var periodName = period["periodName"]?.ToString();
                if (!excludedPeriodNames.Contains(periodName))
                {
                    filteredPeriods.Add(period);
                }
            }
            return filteredPeriods;
        }

        private static bool ShouldReturnOnlyElements(string elementType)
        {
            // Periods is absent from this list because a periods request returns before this check
            // is reached.
            return IsStrategyElementType(elementType) ||
                   IsPineScriptElementType(elementType) ||
                   IsOtherIndicatorElementType(elementType) ||
                   IsDrawingElementType(elementType);
        }

        /// <summary>
        /// 分类指标数据
        /// </summary>
        /// <param name="elements">原始元素数组</param>
        /// <returns>分类后的指标数据</returns>
        private JObject CategorizeIndicators(JArray elements)
        {
            var result = new JObject();
            var strategyIndicators = new JArray();
            var pinescriptIndicators = new JArray();
            var patternIndicators = new JArray();
            var otherIndicators = new JArray();

            // The parameters shadow the outer lists of the same names. The same four arrays are
            // passed down every level, so all depths fill shared buckets.
            void ProcessElementsRecursively(JToken elementToken,
                JArray strategyIndicators,
                JArray pinescriptIndicators,
                JArray patternIndicators,
                JArray otherIndicators)
            {


                //  第一步：递归处理 JArray 容器
                if (elementToken is JArray jArray)
                {
                    foreach (var item in jArray)
                    {
                        // 将数组中的每一个元素（JObject 或子 JArray）继续递归处理
                        ProcessElementsRecursively(item,
                            strategyIndicators,
                            pinescriptIndicators,
                            patternIndicators,
                            otherIndicators);
                    }
                    return; // 处理完数组后，直接返回
                }

                // 如果不是 JArray，那就必须是 JObject 指标元素
                if (!(elementToken is JObject jObj))
                {
                    // 忽略其他类型的数据
                    return;
                }
                // The type is read from the raw element because SimplifyElement drops elementType
                // from its output.
                var rawElementType = jObj["elementType"]?.ToString();

                var element = SimplifyElement(jObj);

                // 根据元素类型分类
                switch (rawElementType?.ToLowerInvariant())
                {
                    case "strategy":
                        strategyIndicators.Add(element);
                        break;
                    case "pinescript":
                        pinescriptIndicators.Add(element);
                        break;
                    case "pattern":
                        patternIndicators.Add(element);
                        break;
                    default:
                        otherIndicators.Add(element);
                        break;
                }
            }


            ProcessElementsRecursively(
                elements,
                strategyIndicators,
                pinescriptIndicators,
                patternIndicators,
                otherIndicators
            );

            // 构建结果，只包含有数据的分类
            bool hasData = false;

            // Buckets are added only when non-empty, always in the order strategy, pinescript,
            // pattern, other. If all four are empty the method returns null rather than an empty
            // object.
            if (strategyIndicators.Count > 0)
            {
                result["strategy"] = strategyIndicators;
                hasData = true;
            }

            if (pinescriptIndicators.Count > 0)
            {
                result["pinescript"] = pinescriptIndicators;
                hasData = true;
            }

            if (patternIndicators.Count > 0)
            {
                result["pattern"] = patternIndicators;
                hasData = true;
            }

            if (otherIndicators.Count > 0)
            {
                result["other"] = otherIndicators;
                hasData = true;
            }

            // 如果没有任何数据，返回null
            return hasData ? result : null;
        }

        /// <summary>
        /// Merge IndicatorManager candidates into other indicators for safe position calculation.
        /// </summary>
        private JObject MergeAvailableOtherIndicators(JObject categorizedIndicators, JArray indicatorManagerCandidates)
        {
            // With no candidates the input is returned unchanged, so a null categorization stays
            // null.
            if (indicatorManagerCandidates == null || indicatorManagerCandidates.Count == 0)
            {
                return categorizedIndicators;
            }

            // A null categorization becomes a new object here, so it gains an "other" bucket built
            // only from candidates.
            var result = categorizedIndicators ?? new JObject();
            // Replaces any existing "other" bucket with the merged list; the existing items in it
            // come back as clones marked isCandidate false.
            result["other"] = BuildAvailableOtherIndicators(result, indicatorManagerCandidates);
            return result;
        }

        private JArray BuildAvailableOtherIndicators(
            JObject categorizedIndicators,
            JArray indicatorManagerCandidates)
        {
            // Existing items are placed before candidates, and names are compared ignoring case.
            // For example, existing "MACD" and candidate "macd" give one entry, the existing one
            // with isCandidate false.
            var availableOtherIndicators = new JArray();
            var existingNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            if (categorizedIndicators?["other"] is JArray existingOtherIndicators)
            {
                foreach (var existingIndicator in existingOtherIndicators.OfType<JObject>())
                {
                    var existingName = existingIndicator["name"]?.ToString();
                    // Entries with no name are dropped, and so are later entries whose name
                    // repeats an earlier one.
                    if (string.IsNullOrEmpty(existingName) || existingNames.Contains(existingName))
                    {
                        continue;
                    }

                    existingNames.Add(existingName);
                    // Cloned so that setting isCandidate does not change the objects still held in
                    // the categorized array.
                    var printedIndicator = (JObject)existingIndicator.DeepClone();
                    printedIndicator["isCandidate"] = false;
                    availableOtherIndicators.Add(printedIndicator);
                }
            }

            foreach (var candidate in indicatorManagerCandidates.OfType<JObject>())
            {
                // Candidates go through SimplifyElement so they have the same field shape as chart
                // elements. Any isCandidate value they carried is then overwritten with true.
                var candidateItem = SimplifyElement(candidate);
                candidateItem["isCandidate"] = true;
                var candidateName = candidateItem["name"]?.ToString();

                // A candidate whose name matches an item already on the chart, or an earlier
                // candidate, is skipped, so each name appears once.
                if (string.IsNullOrEmpty(candidateName) || existingNames.Contains(candidateName))
                {
                    continue;
                }

                existingNames.Add(candidateName);
                availableOtherIndicators.Add(candidateItem);
            }

            return availableOtherIndicators;
        }

        /// <summary>
        /// 简化元素信息，只保留必要字段
        /// </summary>
        /// <param name="element">原始元素</param>
        /// <returns>简化后的元素</returns>
        private JObject SimplifyElement(JObject element)
        {
            var elementType = element["elementType"]?.ToString();
            var elementName = element["elementName"]?.ToString();

            // Renames fields for the assistant: elementName becomes name, chartType becomes type,
            // indicatorType becomes source, isActive becomes active. Missing fields become null
            // values, and a missing isCandidate becomes false.
            return new JObject
            {
                ["elementId"] = element["elementId"],
                ["name"] = FormatElementName(elementName, elementType),
                ["type"] = element["chartType"],
                ["source"] = element["indicatorType"],
                ["active"] = element["isActive"],
                ["editable"] = element["editable"],
                ["isCandidate"] = element["isCandidate"] ?? false
            };
        }

        private static string FormatElementName(string elementName, string elementType)
        {
            // Only PineScript and Strategy names are reformatted. All other names, including null,
            // are returned unchanged.
            if (!IsPineScriptElementType(elementType) && !IsStrategyElementType(elementType))
            {
                return elementName;
            }

            // After the display helper runs, spaces become underscores, so a displayed "A B"
            // becomes "A_B". A null result from the helper stays null.
            return Weldalio.Sdk.Common.DisplayUtils.ProcessIndexNameForDisplay(elementName)?.Replace(" ", "_");
        }

        private static bool IsPineScriptElementType(string elementType)
        {
            return string.Equals(
                elementType?.Trim(),
                ELEMENT_TYPE_PINESCRIPT,
                StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 删除图表元素
        /// 支持删除指标、策略和PineScript
        /// </summary>
        /// <param name="uuid">指标uuid（从GetListChartElements的elementId获取）</param>
        /// <param name="isRemove">是否删除（false时切换显示状态）</param>
        /// <returns>删除是否成功</returns>
        public bool RemoveIndicator(string uuid, bool isRemove = true)
        {
            LoggerAi.Step($"RemoveIndicator name={uuid}");
            // Any id containing the chip name takes the button path. isRemove is not used on this
            // path.
            if (uuid.Contains(CHIP_NAME))
            {
                // If the button is not found, or the click below fails, control falls through to
                // the normal DeleteIndex call.
                var chipButton = FindUiHelper.FindIndexTransButton(CHIP_NAME, false);
                if (chipButton != null)
                {
                    // The button is clicked only while the chip feature is open, so a repeated
                    // remove request does not switch it back on.
                    if (ChipsParamManger.GetInstance().IsOpen)
                    {
                        if (FindUiHelper.ClickIndexTransButton(CHIP_NAME, true))
                        {
                            LoggerAi.Info($"RemoveIndicator 筹码点击成功");
                            return true;
                        }
                    }
                    else
                    {
                        // An already-closed chip counts as a successful removal and nothing is
                        // clicked.
                        LoggerAi.Info($"RemoveIndicator 筹码功能已是关闭状态");
                        return true;
                    }
                }
            }
            return IndicatorService.DeleteIndex(uuid, isRemove);
        }

        /// <summary>
        /// 查询分时图的参数信息
        /// 支持查询分时图的基本信息
        /// </summary>
        /// <returns>不在分时图页面时返回null</returns>
        public JObject GetTrendChartsInfo()
        {
            var trendChartGroup = IndicatorService.GetTrendChartGroup();
            // Callers can only learn whether the trend chart is showing: null when the group is
            // missing or hidden, and an object with no properties otherwise.
            if (trendChartGroup == null || !trendChartGroup.IsVisible)
            {
                return null;
            }

            return new JObject
            {
            };
        }

        private static HashSet<string> GetIndicatorKeys(string name)
        {
            // The group's "candle_index" layout value is split on commas. Empty segments are
            // dropped and duplicates are merged, so "A,,B,A" gives {A, B}.
            string indicatorNames = personal_center.instance.GetLayoutValue(name, "candle_index");
            return indicatorNames.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                                 .ToHashSet();
        }

        public JObject GetCandlestickChartsInfo()
        {
            LoggerAi.Step("GetCandlestickChartsInfo start");

                var candleChartGroup           = IndicatorService.GetCandleChartGroup();
            if (candleChartGroup == null || !candleChartGroup.IsVisible)
            {
                return null;
            }

            // Returns null when the candle pack or its data handler is missing, or when the
            // handler does not provide cached outer data.
            var dic                        = (candleChartGroup.candlePack?.DataHandler as Weldalio.DataVisualization.Interface.ICandleOuterDataProvider)?.GetPartialCacheData(0);

            if (dic == null || dic.Count == 0)
            {
                return null;
            }

            // NaN highs and lows are excluded before taking the extremes. If every value is NaN,
            // the matching price below is NaN.
            var highs = dic.Values.Select(x => x[QuoteFields.high].ValueAsDouble()).Where(d => !double.IsNaN(d)).ToList();
            var lows = dic.Values.Select(x => x[QuoteFields.low].ValueAsDouble()).Where(d => !double.IsNaN(d)).ToList();

            var maxHigh    = highs.Any() ? highs.Max() : double.NaN;
            var minLow     = lows.Any()  ? lows.Min()  : double.NaN;

            var period    = candleChartGroup.module_period.ToString();
            // Intraday periods get a time-of-day format, e.g. "20240102 09:30"; all others get the
            // date only.
            var   timeFormat = IsMinutePeriod(period) ? "yyyyMMdd HH:mm" : "yyyyMMdd";
            // The first and last entries in the cache's enumeration order are used as the begin
            // and end of the date range.
            var firstTime    = dic.First().Key;
            var lastTime     = dic.Last().Key;

            var keys         = GetIndicatorKeys(candleChartGroup.IndicatorGroupName);

            var  showlist    = new JArray();

            var engine       = Weldalio.Util.Singleton<PineScriptManagerImpl>.GetInstance();
            foreach (var key in keys)
            {
                // Each layout key is tried first as a script ID, then as a script name. Keys
                // matching neither are left out of showlist.
                var ies      = engine.GetScriptByID(key) ?? engine.GetScriptByName(key);
                if (ies != null)
                {
                    showlist.Add(new JObject
                    {
                        { "elementId",   ies.ID   },
                        { "elementName", ies.Name }
                    });
                }
            }

            return new JObject
            {
                ["codeInfo"] = new JObject
                    {
                        ["symbol"]   = candleChartGroup.Security.ToString(),
                        ["period"]   = period,
                        ["codeName"] = Weldalio.Core.Protocols.DataPool.GetValue(candleChartGroup.Security, Weldalio.Core.QuoteFields.security_name)?.ToString(),
                        ["code"]     = candleChartGroup.Security.Code.ToString(),
                        ["market"]   = candleChartGroup.Security.Market.ToString(),
                        ["marketId"] = candleChartGroup.Security.Market.OldIdOrNewMarket
                    },
                ["dateInterval"] = new JObject
                    {
                        ["beginTime"] = firstTime.ToString(timeFormat),
                        ["endTime"] = lastTime.ToString(timeFormat)
                    },
                ["priceRange"] = new JObject
                    {
                        ["highPrice"] = maxHigh,
                        ["lowPrice"] = minLow
                    },
                ["indictors"] = new JObject
                    {
                        ["showlist"] = showlist,
                        ["description"] = "these indictors are plotted on the candle chart"
                    }
                };
        }

        private bool IsMinutePeriod(string period)
        {
            if (string.IsNullOrEmpty(period)) return false;
            var periodStr = period.ToLower();
            // Examples: "min15" matches "min"; "m5" matches the m-plus-digit rule; "month" fails
            // both because its second character is not a digit; a lone "m" is tested against a
            // space and fails.
            return periodStr.Contains("min") || periodStr.Contains("minute") ||
                periodStr.StartsWith("m") && char.IsDigit(periodStr.Length > 1 ? periodStr[1] : ' ');
        }

        /// <summary>
        /// 重绘图表
        /// 根据scope参数重绘指定的图表元素
        /// </summary>
        /// <param name="scope">重绘范围："candle" | "trend" | "all"</param>
        /// <returns>重绘是否成功</returns>
        public bool ReplotAllChart(string scope)
        {
            LoggerAi.Step($"ReplotAllChart scope={scope}");

            bool result   = false;
            // A null scope means all. The scope is lowercased but not trimmed, so any other value,
            // such as " candle", replots nothing and returns false.
            var  scopeStr = scope?.ToLower() ?? "all";

            // 重绘K线图
            if (scopeStr == "all" || scopeStr == "candle")
            {
                var candleChartGroup = IndicatorService.GetCandleChartGroup();
                if (candleChartGroup != null && candleChartGroup.IsVisible)
                {
                    candleChartGroup.ReplotAllChart();
                    result = true;
                    LoggerAi.Info("K线图重绘完成");
                }
            }

            // 重绘分时图
            if (scopeStr == "all" || scopeStr == "trend")
            {
                var trendChartGroup = IndicatorService.GetTrendChartGroup();
                if (trendChartGroup != null && trendChartGroup.IsVisible)
                {
                    trendChartGroup.ReplotAllChart();
                    result = true;
                    LoggerAi.Info("分时图重绘完成");
                }
            }

            // True if at least one group was replotted. For example, "all" on a page where only
            // the trend chart is visible still returns true.
            return result;
        }

        public bool ZoomChart(bool zoomIn)
        {
            LoggerAi.Step($"ZoomChart zoomIn={zoomIn}");

            var candleChartGroup = IndicatorService.GetCandleChartGroup();
            if (candleChartGroup == null || !candleChartGroup.IsVisible)
            {
                LoggerAi.Info("ZoomChart 当前不在K线图页面");
                return false;
            }

            try
            {
                // Success is reported once this call returns. The catch sees only exceptions
                // thrown during the call itself.
                candleChartGroup.HandleZoomAsync(zoomIn, true);
                LoggerAi.Info($"ZoomChart 缩放成功, zoomIn={zoomIn}");
                return true;
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"ZoomChart 缩放异常: {ex.Message}");
                return false;
            }
        }

    }
}
