namespace Weldalio.Interface
{
    /// <summary>
    /// The trade entries that the chart and grid menus open through the application's services.
    /// </summary>
    public interface ITradeEntryService
    {
        /// <summary>Opens the arbitrage order window on a security given in its text form (market then code).</summary>
        void ShowArbitrageOrderWindow(string security);

        /// <summary>Sends a message to the order program, first asking to sign in (and starting it with the start type and message) where it is not signed in.</summary>
        void SendMessageWithLogin(Weldalio.Sdk.FuturePro.StartType startType, Weldalio.Sdk.FuturePro.MsgType msgType, string msg);
    }
}
