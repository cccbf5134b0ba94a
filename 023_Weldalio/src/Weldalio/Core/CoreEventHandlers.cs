/*
 * Core event delegates: ELK log entries, going offline with or without a market list, coming
 * online, and a missing self-stock cookie.
 */
using System.Collections.Generic;

namespace Weldalio.Core
{
    public delegate void ElkAddLogEventHandler(string strModuleName, int strServiceCode, string subname, string errorCode, string stringOut);

    public delegate void OfflinedEventHandler();

    public delegate void OfflinedSessionEventHandler(List<Market> markets);

    public delegate void OnlinedEventHandler();

    public delegate void SelfStockNoCookieDelegate();
}
