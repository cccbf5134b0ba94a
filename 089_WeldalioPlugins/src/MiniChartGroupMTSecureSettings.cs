/*
 * Secure settings slot for this plugin, which declares no members.
 */
using Weldalio.Core;

namespace Weldalio.Plugins
{
    public class MiniChartGroupMTSecureSettings
    {
    }
}
