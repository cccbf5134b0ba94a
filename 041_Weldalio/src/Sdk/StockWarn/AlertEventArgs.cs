/*
 * Event data carrying the security an alert concerns and its bell image type, both fixed at
 * construction.
 */
using Weldalio.Context.Misc;
using Weldalio.Core;
using System;

namespace Weldalio.Sdk.StockWarn
{
    public class AlertEventArgs : EventArgs
    {
        public AlertEventArgs(Security sec, ImageType type)
        {
            Security = sec;
            Type = type;
        }

        public Security Security { get; private set; }
        public ImageType Type { get; private set; }
    }
}
