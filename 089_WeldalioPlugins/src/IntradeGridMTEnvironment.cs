/*
 * Declares four plugin-name keys, one per Intrade grid (position, favorite, can-repeal, deal), on
 * an EnvironmentBase subclass; each value equals its constant's name.
 */
namespace Weldalio.Plugins
{
    public class IntradeGridMTEnvironment : EnvironmentBase
    {
        public const string IntradePositionGridMTPluginName = "IntradePositionGridMTPluginName";

        public const string IntradeFavoriteGridMTPluginName = "IntradeFavoriteGridMTPluginName";

        public const string IntradeCanRepealGridMTPluginName = "IntradeCanRepealGridMTPluginName";

        public const string IntradeDealGridMTPluginName = "IntradeDealGridMTPluginName";
    }
}
