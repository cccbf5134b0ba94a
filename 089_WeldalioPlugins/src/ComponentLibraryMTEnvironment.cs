/*
 * Environment for the component library plugin; PluginName is the key its director reads.
 */
using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    public class ComponentLibraryMTEnvironment : EnvironmentBase
    {
        public const string PluginName = "PluginName";

        public ComponentLibraryMTEnvironment() { }

    }
}
