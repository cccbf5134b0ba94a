using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace Weldalio.Sdk.MCP.ToosEngine
{
    /// <summary>
    /// A tool the agent can call by name.
    /// </summary>
    public interface IAgentFunctionTool
    {
        string ToolName { get; }

        /// <summary>
        /// A previous name, so calls made under it can still be matched to this tool.
        /// </summary>
        string OldName { get; }

        /// <summary>
        /// The JObject and string overloads take the same input in two forms; toolId identifies the
        /// call.
        /// </summary>
        Task<JObject> ExecuteAsync(JObject input, string toolId);

        /// <summary>
        /// String form of ExecuteAsync; the input arrives as unparsed text.
        /// </summary>
        Task<JObject> ExecuteAsync(string input, string toolId);
    }
}
