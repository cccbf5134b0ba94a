/*
 * Event data that carries a single settable string, Identity, on top of EventArgs.
 */
using System;

namespace Weldalio.Sdk.CustomEventArgs
{
    public class ChartCustomEventArgs : EventArgs
    {
        public String Identity { get; set; }
    }
}
