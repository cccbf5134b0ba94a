/*
 * Empty secure-settings type that fills the second settings slot for the finance page plugin.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Plugin.Settings;

namespace Weldalio.Plugins
{
    public class FinancePageMTSecureSettings
	{
    }
}
