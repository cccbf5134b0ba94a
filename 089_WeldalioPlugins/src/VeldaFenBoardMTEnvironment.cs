/*
 * Two EnvironmentBase subclasses, one for the board plugin and one for the profit plugin, each
 * declaring only a PluginName key valued as its own name.
 */
namespace Weldalio.Plugins
{
    public class VeldaFenBoardMTEnvironment : EnvironmentBase
    {
        public const string PluginName = "PluginName";
    }

    public class VeldaFenProfitMTEnvironment : EnvironmentBase
    {
        public const string PluginName = "PluginName";
    }
}
