/*
 * Treats every group ID except None as enabled.
 */
using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    public static class PluginGroupIDsExtension
    {
        public static bool IsEnabled(this PluginGroupIDs groupID) => groupID != PluginGroupIDs.None;
    }
}
