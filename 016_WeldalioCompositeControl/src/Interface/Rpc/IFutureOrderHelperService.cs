namespace Weldalio.Interface.Rpc
{
    /// <summary>
    /// The futures order program as the quote screens reach it.
    /// </summary>
    public interface IFutureOrderHelperService
    {
        /// <summary>Opens the futures order window on the given security.</summary>
        void WarnShowFutureWin(SecurityDto security);
    }
}
