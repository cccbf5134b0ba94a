/*
 * Defines the result payloads for the MCP handshake, tool listing and tool calls. The request
 * handler places them in a JSON-RPC response, and the HTTP server serializes them with
 * System.Text.Json using the JSON names declared on each property.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Weldalio.Sdk.McpServer.Protocol
{
    public class InitializeResult
    {
        [JsonPropertyName("protocolVersion")]
        public string ProtocolVersion { get; set; }

        [JsonPropertyName("capabilities")]
        public ServerCapabilities Capabilities { get; set; }

        [JsonPropertyName("serverInfo")]
        public ServerInfo ServerInfo { get; set; }
    }

    public class ServerCapabilities
    {
        /// <summary>
        /// The default empty anonymous object serializes as {}, which tells the client that tools
        /// are supported even though no tool options are given.
        /// </summary>
        [JsonPropertyName("tools")]
        public object Tools { get; set; } = new { };
    }

    public class ToolsListResult
    {
        [JsonPropertyName("tools")]
        public List<ToolDefinition> Tools { get; set; }
    }

    public class CallToolResult
    {
        [JsonPropertyName("content")]
        public List<ContentBlock> Content { get; set; }

        /// <summary>
        /// Because of the WhenWritingDefault condition, a false value is left out of the JSON, so
        /// "isError" appears only on failed calls.
        /// </summary>
        [JsonPropertyName("isError")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public bool IsError { get; set; }
    }
}
