using System;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Where the trading side hands its entries to the pages: OpenTradeMainWindow opens the
    /// simulated-trading main window for the firms a page lists.
    /// </summary>
    public class TradeInvokeManager
    {
        private static readonly Lazy<TradeInvokeManager> _instance = new Lazy<TradeInvokeManager>(() => new TradeInvokeManager());

        public Action<List<object>> OpenTradeMainWindow;

        public static TradeInvokeManager Instance
        {
            get { return _instance.Value; }
        }
    }
}
