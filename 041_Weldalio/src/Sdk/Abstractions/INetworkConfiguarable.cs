/*
 * Declares Ok and Cancel routed events, a settable owner element and tip button settings.
 */
using System.Windows;
namespace Weldalio.Sdk.Abstractions
{
	public interface INetworkConfiguarable
	{
		event RoutedEventHandler Ok;
		event RoutedEventHandler Cancel;
		FrameworkElement Owner { get; set; }
        ITipConfigurarable TipConfigurarable { get; set; }
    }
}
