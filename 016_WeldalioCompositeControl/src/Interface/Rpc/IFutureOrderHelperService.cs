namespace Weldalio.Interface.Rpc
{
    /// <summary>
    /// The futures order program as the quote screens reach it.
    /// </summary>
    public interface IFutureOrderHelperService
    {
        /// <summary>Opens the futures order window on the given security.</summary>
        void WarnShowFutureWin(SecurityDto security);

        /// <summary>Asks the order program for the security's positions and resting orders (RestingNotify answers).</summary>
        void RequestOpenOrder(SecurityDto security);

        /// <summary>The order program's resting orders, the full list each time.</summary>
        event System.Action<System.Collections.Generic.List<Weldalio.Sdk.FutureRestingOrder>> RestingNotify;
    }
}
