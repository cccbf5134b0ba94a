/*
 * Builds JSON snapshots of this candle chart group's data for MCP data requests.
 * GetDataToMcpServiceAsync switches on the lowercased category. It either reads the cached candle
 * bars, cut down to the most recent 500, or collects indicator pack JSON, or hands the request to
 * an indicator object that implements the same interface. GetAllData turns each bar into a JObject
 * with English field keys, then adds the security and period details, all indicator data from
 * BuildIndicatorData and a `_meta` block of field descriptions. BuildIndicatorData walks the
 * charts in ChartGrid and trims each pack's JSON through LimitJsonData. The rest of the partial
 * class covers period and K-line range access, a user-action relay, a rights-option refresh
 * handler and Dispose, which removes the event subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Weldalio.DataVisualization.Interface;
using Weldalio.DataVisualization;
using Weldalio.Core;
using Weldalio.Util;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Microsoft.Scripting.Runtime;
using Newtonsoft.Json.Linq;
using System.ComponentModel.Composition;
using Weldalio.Sdk.Config;
using static System.Windows.Forms.LinkLabel;
using System.Windows.Media.Animation;
using Weldalio.Sdk;
using Weldalio.Context.Interface.MCP;

namespace Weldalio.DataVisualization
{
    public partial class CandleChartGroup : BaseChartGroup, ICandleChartGroupGettable, IIndicatorManage, ICandleAxisSettable, ICandleBTSDateReplyed, IMcpGetDataInterface, IChartGroupDataInterface
    {
        private static readonly char[] CommaSeparator = new char[] { ',' };
        private static readonly List<string> DefaultIndicators = new List<string> {"kdj","macd","ma" };
        /// <summary>
        /// Dependency-property change handler. It reads the stored "fuquan_state" key from the
        /// RightManager singleton, turns it into rightOpt, and only then calls SetChufuquanContent,
        /// so the refresh runs after rightOpt holds the new value.
        /// </summary>
        private void RefreshRightOption(object sender, DependencyPropertyChangedEventArgs e)
        {
            string fuquanStr = RightManager.instance.get_key_value("fuquan_state");
            rightOpt = RightManager.instance.GetRight(fuquanStr);
            SetChufuquanContent();
        }
        
        /// <summary>
        /// 获取所有数据
        /// </summary>
        private JArray GetAllData(SortedDictionary<DateTime, Dictionary<Field, FieldValue>> candleSeriesData, string stockName, bool includeDataConfig)
        {
            // 字段名称映射字典 - 将中文字段名转换为英文字段名
            var fieldNameMapping = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "时间", "date" },
                { "昨收", "pre" },
                { "总量", "volume" },  // 备用字段名
                { "开盘", "open" },
                { "最高", "high" },
                { "最低", "low" },
                { "收盘", "close" },
                { "成交量", "volume" },
                { "成交额", "amount" },
                { "换手率", "turnoverRate" },
                { "振幅", "amplitude" },
                { "涨跌额", "change" },
                { "涨跌幅", "changePercent" }
            };

            // Iterating a SortedDictionary yields ascending dates, so klineData lists bars from
            // oldest to newest.
            var klineData = new JArray();

            foreach (var kvp in candleSeriesData)
            {
                // The date is written first and always comes from the dictionary key; the bar's
                // own date field is skipped below, so it cannot overwrite the key.
                var candleItem = new JObject();

                // 添加日期字段（总是第一个）
                candleItem["date"] = FormatMcpDate(kvp.Key);

                // 添加其他K线字段
                foreach (var fieldKvp in kvp.Value)
                {
                    // A null display name becomes "", because TryGetValue throws on a null key.
                    // Names missing from the mapping are kept as JSON keys unchanged. Two display
                    // names both map to "volume", so if a bar carries both, the one enumerated
                    // later wins.
                    var chineseName = fieldKvp.Key.GetFieldDisplayName() ?? "";
                    // 跳过日期字段
                    if (chineseName == "时间") continue;

                    // 转换字段名
                    string englishName = fieldNameMapping.TryGetValue(chineseName, out var mapped) ? mapped : chineseName;

                    var value = fieldKvp.Value;

                    // 添加原始值（skip NaN values）
                    if (!value.IsNull && !value.IsBad)
                    {
                        // Null, bad and NaN values are left out, so the key is missing from that
                        // bar instead of holding null. For example, a bar whose turnover value is
                        // NaN has no "turnoverRate" property.
                        var doubleValue = value.ValueAsDouble();
                        if (!double.IsNaN(doubleValue))
                        {
                            candleItem[englishName] = doubleValue;
                        }
                    }
                }

                klineData.Add(candleItem);
            }

            // Missing security or period fields default to empty strings and periodId defaults to
            // 0. BuildIndicatorData is called with "" so every chart's pack is included, not just
            // candle indicator packs.
            var securityData = new JObject
            {
                ["security"] = _security?.ToString() ?? "",
                ["period"] = module_period?.name ?? "",
                ["periodId"] = module_period?.Id() ?? 0,
                ["stockCode"] = _security?.Code?.ToString() ?? "",
                ["stockName"] = stockName ?? "",
                ["klineData"] = klineData,
                ["indicatorData"] = BuildIndicatorData("")
            };

            // 添加字段元数据
            securityData["_meta"] = new JObject
            {
                ["pre"] = new JObject { ["desc"] = "昨收价" },
                ["open"] = new JObject { ["desc"] = "开盘价" },
                ["high"] = new JObject { ["desc"] = "最高价" },
                ["low"] = new JObject { ["desc"] = "最低价" },
                ["close"] = new JObject { ["desc"] = "收盘价" },
                ["volume"] = new JObject { ["desc"] = "成交量", ["unit"] = "股" },
                ["amount"] = new JObject { ["desc"] = "成交额", ["unit"] = "元" },
                ["turnoverRate"] = new JObject { ["desc"] = "换手率", ["unit"] = "%" },
                ["amplitude"] = new JObject { ["desc"] = "振幅", ["unit"] = "%" },
                ["change"] = new JObject { ["desc"] = "涨跌额" },
                ["changePercent"] = new JObject { ["desc"] = "涨跌幅", ["unit"] = "%" }
            };

            // The single security object is wrapped in a one-element array to match the JArray
            // return shape used by the MCP entry point.
            return new JArray { securityData };
        }

        /// <summary>
        /// 构建基础数据对象，包含股票信息
        /// </summary>
        private JObject BuildBaseDataObject(string stockName)
        {
            // Gives a fixed description plus the stock code and name. Both fall back to "" when
            // the security or name is missing.
            return new JObject
            {
                ["description"] = "当前组件的实际数据内容。对于K线图表，包含股票基本信息、K线数据和指标数据。",
                ["stockCode"] = _security?.Code?.ToString() ?? "",
                ["stockName"] = stockName ?? ""
            };
        }

        /// <summary>
        /// 构建指标数据数组
        /// </summary>
        private JArray BuildIndicatorData(string moduleName = "")
        {
            var indicatorData = new JArray();

            // Every child of ChartGrid must be an IChart that is registered in ChartBussinessDic.
            // Otherwise the cast or the dictionary indexer throws.
            foreach (IChart chart in ChartGrid.Children)
            {
                IPack pack = ChartBussinessDic[chart];
                // 如果指定了moduleName，只处理匹配的指标类型
                bool shouldProcess = true;
                // An empty moduleName includes every pack. A non-empty one keeps only
                // CandleIndicatorsPack instances whose PackName matches it case-insensitively.
                if (!string.IsNullOrEmpty(moduleName))
                {
                    // 忽略大小写关系匹配
                    shouldProcess = pack is CandleIndicatorsPack candlePack && candlePack.PackName.ToLower() == moduleName.ToLower();
                }
                if (shouldProcess)
                {
                    var jsonData = pack.GetPackJsonData();
                    // Packs that return null JSON are left out, so the array can be shorter than
                    // the number of charts.
                    if (jsonData != null)
                    {
                        // 限制为最近1000条数据，避免token过多
                        indicatorData.Add(LimitJsonData(jsonData, 1000));
                    }
                }

            }
            return indicatorData;
        }

        /// <summary>
        /// 限制JSON数据条数
        /// </summary>
        private JToken LimitJsonData(JToken jsonData, int maxCount = 1000)
        {
            // Trims the JSON to the last maxCount entries. A null input is returned unchanged.
            if (jsonData == null) return jsonData;

            // An array with 1200 items and maxCount 1000 skips the first 200 and returns a new
            // array of the newest 1000. An array at or under the limit is returned as the same
            // instance.
            if (jsonData is JArray jsonArray)
            {
                // 限制数组长度
                if (jsonArray.Count <= maxCount)
                    return jsonArray;

                // 只保留最后maxCount条数据
                var limitedArray = new JArray(jsonArray.Skip(Math.Max(0, jsonArray.Count - maxCount)).ToList());
                return limitedArray;
            }
            else if (jsonData is JObject jsonObject)
            {
                // 处理指标数据对象
                var limitedObject = new JObject();
                // Builds a new object. Array properties over the limit are trimmed, nested objects
                // are trimmed recursively, and everything else, including arrays nested inside
                // arrays, is copied as is.
                foreach (var property in jsonObject.Properties())
                {
                    if (property.Value is JArray arrayValue && arrayValue.Count > maxCount)
                    {
                        // 限制数组长度
                        var limitedArray = new JArray(arrayValue.Skip(Math.Max(0, arrayValue.Count - maxCount)).ToList());
                        limitedObject[property.Name] = limitedArray;
                    }
                    else if (property.Value is JObject nestedObject)
                    {
                        // 递归处理嵌套对象
                        limitedObject[property.Name] = LimitJsonData(nestedObject, maxCount);
                    }
                    else
                    {
                        limitedObject[property.Name] = property.Value;
                    }
                }
                return limitedObject;
            }

            // Scalar and other token kinds pass through untouched.
            return jsonData;
        }

        public Period GetPeriod()
        {
            return this.module_period;
        }

        public  KlineRange GetKlineRange()
        {
            // Assumes candlePack's handler is a CandleDataHandler. With no points, the count is 0
            // and both times are default(DateTime).
            var candlePoints = (candlePack.DataHandler as CandleDataHandler).MainCandleSeriesData;
            return new KlineRange
            {
                DataCount = candlePoints != null && candlePoints.points.Count > 0 ? candlePoints.points.Count : 0,
                StartTime = candlePoints != null && candlePoints.points.Count > 0 ? candlePoints.points.First()?.date_time : new DateTime(),
                EndTime = candlePoints != null && candlePoints.points.Count > 0 ? candlePoints.points.Last()?.date_time : new DateTime()
            };
        }

        public void SetKlineRange(DateTime startTime, DateTime endTime)
        {
            // Always passes Periods.day and repeats startTime as the first argument, whatever the
            // group's current period is.
            SetDateRange(startTime, Periods.day, startTime, endTime);
        }
        protected override void Dispose(bool disposing)
        {
            // The _disposed flag means the unsubscriptions run at most once, while base.Dispose is
            // still called on every call.
            if (!_disposed)
            {
                if (disposing)
                {
                    // 释放托管资源
                    ConsoleCommands.IndicatorOperationCommand.command_binding.Executed -= IndicatorOperationCommand_binding_Executed;
                    ConsoleCommands.IndicatorRenameCommand.command_binding.Executed -= IndicatorRenameCommand_binding_Executed;
                    // Each handler removed here matches an event subscription. Without the
                    // removal, the shared command bindings and aggregator would keep this group
                    // reachable.
                    CurrentStrategyContext.StrategyIdChanged -= OnStrategyIdChanged;
                    (candlePack.DataHandler as CandleDataHandler).OnXAxisSessionDataChanged -= CandleChartGroup_OnXAxisSessionDataChanged;
                    AggregatorInstance.EventAggregator.Unsubscribe<CandleReplotEvent>(CandleConfigChanged);
                }

                _disposed = true;
            }

            // 调用基类的Dispose方法
            base.Dispose(disposing);
        }

        public Action<string> OnUserActionHandler { get; set; }
        public void UserActionHandler(string userAction)
        {
            // Prefixes the action with the period's string form and a space before passing it to
            // the subscriber, if there is one.
            OnUserActionHandler?.Invoke($"{module_period} {userAction}");
        }

        /// <summary>
        /// 获取数据，供 MCP 服务使用
        /// </summary>
        /// <param name="moduleName">数据类别（kline、all、indicator、strategy 或指标名称）</param>
        /// <param name="stockName">股票名称</param>
        /// <param name="includeDataConfig">是否包含数据配置信息（用于二次开发）</param>
        /// <returns>JArray 格式的数据</returns>
        /// <example>
        /// <code>
        /// // 示例：异步获取K线数据
        /// var data = await candleChartGroup.GetDataToMcpServiceAsync("kline", "", true);
        /// </code>
        /// </example>
        public async Task<JArray> GetDataToMcpServiceAsync(string moduleName, string stockName, bool includeDataConfig = true)
        {
            // 如果 moduleName 为空串，返回空数组
            if (string.IsNullOrEmpty(moduleName))
            {
                // A null or empty category returns an empty array instead of throwing.
                return new JArray { };
            }

            // 将 moduleName 转换为小写进行比较
            switch (moduleName.ToLower())
            {
                case "kline":
                case "all":
                    // "kline" and "all" share the cache fetch. If the handler is not a
                    // CandleDataHandler, the null-conditional gives null, which leads to an empty
                    // array.
                    var candlePointsDict = (candlePack.DataHandler as CandleDataHandler)?.GetAllCandleCacheData();
                    if (candlePointsDict == null || candlePointsDict.Count == 0)
                    {
                        return new JArray { };
                    }
                    // 限制K线数据为500条，避免超大数据量导致处理缓慢
                    // 使用 LimitCandleData 截取最近 500 条数据
                    var candlePoints2 = LimitCandleData(candlePointsDict, 500);


                    // "all" adds indicator data and field metadata. "kline" hands the trimmed bars
                    // to GetKlineOnlyData.
                    if (moduleName.ToLower() == "all")
                        return GetAllData(candlePoints2, stockName, includeDataConfig);
                    else
                        return GetKlineOnlyData(candlePoints2, stockName, includeDataConfig);

                case "indicator":
                    return GetIndicatorOnlyData(stockName, includeDataConfig, "");

                case "strategy":
                    // 查找支持 IMcpGetDataInterface 的指标
                    foreach (var kvp in MainIndicatorBtnDic)
                    {
                        // The first indicator button that implements the interface and returns a
                        // non-empty array wins. It gets "strategy" and true for both flags,
                        // whatever includeDataConfig is. If none returns data, control falls to
                        // the empty-array return.
                        if (kvp.Value is IMcpGetDataInterface mcpSource)
                        {
                            var mcpData = await mcpSource.GetDataToMcpServiceAsync(moduleName, true, true);
                            if (mcpData != null && mcpData.Count > 0)
                            {
                                return mcpData;
                            }
                        }

                    }
                    break;

                default:

                    // A main-indicator key match that implements the interface returns that result
                    // directly, even if it is empty. Otherwise the search moves on to the deputy
                    // charts.
                    if (MainIndicatorBtnDic.TryGetValue(moduleName, out var indicator))
                    {
                        // 优先使用 IMcpGetDataInterface
                        if (indicator is IMcpGetDataInterface mcpIndicator)
                        {
                            return await mcpIndicator.GetDataToMcpServiceAsync(moduleName, includeDataConfig, false);
                        }
                    }

                    // 检查是否包含指定指标类型
                    var lowerModuleName = moduleName.ToLower();
                    foreach (var kvp in DeputyIndicatorBtnChartDic.OrderBy(k => k.Key.ToLower() == lowerModuleName ? 0 : 1))
                    {
                        // This is a case-insensitive substring match, so a short name like "ma"
                        // can hit several keys. An exact name match is tried first; otherwise the
                        // first one in enumeration order wins.
                        if (kvp.Key.ToLower().Contains(lowerModuleName))
                        {
                            var mcpChart = kvp.Value;
                            // A matching key whose value is not an IChart, or whose pack is not a
                            // BasePack, is skipped and the loop keeps looking.
                            if (mcpChart is IChart iChart)
                            {
                                var plotPack = iChart.bussinessPack as BasePack;
                                if (plotPack != null)
                                {
                                    // Unlike BuildIndicatorData, this path returns the pack JSON
                                    // without the 1000-entry trimming.
                                    return plotPack.GetPackJsonData();
                                }
                            }
                        }
                    }
                    // When no deputy chart matches, the method falls through to the empty array
                    // below.
                    break;
            }

            // 如果没有数据，返回空数组
            return new JArray();
        }
    }
}
