namespace Weldalio.CompositeControl
{
    /// <summary>
    /// Stand-in for the ad and operations service's open-account window. The open-account
    /// window shows the account-opening page that the ad and operations service hands out (the
    /// title bar's open-account bubble opens it); that service is not reached here and the page has no
    /// address, so no window opens and the request is written to the log.
    /// </summary>
    public partial class TradeAccountMenu
    {
        public static void ShowOpenAccountWindow()
        {
            Weldalio.Core.Protocols.Logger.Info("[TradeAccountMenu] open-account window asked: the ad service that gives its page is not reached, nothing to show");
        }
    }
}
