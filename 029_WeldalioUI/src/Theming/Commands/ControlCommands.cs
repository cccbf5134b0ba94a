/*
 * Three shared routed commands, Clear, Prev and Next, owned by ControlCommands for controls to
 * bind to and handle.
 */
using System.Windows.Input;

namespace Weldalio.UI.Theming.Commands
{
	public static class ControlCommands
	{
		public static RoutedCommand Clear { get; } = new("Clear", typeof(ControlCommands));
		public static RoutedCommand Prev { get; } = new("Prev", typeof(ControlCommands));
		public static RoutedCommand Next { get; } = new("Next", typeof(ControlCommands));
	}
}
