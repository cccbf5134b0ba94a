/*
 * Resource-string environment for this plugin, with one lookup key.
 */
using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    public class IntelligentDiagnosisMTEnvironment : EnvironmentBase
    {
        public const string PluginName = "PluginName";


    }



}
