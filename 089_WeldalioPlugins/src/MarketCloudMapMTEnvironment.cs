/*
 * Environment for the cloud-map plugin, which exposes two key names as string constants.
 */
namespace Weldalio.Plugins
{
    public class MarketCloudMapMTEnvironment : EnvironmentBase
    {
        public const string PluginName = "PluginName";
        public const string Refresh = "Refresh";

        public MarketCloudMapMTEnvironment()
        {
        }
    }
}
