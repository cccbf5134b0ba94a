/*
 * Exposes a WPF application's pages and on-screen controls to an external agent: it searches an
 * embedded JSON catalogue of pages, opens pages through NavigationService, lists the interactive
 * controls of a window, and acts on those controls. Inspection walks the element tree returned by
 * UiTestService, numbers every element and container in one post-order pass, and records each
 * number in the static IndexToElementMap. ExecuteUIActionAsync resolves the index sent by the
 * agent through that same map, so an inspection must come before any action. Each new inspection
 * clears the map and renumbers from 0, which makes earlier indices stale. Inspection, navigation
 * and action calls report failure through success and message fields or a false result instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.MCP;
using Weldalio.Widgets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Product.Voyager
{
    /// <summary>
    /// PC端 McpPage 接口实现
    /// </summary>
    public class McpPage : IMcpPage
    {
        /// <summary>
        /// Backs CachedJsonData. The factory runs once, on the first read, and
        /// LoadSearchResourceJson catches its own exceptions, so whatever it returns is kept for
        /// the rest of the process. That includes null after a parse failure and an empty object
        /// when the resource is missing.
        /// </summary>
        private static readonly System.Lazy<JObject?> _lazyJsonData =
            new System.Lazy<JObject?>(() => LoadSearchResourceJson());

        /// <summary>
        /// 索引到可交互元素的映射
        /// </summary>
        private static readonly Dictionary<int, UIElement> IndexToElementMap = new Dictionary<int, UIElement>();

        /// <summary>
        /// 缓存的JSON数据，延迟加载直到第一次访问
        /// </summary>
        public static JObject? CachedJsonData => _lazyJsonData.Value;

        /// <summary>
        /// 加载搜索资源文件（AppSearchResource.json）
        /// 需要确保文件已设置为嵌入资源
        /// </summary>
        private static JObject? LoadSearchResourceJson()
        {
            // Reads the catalogue embedded in this assembly and parses it into a JObject. A
            // missing resource yields an empty JObject, while any read or parse exception yields
            // null. SearchPages ends up with no pages either way, because an empty object has no
            // 一级页面 array.
            try
            {
                var assembly = typeof(McpPage).Assembly;
                // This must equal the manifest name the build gives the embedded file. If it does
                // not, GetManifestResourceStream returns null and the empty-object branch below
                // runs.
                var resourceName = "Product.Voyager.McpServices.Atomic.Navigation.AppSearchResource.json";

                using (var stream = assembly.GetManifestResourceStream(resourceName))
                {
                    if (stream == null)
                    {
                        LoggerAi.Error($"未找到嵌入页面的资源: {resourceName}");
                        // The result is an empty object, not null, so callers see a valid document
                        // that lists no pages.
                        return new JObject();
                    }

                    using (var reader = new StreamReader(stream))
                    {
                        string jsonContent = reader.ReadToEnd();
                        // JObject.Parse throws on malformed JSON or on a top-level array; either
                        // case reaches the catch and becomes null.
                        return JObject.Parse(jsonContent);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"加载搜索资源文件失败: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// 搜索页面（遍历搜索资源数据返回匹配的页面）
        /// </summary>
        /// <param name="queryKeyWords">页面关键词：支持模糊匹配</param>
        /// <returns>相关的页面列表</returns>
        public List<Weldalio.Sdk.MCP.ToosEngine.Tools.SearchInformationTool.SearchResultItem> SearchPages(List<string> queryKeyWords, bool isSearchAll)
        {
            // Results are keyed by secondary page name, ignoring case. A secondary page listed
            // under two primary pages therefore becomes one item whose tags, match tags and parent
            // categories are merged.
            var uniqueResults = new Dictionary<string, Weldalio.Sdk.MCP.ToosEngine.Tools.SearchInformationTool.SearchResultItem>(StringComparer.OrdinalIgnoreCase);
            // The resource is read and parsed again on every call here instead of being taken from
            // CachedJsonData.
            var jsonData = LoadSearchResourceJson();

            if (jsonData == null)
            {
                return new List<Weldalio.Sdk.MCP.ToosEngine.Tools.SearchInformationTool.SearchResultItem>();
            }

            // Expected shape: a root object whose 一级页面 array holds primary pages. Each primary
            // page has 名称, 描述 and a 二级页面 array of secondary pages with their own 名称 and 描述. A
            // missing or non-array key gives an empty result.
            var primaryPages = jsonData["一级页面"] as JArray;
            if (primaryPages == null)
            {
                return new List<Weldalio.Sdk.MCP.ToosEngine.Tools.SearchInformationTool.SearchResultItem>();
            }

            // 遍历所有一级页面
            foreach (var primary in primaryPages)
            {
                var primaryName = primary?["名称"]?.ToString();
                // Descriptions default to an empty string, so keyword tests against a missing
                // description simply fail.
                var primaryDescription = primary?["描述"]?.ToString() ?? string.Empty;
                // When isSearchAll is true the keyword test below is short-circuited, so every
                // named secondary page is returned. MatchCount still counts the keywords found in
                // that page's own name or description.
                var secondaryPages = primary?["二级页面"] as JArray;

                // 检查一级页面是否匹配（全量搜索时视为匹配）
                bool isPrimaryMatch = isSearchAll || queryKeyWords.Any(keyword =>
                    ContainsKeyword(primaryName, keyword) ||
                    ContainsKeyword(primaryDescription, keyword));

                // 遍历该一级页面下的二级页面
                if (secondaryPages != null)
                {
                    // A matching primary page pulls in all of its secondary pages, but keywords
                    // matched only by the primary are not recorded in MatchTags. Example: with
                    // query ["Trade"], primary 名称 "Trade" and a secondary "Orders" whose
                    // description lacks the word, Orders is returned with MatchCount 0.
                    foreach (var secondary in secondaryPages)
                    {
                        var secondaryName = secondary?["名称"]?.ToString();
                        var secondaryDescription = secondary?["描述"]?.ToString() ?? string.Empty;

                        // Secondary entries without a name are skipped, since the name is the
                        // dictionary key.
                        if (string.IsNullOrEmpty(secondaryName))
                            continue;

                        // 检查二级页面是否匹配
                        var matchedKeywords = FindMatchingKeywords(secondaryName, secondaryDescription, queryKeyWords);
                        // isPrimaryMatch is folded in here, so the test below is true exactly when
                        // the secondary page matched a keyword, its primary page matched, or
                        // isSearchAll is set.
                        bool isSecondaryMatch = matchedKeywords.Count > 0 || isPrimaryMatch;

                        if (isPrimaryMatch || isSecondaryMatch)
                        {
                            // A name seen before, possibly under another primary page, is merged
                            // rather than replaced. The first occurrence therefore keeps its Name
                            // casing and its Description.
                            if (uniqueResults.TryGetValue(secondaryName, out var existing))
                            {
                                // 合并Tags, 更新MatchTags和MatchCount
                                MergeSearchResultItem(existing, primaryName, matchedKeywords);
                            }
                            else
                            {
                                // 添加新的二级页面项
                                uniqueResults[secondaryName] = new Weldalio.Sdk.MCP.ToosEngine.Tools.SearchInformationTool.SearchResultItem
                                {
                                    Name = secondaryName,
                                    ParentCategory = primaryName,
                                    Type = "page",
                                    Tags = new List<string> { primaryName },
                                    MatchTags = new List<string>(matchedKeywords),
                                    MatchCount = matchedKeywords.Count,
                                    Description = secondaryDescription
                                };
                            }
                        }
                    }
                }
            }

            // Sorted by MatchCount, highest first. Pages included only through their primary page
            // carry 0 and therefore come last.
            return uniqueResults.Values.OrderByDescending(r => r.MatchCount).ToList();
        }

        /// <summary>
        /// 合并搜索结果项，更新MatchTags和MatchCount
        /// </summary>
        private void MergeSearchResultItem(Weldalio.Sdk.MCP.ToosEngine.Tools.SearchInformationTool.SearchResultItem existingItem,
            string primaryName, List<string> newMatchTags)
        {
            // 合并主类别到Tags
            if (!string.IsNullOrEmpty(primaryName) &&
                !existingItem.Tags.Contains(primaryName, StringComparer.OrdinalIgnoreCase))
            {
                // Tags gather each primary page under which this secondary page appears. The
                // comparison ignores case, so seeing the same primary twice adds one tag.
                existingItem.Tags.Add(primaryName);
            }

            // 合并新的匹配关键词
            foreach (var keyword in newMatchTags)
            {
                // A keyword already present in any casing is not added again, so MatchTags only
                // grows with new keywords.
                if (!existingItem.MatchTags.Contains(keyword, StringComparer.OrdinalIgnoreCase))
                {
                    // After this loop MatchCount is recomputed from MatchTags, so it equals the
                    // merged keyword count. Example: existing MatchTags ["k1"] merged with
                    // ["K1","k2"] leaves out K1, adds k2, and gives MatchCount 2.
                    existingItem.MatchTags.Add(keyword);
                }
            }

            // 重新计算MatchCount
            existingItem.MatchCount = existingItem.MatchTags.Count;

            // 如果ParentCategory中不包含新的主类别，则追加
            if (!string.IsNullOrEmpty(primaryName) &&
                !existingItem.ParentCategory.Split(new[] { ", " }, System.StringSplitOptions.None).Contains(primaryName, StringComparer.OrdinalIgnoreCase))
            {
                // ParentCategory is a list joined with ", ". The check above splits on that
                // separator so that a primary already listed is not appended twice. Example:
                // "Trade" merged with primary "Quotes" becomes "Trade, Quotes".
                existingItem.ParentCategory = existingItem.ParentCategory + $", {primaryName}";
            }
        }

        /// <summary>
        /// 检查文本是否包含关键词（不区分大小写）
        /// </summary>
        private static bool ContainsKeyword(string? text, string keyword)
        {
            // Null or empty text never matches, and neither does an empty keyword. Otherwise this
            // is a case-insensitive ordinal substring test, so "bond" matches "Bonds list".
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(keyword))
                return false;

            return text.IndexOf(keyword, System.StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// 查找文本中匹配的关键词列表
        /// </summary>
        /// <param name="name">页面名称</param>
        /// <param name="description">页面描述</param>
        /// <param name="queryKeyWords">要查找的关键词列表</param>
        /// <returns>匹配的关键词列表</returns>
        private static List<string> FindMatchingKeywords(string? name, string? description, List<string> queryKeyWords)
        {
            // Keywords are returned in query order, and empty keywords are ignored. A keyword
            // found in either the name or the description is added once for each time it occurs in
            // the query.
            var matchedKeywords = new List<string>();

            foreach (var keyword in queryKeyWords)
            {
                if (string.IsNullOrEmpty(keyword))
                    continue;

                // 检查页面名称或描述是否包含该关键词
                bool nameMatch = ContainsKeyword(name, keyword);
                bool descMatch = ContainsKeyword(description, keyword);

                if (nameMatch || descMatch)
                {
                    matchedKeywords.Add(keyword);
                }
            }

            return matchedKeywords;
        }

        /// <summary>
        /// 打开目标页面
        /// </summary>
        /// <param name="primaryNavName">导航项名称:如果是顶级导航直接使用nav或者导航表中的NAV_NAME,如果是二级导航则使用nav-上级导航的hr_id或者上级nav_id或者导航表中的上级nav_name-nav_name</param>
        /// <param name="secondaryNavName">二级导航项名称</param>
        /// <param name="securityString">股票代码</param>
        /// <param name="periodString">时间周期</param>
        /// <returns>成功返回true，失败返回false</returns>
        public async Task<bool> OpenPageAsync(string primaryNavName, string? secondaryNavName,
                                               string? securityString, string? periodString, JObject? extraParams = null)
        {
            // Wraps NavigationService.OpenPageAsync. It logs the request and the outcome and turns
            // any exception into false, so callers only ever receive a bool.
            LoggerAi.Step($"OpenPageAsync primaryNavName={primaryNavName}, secondaryNavName={secondaryNavName}, security={securityString}, period={periodString}");
            try
            {
                // extraParams is passed through untouched, and a null value stays null.
                bool success = await NavigationService.OpenPageAsync(primaryNavName, secondaryNavName,
                                                                      securityString, periodString, extraParams);
                string status = success ? "成功" : "失败";
                LoggerAi.Info($"OpenPageAsync {status}打开页面: {primaryNavName}/{secondaryNavName ?? "(默认)"}");
                return success;
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"OpenPageAsync 异常: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// 操作UI
        /// 查找UI和操作UI应当是一组对应操作，调用本方法前必须先调用FindUIFromCurrentPageAsync方法获取当前页面的可操作元素
        /// </summary>
        /// <param name="action">操作类型，如点击，关闭，滑动</param>
        /// <param name="data">操作数据，不定参数,按照操作所需要的实际传递数据</param>
        public async Task<JObject> ExecuteUIActionAsync(string action, JObject data)
        {
            // Checks run in a fixed order: empty element map, then parameter validation, then
            // index lookup, then execution. Only inspection fills the map, so a call before
            // InspectPage, or after an inspection that found no elements, stops at the first
            // check.
            LoggerAi.Step($"ExecuteUIActionAsync action={action}");
            try
            {
                // 检查是否有可交互元素映射
                if (IndexToElementMap.Count == 0)
                {
                    LoggerAi.Error($"ExecuteUIActionAsync 无可交互元素");
                    return CreateActionErrorResponse(action, null, "无可交互元素，请先调用 inspectPage");
                }

                // 验证参数完整性
                var validationError = ValidateActionParameters(action, data);
                // Validation returns a finished error payload, or null when the action and its
                // parameters are acceptable.
                if (validationError != null)
                {
                    return validationError;
                }

                // 获取索引
                int? index = GetIndexFromData(data);

                // 查找目标元素
                UIElement? targetElement = null;

                // An index may be absent only for the actions that validation accepts without one.
                // In that case targetElement stays null and is passed on as null.
                if (index.HasValue)
                {
                    // Indices refer only to the most recent inspection, because each inspection
                    // clears and renumbers the map. An index from an earlier result may now name a
                    // different element or none at all.
                    if (!IndexToElementMap.TryGetValue(index.Value, out targetElement))
                    {
                        LoggerAi.Error($"ExecuteUIActionAsync 未找到索引为 {index.Value} 的元素");
                        return CreateActionErrorResponse(action, index, $"未找到索引为 {index.Value} 的元素");
                    }
                }

                // 执行操作
                return await ExecuteActionInternalAsync(action, data, targetElement, index);
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"ExecuteUIActionAsync 异常: {ex.Message}");
                // Any exception from lookup or execution becomes a failure payload that carries no
                // element index.
                return CreateActionErrorResponse(action, null, $"操作失败: {ex.Message}");
            }
        }

        /// <summary>
        /// 探查页面可交互元素
        /// 这个 API 让外部 Agent 在执行具体操作前，先了解当前页面存在哪些可操作元素。
        /// </summary>
        /// <param name="options">探查页面的选项设置</param>
        /// <returns>结构化的 JSON 结果，包含窗口信息和元素列表</returns>
        public JObject InspectPage(InspectPageOptions options)
        {
            // Missing options, or missing fields in them, fall back to the main window, flat text
            // output and no type filter.
            string windowTarget = options?.WindowTarget ?? "Main";
            string structureMode = options?.StructureMode ?? "flat";
            string filterType = options?.FilterType ?? "all";

            // The values logged here are the ones after defaults are applied, not the raw options.
            LoggerAi.Step($"InspectPage windowTarget={windowTarget}, structureMode={structureMode}, filterType={filterType}");

            try
            {
                // 默认检查主窗口
                if (windowTarget.Equals("All", StringComparison.OrdinalIgnoreCase))
                {
                    // A request for All is narrowed to the main window, so this entry point
                    // inspects one window per call.
                    windowTarget = "Main";
                }

                return InspectSingleWindow(windowTarget, structureMode, filterType);
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"InspectPage 异常: {ex.Message}");
                // An exception here produces a minimal payload with only success and message.
                return new JObject
                {
                    ["success"] = false,
                    ["message"] = $"InspectPage 失败: {ex.Message}"
                };
            }
        }

        /// <summary>
        /// 遍历所有窗口进行探查
        /// </summary>
        private JObject InspectAllWindows(string structureMode, string filterType)
        {
            // Inspects each window from GetAvailableWindows in turn, then the web page, and sums
            // node, component and element counts across them. Each per-window call clears and
            // refills the shared index map and restarts numbering at 0. After the loop, only the
            // last window's indices can be resolved by ExecuteUIActionAsync.
            LoggerAi.Step($"InspectAllWindows 结构模式: {structureMode}, 过滤类型: {filterType}");

            var windowData = new List<WindowData>();
            var windows = GetAvailableWindows();

            // 全局统计
            int totalNodeCount = 0;
            int totalComponentCount = 0;
            int totalElementCount = 0;

            // 遍历所有 WPF 窗口
            int successCount = 0;
            int failCount = 0;
            foreach (var windowInfo in windows)
            {
                // Window IDs come from GetAvailableWindows. They match the lookup in
                // InspectSingleWindowInternal as long as a window's title and visibility do not
                // change in between.
                var result = InspectSingleWindowInternal(
                    windowInfo.WindowId,
                    structureMode,
                    filterType
                );
                // The title is taken from the window list, not from the inspection result.
                windowData.Add(new WindowData
                {
                    WindowId = result.WindowId,
                    WindowTitle = windowInfo.WindowTitle,
                    PageType = result.PageType,
                    Success = result.Success,
                    NodeCount = result.NodeCount,
                    ComponentCount = result.ComponentCount,
                    ElementCount = result.ElementCount,
                    Nodes = result.Nodes,
                    Error = result.Error
                });

                // 累计全局统计
                totalNodeCount += result.NodeCount;
                totalComponentCount += result.ComponentCount;
                totalElementCount += result.ElementCount;

                // 记录成功/失败数量
                if (result.Success)
                    successCount++;
                else
                    failCount++;
            }

            // 尝试探查 Web 页面
            var webData = TryInspectWebPage();
            // A non-null web result counts as one more window in every total, including
            // windowCount.
            if (webData != null)
            {
                windowData.Add(webData);
                totalNodeCount += webData.NodeCount;
                totalComponentCount += webData.ComponentCount;
                totalElementCount += webData.ElementCount;

                if (webData.Success)
                    successCount++;
                else
                    failCount++;
            }

            // 构建最终 nodes 输出
            JToken nodesOutput;
            // Nested mode merges the per-window node arrays into one array. Flat mode joins each
            // successful window's text under a "# title (id)" header, with a blank line between
            // blocks.
            if (structureMode.ToLowerInvariant() == "nested")
            {
                // Windows whose inspection failed carry no nodes and are left out. Any nodes value
                // that is not an array becomes an empty array.
                var windowNodeArrays = windowData
                    .Where(w => w.Nodes != null)
                    .Select(w => w.Nodes as JArray ?? new JArray())
                    .ToList();
                nodesOutput = MergeNestedNodes(windowNodeArrays);
            }
            else
            {
                var sb = new System.Text.StringBuilder();
                foreach (var w in windowData)
                {
                    if (w.Success && w.Nodes != null)
                    {
                        sb.AppendLine($"# {w.WindowTitle} ({w.WindowId})");
                        sb.AppendLine(w.Nodes.ToString());
                        sb.AppendLine();
                    }
                }
                // TrimEnd removes the trailing blank lines. With no successful window the result
                // is an empty string.
                nodesOutput = sb.ToString().TrimEnd();
            }

            LoggerAi.Info($"InspectAllWindows 完成，成功: {successCount}，失败: {failCount}，总节点: {totalNodeCount}");

            // Overall success requires every window, including the web entry when present, to have
            // succeeded.
            return new JObject
            {
                ["success"] = failCount == 0,
                ["structureMode"] = structureMode.ToLowerInvariant(),
                ["nodeCount"] = totalNodeCount,
                ["componentCount"] = totalComponentCount,
                ["elementCount"] = totalElementCount,
                ["nodes"] = nodesOutput,
                ["windowCount"] = windows.Count + (webData != null ? 1 : 0),
                ["successWindowCount"] = successCount,
                ["failWindowCount"] = failCount,
                ["message"] = $"成功检查 {successCount} 个窗口，失败 {failCount} 个"
            };
        }

        /// <summary>
        /// 检查单个窗口或 Web 页面
        /// </summary>
        private JObject InspectSingleWindow(string windowTarget, string structureMode, string filterType)
        {
            // Routes "Web", or any target starting with "web:", to the web path; every other
            // target goes to the WPF path.
            LoggerAi.Step($"InspectSingleWindow windowTarget={windowTarget}, structureMode={structureMode}, filterType={filterType}");

            // Web 页面
            if (windowTarget.Equals("Web", StringComparison.OrdinalIgnoreCase) ||
                windowTarget.StartsWith("web:", StringComparison.OrdinalIgnoreCase))
            {
                var webData = TryInspectWebPage();
                // A null web result is reported as unavailable or failed.
                if (webData != null)
                {
                    return new JObject
                    {
                        ["success"] = webData.Success,
                        ["structureMode"] = structureMode.ToLowerInvariant(),
                        ["pageType"] = "web",
                        ["nodeCount"] = webData.NodeCount,
                        ["componentCount"] = webData.ComponentCount,
                        ["elementCount"] = webData.ElementCount,
                        ["nodes"] = webData.Nodes,
                        ["browserId"] = webData.BrowserId,
                        ["message"] = webData.Success
                            ? $"Web 页面探查成功，包含 {webData.NodeCount} 个节点"
                            : $"Web 页面探查失败: {webData.Error}"
                    };
                }

                return new JObject
                {
                    ["success"] = false,
                    ["message"] = "Web 探查不可用或失败"
                };
            }

            // WPF targets are "Main" in any casing or an ID produced by GenerateWindowId. An
            // unknown target gives a failed result, and its error text ends up in the message.
            var windowResult = InspectSingleWindowInternal(windowTarget, structureMode, filterType);
            // The window list is gathered after inspection and returned with the result, so the
            // caller can choose another target ID.
            var windows = GetAvailableWindows();

            // WPF 窗口
            return new JObject
            {
                ["success"] = windowResult.Success,
                ["structureMode"] = structureMode.ToLowerInvariant(),
                ["pageType"] = windowResult.PageType,
                ["nodeCount"] = windowResult.NodeCount,
                ["componentCount"] = windowResult.ComponentCount,
                ["elementCount"] = windowResult.ElementCount,
                ["nodes"] = windowResult.Nodes,
                ["availableWindows"] = JArray.FromObject(windows),
                ["message"] = windowResult.Success
                    ? $"成功检查 {windowResult.WindowTitle}，包含 {windowResult.ComponentCount} 个组件和 {windowResult.ElementCount} 个元素"
                    : $"检查窗口失败: {windowResult.Error}"
            };
        }

        // ==================== 统一树形结构模型（A 方案）====================

        /// <summary>
        /// 通信协议 ProtocolNodeInfo，用于序列化输出的节点信息
        /// </summary>
        private class ProtocolNodeInfo
        {
            /// <summary>
            /// The number shown to the agent, and also the key into IndexToElementMap.
            /// </summary>
            public int Index;
            public string NodeType = "element"; // "element" or "component"
            public string Name = string.Empty;
            public string? Description;
            public string? ComponentId;
            public string? ContentId;
            public string? ComponentName;
            /// <summary>
            /// -1 means the node has no enclosing component. That holds for elements directly under
            /// the root group and for nodes whose group received no index.
            /// </summary>
            public int ParentIndex = -1;
        }

        /// <summary>
        /// 窗口信息
        /// </summary>
        public class WindowInfo
        {
            /// <summary>
            /// These property names are the JSON keys the agent sees in availableWindows, where the
            /// list is serialized with JArray.FromObject.
            /// </summary>
            [JsonProperty("windowId")]
            public string? WindowId { get; set; }

            [JsonProperty("windowTitle")]
            public string? WindowTitle { get; set; }

            [JsonProperty("windowType")]
            public string? WindowType { get; set; }

            [JsonProperty("isMainWindow")]
            public bool IsMainWindow { get; set; }

            [JsonProperty("isModal")]
            public bool IsModal { get; set; }

            [JsonProperty("isCurrent")]
            public bool IsCurrent { get; set; }
        }

        /// <summary>
        /// 单个窗口的探查结果
        /// </summary>
        public class WindowData
        {
            [JsonProperty("windowId")]
            public string? WindowId { get; set; }

            [JsonProperty("windowTitle")]
            public string? WindowTitle { get; set; }

            [JsonProperty("pageType")]
            public string? PageType { get; set; }

            [JsonProperty("success")]
            public bool Success { get; set; }

            [JsonProperty("nodeCount")]
            public int NodeCount { get; set; }

            [JsonProperty("componentCount")]
            public int ComponentCount { get; set; }

            [JsonProperty("elementCount")]
            public int ElementCount { get; set; }

            /// <summary>
            /// Holds flat text as a string or a nested JArray, depending on the structure mode
            /// used; it stays null when inspection failed.
            /// </summary>
            [JsonProperty("nodes")]
            public JToken? Nodes { get; set; }

            [JsonProperty("error")]
            public string? Error { get; set; }

            [JsonProperty("browserId")]
            public string? BrowserId { get; set; }
        }

        // ==================== 探查辅助方法 ====================

        /// <summary>
        /// 探查单个窗口（内部实现）
        /// </summary>
        private WindowData InspectSingleWindowInternal(string windowTarget, string structureMode, string filterType)
        {
            // 清空索引映射
            IndexToElementMap.Clear();

            // The shared index map was cleared just above, before the window is even looked up. A
            // failed lookup therefore also leaves no actionable elements from the previous
            // inspection.
            Window? targetWindow = null;
            string? windowTitle = windowTarget;

#pragma warning disable VSTHRD002 // Dispatcher.Invoke usage is acceptable here as it's a synchronous internal helper
            // Window lookups go through the application dispatcher because WPF windows belong to
            // the UI thread. Without an Application the callback never runs and the target stays
            // null.
            Application.Current?.Dispatcher.Invoke(() =>
            {
                // "Main" matches ignoring case, which is how the "main" ID from
                // GetAvailableWindows resolves here.
                if (windowTarget.Equals("Main", StringComparison.OrdinalIgnoreCase))
                {
                    targetWindow = Application.Current.MainWindow;
                    windowTitle = targetWindow?.Title ?? "主窗口";
                }
                else
                {
                    foreach (Window window in Application.Current.Windows)
                    {
                        // Hidden windows are skipped, which matches GetAvailableWindows, since it
                        // does not list them either.
                        if (!window.IsVisible)
                            continue;

                        string windowId = GenerateWindowId(window, Application.Current.MainWindow);
                        // Non-main IDs are compared with exact, case-sensitive equality.
                        if (windowId == windowTarget)
                        {
                            targetWindow = window;
                            windowTitle = window.Title ?? windowTarget;
                            break;
                        }
                    }
                }
            });
#pragma warning restore VSTHRD002

            // A window that is not found is a normal failed result, not an exception.
            if (targetWindow == null)
            {
                LoggerAi.Info($"InspectSingleWindowInternal 未找到窗口: {windowTarget}");
                return new WindowData
                {
                    WindowId = windowTarget,
                    WindowTitle = windowTitle ?? windowTarget,
                    PageType = "wpf",
                    Success = false,
                    Error = $"未找到窗口: {windowTarget}"
                };
            }

            // Builds the output in four steps: collect and number the nodes, assign parent
            // indices, filter by type, then render text or a nested tree. Parents have to be set
            // after numbering, because a container's index is only known once all of its
            // descendants have been numbered.
            try
            {
                // 调用 UiTestService 获取元素树
                var rootGroup = UiTestService.BuildClickableElementTreeInternal(targetWindow);

                // 构建统一树形结构
                var elementToIndex = new Dictionary<UIElement, int>();
                // elementToIndex holds container elements as well as plain ones, so a UIElement is
                // numbered once whether it shows up as an element or as a container. groupToIndex
                // only maps groups that received a component index.
                var groupToIndex = new Dictionary<InternalElementGroup, int>();
                var allProtocolList = new List<ProtocolNodeInfo>();
                // Numbering starts at 0 for every inspection.
                int globalIndex = 0;

                CollectNodesRecursive(rootGroup, elementToIndex, groupToIndex, allProtocolList, ref globalIndex);
                SetParentIndicesRecursive(rootGroup, null, elementToIndex, groupToIndex, allProtocolList);

                // 过滤并构建输出
                var filteredList = FilterNodes(allProtocolList, filterType);
                // Nested output is rebuilt from the tree rather than from filteredList, while the
                // counts below come from filteredList in both modes.
                var nodesJson = BuildNodesOutput(rootGroup, filteredList, structureMode, elementToIndex, groupToIndex, filterType);

                // 统计
                var componentCount = filteredList.Count(x => x.NodeType == "component");
                // Every node that is not a component is an element, so the two counts add up to
                // NodeCount.
                var elementCount = filteredList.Count - componentCount;

                LoggerAi.Info($"InspectSingleWindowInternal 成功: {windowTitle}, 组件: {componentCount}, 元素: {elementCount}");

                // WindowId echoes the target as it was requested, for example "Main", not the ID
                // form used in the window list.
                return new WindowData
                {
                    WindowId = windowTarget,
                    WindowTitle = windowTitle ?? windowTarget,
                    PageType = "wpf",
                    Success = true,
                    NodeCount = filteredList.Count,
                    ComponentCount = componentCount,
                    ElementCount = elementCount,
                    Nodes = nodesJson
                };
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"InspectSingleWindowInternal 异常: {windowTarget}, {ex.Message}");
                return new WindowData
                {
                    WindowId = windowTarget,
                    WindowTitle = windowTitle ?? windowTarget,
                    PageType = "wpf",
                    Success = false,
                    Error = ex.Message
                };
            }
        }

        /// <summary>
        /// 尝试探查 Web 页面
        /// </summary>
        private WindowData? TryInspectWebPage()
        {
            try
            {
                return new WindowData
                {
                    WindowId = "web",
                    WindowTitle = "Web 浏览器",
                    PageType = "web",
                    Success = false
                };
            }
            catch (Exception fallbackEx)
            {
                LoggerAi.Error($"Web 探查异常: {fallbackEx.Message}");
                return null;
            }
        }

        // ==================== UI 操作验证/执行 ====================

        /// <summary>
        /// 从 data 中获取 index
        /// </summary>
        private static int? GetIndexFromData(JObject data)
        {
            // Only a JSON integer counts. An index sent as the string "3" or as 3.0 reads as
            // absent, and validation then reports a missing index.
            if (data.TryGetValue("index", out var indexToken) && indexToken.Type == JTokenType.Integer)
            {
                return indexToken.Value<int>();
            }
            return null;
        }

        /// <summary>
        /// 验证操作参数完整性
        /// </summary>
        private static JObject? ValidateActionParameters(string action, JObject data)
        {
            // Returns an error payload for the first problem found, or null when the action is
            // known and its required fields are present. ExecuteActionInternalAsync depends on
            // this, because it dereferences the index and the text or value fields without
            // checking them.
            int? index = GetIndexFromData(data);

            switch (action)
            {
                case "click_element":
                case "clear_text":
                    if (!index.HasValue)
                    {
                        LoggerAi.Error($"ValidateActionParameters {action} 缺少 index 参数");
                        return CreateActionErrorResponse(action, null, "缺少必需参数: index");
                    }
                    break;

                case "input_text":
                    if (!index.HasValue)
                    {
                        LoggerAi.Error($"ValidateActionParameters input_text 缺少 index 参数");
                        return CreateActionErrorResponse(action, null, "缺少必需参数: index");
                    }
                    // The token is read with ToString, so a JSON null or an empty string fails
                    // this check.
                    if (!data.TryGetValue("text", out var textToken) || string.IsNullOrEmpty(textToken?.ToString()))
                    {
                        LoggerAi.Error($"ValidateActionParameters input_text 缺少 text 参数");
                        return CreateActionErrorResponse(action, index, "缺少必需参数: text");
                    }
                    break;

                case "select_item":
                    if (!index.HasValue)
                    {
                        LoggerAi.Error($"ValidateActionParameters select_item 缺少 index 参数");
                        return CreateActionErrorResponse(action, null, "缺少必需参数: index");
                    }
                    if (!data.TryGetValue("value", out var selectValueToken) || string.IsNullOrEmpty(selectValueToken?.ToString()))
                    {
                        LoggerAi.Error($"ValidateActionParameters select_item 缺少 value 参数");
                        return CreateActionErrorResponse(action, index, "缺少必需参数: value");
                    }
                    break;

                case "scroll_to_percent":
                    // yPercent must be a JSON integer: 50 passes, while 50.5 or "50" are reported
                    // as missing.
                    if (!data.TryGetValue("yPercent", out var percentToken) || percentToken.Type != JTokenType.Integer)
                    {
                        LoggerAi.Error($"ValidateActionParameters scroll_to_percent 缺少 yPercent 参数");
                        return CreateActionErrorResponse(action, null, "缺少必需参数: yPercent");
                    }
                    int percent = percentToken.Value<int>();
                    // Bounds are inclusive: 0 and 100 pass, -1 and 101 fail.
                    if (percent < 0 || percent > 100)
                    {
                        LoggerAi.Error($"ValidateActionParameters scroll_to_percent yPercent 值超出范围: {percent}");
                        return CreateActionErrorResponse(action, null, "yPercent 必须在 0-100 之间");
                    }
                    break;

                case "scroll_to_top":
                case "scroll_to_bottom":
                    // These two actions need no index here.
                    break;

                default:
                    LoggerAi.Error($"ValidateActionParameters 不支持的操作类型: {action}");
                    // Any action name not listed above is rejected, and the comparison is
                    // case-sensitive, so "Click_Element" fails.
                    return CreateActionErrorResponse(action, null, $"不支持的操作类型: {action}");
            }

            return null;
        }

        /// <summary>
        /// 执行具体操作逻辑
        /// </summary>
        private static async Task<JObject> ExecuteActionInternalAsync(string action, JObject data, UIElement? element, int? index)
        {
            // The null-forgiving operators rely on ValidateActionParameters having required an
            // index for these actions, and on ExecuteUIActionAsync having found the matching
            // element.
            switch (action)
            {
                case "click_element":
                    return ExecuteClickAction(element!, index!.Value);

                case "input_text":
                    var text = data.Value<string>("text")!;
                    return await ExecuteInputTextActionAsync(element!, index!.Value, text);

                case "clear_text":
                    return ExecuteClearTextAction(element!, index!.Value);

                case "select_item":
                    var selectValue = data.Value<string>("value")!;
                    return ExecuteSelectItemAction(element!, index!.Value, selectValue);

                case "scroll_to_bottom":
                    // scroll_to_bottom may arrive without an index. The element is then null, and
                    // the handler reports it as not scrollable.
                    return ExecuteScrollToBottomAction(element!, index);

                case "scroll_to_top":
                    return CreateActionSuccessResponse(action, index, "已滚动到顶部");

                case "scroll_to_percent":
                    return CreateActionSuccessResponse(action, index, "滚动到指定百分比成功");

                default:
                    return CreateActionErrorResponse(action, index, $"未实现的操作类型: {action}");
            }
        }

        /// <summary>
        /// 执行点击操作
        /// </summary>
        private static JObject ExecuteClickAction(UIElement element, int index)
        {
            // Clicks at the screen position of the element's centre, as given by LayoutAnalyzer,
            // so any FrameworkElement can be targeted. Elements that are only UIElement are
            // refused.
            if (element is not FrameworkElement fe)
            {
                LoggerAi.Error($"ExecuteClickAction 元素不是 FrameworkElement: index={index}");
                return CreateActionErrorResponse("click_element", index, "元素类型不支持点击");
            }

            var point = LayoutAnalyzer.GetScreenCenter(fe);
            ButtonClickService.ClickButton(point, false);

            LoggerAi.Info($"ExecuteClickAction 点击成功: index={index}");
            return CreateActionSuccessResponse("click_element", index, "按钮点击成功");
        }

        /// <summary>
        /// 执行输入文本操作
        /// </summary>
        private static async Task<JObject> ExecuteInputTextActionAsync(UIElement element, int index, string text)
        {
            // Only TextBox and its subclasses are accepted.
            if (element is not TextBox)
            {
                LoggerAi.Error($"ExecuteInputTextActionAsync 元素不是文本框: index={index}");
                return CreateActionErrorResponse("input_text", index, "该元素不是文本框，无法输入文本");
            }

            // 先尝试设置焦点
            element.Focus();

            // 点击文本框以激活
            if (element is FrameworkElement fe)
            {
                // The element is focused, clicked at its screen centre, and then 200 ms pass
                // before TextInputService writes the text. This order puts focus and the
                // activating click ahead of the write.
                var point = LayoutAnalyzer.GetScreenCenter(fe);
                ButtonClickService.ClickButton(point, false);
            }

            // 短暂延迟
            await Task.Delay(200);

            // 写入文本
            TextInputService.InputText(element, text);

            // The entered text is written to the log in full.
            LoggerAi.Info($"ExecuteInputTextActionAsync 输入成功: index={index}, text={text}");
            return CreateActionSuccessResponse("input_text", index, "文本输入成功");
        }

        /// <summary>
        /// 执行清空文本操作
        /// </summary>
        private static JObject ExecuteClearTextAction(UIElement element, int index)
        {
            // Uses the same TextBox check as input. Clearing is handed to TextInputService without
            // focusing or clicking first.
            if (element is not TextBox)
            {
                LoggerAi.Error($"ExecuteClearTextAction 元素不是文本框: index={index}");
                return CreateActionErrorResponse("clear_text", index, "该元素不是文本框，无法清空文本");
            }

            TextInputService.ClearText(element);
            LoggerAi.Info($"ExecuteClearTextAction 清空成功: index={index}");
            return CreateActionSuccessResponse("clear_text", index, "文本已清空");
        }

        /// <summary>
        /// 执行选中选项操作
        /// </summary>
        private static JObject ExecuteSelectItemAction(UIElement element, int index, string value)
        {
            // Items are matched by their ToString text with exact, case-sensitive equality, and
            // the first match wins. A null item never matches, because validation has already
            // rejected an empty value.
            if (element is not ComboBox comboBox)
            {
                LoggerAi.Error($"ExecuteSelectItemAction 元素不是下拉框: index={index}");
                return CreateActionErrorResponse("select_item", index, "该元素不是下拉框，无法选中选项");
            }

            bool isItemFound = false;

            // 通过文本匹配选项
            foreach (var item in comboBox.Items)
            {
                var itemText = item?.ToString();
                if (itemText == value)
                {
                    comboBox.SelectedItem = item;
                    comboBox.IsDropDownOpen = false;
                    isItemFound = true;
                    break;
                }
            }

            if (!isItemFound)
            {
                LoggerAi.Error($"ExecuteSelectItemAction 未找到选项: index={index}, value={value}");
                return CreateActionErrorResponse("select_item", index, $"未找到选项: {value}");
            }

            LoggerAi.Info($"ExecuteSelectItemAction 选择成功: index={index}, value={value}");
            return CreateActionSuccessResponse("select_item", index, "选项选择成功");
        }

        /// <summary>
        /// 执行滚动到底部操作
        /// </summary>
        private static JObject ExecuteScrollToBottomAction(UIElement element, int? index)
        {
            // A null element, as happens when no index was sent, also fails this check.
            if (element is not FrameworkElement fe)
            {
                LoggerAi.Error($"ExecuteScrollToBottomAction 元素不支持滚动: index={index}");
                return CreateActionErrorResponse("scroll_to_bottom", index, "该元素不支持滚动操作");
            }

            // isHandled stays false for any element that is neither a SecurityGridWidget nor a
            // WeldalioTableWidget, and that case produces the "not a table" error.
            bool isHandled = false;

            // Runs on the element's own dispatcher. Invoke is synchronous, so isHandled is already
            // set when it is read below.
            fe.Dispatcher.Invoke((Action)(() =>
            {
                // 尝试不同的表格控件类型
                if (element is SecurityGridWidget securityGrid)
                {
                    securityGrid.manager.scroll_value = securityGrid.manager.max_value;
                    isHandled = true;
                }
                else if (element is Weldalio.Table.WeldalioTableWidget table)
                {
                    // Maximum is cast to int before 1 is subtracted, so a fractional maximum is
                    // truncated first.
                    table.TableControl.SetVScrollbarValue((int)table.TableControl.VScrollBar.Maximum - 1);
                    isHandled = true;
                }
            }));

            if (!isHandled)
            {
                LoggerAi.Error($"ExecuteScrollToBottomAction 元素不是表格: index={index}");
                return CreateActionErrorResponse("scroll_to_bottom", index, "该元素不是表格，无法滚动，请重新查找");
            }

            LoggerAi.Info($"ExecuteScrollToBottomAction 滚动成功: index={index}");
            return CreateActionSuccessResponse("scroll_to_bottom", index, "已滚动到底部");
        }

        /// <summary>
        /// 创建操作成功响应
        /// </summary>
        private static JObject CreateActionSuccessResponse(string action, int? index, string message)
        {
            // Success payloads carry pageType wpf, which error payloads lack. elementIndex appears
            // only when an index is known.
            var result = new JObject
            {
                ["success"] = true,
                ["action"] = action,
                ["pageType"] = "wpf",
                ["message"] = message
            };

            if (index.HasValue)
            {
                result["elementIndex"] = index.Value;
            }

            return result;
        }

        /// <summary>
        /// 创建操作错误响应
        /// </summary>
        private static JObject CreateActionErrorResponse(string action, int? index, string message)
        {
            // Same shape as the success payload without pageType, and with success set to false.
            var result = new JObject
            {
                ["success"] = false,
                ["action"] = action,
                ["message"] = message
            };

            if (index.HasValue)
            {
                result["elementIndex"] = index.Value;
            }

            return result;
        }

        /// <summary>
        /// 获取所有可用窗口的列表
        /// </summary>
        private List<WindowInfo> GetAvailableWindows()
        {
            // The main window entry comes first under the ID main. It is added whenever an
            // Application exists, even if MainWindow is null, and it is the only entry marked
            // IsCurrent.
            var windows = new List<WindowInfo>();

#pragma warning disable VSTHRD002 // Dispatcher.Invoke usage is acceptable here as it's a query operation
            // Without an Application the callback never runs and the list stays empty.
            Application.Current?.Dispatcher.Invoke(() =>
            {
                var mainWindow = Application.Current.MainWindow;

                // 添加主窗口
                windows.Add(new WindowInfo
                {
                    WindowId = "main",
                    WindowTitle = mainWindow?.Title ?? "主窗口",
                    WindowType = "MainWindow",
                    IsMainWindow = true,
                    IsModal = false,
                    IsCurrent = true
                });

                // 添加其他可见窗口
                foreach (Window window in Application.Current.Windows)
                {
                    // The main window is skipped because it was added above; hidden windows are
                    // not listed.
                    if (window == mainWindow || !window.IsVisible)
                        continue;

                    // IsModal is inferred from the window's type name containing "Dialog", not
                    // from how the window was shown.
                    windows.Add(new WindowInfo
                    {
                        WindowId = GenerateWindowId(window, mainWindow),
                        WindowTitle = window.Title ?? "窗口",
                        WindowType = window.GetType().Name,
                        IsMainWindow = false,
                        IsModal = window.GetType().Name.Contains("Dialog"),
                        IsCurrent = false
                    });
                }
            });
#pragma warning restore VSTHRD002

            return windows;
        }

        /// <summary>
        /// 生成窗口唯一ID
        /// </summary>
        private static string GenerateWindowId(Window window, Window? mainWindow)
        {
            // The main window gets the fixed ID main.
            if (window == mainWindow)
                return "main";

            // 使用窗口标题 + 窗口对象哈希码生成ID
            string titlePart = Regex.Replace(window.Title ?? "untitled", @"[^a-zA-Z0-9]", "").ToLower();
            // Only ASCII letters and digits survive, lowercased. A title made entirely of other
            // characters, such as a Chinese title, falls back to untitled.
            if (string.IsNullOrEmpty(titlePart))
                titlePart = "untitled";

            // 使用窗口对象的哈希码的绝对值作为ID部分
            string hashPart = Math.Abs(window.GetHashCode()).ToString("X8");

            // Example: a window titled "Order Entry" whose hash code is 6699 gives
            // popup_orderentry_00001A2B. Because the title is part of the ID, retitling a window
            // changes its ID.
            return $"popup_{titlePart}_{hashPart}";
        }

        // ==================== 统一树形结构模型方法 ====================

        /// <summary>
        /// 递归收集所有节点（元素 + 嵌套容器）
        /// </summary>
        private void CollectNodesRecursive(
            InternalElementGroup group,
            Dictionary<UIElement, int> elementToIndex,
            Dictionary<InternalElementGroup, int> groupToIndex,
            List<ProtocolNodeInfo> allFlatItems,
            ref int globalIndex)
        {
            // 1. 遍历当前组的元素
            foreach (var el in group.Elements)
            {
                // Numbering is post-order: a group's own elements first, then its child groups,
                // then the group's container. A component's index is therefore higher than the
                // index of everything inside it. Example: a root element gets 0, an element in a
                // child group gets 1, and that child group's container gets 2. Null elements are
                // skipped.
                if (el.Element != null && !elementToIndex.ContainsKey(el.Element))
                {
                    // An element already numbered, for example one listed in two groups, keeps its
                    // first index and is not listed again.
                    elementToIndex[el.Element] = globalIndex;
                    // Each numbered UIElement is registered in the static map that
                    // ExecuteUIActionAsync resolves indices against. The map holds references to
                    // these elements until the next inspection clears it.
                    IndexToElementMap[globalIndex] = el.Element;
                    allFlatItems.Add(new ProtocolNodeInfo
                    {
                        Index = globalIndex,
                        Name = el.Content ?? string.Empty,
                        NodeType = "element"
                    });
                    globalIndex++;
                }
            }

            // 2. 递归处理嵌套子组
            foreach (var childGroup in group.Nodes)
            {
                CollectNodesRecursive(childGroup, elementToIndex, groupToIndex, allFlatItems, ref globalIndex);
            }

            // 3. 将当前容器作为组件节点（GroupRoot 本身）
            if (!group.IsRoot && group.ContainerElement != null)
            {
                // The root group never becomes a component. A container that is already numbered,
                // as an element or under another group, is skipped and gets no groupToIndex entry,
                // so the nodes inside that group report parentIndex -1.
                var container = group.ContainerElement;
                if (!elementToIndex.ContainsKey(container))
                {
                    elementToIndex[container] = globalIndex;
                    IndexToElementMap[globalIndex] = container;
                    groupToIndex[group] = globalIndex;

                    allFlatItems.Add(new ProtocolNodeInfo
                    {
                        Index = globalIndex,
                        NodeType = "component",
                        Name = group.GroupName ?? "UnnamedContainer",
                        Description = $"容器：{group.GroupName}",
                        ComponentId = group.ComponentId,
                        ContentId = group.ContentId,
                        ComponentName = group.ComponentName
                    });
                    globalIndex++;
                }
            }
        }

        /// <summary>
        /// 递归设置所有节点的父索引
        /// </summary>
        private static void SetParentIndicesRecursive(
            InternalElementGroup group,
            InternalElementGroup? parentGroup,
            Dictionary<UIElement, int> elementToIndex,
            Dictionary<InternalElementGroup, int> groupToIndex,
            List<ProtocolNodeInfo> allFlatItems)
        {
            // 设置元素的父索引
            foreach (var el in group.Elements)
            {
                // Parents come from the enclosing group's component index, so elements of the root
                // group, or of a group without an index, get -1. An element listed in several
                // groups is visited once per group, and the last group visited decides its parent.
                if (elementToIndex.TryGetValue(el.Element, out int idx))
                {
                    // Nodes are found by a linear search on Index over the whole list.
                    var node = allFlatItems.FirstOrDefault(n => n.Index == idx);
                    if (node != null)
                    {
                        node.ParentIndex = GetParentIndex(parentGroup, groupToIndex);
                    }
                }
            }

            // 递归处理子组
            foreach (var childGroup in group.Nodes)
            {
                SetParentIndicesRecursive(childGroup, group, elementToIndex, groupToIndex, allFlatItems);
            }

            // 设置容器（组件）节点的父索引
            if (!group.IsRoot && groupToIndex.TryGetValue(group, out int groupIdx))
            {
                // A container's parent is the component of the group enclosing its own group, so
                // component nesting mirrors group nesting.
                var node = allFlatItems.FirstOrDefault(n => n.Index == groupIdx);
                if (node != null)
                {
                    node.ParentIndex = GetParentIndex(parentGroup, groupToIndex);
                }
            }
        }

        /// <summary>
        /// 获取父节点索引
        /// </summary>
        private static int GetParentIndex(InternalElementGroup? parentGroup, Dictionary<InternalElementGroup, int> groupToIndex)
        {
            // Returns -1 for a null parent or for a parent that has no component index.
            return parentGroup != null && groupToIndex.TryGetValue(parentGroup, out int idx) ? idx : -1;
        }

        /// <summary>
        /// 过滤节点
        /// </summary>
        private static List<ProtocolNodeInfo> FilterNodes(List<ProtocolNodeInfo> allItems, string filterType)
        {
            // Matching ignores case. Any value other than component or element, including all,
            // keeps every node, and a new list is returned in every case.
            string filterTypeLower = filterType.ToLowerInvariant();

            return filterTypeLower switch
            {
                "component" => allItems.Where(x => x.NodeType == "component").ToList(),
                "element" => allItems.Where(x => x.NodeType == "element").ToList(),
                _ => allItems.ToList() // "all"
            };
        }

        /// <summary>
        /// 构建 nodes 输出（扁平文本或嵌套树）
        /// </summary>
        private JToken BuildNodesOutput(
            InternalElementGroup rootGroup,
            List<ProtocolNodeInfo> filteredList,
            string structureMode,
            Dictionary<UIElement, int> elementToIndex,
            Dictionary<InternalElementGroup, int> groupToIndex,
            string filterType)
        {
            // Only "nested", in any casing, selects the tree; every other mode, including unknown
            // ones, produces flat text.
            if (structureMode.ToLowerInvariant() == "nested")
            {
                // filteredList is not used in this branch, so the nested builder applies
                // filterType on its own.
                return BuildNestedNodes(rootGroup, elementToIndex, groupToIndex, filterType);
            }
            return BuildFlatText(filteredList);
        }

        /// <summary>
        /// 构建扁平文本输出
        /// </summary>
        private static string BuildFlatText(List<ProtocolNodeInfo> items)
        {
            // Writes one line per node in index order, for example: [2] component(name="Grid",
            // componentId=7, parentIndex=-1). Double quotes in name and description are escaped
            // with a backslash, and the id fields are written without quotes.
            var sb = new System.Text.StringBuilder();
            foreach (var item in items.OrderBy(x => x.Index))
            {
                var attrs = new List<string>
                {
                    $"name=\"{(item.Name ?? string.Empty).Replace("\"", "\\\"")}\""
                };
                if (!string.IsNullOrEmpty(item.ComponentId))
                    attrs.Add($"componentId={item.ComponentId}");
                if (!string.IsNullOrEmpty(item.ComponentName))
                    attrs.Add($"componentName={item.ComponentName}");
                if (!string.IsNullOrEmpty(item.ContentId))
                    attrs.Add($"contentId={item.ContentId}");
                if (!string.IsNullOrEmpty(item.Description))
                    attrs.Add($"description=\"{item.Description.Replace("\"", "\\\"")}\"");
                // parentIndex is written on every line, with -1 when there is no component parent.
                attrs.Add($"parentIndex={item.ParentIndex}");

                sb.AppendLine($"[{item.Index}] {item.NodeType}({string.Join(", ", attrs)})");
            }
            // An empty list yields an empty string.
            return sb.ToString().TrimEnd();
        }

        /// <summary>
        /// 构建嵌套树结构
        /// </summary>
        private JArray BuildNestedNodes(
            InternalElementGroup group,
            Dictionary<UIElement, int> elementIndexMap,
            Dictionary<InternalElementGroup, int> groupIndexMap,
            string filterType)
        {
            // Walks the group tree recursively and returns the items for one level. Under all,
            // each child group becomes a component object whose children hold its elements
            // followed by its nested groups. Under element, containers are dropped and their
            // elements move up into the enclosing level. Under component, only containers remain,
            // nested by group.
            var items = new JArray();

            string filterTypeLower = filterType.ToLowerInvariant();
            // Only the values all, component and element, after lowercasing, turn these flags on.
            bool includeComponents = filterTypeLower == "all" || filterTypeLower == "component";
            bool includeElements = filterTypeLower == "all" || filterTypeLower == "element";

            foreach (var childGroup in group.Nodes)
            {
                if (childGroup.IsRoot)
                    continue;

                var childItems = new JArray();

                // 添加容器内的元素
                if (includeElements)
                {
                    foreach (var el in childGroup.Elements)
                    {
                        if (elementIndexMap.TryGetValue(el.Element, out int idx))
                        {
                            // Nested element objects also carry DisplayText as their description,
                            // which the flat text does not show.
                            childItems.Add(new JObject
                            {
                                ["index"] = idx,
                                ["nodeType"] = "element",
                                ["name"] = el.Content ?? string.Empty,
                                ["description"] = el.DisplayText ?? string.Empty
                            });
                        }
                    }
                }

                // 递归子组的子项
                var subItems = BuildNestedNodes(childGroup, elementIndexMap, groupIndexMap, filterType);
                foreach (var subItem in subItems)
                {
                    childItems.Add(subItem);
                }

                // 只有当需要包含组件时才添加容器
                if (includeComponents && groupIndexMap.TryGetValue(childGroup, out int groupIdx))
                {
                    var containerItem = new JObject
                    {
                        ["index"] = groupIdx,
                        ["nodeType"] = "component",
                        ["name"] = childGroup.GroupName ?? "Container",
                        ["description"] = $"容器：{childGroup.GroupName}",
                        ["componentId"] = childGroup.ComponentId,
                        ["contentId"] = childGroup.ContentId,
                        ["componentName"] = childGroup.ComponentName
                    };
                    // children is omitted for an empty container rather than written as an empty
                    // array.
                    if (childItems.Count > 0)
                    {
                        containerItem["children"] = childItems;
                    }
                    items.Add(containerItem);
                }
                else if (!includeComponents && includeElements)
                {
                    // 只保留元素（已作为 childItems 加入）
                    foreach (var item in childItems)
                    {
                        items.Add(item);
                    }
                }
            }

            // 根级别的元素直接添加
            if (group.IsRoot && includeElements)
            {
                // Elements directly under the root are appended after all container entries,
                // whatever their indices.
                foreach (var el in group.Elements)
                {
                    if (elementIndexMap.TryGetValue(el.Element, out int idx))
                    {
                        items.Add(new JObject
                        {
                            ["index"] = idx,
                            ["nodeType"] = "element",
                            ["name"] = el.Content ?? string.Empty,
                            ["description"] = el.DisplayText ?? string.Empty
                        });
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// 合并所有窗口的嵌套树结构
        /// </summary>
        private static JArray MergeNestedNodes(List<JArray> windowNodeArrays)
        {
            // Renumbers top-level nodes that carry both a windowId and an index, giving string
            // indices of the form W_<windowId>_<n> counted from 0 separately for each window, in
            // the order met. Example: three such nodes from window main become W_main_0, W_main_1
            // and W_main_2. Nodes missing either field, and nodes inside children arrays, keep
            // their index. Tokens that are not objects are dropped.
            var mergedArray = new JArray();
            var windowIndexCounter = new Dictionary<string, int>();

            foreach (var windowNodes in windowNodeArrays)
            {
                if (windowNodes == null)
                    continue;

                foreach (var nodeToken in windowNodes)
                {
                    if (nodeToken is not JObject nodeObj)
                        continue;

                    var windowId = nodeObj["windowId"]?.ToString();
                    var nodeIndex = nodeObj["index"]?.ToString();

                    if (!string.IsNullOrEmpty(windowId) && !string.IsNullOrEmpty(nodeIndex))
                    {
                        // 初始化该窗口的索引计数器（从0开始）
                        if (!windowIndexCounter.ContainsKey(windowId))
                        {
                            windowIndexCounter[windowId] = 0;
                        }

                        // 生成统一索引: W_<windowId>_<递增数>
                        var unifiedIndex = $"W_{windowId}_{windowIndexCounter[windowId]}";
                        // The node object is changed in place, so the source array sees the new
                        // index as well.
                        nodeObj["index"] = unifiedIndex;

                        // 递增计数器
                        windowIndexCounter[windowId]++;
                        mergedArray.Add(nodeObj);
                    }
                    else
                    {
                        mergedArray.Add(nodeToken);
                    }
                }
            }

            return mergedArray;
        }

    }
}
