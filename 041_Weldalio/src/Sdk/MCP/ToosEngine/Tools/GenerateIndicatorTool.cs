/*
 * Takes a Pine Script from an agent and checks it. It then either saves the script as a new user
 * script or rewrites an existing one, opens it in the quote page and returns a short backtest
 * summary. ExecuteAsync reads script, name, elementId and operationType, rejects short or empty
 * scripts, parses the script for its type, and runs the indicator engine's syntax check before
 * touching anything. 'modify' goes to HandleModifyOperation, which only edits an existing
 * user-owned script; any other value creates a script or updates a user script matched by ID or
 * name. Store updates, indicator-list changes and panel commands run on the WPF dispatcher and are
 * awaited, and only then does BuildStrategyBacktestResponse run the script to attach strategy
 * data.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Weldalio.ContextImpl;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Context;
using Weldalio.Sdk.WebIntegration;
using Weldalio.Util;
using Newtonsoft.Json.Linq;
using Weldalio.Indicator;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    /// <summary>
    /// 生成/修改 Pine Script 指标的 Agent 工具
    /// 根据操作类型智能处理自然语言生成的 Pine Script
    /// 
    /// 工作流程：
    /// 1. 接收并验证 Pine Script
    /// 2. 使用 PineScript.Parse 进行初步解析
    /// 3. 使用指标引擎进行语法校验
    /// 4. 智能判断操作类型（创建/修改）
    /// 5. 创建新指标或更新现有指标
    /// 6. 返回操作结果
    /// </summary>
    public class GenerateIndicatorTool : AgentFunctionToolBase
    {
        /// <summary>
        /// 工具名称
        /// </summary>
        public override string ToolName => "generateIndicator";
        public override string OldName => "AddCodingAnalysis";

        /// <summary>
        /// 执行指标生成工具
        /// 支持智能判断操作类型：创建新指标、修改现有指标
        /// </summary>
        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            LoggerAi.Step($"generateIndicator 入口 [toolId: {toolId}]");

            Weldalio.Core.Protocols.Logger.Debug($"[DEBUG] [GenerateIndicatorTool] 入口方法调用 [toolId: {toolId}]", addLineFile: true);

            try
            {
                // 1. 解析输入参数
                var script = input["script"]?.ToString()?.Trim();
                // A null input makes the script read above throw, and the outer catch returns that
                // as an 执行异常 error.
                var name = input["name"]?.ToString()?.Trim();
                var elementid = input["elementId"]?.ToString()?.Trim();
                // hasName is taken before the default is applied, so later code can tell a
                // caller-supplied name from the 'Custom Indicator' fallback.
                var hasName = !string.IsNullOrEmpty(name);

                if (string.IsNullOrEmpty(name))
                {
                    name = "Custom Indicator";
                }

                Weldalio.Core.Protocols.Logger.Debug($"[DEBUG] [GenerateIndicatorTool] 参数解析 - name:{name}, scriptLength:{script?.Length ?? 0} [toolId: {toolId}]", addLineFile: true);

                // 2. 基础验证
                var validationError = ValidateParameters(script, toolId);
                if (validationError != null)
                {
                    return validationError;
                }

                LoggerAi.Info($"[generateIndicator] [toolId: {toolId}] 执行 Pine Script: {name}");
                LoggerAi.Info($"[generateIndicator] [toolId: {toolId}] 脚本长度: {script.Length} 字符");

                // 3. 初步校验 Pine Script（使用 PineScript.Parse，无需 HTTP 调用）
                Weldalio.Indicator.PineScript info = Weldalio.Indicator.PineScript.Parse(script);

                // 4. 获取操作类型（可选参数）
                var operationType = input["operationType"]?.ToString()?.Trim().ToLower();

                // 5. 语法校验（调用接口获取错误详情）
                var indictorEngine = WeldalioContextHelper.IndictorEngine;
                
                // Syntax checking is required: without the engine the call fails before any script
                // is stored.
                if (indictorEngine == null)
                {
                    LoggerAi.Error($"[generateIndicator] [toolId: {toolId}] 语法校验失败: 无法获取语法校验引擎");
                    return CreateErrorResponse("语法校验失败: 无法获取语法校验引擎");
                }

                try
                {
                    // Validation uses a fixed security code and version string rather than
                    // anything from the input; an exception here is reported as 语法校验异常 by the
                    // inner catch.
                    var validateResult = await indictorEngine.ValidateScript(new Core.Security("USZA300033"), script, "v1.0.0");
                    
                    if (validateResult == null)
                    {
                        LoggerAi.Error($"[generateIndicator] [toolId: {toolId}] 语法校验失败: 校验接口返回空结果");
                        return CreateErrorResponse("语法校验失败: 校验接口返回空结果");
                    }

                    // A non-zero status means the check itself failed, and its Msg is returned;
                    // only a zero status goes on to the per-error list.
                    if (validateResult.StatusCode != 0)
                    {
                        LoggerAi.Error($"[generateIndicator] [toolId: {toolId}] 语法校验失败: {validateResult.Msg}");
                        return CreateErrorResponse($"语法校验失败: {validateResult.Msg}");
                    }

                    // Each error becomes 行列 line/col - msg, joined by a full-width comma: errors
                    // at 3/5 'a' and 7/1 'b' give '行列 3/5 - a，行列 7/1 - b'.
                    if (validateResult.Errors != null && validateResult.Errors.Count > 0)
                    {
                        var errorMessages = validateResult.Errors.Select(e => $"行列 {e.Line}/{e.Col} - {e.Msg}");
                        var errorDetail = string.Join("，", errorMessages);
                        LoggerAi.Error($"[generateIndicator] [toolId: {toolId}] 语法校验失败: {errorDetail}");
                        return CreateErrorResponse($"语法校验失败: {errorDetail}");
                    }

                    // From here operationType decides the path: only the lowercased value 'modify'
                    // takes the edit path, and null, empty or any other value takes the create
                    // path. For modify, the name passed on is null only when an elementId was
                    // given without a name, so the edit keeps the script's current name.
                    LoggerAi.Info($"[generateIndicator] [toolId: {toolId}] 语法校验通过");
                }
                catch (Exception checkEx)
                {
                    LoggerAi.Error($"[generateIndicator] [toolId: {toolId}] 语法校验异常: {checkEx.Message}");
                    return CreateErrorResponse($"语法校验异常: {checkEx.Message}");
                }

                // 6. 智能处理操作类型
                if (operationType == "modify")
                {
                    // 修改操作逻辑
                    return await HandleModifyOperation(script, hasName || string.IsNullOrEmpty(elementid) ? name : null, elementid, info, indictorEngine, toolId);
                }
                else
                {
                    // 默认创建操作
                    var instance = Singleton<PineScriptManagerImpl>.GetInstance();
                    // Without an elementId the script is matched by name, which may be the 'Custom
                    // Indicator' default, so repeated unnamed calls keep reaching the same user
                    // script.
                    if (string.IsNullOrEmpty(elementid))
                    {
                        var existingScriptByName = instance.GetScriptByName(name);
                        elementid = existingScriptByName?.ID;
                    }
                    // Only an existing script with Owner 'user' is updated; a match owned by
                    // anyone else leads to a new script with the same name instead.
                    var existingScript = string.IsNullOrEmpty(elementid) ? null : instance.GetScriptByID(elementid);

                    // 如果脚本已存在，则更新
                    if (existingScript != null && existingScript.Owner == "user")
                    {
                        // 主线程操作UI
                        await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // Awaiting the DispatcherOperation means the store update, list change
                            // and panel commands finish before the backtest response is built.
                            instance.UpdateScript(elementid, new PineScriptParam
                            {
                                PineScriptObject = script,
                                Name = name,
                                Type = info.ScriptType.ToString()
                            });
                            // The ContainsId check keeps the script from being added twice to the
                            // SHSZ candle indicator list.
                            if (!Weldalio.Sdk.WebIntegration.Util_cef_dispatch.ContainsId(IndicatorConfigManager.Instance.GetCandleIndicators(QuotationLayoutKeys.SHSZ), elementid))
                            {
                                Weldalio.Sdk.WebIntegration.Util_cef_dispatch.AddCandleIndicator(QuotationLayoutKeys.SHSZ, existingScript.ID, existingScript);
                            }
                            OpenEditorAndStrategyPanel(elementid, info.ScriptType);
                        }));
                        return await BuildStrategyBacktestResponse(indictorEngine, elementid, name, $"'{name}' 已更新");
                    }
                    else
                    {
                        // 添加新脚本
                        var newScript = instance.CreateScript(new PineScriptParam
                        {
                            PineScriptObject = script,
                            Name = name
                        });

                        // 主线程操作UI
                        await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // CreateScript is given no Type; this follow-up update sets the type
                            // parsed from the script.
                            instance.UpdateScript(newScript.ID, new PineScriptParam
                            {
                                PineScriptObject = script,
                                Name = name,
                                Type = info.ScriptType.ToString()
                            });
                            // 添加到指标列表
                            Weldalio.Sdk.WebIntegration.Util_cef_dispatch.AddCandleIndicator(QuotationLayoutKeys.SHSZ, newScript.ID, newScript);
                            OpenEditorAndStrategyPanel(newScript.ID, info.ScriptType);
                        }));
                        return await BuildStrategyBacktestResponse(indictorEngine, newScript.ID, name, $"'{name}' 已创建");
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"generateIndicator 执行异常 [toolId: {toolId}]: {ex.Message}");
                Weldalio.Core.Protocols.Logger.Debug($"[DEBUG] [GenerateIndicatorTool] 执行异常 - error:{ex.Message} [toolId: {toolId}]", addLineFile: true);
                return CreateErrorResponse($"执行异常: {ex.Message}");
            }
        }

        /// <summary>
        /// Runs the saved script and, when the run yields a strategy, adds its key-value summary to
        /// the success reply. Any other outcome still reports success, just without StrategyData,
        /// so a failed run does not fail or undo the save.
        /// </summary>
        private static async Task<JObject> BuildStrategyBacktestResponse(IndictorEngine indictorEngine, string elementId, string indicatorName, string message)
        {
            var scriptTimeRange = ScriptTimeRange.TailCount(200);
            // The run uses a tail range of 200 on the day period for Helpers._Security, not the
            // security used for the syntax check.
            var result = await indictorEngine?.ExecutScript(Helpers._Security, Weldalio.Core.Periods.day, elementId, scriptTimeRange);

            // A null result or a non-zero status skips the strategy block.
            if (result?.StatusCode == 0)
            {
                var strategyResponse = result.GetFirstStrategy();
                if (strategyResponse != null)
                {
                    var strategyData = CommonUtils.BuildSimpleKVStrategyData(strategyResponse);
                    return new JObject
                    {
                        ["success"] = true,
                        ["indicatorName"] = indicatorName,
                        ["elementId"] = elementId,
                        ["message"] = message,
                        ["StrategyData"] = strategyData
                    };
                }
            }

            return new JObject
            {
                ["success"] = true,
                ["indicatorName"] = indicatorName,
                ["elementId"] = elementId,
                ["message"] = message
            };
        }

        /// <summary>
        /// 打开编辑器和策略面板
        /// </summary>
        private static void OpenEditorAndStrategyPanel(string elementId, PineScriptType scriptType)
        {
            // Other script types open nothing. This must run on the UI thread, as the callers do
            // inside dispatcher callbacks, because it executes routed commands against the main
            // window.
            if (scriptType == PineScriptType.Indicator || scriptType == PineScriptType.Strategy)
            {
                var args = new OpenQuotePageRightEventArgs
                {
                    Operation = OpenQuotePageRightEventArgs.Action.Open,
                    UniqueId = elementId,
                    ForceRefresh = true
                };

                ((System.Windows.Input.RoutedCommand)ConsoleCommands.OpenQuotePageRightPageCommand.command)
                    .Execute(args, Application.Current.MainWindow);
            }

            // 如果是策略类型，设置策略上下文并切换底部Tab
            if (scriptType == PineScriptType.Strategy)
            {
                // 设置当前策略ID，让策略面板知道要显示哪个策略
                CurrentStrategyContext.CurrentStrategyId = elementId;

                ((System.Windows.Input.RoutedCommand)ConsoleCommands.SwitchBottomTabCommand.command)
                    .Execute(null, Application.Current.MainWindow);
            }
        }

        /// <summary>
        /// 验证输入参数
        /// </summary>
        private static JObject ValidateParameters(string script, string toolId)
        {
            if (string.IsNullOrEmpty(script))
            {
                LoggerAi.Error($"参数不完整，缺少: script [toolId: {toolId}]");
                return CreateErrorResponse($"参数不完整，缺少: script");
            }

            // The length is counted after trimming, so a 9-character script is rejected and a
            // 10-character one passes.
            if (script.Length < 10)
            {
                LoggerAi.Error($"脚本内容过短 [toolId: {toolId}]");
                return CreateErrorResponse("脚本内容过短，请提供有效的 Pine Script");
            }

            return null;
        }

        /// <summary>
        /// 处理修改操作
        /// </summary>
        private static async Task<JObject> HandleModifyOperation(
            string script,
            string name,
            string elementid,
            PineScript info,
            IndictorEngine indictorEngine,
            string toolId)
        {
            var instance = Singleton<PineScriptManagerImpl>.GetInstance();

            IPineScript targetScript = null;

            // An elementId wins over a name; the name is used for lookup only when no ID was
            // given.
            if (!string.IsNullOrEmpty(elementid))
            {
                targetScript = instance.GetScriptByID(elementid);
            }
            else if (!string.IsNullOrEmpty(name))
            {
                targetScript = instance.GetScriptByName(name);
            }

            if (targetScript == null)
            {
                // name is null only when an ID was given without a name; otherwise the message
                // shows the name even when the lookup was by ID.
                LoggerAi.Error($"[generateIndicator] [toolId: {toolId}] 未找到要修改的指标: {name ?? elementid}");
                return CreateErrorResponse($"未找到要修改的指标: {name ?? elementid}");
            }

            // Scripts not owned by 'user' are never changed by this path.
            if (targetScript.Owner != "user")
            {
                LoggerAi.Error($"[generateIndicator] [toolId: {toolId}] 只能修改用户创建的指标");
                return CreateErrorResponse($"只能修改用户创建的指标");
            }

            // 在 UI 线程更新脚本
            await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // A null name keeps the script's current name, as happens when only an elementId
                // was supplied.
                instance.UpdateScript(targetScript.ID, new PineScriptParam
                {
                    PineScriptObject = script,
                    Name = name ?? targetScript.Name,
                    Type = info.ScriptType.ToString()
                });
                // 添加到指标列表
                if (!Weldalio.Sdk.WebIntegration.Util_cef_dispatch.ContainsId(IndicatorConfigManager.Instance.GetCandleIndicators(QuotationLayoutKeys.SHSZ), targetScript.ID))
                {
                    Weldalio.Sdk.WebIntegration.Util_cef_dispatch.AddCandleIndicator(QuotationLayoutKeys.SHSZ, targetScript.ID, targetScript);
                }
                OpenEditorAndStrategyPanel(targetScript.ID, info.ScriptType);
            }));

            // The name is read back from the store after the update, falling back to the passed
            // name if the script can no longer be found.
            var actualName = instance.GetScriptByID(targetScript.ID)?.Name ?? name;

            LoggerAi.Info($"[generateIndicator] [toolId: {toolId}] 指标修改成功: {actualName}");
            return await BuildStrategyBacktestResponse(indictorEngine, targetScript.ID, actualName, $"'{actualName}' 已修改");
        }

        /// <summary>
        /// 创建错误响应
        /// </summary>
        private static JObject CreateErrorResponse(string message)
        {
            // Every error reply is logged here, so paths that already logged the failure write it
            // twice.
            LoggerAi.Error($"GenerateIndicatorTool: {message}");

            return new JObject
            {
                ["success"] = false,
                ["message"] = message
            };
        }
    }
}
