/*
 * Attaches to or detaches from the WPF FrameworkElement passed in.
 */
using System.Windows;
namespace Weldalio.Sdk.Interface
{
	public interface IKeyboardElfBinding
	{
		void BindToElement(FrameworkElement window);

		void RemoveFromElement(FrameworkElement window);
	}
}
