/*
 * Declares the plugin name and two filter keys, each valued as its own name.
 */
namespace Weldalio.Plugins
{
    public class LimitupStrengthMTEnvironment : EnvironmentBase
    {
        public const string PluginName = "PluginName";
        public const string FilterGem2Star = "FilterGem2Star";
        public const string FilterST = "FilterST";
    }
}
