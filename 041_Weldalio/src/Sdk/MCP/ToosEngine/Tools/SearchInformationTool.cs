/*
 * Implements the searchInformation tool. It reads keywords, resource types and a result cap from
 * the JSON input and rejects missing keywords or unknown types. It then searches pages, library
 * components and global functions and returns one ranked JSON list. Parsing and validation run on
 * the caller's thread, while the search is posted to the WPF dispatcher and awaited for up to 15
 * seconds by ExecuteOnUIThreadWithTimeoutAsync. Every exit, including exceptions, timeouts and
 * empty results, returns the envelope built by CreateSuccessResponse or CreateErrorResponse, with
 * success, total, message and data fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.Core.Protocols;
using Newtonsoft.Json.Linq;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    /// <summary>
    /// searchInformation 工具 - 全局功能搜索工具
    /// 支持多关键字通配搜索、资源类型过滤、截断控制
    /// </summary>
    public class SearchInformationTool : AgentFunctionToolBase
    {
        /// <summary>
        /// Tool name returned to the base class; the same label prefixes this class's log messages.
        /// </summary>
        public override string ToolName => "searchInformation";

        /// <summary>
        /// 执行搜索信息工具
        /// </summary>
        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            LoggerAi.Step($"searchInformation 入口 [toolId: {toolId}]");
            Logger.Debug($"[DEBUG] [SearchInformationTool] 入口方法调用 [toolId: {toolId}]", true);

            // Any exception from parsing, validation or the search call becomes an EXECUTION_ERROR
            // envelope instead of propagating to the caller.
            try
            {
                // 1. 解析参数
                var queryKeyWords = ParseQueryKeyWords(input);
                var resourceTypes = ParseResourceTypes(input);
                // None of the three parsers can fail: a missing type yields ["all"] and a missing
                // or non-integer max_count yields 20, so validation only has to check keywords and
                // type names.
                int maxCount = ParseMaxCount(input);

                Logger.Debug($"[DEBUG] [SearchInformationTool] 参数解析 - queryKeyWords:{string.Join(",", queryKeyWords)}, types:{string.Join(",", resourceTypes)}, maxCount:{maxCount} [toolId: {toolId}]", true);
                LoggerAi.Step($"[searchInformation] [toolId: {toolId}] queryKeyWords=[{string.Join(", ", queryKeyWords)}], types=[{string.Join(", ", resourceTypes)}], maxCount={maxCount}");

                // 2. 参数校验
                var errorResponse = ValidateParameters(queryKeyWords, resourceTypes, maxCount, toolId);
                // A non-null result is an error envelope ready to return; null means the
                // parameters passed.
                if (errorResponse != null) return errorResponse;

                // 3. 执行搜索（转发到 UI 线程）
                return await ExecuteSearchAsync(queryKeyWords, resourceTypes, maxCount, toolId);
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"searchInformation 执行异常 [toolId: {toolId}]: {ex.Message}");
                Logger.Debug($"[DEBUG] [SearchInformationTool] 执行异常 - error:{ex.Message} [toolId: {toolId}]", true);
                return CreateErrorResponse("EXECUTION_ERROR", $"执行异常: {ex.Message}");
            }
        }

        #region 参数解析

        /// <summary>
        /// 解析多关键字（queryKeyWords）
        /// 支持字符串或数组
        /// </summary>
        private static List<string> ParseQueryKeyWords(JObject input)
        {
            var result = new List<string>();
            // A plain string gives one keyword and an array gives one keyword per non-blank
            // element. Elements are trimmed but keep their case, e.g. [" Chart ", "", 3] becomes
            // ["Chart", "3"].
            var token = input["queryKeyWord"];
            // An absent key gives an empty list, which ValidateParameters reports as
            // MISSING_PARAM.
            if (token == null) return result;

            if (token is JArray arr)
            {
                foreach (var item in arr)
                {
                    var str = item?.ToString()?.Trim();
                    if (!string.IsNullOrEmpty(str))
                        result.Add(str);
                }
            }
            else
            {
                var str = token.ToString()?.Trim();
                if (!string.IsNullOrEmpty(str))
                    result.Add(str);
            }

            return result;
        }

        /// <summary>
        /// 解析 type 参数
        /// </summary>
        private static List<string> ParseResourceTypes(JObject input)
        {
            var result = new List<string>();
            var token = input["type"];
            if (token == null)
            {
                // With no type given, every category is searched.
                result.Add("all");
                return result;
            }

            if (token is JArray arr)
            {
                foreach (var item in arr)
                {
                    // Types are lowercased so that "Pages" or "PAGES" pass the comparison against
                    // the lowercase valid names.
                    var str = item?.ToString()?.Trim()?.ToLowerInvariant();
                    if (!string.IsNullOrEmpty(str))
                        result.Add(str);
                }
            }
            else
            {
                var str = token.ToString()?.Trim()?.ToLowerInvariant();
                if (!string.IsNullOrEmpty(str))
                    result.Add(str);
            }

            // If every supplied entry was blank, the code falls back to "all" rather than
            // searching nothing.
            if (result.Count == 0)
                result.Add("all");

            return result;
        }

        /// <summary>
        /// 解析 max_count 参数（1-100，默认20）
        /// </summary>
        private static int ParseMaxCount(JObject input)
        {
            var token = input["max_count"];
            if (token == null) return 20;

            // Only a JSON integer is honoured; a string such as "5" or a float 5.0 falls through
            // to the default of 20. Integers are clamped, e.g. 0 becomes 1 and 250 becomes 100.
            if (token.Type == JTokenType.Integer)
            {
                var value = token.Value<int>();
                if (value < 1) return 1;
                if (value > 100) return 100;
                return value;
            }

            return 20;
        }

        #endregion

        #region 参数校验

        /// <summary>
        /// 参数校验
        /// </summary>
        private JObject ValidateParameters(List<string> queryKeyWords, List<string> resourceTypes, int maxCount, string toolId)
        {
            // Keywords are checked before types, so a request that is wrong in both reports
            // MISSING_PARAM.
            if (queryKeyWords == null || queryKeyWords.Count == 0)
            {
                LoggerAi.Error($"参数不完整，缺少: queryKeyWord [toolId: {toolId}]");
                return CreateErrorResponse("MISSING_PARAM", "参数不完整，缺少: queryKeyWord");
            }

            var validTypes = new[] { "all", "pages", "components", "functions" };
            foreach (var type in resourceTypes)
            {
                // The loop stops at the first unknown type. The comparison is case-sensitive, but
                // types were already lowercased during parsing.
                if (!validTypes.Contains(type))
                {
                    LoggerAi.Error($"无效的 type 值: {type} [toolId: {toolId}]");
                    return CreateErrorResponse("INVALID_TYPE", $"无效的 type 值: {type}，有效值: all, pages, components, functions");
                }
            }

            return null;
        }

        #endregion

        #region 执行搜索

        /// <summary>
        /// 执行搜索（转发到 UI 线程）
        /// </summary>
        private async Task<JObject> ExecuteSearchAsync(
            List<string> queryKeyWords, List<string> resourceTypes, int maxCount, string toolId)
        {
            var result = await ExecuteOnUIThreadWithTimeoutAsync(async () =>
            {
                // Both services are resolved on the dispatcher thread. If either one is missing,
                // the whole search fails with SERVICE_UNAVAILABLE, even when only one category was
                // requested.
                if (!McpBridge.TryResolve<IMcpPage>(out var searchService) ||
                    !McpBridge.TryResolve<IMcpComponent>(out var componentService))
                {
                    return (false, (JArray)null, "IMcpPage 服务不可用", "SERVICE_UNAVAILABLE");
                }

                try
                {
                    // 过滤掉 "all" 关键字，剩余关键字逐一匹配
                    var singleKeywords = queryKeyWords
                        .Where(k => !string.Equals(k, "all", StringComparison.OrdinalIgnoreCase))
                        .ToList();

                    // If the only keywords are "all" in any case, the list is empty and each
                    // source lists all of its entries instead of matching. For example, ["ALL",
                    // "chart"] still searches for "chart" alone.
                    bool isSearchAll = singleKeywords.Count == 0;

                    // The flags are combined so that "all" overrides specific types, and
                    // duplicates such as ["pages", "pages"] still search pages only once.
                    bool searchAllTypes = resourceTypes.Contains("all");
                    bool searchPages = searchAllTypes || resourceTypes.Contains("pages");
                    bool searchComponents = searchAllTypes || resourceTypes.Contains("components");
                    bool searchFunctions = searchAllTypes || resourceTypes.Contains("functions");

                    // Results from all three sources go into one list so they can be ranked
                    // together by match count and name.
                    var results = new List<SearchResultItem>();

                    // 搜索 H5 页面
                    if (searchPages)
                    {
                        // Page matching happens inside IMcpPage.SearchPages; here its items are
                        // only added to the shared list.
                        var pageResults = searchService.SearchPages(singleKeywords, isSearchAll);
                        results.AddRange(pageResults);
                    }

                    // 搜索组件
                    if (searchComponents)
                    {
                        var componentResults = SearchComponents(componentService, singleKeywords, isSearchAll);
                        results.AddRange(componentResults);
                    }

                    // 搜索全局函数
                    if (searchFunctions)
                    {
                        var functionResults = SearchFunctions(componentService, singleKeywords, isSearchAll);
                        results.AddRange(functionResults);
                    }

                    // 按匹配数量降序、名称升序排序
                    var sorted = results
                        .OrderByDescending(r => r.MatchCount)
                        .ThenBy(r => r.Name);

                    // 截断结果，maxCount <= 0 表示返回全部
                    var truncatedResults = maxCount <= 0
                        ? sorted.ToList()
                        : sorted.Take(maxCount).ToList();

                    // 构建结果 JSON
                    var dataArray = BuildResultArray(truncatedResults);

                    // The tuple order is success, data, error message, error code. The code after
                    // the dispatcher call reads it positionally as Item1 to Item4.
                    return (true, dataArray, (string)null, (string)null);
                }
                catch (Exception ex)
                {
                    LoggerAi.Error($"ExecuteSearchAsync 内部异常 [toolId: {toolId}]: {ex.Message}");
                    // Exceptions from the search services become SEARCH_ERROR here. The outer
                    // UI_THREAD_ERROR path only sees failures raised outside this try.
                    return (false, null, $"搜索异常: {ex.Message}", "SEARCH_ERROR");
                }
            }, toolId);

            if (!result.Item1)
            {
                // Item4 holds the error code and Item3 the message, which matches
                // CreateErrorResponse's parameter order.
                return CreateErrorResponse(result.Item4, result.Item3);
            }

            var resultData = result.Item2;
            // An empty search is reported as a failure envelope with NO_RESULTS, not as a success
            // with zero items.
            if (resultData == null || resultData.Count == 0)
            {
                LoggerAi.Info($"searchInformation 未找到匹配结果 [toolId: {toolId}]");
                return CreateErrorResponse("NO_RESULTS", "未找到相关功能，请尝试使用其他关键字");
            }

            LoggerAi.Info($"searchInformation 搜索成功，返回 {resultData.Count} 条结果 [toolId: {toolId}]");
            Logger.Debug($"[DEBUG] [SearchInformationTool] 搜索完成 - 结果数:{resultData.Count} [toolId: {toolId}]", true);

            return CreateSuccessResponse(resultData);
        }

        #endregion

        #region 搜索核心逻辑

        /// <summary>
        /// 搜索组件（本地组件）
        /// </summary>
        private static List<SearchResultItem> SearchComponents(IMcpComponent componentService, List<string> queryKeyWords, bool isSearchAll)
        {
            var result = new List<SearchResultItem>();

            // Only the dictionary keys, the component names, are searched; the values are never
            // read.
            var componentsDict = componentService.GetLibraryComponentsList();
            if (componentsDict == null) return result;

            foreach (var kv in componentsDict)
            {
                var name = kv.Key;

                // In list-all mode components get no match tags, so their MatchCount stays 0 and
                // they sort after every function from the same search.
                if (isSearchAll)
                {
                    result.Add(new SearchResultItem
                    {
                        Name = name,
                        Type = "component"
                    });
                    continue;
                }

                // 对组件名字符串进行关键字匹配
                var matchTags = FindMatchTags(new List<string> { name }, queryKeyWords);
                // Because the only tag is the name, MatchCount is 0 or 1, so among components the
                // ranking falls back to name order.
                if (matchTags.Count > 0)
                {
                    result.Add(new SearchResultItem
                    {
                        Name = name,
                        Type = "component",
                        MatchTags = matchTags,
                        MatchCount = matchTags.Count
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// 搜索全局函数
        /// </summary>
        private static List<SearchResultItem> SearchFunctions(IMcpComponent searchService, List<string> queryKeyWords, bool isSearchAll)
        {
            var result = new List<SearchResultItem>();

            var functionsList = searchService.GetGlobalFunctionsList();
            if (functionsList == null) return result;

            // The function list arrives as a JSON object whose FunctionsList property must be an
            // array; anything else yields no function results.
            var functionsArray = functionsList["FunctionsList"] as JArray;
            if (functionsArray == null || functionsArray.Count == 0) return result;

            foreach (var token in functionsArray)
            {
                if (token == null) continue;

                var name = token["name"]?.ToString();
                var description = token["description"]?.ToString() ?? string.Empty;

                // Entries without a non-blank name are skipped. A missing description becomes an
                // empty string and is not added as a tag.
                if (string.IsNullOrWhiteSpace(name)) continue;

                // 匹配范围：函数名 + 描述
                var functionTags = new List<string> { name };
                if (!string.IsNullOrWhiteSpace(description))
                {
                    functionTags.Add(description);
                }

                // List-all mode counts every tag as matched, so a function with a description gets
                // MatchCount 2 and one without gets 1.
                if (isSearchAll)
                {
                    result.Add(new SearchResultItem
                    {
                        Name = name,
                        ParentCategory = string.Empty,
                        Type = "function",
                        Tags = functionTags,
                        MatchTags = functionTags,
                        MatchCount = functionTags.Count,
                        Description = description
                    });
                    continue;
                }

                // Name and description are matched separately. For example, keyword "export"
                // against name "exportData" and description "Export rows" matches only the name,
                // because substring checks are case-sensitive, which gives MatchCount 1.
                var matchTags = FindMatchTags(functionTags, queryKeyWords);
                if (matchTags.Count > 0)
                {
                    result.Add(new SearchResultItem
                    {
                        Name = name,
                        ParentCategory = string.Empty,
                        Type = "function",
                        Tags = functionTags,
                        MatchTags = matchTags,
                        MatchCount = matchTags.Count,
                        Description = description
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// 找出 tags 中与 queryKeyWords 匹配的 tag（全等时忽略大小写，或互为子串）
        /// </summary>
        private static List<string> FindMatchTags(List<string> tags, List<string> queryKeyWords)
        {
            // A Contains check below keeps this list free of duplicates, so the result follows tag
            // order.
            var matchedSet = new List<string>();
            foreach (var tag in tags)
            {
                foreach (var kw in queryKeyWords)
                {
                    // A tag matches when it equals the keyword ignoring case, or when either
                    // string contains the other; the Contains checks are ordinal and
                    // case-sensitive. For example, tag "Chart" matches keyword "LineChart" but not
                    // "chart view".
                    if (tag.Equals(kw, StringComparison.OrdinalIgnoreCase) ||
                        tag.Contains(kw) ||
                        kw.Contains(tag))
                    {
                        if (!matchedSet.Contains(tag))
                            matchedSet.Add(tag);
                        // One matching keyword is enough, so the remaining keywords are not
                        // checked against this tag.
                        break;
                    }
                }
            }
            return matchedSet;
        }

        #endregion

        #region 结果构建

        /// <summary>
        /// 构建结果 JSON 数组
        /// </summary>
        private static JArray BuildResultArray(List<SearchResultItem> results)
        {
            var dataArray = new JArray();
            foreach (var item in results)
            {
                // Tags and MatchTags default to empty lists, so component items serialise with
                // empty arrays rather than null.
                var obj = new JObject
                {
                    ["name"] = item.Name ?? string.Empty,
                    ["parentCategory"] = item.ParentCategory ?? string.Empty,
                    ["type"] = item.Type,
                    ["tags"] = new JArray(item.Tags),
                    ["matchTags"] = new JArray(item.MatchTags),
                    ["matchCount"] = item.MatchCount,
                    ["description"] = item.Description ?? string.Empty
                };
                dataArray.Add(obj);
            }
            return dataArray;
        }

        #endregion

        #region UI线程转发

        /// <summary>
        /// 在UI线程执行操作，带 15s 超时机制
        /// </summary>
        private async Task<(bool isSuccess, JArray data, string error, string errorCode)> ExecuteOnUIThreadWithTimeoutAsync(
            Func<Task<(bool, JArray data, string errorMsg, string errorCode)>> action, string toolId)
        {
            // RunContinuationsAsynchronously stops the awaiting code from running inline on the
            // dispatcher thread when the result is set there.
            var tcs = new TaskCompletionSource<(bool isSuccess, JArray data, string error, string errorCode)>(TaskCreationOptions.RunContinuationsAsynchronously);
            // This flag is shared by the dispatcher callback and the timeout path. Whichever
            // changes it from 0 to 1 first decides the outcome.
            int isCompleted = 0;

            // 在UI线程上执行操作
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
            {
                try
                {
                    // The lambda is converted to Action, so it runs as async void and its
                    // exceptions must be caught here rather than by the awaiting caller.
                    var result = await action();
                    SetCompletedIfNotAlready(result);
                }
                catch (Exception ex)
                {
                    LoggerAi.Error($"UI 线程执行异常 [toolId: {toolId}]: {ex.Message}");
                    SetCompletedIfNotAlready((false, null, $"执行异常: {ex.Message}", "UI_THREAD_ERROR"));
                }
            }), System.Windows.Threading.DispatcherPriority.Normal);

            // 超时控制
            var timeoutTask = Task.Delay(TimeSpan.FromSeconds(15));
            // The method waits for whichever task finishes first. The dispatcher work is not
            // cancelled on timeout and may still run to completion.
            var completedTask = await Task.WhenAny(tcs.Task, timeoutTask);

            if (completedTask == timeoutTask)
            {
                // Setting the flag on timeout turns any later SetCompletedIfNotAlready call into a
                // no-op, so a late result is dropped.
                Interlocked.Exchange(ref isCompleted, 1);
                LoggerAi.Error($"处理超时 (15秒) [toolId: {toolId}]");
                return (false, null, "处理超时 (15秒)", "TIMEOUT");
            }

            // This line is reached only after tcs.Task has finished, so the await returns at once.
            return await tcs.Task;

            void SetCompletedIfNotAlready((bool, JArray data, string errorMsg, string errorCode) result)
            {
                // CompareExchange lets exactly one of the result path, the exception path or the
                // timeout claim completion.
                if (Interlocked.CompareExchange(ref isCompleted, 1, 0) == 0)
                {
                    tcs.TrySetResult(result);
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
            // total is always the number of items in data.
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
            // Failures keep the same shape as success, with an empty data array, total 0 and an
            // added error object. A null code or detail falls back to placeholder text.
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

        /// <summary>
        /// 搜索结果项
        /// </summary>
        public class SearchResultItem
        {
            public string Name { get; set; }
            public string ParentCategory { get; set; }
            public string Type { get; set; }
            /// <summary>
            /// Tags holds the searchable text, such as a function's name and description. MatchTags
            /// is the part of it that matched.
            /// </summary>
            public List<string> Tags { get; set; } = new List<string>();
            public List<string> MatchTags { get; set; } = new List<string>();
            /// <summary>
            /// Number of distinct matched tags; it is the primary sort key, highest first.
            /// </summary>
            public int MatchCount { get; set; }
            public string Description { get; set; }
        }
    }
}
