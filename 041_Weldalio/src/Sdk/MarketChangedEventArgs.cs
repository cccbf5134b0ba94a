using System;
using Jalsavan.Sdk;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Handler for market change notifications.
    /// </summary>
    public delegate void MarketChangedEventHandler(object sender, MarketChangedEventArgs e);

    /// <summary>
    /// The market (such as "SH" or "SZ") that was (re)initialised.
    /// </summary>
    public class MarketChangedEventArgs : EventArgs
    {
        public MarketChangedEventArgs(string market)
        {
            this.market = market;
        }

        public string market { get; }
    }
}
