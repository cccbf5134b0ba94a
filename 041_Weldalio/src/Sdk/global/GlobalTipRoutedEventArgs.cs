/*
 * Defines a bubbling routed event registered on FrameworkElement. Its arguments carry tip popup
 * data (content, placement target, placement mode, offsets and open state) up the element tree;
 * handlers receive them as RoutedEventArgs and cast.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Weldalio.Sdk.@global
{
    public class GlobalTipRoutedEventArgs : RoutedEventArgs
    {
        public PlacementMode Placement;
        public double VerticalOffset;
        public double HorizontalOffset;
        public UIElement Content;
        public UIElement PlacementTarget;
        public bool IsOpen;
    }

    public static class GlobalTipRoutedEvents
    {
        public static readonly RoutedEvent ToolTipPopEvent =
            EventManager.RegisterRoutedEvent("ToolTipPop", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(FrameworkElement));
    }
}
