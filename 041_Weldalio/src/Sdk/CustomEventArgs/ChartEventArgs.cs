/*
 * Bundles a chart event into one EventArgs: an enum value naming the event kind, the original
 * sender, and that event's own arguments.
 */
using System;

namespace Weldalio.Sdk.CustomEventArgs
{
    public enum ChartEventTypeOption
    {
        BoundsChanged,
        PointerReleased,
        PointerWheelChanged,
        PointerEnter,
        PointerLeave,
        PointerMovedX,
        PointerMovedY,
        DoubleTapped,
        Custom,
        IndicatorsChanged,
    }

    public class ChartEventArgs : EventArgs
    {
        public ChartEventTypeOption TypeOption { get; set; }
        public object Sender { get; set; }
        /// <summary>
        /// Typed as the base EventArgs, so any EventArgs subclass can be stored here.
        /// </summary>
        public EventArgs Args { get; set; }
    }
}
