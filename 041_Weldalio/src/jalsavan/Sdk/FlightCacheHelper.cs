using Weldalio.Sdk.FuturePro;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// The order program's state (FlightCache, kept from its reports) as the chart's trade lines
    /// read it. The program reports one sign-in (TradeConnected/TradeDisConnected, ChangeFlightState)
    /// and no report tells the futures account from the stock-option one or names a feature, so
    /// each state and switch here follows that one sign-in.
    /// </summary>
    public static class FlightCacheHelper
    {
        /// <summary>Enable while the order program is signed in.</summary>
        public static Flight.Base.FlightState FuturesLoginState =>
            FlightCache.EnableCondition ? Flight.Base.FlightState.Enable : Flight.Base.FlightState.Disable;

        public static Flight.Base.FlightState StockOptionLoginState => FuturesLoginState;

        /// <summary>Stop orders (the stop lines) on futures: the futures account is signed in.</summary>
        public static bool EnableStop => FuturesLoginState == Flight.Base.FlightState.Enable;

        /// <summary>Orders on stock options: the stock-option account is signed in.</summary>
        public static bool EnableOption => StockOptionLoginState == Flight.Base.FlightState.Enable;
    }
}
