/*
 * Answers MCP queries about tool-call statistics gathered by McpCallStatistics. A "summary" query
 * returns the formatted totals. A "detail" query returns one tool's formatted stats plus its call
 * history, one line per call with time, success mark, truncated arguments and any error message.
 * Invalid arguments and exceptions produce results with IsError set rather than thrown exceptions.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Sdk.McpServer.Protocol;
using Weldalio.Sdk.McpServer.Server;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.Json;

namespace Weldalio.Sdk.McpServer.Tools
{
    public class GetCallStatisticsTool : ITool
    {
        public const string ToolName = "getCallStatistics";

        public const string TypeSummary = "summary";
        public const string TypeDetail = "detail";

        public string Name => ToolName;
        public string Description => "查询 MCP Tool 的调用统计信息";

        public JsonElement GetInputSchema()
        {
            // The schema only documents the arguments; ExecuteAsync does its own checks and does
            // not rely on the enum or the default here.
            return JsonDocument.Parse("""
            {
                "type": "object",
                "properties": {
                    "type": {
                        "type": "string",
                        "description": "查询类型：summary-返回汇总统计，detail-返回指定工具的详细历史",
                        "enum": ["summary", "detail"],
                        "default": "summary"
                    },
                    "name": {
                        "type": "string",
                        "description": "工具名称，仅 type=detail 时需要"
                    }
                }
            }
            """).RootElement;
        }

        public Task<CallToolResult> ExecuteAsync(JsonElement arguments, System.Windows.Threading.Dispatcher dispatcher)
        {
            return Task.Run(() =>
            {
                try
                {
                    // 获取查询类型
                    var queryType = arguments.ValueKind == JsonValueKind.Object && arguments.TryGetProperty("type", out var typeElement)
                        ? typeElement.GetString()?.ToLower()
                        : TypeSummary;

                    var toolName = arguments.ValueKind == JsonValueKind.Object && arguments.TryGetProperty("name", out var nameElement)
                        ? nameElement.GetString()
                        : null;

                    // 校验参数
                    if (queryType != TypeSummary && queryType != TypeDetail)
                    {
                        return new CallToolResult
                        {
                            Content = new List<ContentBlock>
                            {
                                ContentBlock.TextContent($"错误的 type 值: {queryType}，仅支持 {TypeSummary} 或 {TypeDetail}")
                            },
                            IsError = true
                        };
                    }

                    // Summary ignores name, while detail requires it; an empty string counts as
                    // missing.
                    if (queryType == TypeDetail && string.IsNullOrEmpty(toolName))
                    {
                        return new CallToolResult
                        {
                            Content = new List<ContentBlock>
                            {
                                ContentBlock.TextContent("错误: type=detail 时必须提供 name 参数")
                            },
                            IsError = true
                        };
                    }

                    switch (queryType)
                    {
                        case TypeSummary:
                            // 返回汇总统计
                            var summary = McpCallStatistics.FormatSummary();
                            return new CallToolResult
                            {
                                Content = new List<ContentBlock>
                                {
                                    ContentBlock.TextContent(summary)
                                }
                            };

                        default:
                            // 返回指定工具的详细历史
                            var toolStatsText = McpCallStatistics.FormatDetailedLog(toolName);
                            var history = McpCallStatistics.GetHistory(toolName);

                            string detailText;
                            if (history.IsEmpty)
                            {
                                detailText = toolStatsText + "\n\n[历史记录] 暂无记录";
                            }
                            else
                            {
                                // Entries are listed in the reverse of the order GetHistory yields
                                // them, e.g. "  14:02:05 [✗] args={"x":1} | 错误: timeout".
                                var historyLines = history.Reverse().Select(e =>
                                {
                                    var status = e.IsSuccess ? "✓" : "✗";
                                    var error = e.IsSuccess ? "" : $" | 错误: {e.ErrorMessage}";
                                    return $"  {e.Timestamp:HH:mm:ss} [{status}] args={TruncateArgs(e.Arguments)}{error}";
                                });
                                // The count in the header comes from history.Count, taken from the
                                // same collection that is enumerated.
                                detailText = $"{toolStatsText}\n\n[历史记录] (最近 {history.Count} 条)\n{string.Join("\n", historyLines)}";
                            }

                            return new CallToolResult
                            {
                                Content = new List<ContentBlock>
                                {
                                    ContentBlock.TextContent(detailText)
                                }
                            };
                    }
                }
                catch (System.Exception ex)
                {
                    return new CallToolResult
                    {
                        Content = new List<ContentBlock>
                        {
                            ContentBlock.TextContent($"查询异常: {ex.Message}")
                        },
                        IsError = true
                    };
                }
            });
        }

        /// <summary>
        /// Null, empty and "{}" all show as "{}". Longer text is cut, e.g. 150 characters become
        /// the first 100 plus "...", 103 in total.
        /// </summary>
        private static string TruncateArgs(string args, int maxLen = 100)
        {
            if (string.IsNullOrEmpty(args) || args == "{}") return "{}";
            if (args.Length <= maxLen) return args;
            return args.Substring(0, maxLen) + "...";
        }
    }
}
