using System;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// The SDK's data service. A market's (re)initialisation is announced here: whoever finds a
    /// market (re)initialised calls RaiseMarketChangedEvent, and the caches, trade-day and status
    /// handlers that listen on MarketChanged reload what they hold for it.
    /// </summary>
    public partial class DataService
    {
        public static event Weldalio.Sdk.MarketChangedEventHandler MarketChanged;

        public static void RaiseMarketChangedEvent(string market)
        {
            MarketChanged?.Invoke(null, new Weldalio.Sdk.MarketChangedEventArgs(market));
        }
    }
}
