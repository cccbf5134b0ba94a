/*
 * Declares KeyAction and BigMode for the trade history view. They have the same member names and
 * order as those in Module.BigTradeHistory but are separate types.
 */
using Weldalio.Sdk;
using module.data;
using module.reactive;
using System.Windows;
using System.Windows.Controls;
using Client.Core.Themes;
using Weldalio.Core;
using Weldalio.Sdk.Controls;
using module.trade;
using module.auth;
using Client.Core;
using handler = Client.Core.LoadRequestHandler;
using Client.Common;

namespace Module.TradeHistory
{
    #region sub Method
    public enum KeyAction
    {
        KeyDown, KeyUp ,PageDown,PageUp,Filter,Subscribe,None
    }
    public enum BigMode
    {
        Common, Filter
    }
    #endregion
}
