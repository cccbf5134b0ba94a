using Weldalio.Sdk;

namespace Weldalio.Interface.Rpc
{
    /// <summary>
    /// Hands the order requests to the SDK's FutureOrderHelper, which drives the order program.
    /// </summary>
    public class FutureOrderHelperService : IFutureOrderHelperService
    {
        /// <summary>
        /// Makes the security the order program's current contract (located at once when logged in,
        /// passed at start otherwise), then shows the trade window, starting or logging in first.
        /// </summary>
        public void WarnShowFutureWin(SecurityDto security)
        {
            FutureOrderHelper.SendFutureProcessStrMessage(security.ToModel());
            FutureOrderHelper.ShowFuturewMainWindow();
        }

        public void RequestOpenOrder(SecurityDto security) => FutureOrderHelper.RequestPositionAndResting(security.ToModel());

        public event System.Action<System.Collections.Generic.List<FutureRestingOrder>> RestingNotify
        {
            add { FutureOrderHelper.RestingNotify += value; }
            remove { FutureOrderHelper.RestingNotify -= value; }
        }
    }
}
