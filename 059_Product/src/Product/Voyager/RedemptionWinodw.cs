using Weldalio.Core.Protocols;

namespace Product.Voyager
{
    /// <summary>
    /// STAND-IN (the guide: billing services are not rebuilt and get a plain stand-in). The user
    /// centre's redeem-code entry turns a purchase code into paid rights on the billing server; that
    /// server and its window were not shipped, so nothing is redeemed (the user stays unpaid) and the
    /// request is written to the log.
    /// </summary>
    static class RedemptionWinodw
    {
        public static void RedeemBtnClickHandle()
        {
            Logger.Info("[RedemptionWinodw] redeem code asked: the billing service is a stand-in, nothing redeemed");
        }
    }
}
