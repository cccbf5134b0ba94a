using System.Text.Json;
using System.Text.Json.Serialization;

namespace Weldalio.Sdk.McpServer.Protocol
{
    /// <summary>
    /// A JSON-RPC 2.0 request or notification as the MCP client posts it. A notification has no id.
    /// </summary>
    public class JsonRpcRequest
    {
        [JsonPropertyName("jsonrpc")]
        public string JsonRpc { get; set; } = "2.0";

        /// <summary>
        /// Kept as raw JSON: clients send numbers or strings, and the response echoes it unchanged.
        /// </summary>
        [JsonPropertyName("id")]
        public JsonElement? Id { get; set; }

        [JsonPropertyName("method")]
        public string Method { get; set; }

        [JsonPropertyName("params")]
        public JsonElement? Params { get; set; }
    }

    /// <summary>
    /// A JSON-RPC 2.0 response: Result on success, Error otherwise.
    /// </summary>
    public class JsonRpcResponse
    {
        [JsonPropertyName("jsonrpc")]
        public string JsonRpc { get; set; } = "2.0";

        [JsonPropertyName("id")]
        public JsonElement? Id { get; set; }

        /// <summary>
        /// Declared as object, so the serializer writes the runtime type (InitializeResult,
        /// ToolsListResult, CallToolResult).
        /// </summary>
        [JsonPropertyName("result")]
        public object Result { get; set; }

        [JsonPropertyName("error")]
        public JsonRpcError Error { get; set; }
    }

    public class JsonRpcError
    {
        /// <summary>
        /// JSON-RPC codes: -32601 method not found, -32603 internal error, -32000 invalid session.
        /// </summary>
        [JsonPropertyName("code")]
        public int Code { get; set; }

        [JsonPropertyName("message")]
        public string Message { get; set; }
    }

    /// <summary>
    /// One entry of the tools/list result.
    /// </summary>
    public class ToolDefinition
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("description")]
        public string Description { get; set; }

        [JsonPropertyName("inputSchema")]
        public JsonElement InputSchema { get; set; }
    }

    /// <summary>
    /// One block of a tool call's content; the tools answer with text blocks only.
    /// </summary>
    public class ContentBlock
    {
        [JsonPropertyName("type")]
        public string Type { get; set; }

        [JsonPropertyName("text")]
        public string Text { get; set; }

        public static ContentBlock TextContent(string text) => new ContentBlock { Type = "text", Text = text };
    }
}

namespace Weldalio.Sdk.McpServer
{
    /// <summary>
    /// The initialize result's server name and version. It sits in Weldalio.Sdk.McpServer so that
    /// the server and protocol code find it before the SDK's own ServerInfo struct.
    /// </summary>
    public class ServerInfo
    {
        [System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("version")]
        public string Version { get; set; }
    }
}
