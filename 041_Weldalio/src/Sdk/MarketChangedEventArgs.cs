using Jalsavan.Sdk;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Handler for market change notifications.
    /// </summary>
    public delegate void MarketChangedEventHandler(object sender, MarketChangedEventArgs e);
}
