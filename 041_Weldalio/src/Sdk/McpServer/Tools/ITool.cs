using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Threading;
using Weldalio.Sdk.McpServer.Protocol;

namespace Weldalio.Sdk.McpServer.Tools
{
    /// <summary>
    /// A tool exposed by the MCP server, with a name, a description and an input JSON schema.
    /// </summary>
    public interface ITool
    {
        string Name { get; }

        string Description { get; }

        /// <summary>
        /// Returns the JSON schema that describes the arguments.
        /// </summary>
        JsonElement GetInputSchema();

        /// <summary>
        /// The dispatcher is passed in so the tool can run work on the UI thread.
        /// </summary>
        Task<CallToolResult> ExecuteAsync(JsonElement arguments, Dispatcher dispatcher);
    }
}
