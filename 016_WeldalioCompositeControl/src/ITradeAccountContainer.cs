/*
 * Declares one method that hands an implementer a broker account and trade group ID.
 */
using System.Windows;

namespace Weldalio.CompositeControl
{
    public interface ITradeAccountContainer
    {
        void SetTradeAccount(Flight.Base.BrokerAccount account, string tradeGroupID);
    }
}
