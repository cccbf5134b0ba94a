/*
 * Declares three routed commands, Clear, Prev and Next, owned by ControlCommands, for controls to
 * raise and handle through command bindings.
 */
using System.Windows.Input;

namespace Weldalio.UI.Commands
{
    public static class ControlCommands
    {
        public static RoutedCommand Clear { get; } = new RoutedCommand("Clear", typeof(ControlCommands));
        public static RoutedCommand Prev { get; } = new RoutedCommand("Prev", typeof(ControlCommands));
        public static RoutedCommand Next { get; } = new RoutedCommand("Next", typeof(ControlCommands));
    }
}
