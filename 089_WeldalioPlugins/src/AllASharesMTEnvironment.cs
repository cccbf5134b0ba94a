/*
 * Supplies localized plugin strings through EnvironmentBase, with one lookup key.
 */
using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    public class AllASharesMTEnvironment : EnvironmentBase
    {
        public const string PluginName = "PluginName";
    }
}
