using Weldalio.CompositeControl.DiyArbitrage;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.FuturePro;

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

        public void SendMessageWithLogin(StartType startType, MsgType msgType, string msg)
        {
            // Not signed in: the price box's entry asks to sign in and starts the order program
            // with the start type and the message; signed in, the message goes as it is.
            if (FlightCache.flightState == FlightState.NotStart || FlightCache.flightState == FlightState.NotLogin)
                FutureOrderHelper.ShowPriceOrderBox(startType, msg);
            else
                WeldalioFutureAPI.Provider.SendAsync(msgType, msg);
        }
    }
}
