/*
 * Implements the searchStock tool. It takes a keyword and an optional max_count from the JSON
 * input, validates both, and asks an IStockSearchProvider for matching securities. The provider
 * call runs on the WPF dispatcher and is awaited for at most 15 seconds. Results are cut to
 * max_count and mapped to JSON objects with code, name, market and display fields. Bad parameters,
 * timeouts, exceptions and empty results all come back in the same success/error envelope built by
 * CreateSuccessResponse and CreateErrorResponse.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.Core.Protocols;
using Newtonsoft.Json.Linq;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    /// <summary>
    /// searchStock 工具 - 股票搜索工具
    /// 根据用户输入的关键词查询匹配的股票/指数列表
    /// </summary>
    public class SearchStockTool : AgentFunctionToolBase
    {
        public override string ToolName => "searchStock";

        /// <summary>
        /// 执行股票搜索工具
        /// </summary>
        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            LoggerAi.Step($"searchStock 入口 [toolId: {toolId}]");
            Logger.Debug($"[DEBUG] [SearchStockTool] 入口方法调用 [toolId: {toolId}]", true);

            // Any exception that escapes parsing or the search becomes an EXECUTION_ERROR
            // envelope.
            try
            {
                // 1. 解析 keyword 参数（必填）
                string keyword = ParseKeyword(input);

                // 2. 解析 max_count 参数（可选，默认10，范围1-100）
                var maxCount = ParseMaxCount(input, out var error);
                // max_count is checked before the keyword, so a request with both wrong reports
                // the max_count error.
                if (error.HasValue)
                {
                    return CreateErrorResponse(error.Value.Item1, error.Value.Item2);
                }

                Logger.Debug($"[DEBUG] [SearchStockTool] 参数解析 - keyword:{keyword}, maxCount:{maxCount} [toolId: {toolId}]", true);

                // 3. 参数校验
                if (string.IsNullOrWhiteSpace(keyword))
                {
                    return CreateErrorResponse("MISSING_PARAM", "参数不完整，缺少: keyword");
                }
                // Length is measured after trimming. For example, a 32-character input with one
                // leading and one trailing space counts as 30 and passes.
                if (keyword.Length > 30)
                {
                    return CreateErrorResponse("KEYWORD_TOO_LONG", "关键词长度不能超过30个字符");
                }

                // 4. 执行搜索（内部转发到 UI 线程）
                return await ExecuteSearchAsync(keyword, maxCount, toolId);
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"searchStock 执行异常 [toolId: {toolId}]: {ex.Message}");
                Logger.Debug($"[DEBUG] [SearchStockTool] 执行异常 - error:{ex.Message} [toolId: {toolId}]", true);
                return CreateErrorResponse("EXECUTION_ERROR", $"执行异常: {ex.Message}");
            }
        }

        #region 参数解析

        /// <summary>
        /// 解析 keyword 参数
        /// </summary>
        private static string ParseKeyword(JObject input)
        {
            // A missing keyword gives an empty string, which the blank check in ExecuteAsync
            // reports as MISSING_PARAM. Non-string values are converted with ToString.
            return input["keyword"]?.ToString()?.Trim() ?? string.Empty;
        }

        /// <summary>
        /// 解析 max_count 参数（可选，默认10，范围1-100）
        /// </summary>
        private static int ParseMaxCount(JObject input, out (string errorCode, string errorMessage)? error)
        {
            error = null;
            var maxCountToken = input["max_count"];
            if (maxCountToken == null) return 10;
            // Non-integer and out-of-range values are rejected rather than defaulted or clamped.
            // Callers must check error first, since 0 is returned along with it.
            if (maxCountToken.Type != JTokenType.Integer)
            {
                error = ("INVALID_PARAM_TYPE", "max_count 类型无效，期望整数类型");
                return 0;
            }
            var maxCount = maxCountToken.Value<int>();
            if (maxCount < 1)
            {
                error = ("INVALID_PARAM_VALUE", "max_count 必须大于等于 1");
                return 0;
            }
            if (maxCount > 100)
            {
                error = ("INVALID_PARAM_VALUE", "max_count 必须小于等于 100");
                return 0;
            }
            return maxCount;
        }

        #endregion

        #region 执行搜索

        /// <summary>
        /// 执行搜索（转发到 UI 线程）
        /// </summary>
        private async Task<JObject> ExecuteSearchAsync(string keyword, int maxCount, string toolId)
        {
            var tcs = new TaskCompletionSource<(bool isSuccess, JArray data, string error, string errorCode)>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The first of the dispatcher callback and the timeout path to change this from 0 to 1
            // decides the outcome.
            int isCompleted = 0;

            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
            {
                try
                {
                    // The provider is resolved inside the try on the dispatcher thread, so a
                    // failed resolve reports SERVICE_UNAVAILABLE at once instead of waiting for
                    // the timeout.
                    if (!McpBridge.TryResolve<IStockSearchProvider>(out var provider))
                    {
                        SetCompletedIfNotAlready((false, null, "股票搜索服务不可用", "SERVICE_UNAVAILABLE"));
                        return;
                    }

                    // A null provider result is treated like an empty one. Take keeps at most
                    // maxCount items in provider order, e.g. 25 hits with max_count 10 keep the
                    // first 10.
                    var results = (await provider.SearchAsync(keyword))?.Take(maxCount).ToList();
                    if (results == null || results.Count == 0)
                    {
                        // An empty result counts as success at this point; the code after the
                        // await turns it into a NO_RESULTS error.
                        SetCompletedIfNotAlready((true, new JArray(), null, null));
                        return;
                    }
                    var dataArray = new JArray();
                    foreach (var r in results)
                    {
                        var obj = new JObject
                        {
                            ["code"] = r.Code ?? string.Empty,
                            ["name"] = r.Name ?? string.Empty,
                            ["market"] = r.Market ?? string.Empty,
                            ["market_display"] = r.MarketDisplay ?? string.Empty,
                            ["code_display"] = r.CodeDisplay ?? string.Empty,
                            ["special_tag"] = r.SpecialTag ?? string.Empty
                        };
                        dataArray.Add(obj);
                    }
                    SetCompletedIfNotAlready((true, dataArray, null, null));
                }
                catch (Exception ex)
                {
                    LoggerAi.Error($"SearchStock UI线程执行异常 [toolId: {toolId}]: {ex.Message}");
                    SetCompletedIfNotAlready((false, null, $"执行异常: {ex.Message}", "UI_THREAD_ERROR"));
                }
            }), System.Windows.Threading.DispatcherPriority.Normal);

            var timeoutTask = Task.Delay(TimeSpan.FromSeconds(15));
            var completedTask = await Task.WhenAny(tcs.Task, timeoutTask);

            if (completedTask == timeoutTask)
            {
                // Once this flag is set, late results from the still-running dispatcher work are
                // discarded.
                Interlocked.Exchange(ref isCompleted, 1);
                LoggerAi.Error($"处理超时 (15秒) [toolId: {toolId}]");
                return CreateErrorResponse("TIMEOUT", "处理超时 (15秒)");
            }

            var result = await tcs.Task;

            if (!result.isSuccess)
            {
                return CreateErrorResponse(result.errorCode, result.error);
            }

            var resultData = result.data;
            // An empty array becomes a NO_RESULTS failure whose detail quotes the keyword.
            if (resultData == null || resultData.Count == 0)
            {
                LoggerAi.Info($"searchStock 未找到匹配结果 [toolId: {toolId}]");
                return CreateErrorResponse("NO_RESULTS", $"未找到股票: {keyword}");
            }

            LoggerAi.Info($"searchStock 搜索成功，返回 {resultData.Count} 条结果 [toolId: {toolId}]");
            Logger.Debug($"[DEBUG] [SearchStockTool] 搜索完成 - 结果数:{resultData.Count} [toolId: {toolId}]", true);

            return CreateSuccessResponse(resultData);

            void SetCompletedIfNotAlready((bool, JArray data, string errorMsg, string errorCode) res)
            {
                // CompareExchange ensures that only the first caller sets the task's result.
                if (Interlocked.CompareExchange(ref isCompleted, 1, 0) == 0)
                {
                    tcs.TrySetResult(res);
                }
            }
        }

        #endregion

        #region 响应构建

        /// <summary>
        /// 构建成功响应
        /// </summary>
        private static JObject CreateSuccessResponse(JArray data)
        {
            return new JObject
            {
                ["success"] = true,
                ["total"] = data.Count,
                ["message"] = "查询成功",
                ["data"] = data
            };
        }

        /// <summary>
        /// 构建错误响应
        /// </summary>
        private static JObject CreateErrorResponse(string errorCode, string detail)
        {
            // Failures keep the success shape, with an empty data array and total 0, plus an error
            // object with code and detail.
            return new JObject
            {
                ["success"] = false,
                ["total"] = 0,
                ["data"] = new JArray(),
                ["message"] = "查询失败",
                ["error"] = new JObject
                {
                    ["code"] = errorCode ?? "UNKNOWN_ERROR",
                    ["detail"] = detail ?? "未知错误"
                }
            };
        }

        #endregion
    }
}
