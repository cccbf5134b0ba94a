using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Weldalio.Sdk.MCP.ToosEngine.Tools;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>
    /// The agent's stock-status tool answers a call that lacks its required arguments with an error
    /// naming the missing one, before it asks any service.
    /// </summary>
    public class McpStockToolsTests
    {
        [Fact]
        public async Task StockStatusQueryNamesTheMissingArgument()
        {
            var tool = new StockStatusQueryTool();
            JObject noCode = await tool.ExecuteAsync(JObject.Parse("{\"action\":\"tradeStatus\"}"), "t1");
            Assert.False(noCode.Value<bool>("success"));
            Assert.Equal("t1", noCode.Value<string>("tool_id"));
            Assert.Contains("code", noCode.Value<string>("message"));

            JObject noAction = await tool.ExecuteAsync(JObject.Parse("{\"code\":\"600000\"}"), "t2");
            Assert.Contains("action", noAction.Value<string>("message"));
        }
    }
}
