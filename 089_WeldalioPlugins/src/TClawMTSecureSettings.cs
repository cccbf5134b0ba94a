/*
 * Empty secure-settings type that fills the second slot of the plugin's settings pair.
 */
namespace Weldalio.Plugins
{
    public class TClawMTSecureSettings
    {
    }
}
