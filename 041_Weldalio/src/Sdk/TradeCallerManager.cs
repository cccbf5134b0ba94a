using Flight.Base;
using Jalsavan.Sdk;
using Weldalio.Interface;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The trade client's traders under the name the chart menus and settings use: Main is the main
    /// trader, read from the ITradeCallerManagerService that the trading host registers; null while
    /// no host registered it or no main account is signed in.
    /// </summary>
    public static class TradeCallerManager
    {
        public static TradeCaller Main
        {
            get
            {
                BrokerAccount account = AppService.GetService<ITradeCallerManagerService>()?.GetMainBrokerAccount();
                return account == null ? null : new TradeCaller(account);
            }
        }
    }

    /// <summary>A trader of the trade client: the broker account it trades with.</summary>
    public class TradeCaller
    {
        public TradeCaller(BrokerAccount brokerAccount)
        {
            BrokerAccount = brokerAccount;
        }

        public BrokerAccount BrokerAccount { get; }
    }
}
