/*
 * The secure half of the options pair; it declares no members.
 */
using Weldalio.Plugin.Settings;
namespace Weldalio.Plugins
{
    public class WeituoDetailMTPluginMTSecureSettings
    {
    }
}
