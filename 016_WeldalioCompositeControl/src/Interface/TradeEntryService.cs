using Weldalio.CompositeControl.DiyArbitrage;
using Weldalio.Core;

namespace Weldalio.Interface
{
    /// <summary>
    /// The program's ITradeEntryService: hands each entry on to the window manager that opens it.
    /// </summary>
    public class TradeEntryService : ITradeEntryService
    {
        public void ShowArbitrageOrderWindow(string security)
        {
            // The menus pass Security.ToString(); FromString reads that form back. The manager
            // itself checks that arbitrage trading is open to the user.
            DiyArbitrageWindowManager.ShowArbitrageOrderWindow(string.IsNullOrEmpty(security) ? null : Security.FromString(security));
        }
    }
}
