using System;
using System.Collections.Generic;
using Flight.Base;

namespace Weldalio.Interface
{
    /// <summary>
    /// The trade client's transactions (fills) per broker account, as the trend chart's buy/sell marks
    /// read them (AppService.TradeDataCenter). The trading host that holds the traders registers it
    /// (AppService.RegisterService), beside ITradeCallerManagerService; no part of this program holds them.
    /// </summary>
    public interface ITradeDataCenter
    {
        /// <summary>A transaction of the account came in.</summary>
        event Action<BrokerAccount, TransactionInfo> TransactionDataChanged;

        /// <summary>The account's transactions so far.</summary>
        List<TransactionInfo> GetTransactionInfos(BrokerAccount account);
    }
}
