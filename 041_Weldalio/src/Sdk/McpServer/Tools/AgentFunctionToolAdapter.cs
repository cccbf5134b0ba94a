/*
 * Wraps an agent function tool as an MCP tool. It presents one optional "input" object as the
 * schema, converts the MCP JSON arguments to a Newtonsoft JObject, and runs the wrapped tool on
 * the thread pool under a new message id. The tool's JSON output becomes text content, flagged as
 * an error unless its "success" field is true.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Sdk.McpServer.Protocol;
using Weldalio.Sdk.MCP.ToosEngine;
using Newtonsoft.Json.Linq;
using System.Text.Json;

namespace Weldalio.Sdk.McpServer.Tools
{
    public class AgentFunctionToolAdapter : ITool
    {
        private readonly IAgentFunctionTool _agentTool;

        public string Name => _agentTool.ToolName;
        public string Description => $"执行 {_agentTool.ToolName} 操作";

        public AgentFunctionToolAdapter(IAgentFunctionTool agentTool)
        {
            _agentTool = agentTool;
        }

        public JsonElement GetInputSchema()
        {
            // The schema has one optional "input" object and no required fields; it does not
            // describe what the wrapped tool actually accepts.
            return JsonDocument.Parse("""
            {
                "type": "object",
                "properties": {
                    "input": {
                        "type": "object",
                        "description": "工具输入参数"
                    }
                },
                "required": []
            }
            """).RootElement;
        }

        public Task<CallToolResult> ExecuteAsync(JsonElement arguments, System.Windows.Threading.Dispatcher dispatcher)
        {
            return Task.Run(async () =>
            {
                try
                {
                    // Argument mapping: {"input":{"a":1}} gives {"a":1}; {"a":1} with no input key
                    // is passed whole; anything that is not an object gives an empty object.
                    var input = new JObject();

                    // 从 MCP 参数中提取输入
                    if (arguments.ValueKind == JsonValueKind.Object && arguments.TryGetProperty("input", out var inputElement))
                    {
                        input = JsonElementToJObject(inputElement) ?? new JObject();
                    }
                    else if (arguments.ValueKind == JsonValueKind.Object)
                    {
                        // arguments 本身就是输入参数
                        input = JsonElementToJObject(arguments) ?? new JObject();
                    }

                        // A fresh GUID is used for every call, so no two invocations share a
                        // message id.
                        var messageId = Guid.NewGuid().ToString();

                    // 调用原有的 Execute 方法
                    var output = await _agentTool.ExecuteAsync(input, messageId);

                    // 解析返回结果
                    bool success = output?["success"]?.Value<bool>() == true;

                    return new CallToolResult
                    {
                        Content = new List<ContentBlock> { ContentBlock.TextContent(output.ToString()) },
                        IsError = !success
                    };
                }
                catch (Exception ex)
                {
                    return new CallToolResult
                    {
                        Content = new List<ContentBlock> { ContentBlock.TextContent($"执行异常: {ex.Message}") },
                        IsError = true
                    };
                }
            });
        }

        /// <summary>
        /// Converts by reparsing the raw JSON text. It returns null for anything that is not an
        /// object and for parse failures, and callers replace null with an empty JObject.
        /// </summary>
        private JObject JsonElementToJObject(JsonElement element)
        {
            try
            {
                if (element.ValueKind == JsonValueKind.Object)
                {
                    var json = element.GetRawText();
                    return JObject.Parse(json);
                }
            }
            catch
            {
            }
            return null;
        }
    }
}
