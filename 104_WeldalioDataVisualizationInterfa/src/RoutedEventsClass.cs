/*
 * Defines a bubbling routed event that reports a candle chart's lock state and zoom index, with
 * extension methods that add or remove its handlers on any FrameworkElement. Raising it with
 * CandleStateChangedEventArgs sends it from the source element up through its ancestors.
 */
using System;
using System.Windows;

namespace Weldalio.DataVisualization.Interface
{
    public class CandleStateChangedEventArgs : RoutedEventArgs
    {
        public bool IsLockedIndex { get; set; }

        public int ZoomIndex { get; set; }

        /// <summary>
        /// The lockSize argument is stored as ZoomIndex.
        /// </summary>
        public CandleStateChangedEventArgs(RoutedEvent routedEvent, object source, bool isLocked, int lockSize) :
            base(routedEvent, source)
        {
            IsLockedIndex = isLocked;

            ZoomIndex = lockSize;
        }
    }

    public static class CustomEvents
    {
        public static readonly RoutedEvent CandleStateChangedEvent =
            EventManager.RegisterRoutedEvent("CandleStateChanged", RoutingStrategy.Bubble,
            typeof(EventHandler<CandleStateChangedEventArgs>), typeof(FrameworkElement));

        public static void AddStateChangedHandler(this FrameworkElement element,
            EventHandler<CandleStateChangedEventArgs> handler)
        {
            element.AddHandler(CandleStateChangedEvent, handler);
        }

        public static void RemoveStateChangedHandler(this FrameworkElement element,
            EventHandler<CandleStateChangedEventArgs> handler)
        {
            element.RemoveHandler(CandleStateChangedEvent, handler);
        }
    }
}
