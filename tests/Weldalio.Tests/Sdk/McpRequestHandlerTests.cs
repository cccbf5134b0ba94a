using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Weldalio.Sdk.McpServer.Protocol;
using Weldalio.Sdk.McpServer.Server;
using Weldalio.Sdk.McpServer.Tools;
using Weldalio.Sdk.MCP.ToosEngine.Tools;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    // The handler is driven with the JSON bodies the HTTP server reads; the server itself is not
    // started, since as an administrator it would also listen on every interface.
    public class McpRequestHandlerTests
    {
        private readonly McpRequestHandler handler = new McpRequestHandler(new ITool[] { new GetCallStatisticsTool(), new AgentFunctionToolAdapter(new WidgetLayoutTool()) }, null);

        private async Task<JsonElement> Post(string body)
        {
            var response = await handler.HandleAsync(JsonSerializer.Deserialize<JsonRpcRequest>(body));
            return JsonDocument.Parse(JsonSerializer.Serialize(response)).RootElement;
        }

        [Fact]
        public async Task AClientInitializesListsAndCallsTools()
        {
            var init = await Post("{\"jsonrpc\":\"2.0\",\"id\":1,\"method\":\"initialize\",\"params\":{}}");
            Assert.Equal(1, init.GetProperty("id").GetInt32());
            Assert.Equal("WeldalioMcpServer", init.GetProperty("result").GetProperty("serverInfo").GetProperty("name").GetString());

            var list = await Post("{\"jsonrpc\":\"2.0\",\"id\":\"a\",\"method\":\"tools/list\"}");
            var tools = list.GetProperty("result").GetProperty("tools").EnumerateArray().ToList();
            Assert.Equal(new[] { "getCallStatistics", "widgetLayout" }, tools.Select(t => t.GetProperty("name").GetString()));
            Assert.All(tools, t => Assert.Equal("object", t.GetProperty("inputSchema").GetProperty("type").GetString()));

            // The engine tool gets the nested "input" object; its success flag decides isError,
            // and the call is recorded for the statistics tool (whose own calls are not).
            var call = (await Post("{\"id\":2,\"method\":\"tools/call\",\"params\":{\"name\":\"WIDGETLAYOUT\",\"arguments\":{\"input\":{\"action\":\"fly\"}}}}")).GetProperty("result");
            Assert.True(call.GetProperty("isError").GetBoolean());
            Assert.Contains("fly", call.GetProperty("content")[0].GetProperty("text").GetString());

            var stats = (await Post("{\"id\":3,\"method\":\"tools/call\",\"params\":{\"name\":\"getCallStatistics\",\"arguments\":{\"type\":\"detail\",\"name\":\"WIDGETLAYOUT\"}}}")).GetProperty("result");
            Assert.False(stats.TryGetProperty("isError", out _));
            Assert.Contains("\"action\":\"fly\"", stats.GetProperty("content")[0].GetProperty("text").GetString());
            Assert.Empty(McpCallStatistics.GetHistory("getCallStatistics"));

            // A call without arguments gets the summary, which counts the engine tool's call.
            var summary = (await Post("{\"id\":4,\"method\":\"tools/call\",\"params\":{\"name\":\"getCallStatistics\"}}")).GetProperty("result");
            Assert.False(summary.TryGetProperty("isError", out _));
            Assert.Contains("WIDGETLAYOUT", summary.GetProperty("content")[0].GetProperty("text").GetString());
        }

        [Fact]
        public async Task FailuresComeBackAsErrorsOrErrorResults()
        {
            var unknownMethod = await Post("{\"jsonrpc\":\"2.0\",\"id\":3,\"method\":\"resources/list\"}");
            Assert.Equal(-32601, unknownMethod.GetProperty("error").GetProperty("code").GetInt32());

            Assert.Null(await handler.HandleAsync(JsonSerializer.Deserialize<JsonRpcRequest>("{\"method\":\"notifications/initialized\"}")));

            var unknownTool = (await Post("{\"id\":4,\"method\":\"tools/call\",\"params\":{\"name\":\"nope\"}}")).GetProperty("result");
            Assert.True(unknownTool.GetProperty("isError").GetBoolean());
            Assert.Equal("Unknown tool: nope", unknownTool.GetProperty("content")[0].GetProperty("text").GetString());

            var noParams = (await Post("{\"id\":5,\"method\":\"tools/call\"}")).GetProperty("result");
            Assert.True(noParams.GetProperty("isError").GetBoolean());
            Assert.StartsWith("Tool execution error", noParams.GetProperty("content")[0].GetProperty("text").GetString());

            var badType = (await Post("{\"id\":6,\"method\":\"tools/call\",\"params\":{\"name\":\"getCallStatistics\",\"arguments\":{\"type\":\"bogus\"}}}")).GetProperty("result");
            Assert.True(badType.GetProperty("isError").GetBoolean());
        }
    }
}
