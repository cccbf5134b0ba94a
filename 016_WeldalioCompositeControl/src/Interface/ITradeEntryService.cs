namespace Weldalio.Interface
{
    /// <summary>
    /// The trade entries that the chart and grid menus open through the application's services.
    /// </summary>
    public interface ITradeEntryService
    {
        /// <summary>Opens the arbitrage order window on a security given in its text form (market then code).</summary>
        void ShowArbitrageOrderWindow(string security);
    }
}
