/*
 * Declares only the PluginName key, valued as its own name.
 */
namespace Weldalio.Plugins
{
    public class NewWatchMTEnvironment : EnvironmentBase
    {
        public const string PluginName = "PluginName";
    }
}
