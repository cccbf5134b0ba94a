/*
 * Routes JSON-RPC requests by method to the MCP initialize, tool listing and tool call handlers.
 * It builds each result or error response for McpHttpServer to serialize. Tools are indexed by
 * name once, at construction. Tool calls go to the ITool implementation with the shared Dispatcher
 * and are recorded in McpCallStatistics. A tool that fails or is not found comes back as an error
 * inside a normal result rather than as a JSON-RPC error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Windows.Threading;
using Weldalio.Sdk.McpServer.Protocol;
using Weldalio.Sdk.McpServer.Tools;

namespace Weldalio.Sdk.McpServer.Server
{
    public class McpRequestHandler
    {
        /// <summary>
        /// Built with ToDictionary, so two tools with the same name make the constructor throw.
        /// </summary>
        private readonly Dictionary<string, ITool> _tools;
        /// <summary>
        /// Passed to every tool execution as is. Tools can use it to run work on the dispatcher's
        /// thread.
        /// </summary>
        private readonly Dispatcher _dispatcher;
        public event Action<string>? OnLog;

        public McpRequestHandler(IEnumerable<ITool> tools, Dispatcher dispatcher)
        {
            _tools = tools.ToDictionary(t => t.Name);
            _dispatcher = dispatcher;
        }

        /// <summary>
        /// Returns null only for notifications/initialized. Unknown methods give -32601, and any
        /// exception escaping a handler gives -32603 with the exception message.
        /// </summary>
        public async System.Threading.Tasks.Task<JsonRpcResponse?> HandleAsync(JsonRpcRequest request)
        {
            try
            {
                switch (request.Method)
                {
                    case "initialize":
                        return HandleInitialize(request);
                    case "notifications/initialized":
                        return null;
                    case "tools/list":
                        return HandleToolsList(request);
                    case "tools/call":
                        return await HandleToolsCall(request);
                    default:
                        return MakeError(request.Id, -32601, "Method not found: " + request.Method);
                }
            }
            catch (Exception ex)
            {
                OnLog?.Invoke("ERROR handling " + request.Method + ": " + ex.Message);
                return MakeError(request.Id, -32603, ex.Message);
            }
        }

        private JsonRpcResponse HandleInitialize(JsonRpcRequest request)
        {
            OnLog?.Invoke("initialize - handshake");

            // The protocol version and server info are fixed. The empty ServerCapabilities
            // announces only tool support.
            return new JsonRpcResponse
            {
                Id = request.Id,
                Result = new InitializeResult
                {
                    ProtocolVersion = "2025-03-26",
                    Capabilities = new ServerCapabilities(),
                    ServerInfo = new ServerInfo { Name = "WeldalioMcpServer", Version = "1.0.0" },
                },
            };
        }

        private JsonRpcResponse HandleToolsList(JsonRpcRequest request)
        {
            // A central definition, when one exists for the name, overrides the tool's own
            // description and schema field by field. For example, a definition with only a
            // description still uses the tool's schema.
            var tools = _tools.Values.Select(t =>
            {
                var defInfo = ToolDefinitions.GetDefinition(t.Name);
                return new ToolDefinition
                {
                    Name = t.Name,
                    Description = defInfo?.Description ?? t.Description,
                    InputSchema = defInfo?.InputSchema ?? t.GetInputSchema(),
                };
            }).ToList();

            OnLog?.Invoke($"tools/list -> {tools.Count} tools");

            return new JsonRpcResponse
            {
                Id = request.Id,
                Result = new ToolsListResult { Tools = tools },
            };
        }

        private async System.Threading.Tasks.Task<JsonRpcResponse> HandleToolsCall(JsonRpcRequest request)
        {
            // These are set before the try so the catch block can record statistics even when
            // reading the params fails.
            var toolName = "";
            var argsJson = "{}";
            try
            {
                // A request without params throws here, and the catch turns that into an error
                // result that is also recorded.
                var paramsEl = request.Params!.Value;
                toolName = paramsEl.GetProperty("name").GetString();
                // The arguments are parsed again from raw text into their own element. When they
                // are absent, args stays default, with ValueKind Undefined.
                JsonElement args = paramsEl.TryGetProperty("arguments", out var argsEl)
                    ? JsonSerializer.Deserialize<JsonElement>(argsEl.GetRawText())
                    : default;

                // Lookup is a case-insensitive scan rather than the dictionary's exact-key lookup.
                // An unknown tool returns an error result and is not recorded in statistics.
                var tool = _tools.FirstOrDefault(kv => kv.Key.Equals(toolName, StringComparison.OrdinalIgnoreCase)).Value;
                if (tool == null)
                {
                    OnLog?.Invoke($"tools/call {toolName} -> NOT FOUND");
                    return new JsonRpcResponse
                    {
                        Id = request.Id,
                        Result = new CallToolResult
                        {
                            Content = new List<ContentBlock> { ContentBlock.TextContent($"Unknown tool: {toolName}") },
                            IsError = true,
                        },
                    };
                }

                // Build log with call count and truncated args (max 100 chars)
                argsJson = args.ValueKind == JsonValueKind.Undefined ? "{}" : args.GetRawText();
                // Arguments are shortened for the log only. A 150-character argument string logs
                // as its first 100 characters plus "...", while statistics keep the full text.
                var argsSummary = argsJson.Length > 100 ? argsJson.Substring(0, 100) + "..." : argsJson;
                // The number shown is the recorded total plus one, because this call has not been
                // recorded yet.
                OnLog?.Invoke($"tools/call [{McpCallStatistics.TotalCalls + 1}] {toolName}({argsSummary})");

                var result = await tool.ExecuteAsync(args, _dispatcher);

                // Record tool call statistics
                var isError = result.IsError;
                // An error message is extracted only for results the tool itself flagged as
                // errors.
                var errorMsg = isError ? ExtractErrorMessage(result) : null;
                McpCallStatistics.Record(toolName, argsJson, !isError, errorMsg);

                return new JsonRpcResponse { Id = request.Id, Result = result };
            }
            catch (Exception ex)
            {
                // Exceptions are recorded as failures with the exception message. The client gets
                // an error result, not a JSON-RPC error.
                McpCallStatistics.Record(toolName, argsJson, false, ex.Message);
                OnLog?.Invoke($"tools/call {toolName} -> ERROR: {ex.Message}");
                return new JsonRpcResponse
                {
                    Id = request.Id,
                    Result = new CallToolResult
                    {
                        Content = new List<ContentBlock> { ContentBlock.TextContent($"Tool execution error: {ex.Message}") },
                        IsError = true,
                    },
                };
            }
        }

        private JsonRpcResponse MakeError(JsonElement? id, int code, string message)
        {
            return new JsonRpcResponse
            {
                Id = id,
                Error = new JsonRpcError { Code = code, Message = message },
            };
        }

        /// <summary>
        /// Extract the first text content from a CallToolResult as an error message.
        /// </summary>
        private string? ExtractErrorMessage(CallToolResult result)
        {
            // Empty or missing content gives "Unknown error". Otherwise the first text block is
            // used, cut to 200 characters plus "...". With no text block, the type of the first
            // block is reported.
            if (result.Content == null || result.Content.Count == 0)
                return "Unknown error";
            var textBlock = result.Content.FirstOrDefault(c => c.Type == "text");
            if (textBlock != null)
            {
                var msg = textBlock.Text ?? "";
                return msg.Length > 200 ? msg.Substring(0, 200) + "..." : msg;
            }
            return "Error type: " + result.Content.First().Type;
        }
    }
}
