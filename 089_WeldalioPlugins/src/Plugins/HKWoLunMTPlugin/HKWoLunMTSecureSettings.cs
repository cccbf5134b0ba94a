/*
 * Empty type used as the secure-settings argument of this plugin's options.
 */
namespace Weldalio.Plugins.Plugins.HKWoLunMTPlugin
{
    public class HKWoLunMTSecureSettings
    {

    }
}
