using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using Weldalio.Context.Interface.MCP;

namespace PrefabComponent.Plugin.Interface
{
    /// <summary>
    /// The MCP actions a ready-made component's view model carries out; the plug-in that shows the
    /// component hands the assistant's requests on to it.
    /// </summary>
    public interface IMcpActionProvider
    {
        string ComponentType { get; }

        List<string> GetSupportedActions();

        ActionSchema GetActionSchema(string action);

        JObject ExecuteMcpAction(string action, JObject parameters);
    }
}
