/*
 * Builds a case-insensitive map of tool definitions and caches it for the rest of the process. One
 * definition, queryCallAuction, is built in from an inline schema. The rest come from
 * schemas/Index.json under the application base directory, which lists each tool's name,
 * description, schema file and optional summary, category and group. Loading takes place on the
 * first GetAllDefinitions call or the first call after ClearCache, under a lock, so concurrent
 * first callers load only once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Weldalio.Sdk.McpServer.Tools
{
    /// <summary>
    /// 工具定义管理器
    /// 直接读取 Schema 文件
    /// </summary>
    public static class ToolDefinitions
    {
        private static Dictionary<string, ToolDefinitionInfo> _cachedDefinitions;
        private static readonly object _lock = new object();

        /// <summary>
        /// 获取所有工具定义（带缓存，线程安全）
        /// </summary>
        public static Dictionary<string, ToolDefinitionInfo> GetAllDefinitions()
        {
            // Fast path without the lock; the second check inside the lock stops two threads that
            // both saw null from loading twice.
            if (_cachedDefinitions != null)
                return _cachedDefinitions;

            lock (_lock)
            {
                if (_cachedDefinitions != null)
                    return _cachedDefinitions;

                _cachedDefinitions = LoadDefinitions();
                return _cachedDefinitions;
            }
        }

        /// <summary>
        /// 加载工具定义
        /// 优先从 Schema 文件加载，其次使用这里定义的默认 Schema
        /// </summary>
        private static Dictionary<string, ToolDefinitionInfo> LoadDefinitions()
        {
            // Lookups ignore case, so "QueryCallAuction" and "queryCallAuction" refer to the same
            // entry.
            var definitions = new Dictionary<string, ToolDefinitionInfo>(StringComparer.OrdinalIgnoreCase);

            const string callAuctionSchemaJson = """
            {"type":"object","properties":{"code":{"type":"string","description":"单只证券代码，例如 600519。"},"market":{"type":"string","description":"证券市场，例如 USHA、USZA；使用证券搜索返回的市场。"},"date":{"type":"string","description":"查询日期 yyyy-MM-dd，默认北京时间当天，不允许未来日期。"},"auctionType":{"type":"string","enum":["opening","closing"],"description":"opening 开盘集合竞价（默认），closing 收盘集合竞价。"},"fields":{"type":"array","items":{"type":"integer","minimum":1},"description":"可选 QuoteField ID 数组；省略时使用对应市场的竞价字段，始终返回时间字段。"}},"required":["code","market"],"additionalProperties":false}
            """;

            // The document is disposed when this method returns, so the root is cloned to keep the
            // schema usable after that.
            using var callAuctionSchema = JsonDocument.Parse(callAuctionSchemaJson);
            definitions["queryCallAuction"] = new ToolDefinitionInfo
            {
                Name = "queryCallAuction",
                Description = "查询单只证券指定日期的集合竞价数据，默认北京时间当天；非交易日返回通知，交易日返回已有全部数据。auctionType 可选择开盘或收盘集合竞价。",
                Summary = "查询单只证券某天的集合竞价",
                InputSchema = callAuctionSchema.RootElement.Clone()
            };

            var basePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tools", "MCPServer", "schemas");
            basePath = Path.GetFullPath(basePath);
            var indexPath = Path.Combine(basePath, "Index.json");

            // Without the index only the built-in definition is returned, and that result is
            // cached like any other.
            if (!File.Exists(indexPath))
            {
                LoggerAi.Error($"[ToolDefinitions] Index.json 不存在: {indexPath}");
                return definitions;
            }

            try
            {
                var indexJson = File.ReadAllText(indexPath);
                using var indexDoc = JsonDocument.Parse(indexJson);
                var toolsArray = indexDoc.RootElement.GetProperty("tools");

                // name, description and schemaFile are required; if any is missing, GetProperty
                // throws and the outer catch stops the loop, keeping the tools already added.
                foreach (var tool in toolsArray.EnumerateArray())
                {
                    var name = tool.GetProperty("name").GetString();
                    var description = tool.GetProperty("description").GetString();
                    var schemaFilePath = tool.GetProperty("schemaFile").GetString();
                    // schemaFile is resolved relative to the schemas folder.
                    var schemaFilePathResolved = Path.Combine(basePath, schemaFilePath);

                    // 直接加载 Schema 文件
                    JsonElement inputSchema;
                    // An unparsable schema skips only that tool, while a missing schema file still
                    // registers the tool with an empty object schema.
                    if (File.Exists(schemaFilePathResolved))
                    {
                        var schemaJson = File.ReadAllText(schemaFilePathResolved);
                        try
                        {
                            inputSchema = JsonDocument.Parse(schemaJson).RootElement;
                        }
                        catch (Exception ex)
                        {
                            LoggerAi.Error($"[schemaPath] 加载工具定义失败: {ex.Message}");
                            continue;
                        }
                    }
                    else
                    {
                        LoggerAi.Error($"[ToolDefinitions] Schema 文件不存在: {schemaFilePathResolved}");
                        inputSchema = JsonDocument.Parse("{}").RootElement;
                    }

                    // Assignment by key means a later index entry with the same name, including
                    // queryCallAuction, replaces the earlier definition.
                    definitions[name] = new ToolDefinitionInfo
                    {
                        Name = name,
                        Description = description,
                        InputSchema = inputSchema,
                        Summary = tool.TryGetProperty("summary", out var s) ? s.GetString() : null,
                        Category = tool.TryGetProperty("category", out var c) ? c.GetString() : null,
                        Group = tool.TryGetProperty("group", out var g) ? g.GetString() : null
                    };
                }

                LoggerAi.Info($"[ToolDefinitions] 成功加载 {definitions.Count} 个工具定义");
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"[ToolDefinitions] 加载工具定义失败: {ex.Message}");
            }

            return definitions;
        }

        /// <summary>
        /// 清除缓存
        /// </summary>
        public static void ClearCache()
        {
            lock (_lock)
            {
                // The next GetAllDefinitions call reads the files again and builds a new
                // dictionary; callers that already hold the old one keep it.
                _cachedDefinitions = null;
            }
        }

        /// <summary>
        /// 获取指定工具的定义
        /// </summary>
        public static ToolDefinitionInfo GetDefinition(string toolName)
        {
            // Returns null for unknown names; a null toolName makes TryGetValue throw.
            return GetAllDefinitions().TryGetValue(toolName, out var def) ? def : null;
        }
    }

    /// <summary>
    /// 工具定义信息
    /// </summary>
    public class ToolDefinitionInfo
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public JsonElement InputSchema { get; set; }
        public string Summary { get; set; }
        public string Category { get; set; }
        public string Group { get; set; }
    }
}
