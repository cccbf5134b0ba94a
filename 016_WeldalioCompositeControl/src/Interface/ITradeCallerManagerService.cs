using System;
using Flight.Base;

namespace Weldalio.Interface
{
    /// <summary>
    /// The trade client's traders as the charts, grids and web pages reach them: the main broker
    /// account and the traders added or removed. The trading host that holds the traders registers
    /// it (AppService.RegisterService); no part of this program holds them, so without that host
    /// the lookup gives null.
    /// </summary>
    public interface ITradeCallerManagerService
    {
        /// <summary>A trader's broker account was added (true) or removed (false).</summary>
        event Action<BrokerAccount, bool> TraderChanged;

        /// <summary>The main trader's broker account; null while none is signed in.</summary>
        BrokerAccount GetMainBrokerAccount();
    }
}
