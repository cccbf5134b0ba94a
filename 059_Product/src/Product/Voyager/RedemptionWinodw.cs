using Weldalio.Core.Protocols;

namespace Product.Voyager
{
    /// <summary>
    /// Stand-in for the billing server's redeem-code window. The user centre's redeem-code entry
    /// turns a purchase code into paid rights on the billing server; that server is not reached
    /// here, so nothing is redeemed (the user stays unpaid) and the
    /// request is written to the log.
    /// </summary>
    static class RedemptionWinodw
    {
        public static void RedeemBtnClickHandle()
        {
            Logger.Info("[RedemptionWinodw] redeem code asked: the billing service is not reached, nothing redeemed");
        }
    }
}
