/*
 * Lets trade code ask the current page for its security and its name.
 */
using Weldalio.Sdk;

namespace Product.Voyager.Trade.TradeProtocol.TradeInterfaces
{
    interface ICurrentPage
    {
        Weldalio.Core.Security GetPageSecurity();
        string GetPageName();
    }
}
