/*
 * Handles the addSystemIndicator agent request by adding an indicator to the candlestick chart and
 * replying with a JSON object that carries success and message fields. ExecuteAsync parses the
 * request and checks on the WPF dispatcher that a candlestick chart is open. It then takes one of
 * two routes. Names typed otherIndicator, and names with no matching PineScript, go to the chart
 * service's OpenSystemIndicator. PineScript matches pass a main-chart slot limit, are installed
 * into the SHSZ candle layout, and get a 200-bar daily script run whose first strategy is added to
 * the reply.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.ContextImpl;
using Weldalio.Indicator;
using Weldalio.Sdk.WebIntegration;
using Weldalio.Util;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    /// <summary>
    /// AddSystemIndicatorTool - 添加系统指标工具
    /// 向K线添加系统指标（如 MA、BOLL、MACD 等）
    /// 
    /// 协议格式（params）:
    /// {
    ///   "elementName": "MA",                 // 指标名称，如 MA、BOLL、MACD，必需
    ///   "elementType": "otherIndicator"      // 可选，指标类型分类
    /// }
    /// 
    /// 特性：
    /// - 支持添加常见系统指标
    /// - 支持指标类型分类（otherIndicator 等）
    /// </summary>
    public class AddSystemIndicatorTool : AgentFunctionToolBase
    {
        /// <summary>
        /// Returned when the chart service reports no candlestick chart info, so the caller is told
        /// to open a stock page before retrying.
        /// </summary>
        private const string OPEN_STOCK_KLINE_MESSAGE = "当前不在个股K线页面，请先使用 open 打开个股页面后再使用该工具。";
        /// <summary>
        /// Returned when a new main-chart indicator would exceed CandleIndicatorsLimit. An
        /// indicator that is already selected never triggers it.
        /// </summary>
        private const string MAIN_INDICATOR_LIMIT_MESSAGE = "指标叠加数量达到上限";

        public override string ToolName => "addSystemIndicator";

        /// <summary>
        /// 执行添加系统指标
        /// </summary>
        /// <param name="input">输入参数 params</param>
        /// <param name="toolId">工具ID（用于追踪）</param>
        /// <returns>执行结果</returns>
        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            LoggerAi.Step($"addSystemIndicator 入口 [toolId: {toolId}]");
            Weldalio.Core.Protocols.Logger.Debug($"[DEBUG] [AddSystemIndicatorTool] 入口方法调用 [toolId: {toolId}]", true);
            
            // Every exception below is turned into a failure response instead of propagating to
            // the caller. This covers dispatcher calls, layout reads and the script run.
            try
            {
                var (indicatorName, indicatorId, elementType, chartType) = ParseInputParameters(input);

                // otherIndicator 类型传递 name，否则传递 id
                if (elementType == "otherIndicator" && string.IsNullOrEmpty(indicatorName))
                {
                    indicatorName = indicatorId;
                }

                // Outside otherIndicator the id is not copied into the name. A request with only
                // elementId therefore fails here, even though FindPineScript could look the script
                // up by id.
                if (string.IsNullOrEmpty(indicatorName))
                {
                    LoggerAi.Error($"参数不完整，缺少: name [toolId: {toolId}]");
                    return CreateResponse(false, "参数不完整，缺少: name");
                }

                Weldalio.Core.Protocols.Logger.Debug($"[DEBUG] [AddSystemIndicatorTool] 参数解析 - name:{indicatorName}, id:{indicatorId}, elementType:{elementType}, chartType:{chartType} [toolId: {toolId}]", true);

                (bool success, string message) pageCheck = await EnsureCandlestickChartPageAsync(toolId);
                // The page check comes before any lookup or install, so nothing changes in the
                // layout when no chart is open.
                if (!pageCheck.success)
                {
                    LoggerAi.Error($"addSystemIndicator 当前页面不支持 [toolId: {toolId}] - {pageCheck.message}");
                    return CreateResponse(false, pageCheck.message);
                }

                // otherIndicator requests skip the PineScript lookup and the slot limit entirely.
                // chartType is passed to OpenSystemIndicator as the indicator type.
                if (elementType == "otherIndicator")
                {
                    return await AddOtherIndicatorAsync(indicatorName, chartType, toolId);
                }

                LoggerAi.Info($"[addSystemIndicator] [toolId: {toolId}] 添加系统指标: {indicatorName}, ID: {indicatorId ?? "无"}, 类型: {elementType ?? "默认"}");

                // 查找指标脚本
                IPineScript pinescript = FindPineScript(indicatorId, indicatorName);

                // 如果没找到 PineScript 脚本，尝试作为系统指标处理
                if (pinescript == null)
                {
                    LoggerAi.Info($"未找到PineScript指标，尝试按系统指标添加: {indicatorName} [toolId: {toolId}]");
                    // Unknown names are not an error at this point. The chart service decides, and
                    // a false return becomes a "not found" failure.
                    return await AddOtherIndicatorAsync(indicatorName, chartType, toolId);
                }

                // 主图指标前置限额校验：已选中则视为切换，放行后续流程
                if (IsMainChartIndicator(pinescript) && !IsMainIndicatorSelected(pinescript))
                {
                    // The target's own ID is excluded from the count. Example: with a limit of 3
                    // and two other main indicators selected, the count is 2 and the request
                    // passes. With three selected, the count is 3 and it is rejected before
                    // anything is installed.
                    int currentCount = GetSelectedMainIndicatorCount(pinescript.ID);
                    int maxCount = IndicatorParamterManager.GetInstance().CandleIndicatorsLimit;
                    if (currentCount >= maxCount)
                    {
                        LoggerAi.Error($"指标叠加数量达到上限: {pinescript.Name} [toolId: {toolId}]");
                        return CreateResponse(false, MAIN_INDICATOR_LIMIT_MESSAGE);
                    }
                }

                // 安装指标并切换
                bool isInstalled = IsIndicatorInstalled(pinescript.ID);

                // Installation runs even when the indicator is already present, because re-adding
                // it and calling SwitchToStrategy is what performs a switch. isInstalled must be
                // read before this call, since afterwards it would be true in both cases.
                await InstallIndicatorAsync(pinescript);

                // Failure is reported only when the indicator was absent before and is still
                // absent after the awaited dispatcher call. An indicator that was already
                // installed is never reported as failed here.
                if (!isInstalled && !IsIndicatorInstalled(pinescript.ID))
                {
                    string errorMsg = $"指标添加失败: {pinescript.Name}";
                    LoggerAi.Error($"{errorMsg} [toolId: {toolId}]");
                    return CreateResponse(false, errorMsg);
                }

                // The engine is needed only for the follow-up script run. Its absence fails the
                // request even though the install has already happened.
                var indictorEngine = WeldalioContextHelper.IndictorEngine;
                if (indictorEngine == null)
                {
                    LoggerAi.Error($"无法获取指标引擎 [toolId: {toolId}]");
                    return CreateResponse(false, "无法获取指标引擎");
                }

                // 如果指标已存在，视为切换到该指标
                if (isInstalled)
                {
                    LoggerAi.Info($"已安装指标切换成功: {pinescript.Name} [toolId: {toolId}]");
                    // The reply differs from a fresh add only in its message text. Both go through
                    // the same script run.
                    return await BuildStrategyBacktestResponse(indictorEngine, pinescript.ID, pinescript.Name, $"成功切换到指标: {pinescript.Name}");
                }

                LoggerAi.Info($"系统指标添加成功: {pinescript.Name} [toolId: {toolId}]");
                return await BuildStrategyBacktestResponse(indictorEngine, pinescript.ID, pinescript.Name, $"成功添加指标: {pinescript.Name}");
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"addSystemIndicator 执行异常 [toolId: {toolId}]: {ex.Message}");
                Weldalio.Core.Protocols.Logger.Debug($"[DEBUG] [AddSystemIndicatorTool] 执行异常 - error:{ex.Message} [toolId: {toolId}]", true);
                return CreateResponse(false, $"执行异常: {ex.Message}");
            }
        }

        /// <summary>
        /// 解析输入参数（name, id, elementType, chartType）
        /// </summary>
        private static (string name, string id, string elementType, string chartType) ParseInputParameters(JObject input)
        {
            // Each field is trimmed, and a missing key yields null rather than an empty string,
            // which is why callers test with IsNullOrEmpty.
            return (
                input["elementName"]?.ToString()?.Trim(),
                input["elementId"]?.ToString()?.Trim(),
                input["elementType"]?.ToString()?.Trim(),
                input["chartType"]?.ToString()?.Trim()
            );
        }

        /// <summary>
        /// 处理 otherIndicator 类型指标
        /// </summary>
        private async Task<JObject> AddOtherIndicatorAsync(string indicatorName, string chartType, string toolId)
        {
            LoggerAi.Info($"[addSystemIndicator] [toolId: {toolId}] 添加系统指标(otherIndicator): {indicatorName}");
            
            var (success, error) = await ExecuteOnUIThreadWithTimeoutAsync(indicatorName, chartType, toolId);

            if (success)
            {
                LoggerAi.Info($"系统指标添加成功: {indicatorName} [toolId: {toolId}]");
                Weldalio.Core.Protocols.Logger.Debug($"[DEBUG] [AddSystemIndicatorTool] 添加成功 - name:{indicatorName} [toolId: {toolId}]", true);
                return CreateResponse(true, $"成功添加指标: {indicatorName}");
            }
            else
            {
                LoggerAi.Error($"系统指标添加失败: {indicatorName} [toolId: {toolId}] - {error}");
                return CreateResponse(false, error);
            }
        }

        /// <summary>
        /// 查找 PineScript 指标
        /// </summary>
        private static IPineScript FindPineScript(string indicatorId, string indicatorName)
        {
            var instance = PineScriptManagerImpl.GetInstance();
            
            // A non-empty id takes precedence. If no script has that id, the name is tried next,
            // and null is returned when neither is given or neither matches.
            if (!string.IsNullOrEmpty(indicatorId))
            {
                var scriptById = instance.GetScriptByID(indicatorId);
                if (scriptById != null)
                {
                    return scriptById;
                }
            }
            
            if (!string.IsNullOrEmpty(indicatorName))
            {
                return instance.GetScriptByName(indicatorName);
            }
            
            return null;
        }

        // ---------------------------- 主图指标限额观测 ----------------------------

        private static bool IsMainChartIndicator(IPineScript pinescript)
        {
            // A script counts as main-chart when its Model is overlay or its Type is Strategy or
            // Pattern. Only these are subject to the slot limit.
            return pinescript.Model == "overlay"
                || pinescript.Type == "Strategy"
                || pinescript.Type == "Pattern";
        }

        private static bool IsMainIndicatorSelected(IPineScript pinescript)
        {
            var selectedNames = GetSelectedIndicatorNames();
            string fullId = IndicatorEntity.GetFullId(pinescript.ID, pinescript);
            // A match on the script's name, bare ID or full id counts as selected, so the request
            // is treated as a switch and bypasses the limit.
            return selectedNames.Contains(pinescript.Name)
                || selectedNames.Contains(pinescript.ID)
                || selectedNames.Contains(fullId);
        }

        /// <summary>
        /// Counts main-chart keys from the SHSZ candle config whose display name is also in the
        /// selected layout list. Keys equal to excludeIndicatorId, either raw or prefix-stripped,
        /// are skipped. Example: key "PineScriptMain_abc" with excludeIndicatorId "abc" is skipped.
        /// </summary>
        private static int GetSelectedMainIndicatorCount(string excludeIndicatorId = null)
        {
            var selectedNames = GetSelectedIndicatorNames();
            var candleIndicators = IndicatorConfigManager.Instance.GetCandleIndicators(QuotationLayoutKeys.SHSZ);
            int count = 0;

            foreach (string key in candleIndicators)
            {
                string realKey = GetRealIndicatorKey(key);
                if (!string.IsNullOrEmpty(excludeIndicatorId) && (realKey == excludeIndicatorId || key == excludeIndicatorId))
                {
                    continue;
                }
                // Keys not recognised by IsMainIndicatorKey never count toward the limit.
                if (!IsMainIndicatorKey(key))
                {
                    continue;
                }
                string displayName = GetIndicatorDisplayName(key, realKey);
                // Keys whose display name cannot be resolved, or is not in the selected set, are
                // not counted.
                if (!string.IsNullOrEmpty(displayName) && selectedNames.Contains(displayName))
                {
                    count++;
                }
            }

            return count;
        }

        private static System.Collections.Generic.HashSet<string> GetSelectedIndicatorNames()
        {
            // Reads the comma-separated candle_index value. Empty entries are dropped and each
            // entry is trimmed and normalised by RecoverSelectedIndicatorName. Example: "WR, ,WR"
            // becomes a one-element set holding "W&R".
            string layoutValue = personal_center.instance.GetLayoutValue(QuotationLayoutKeys.SHSZ, "candle_index");
            return layoutValue
                .Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries)
                .Select(name => RecoverSelectedIndicatorName(name.Trim()))
                .ToHashSet();
        }

        /// <summary>
        /// Maps a fixed set of stored tokens to the display form used when comparing against names
        /// and display names. Any other token is returned unchanged.
        /// </summary>
        private static string RecoverSelectedIndicatorName(string value)
        {
            if (value == "WR") return "W&R";
            if (value == "volume") return "成交量";
            if (value == "amount") return "成交额";
            if (value == "MA") return "均线";
            if (value == "zhuli") return "主力";
            if (value == "position") return "持仓量";
            if (value == "9zhuan") return "神奇九转";
            if (value == "DKX") return "多空线";
            if (value == "basis") return "基差";
            if (value == "资金抄底") return "L2-资金抄底";
            if (value == "资金仓位") return "L2-资金仓位";
            return value;
        }

        private static bool IsMainIndicatorKey(string key)
        {
            // A key is main-chart if DicKeyToMainPackName lists it or it carries one of the three
            // main prefixes.
            return system_variable_instance.instance.DicKeyToMainPackName.ContainsKey(key)
                || key.StartsWith("PineScriptMain_")
                || key.StartsWith("StrategyMain_")
                || key.StartsWith("PatternMain_");
        }

        private static string GetRealIndicatorKey(string key)
        {
            // Only the first matching prefix is stripped, and a key with none is returned as is.
            // Example: "UMAIN_KDJ" becomes "KDJ".
            string[] prefixes = { "PineScriptMain_", "StrategyMain_", "PatternMain_", "UMAIN_", "MLMAIN_", "PineScript_", "UFUTU_", "MLFUTU_" };
            foreach (string prefix in prefixes)
            {
                if (key.StartsWith(prefix))
                {
                    return key.Substring(prefix.Length);
                }
            }
            return key;
        }

        private static string GetIndicatorDisplayName(string key, string realKey)
        {
            string displayName;
            // The name is resolved in three steps: key_to_display_name first, then
            // DicKeyToMainPackName, then a PineScript looked up by the stripped key. The result is
            // null when all three miss.
            if (system_variable_instance.instance.key_to_display_name.TryGetValue(key, out displayName))
            {
                return displayName;
            }
            if (system_variable_instance.instance.DicKeyToMainPackName.TryGetValue(key, out displayName))
            {
                return displayName;
            }
            var pinescript = PineScriptManagerImpl.GetInstance()?.GetScriptByID(realKey);
            return pinescript?.Name;
        }

        /// <summary>
        /// 检查是否在K线图页面
        /// </summary>
        private static async Task<(bool success, string message)> EnsureCandlestickChartPageAsync(string toolId)
        {
            // RunContinuationsAsynchronously keeps the awaiting code from running inline on the UI
            // thread inside TrySetResult.
            var tcs = new TaskCompletionSource<(bool success, string message)>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Stays 0 until either the dispatcher result or the timeout claims it, and the first
            // to claim it wins.
            int isCompleted = 0;

            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (!McpBridge.TryResolve<IMcpChartIndicator>(out var chartIndicator))
                    {
                        SetCheckResult((false, "McpChartIndicator 服务不可用"));
                        return;
                    }

                    if (chartIndicator.GetCandlestickChartsInfo() == null)
                    {
                        SetCheckResult((false, OPEN_STOCK_KLINE_MESSAGE));
                        return;
                    }

                    SetCheckResult((true, null));
                }
                catch (Exception ex)
                {
                    LoggerAi.Error($"检查K线页面异常 [toolId: {toolId}]: {ex.Message}");
                    SetCheckResult((false, "检查K线页面异常: " + ex.Message));
                }
            }), System.Windows.Threading.DispatcherPriority.Normal);

            // The queued check races a 10-second delay. BeginInvoke is not awaited so that a busy
            // UI thread cannot block the tool indefinitely.
            if (await Task.WhenAny(tcs.Task, Task.Delay(TimeSpan.FromSeconds(10))) == tcs.Task)
            {
                return await tcs.Task;
            }

            // Claims the flag so that a late result from the still-queued check is discarded. The
            // queued check itself is not cancelled.
            Interlocked.Exchange(ref isCompleted, 1);
            LoggerAi.Error($"检查K线页面超时 (10秒) [toolId: {toolId}]");
            return (false, "检查K线页面超时 (10秒)");

            void SetCheckResult((bool success, string message) result)
            {
                // CompareExchange lets only the first caller publish a result. A call arriving
                // after the timeout finds 1 and does nothing.
                if (Interlocked.CompareExchange(ref isCompleted, 1, 0) == 0)
                {
                    tcs.TrySetResult(result);
                }
            }
        }

        /// <summary>
        /// 判断指标是否在已安装列表中
        /// </summary>
        private static bool IsIndicatorInstalled(string indicatorId)
        {
            var installedIds = IndicatorConfigManager.Instance.GetCandleIndicators(QuotationLayoutKeys.SHSZ);
            // "Installed" means the id is present in the SHSZ candle indicator list as judged by
            // ContainsId.
            return Util_cef_dispatch.ContainsId(installedIds, indicatorId);
        }

        /// <summary>
        /// 切换到指定策略签名
        /// </summary>
        private void SwitchToStrategy(string strategyId)
        {
            // The id is stored before the tab command is queued. Because that BeginInvoke is not
            // awaited, the command runs after the current dispatcher work, after the install
            // delegate returns.
            CurrentStrategyContext.CurrentStrategyId = strategyId;


            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                ConsoleCommands.SwitchBottomTabCommand
                .command.Execute(null, System.Windows.Application.Current.MainWindow);

            }));

        }

        /// <summary>
        /// 安装指标
        /// </summary>
        private async Task InstallIndicatorAsync(IPineScript pinescript)
        {
            // Awaiting the DispatcherOperation resumes only after the delegate has run. This is
            // why the IsIndicatorInstalled check that follows sees the add.
            await System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                Util_cef_dispatch.AddCandleIndicator(QuotationLayoutKeys.SHSZ, pinescript.ID, pinescript);
                SwitchToStrategy(pinescript.ID);
            }));
        }

        /// <summary>
        /// 在 UI 线程安全执行指标添加，带超时机制
        /// </summary>
        private async Task<(bool success, string error)> ExecuteOnUIThreadWithTimeoutAsync(
            string indicatorName, string indicatorType, string toolId)
        {
            var tcs = new TaskCompletionSource<(bool success, string error)>(TaskCreationOptions.RunContinuationsAsynchronously);
            int isCompleted = 0;

            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (!McpBridge.TryResolve<IMcpChartIndicator>(out var chartIndicator))
                    {
                        SetCompleted((false, "McpChartIndicator 服务不可用"));
                        return;
                    }

                    // A false return is reported as "indicator not found". Exceptions are reported
                    // separately with their message.
                    if (chartIndicator.OpenSystemIndicator(indicatorName, indicatorType))
                    {
                        SetCompleted((true, null));
                    }
                    else
                    {
                        SetCompleted((false, $"找不到指标: {indicatorName}"));
                    }
                }
                catch (Exception ex)
                {
                    LoggerAi.Error($"OpenSystemIndicator 执行异常 [toolId: {toolId}]: {ex.Message}");
                    SetCompleted((false, $"指标添加异常: {ex.Message}"));
                }
            }), System.Windows.Threading.DispatcherPriority.Normal);

            if (await Task.WhenAny(tcs.Task, Task.Delay(TimeSpan.FromSeconds(10))) == tcs.Task)
            {
                return await tcs.Task;
            }

            // On timeout the queued OpenSystemIndicator is not cancelled. The indicator may still
            // open after the caller has received a timeout failure, and its result is dropped.
            Interlocked.Exchange(ref isCompleted, 1);
            LoggerAi.Error($"处理超时 (10秒) [toolId: {toolId}]");
            return (false, "处理超时 (10秒)");

            void SetCompleted((bool success, string error) result)
            {
                if (Interlocked.CompareExchange(ref isCompleted, 1, 0) == 0)
                {
                    tcs.TrySetResult(result);
                }
            }
        }

        /// <summary>
        /// 创建响应 JSON
        /// </summary>
        private static JObject CreateResponse(bool success, string message)
        {
            // Minimal reply used for failures and for the otherIndicator route. It carries no
            // elementId or strategy data.
            return new JObject
            {
                ["success"] = success,
                ["message"] = message
            };
        }

        /// <summary>
        /// 添加系统指标后回测获取当根指标数据
        /// </summary>
        private static async Task<JObject> BuildStrategyBacktestResponse(Weldalio.Indicator.IndictorEngine indictorEngine, string elementId, string indicatorName, string message)
        {
            // Limits the run to the last 200 bars.
            var timeRange = ScriptTimeRange.TailCount(200);
            // Runs the newly added script against Helpers._Security on the daily period.
            var result = await indictorEngine?.ExecutScript(
                Helpers._Security, Periods.day, elementId, timeRange);

            // Strategy data is attached only when StatusCode is 0 and a first strategy exists.
            if (result?.StatusCode == 0)
            {
                var strategyData = result.GetFirstStrategy();
                if (strategyData != null)
                {
                    JObject strategyJson = CommonUtils.BuildSimpleKVStrategyData(strategyData);
                    return new JObject
                    {
                        ["success"] = true,
                        ["indicatorName"] = indicatorName,
                        ["elementId"] = elementId,
                        ["message"] = message,
                        ["StrategyData"] = strategyJson
                    };
                }
            }

            // When the run yields nothing usable, the reply still reports success. The indicator
            // was added or switched regardless of the data.
            return new JObject
            {
                ["success"] = true,
                ["indicatorName"] = indicatorName,
                ["elementId"] = elementId,
                ["message"] = message
            };
        }
    }
}
