/*
 * Declares two enums for the big-trade history view. KeyAction names keyboard, paging, Filter,
 * Subscribe and None actions, and BigMode separates the common mode from the filter mode.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using module.data;
using module.reactive;
using System.Windows;
using System.Windows.Controls;
using Client.Core.Themes;
using Weldalio.Sdk.Controls;
using module.trade;
using module.auth;
using Client.Core;
using Client.Common;
using System.Windows.Threading;
using module.unitrade;
using System.Timers;

namespace Module.BigTradeHistory
{
    #region sub Method
    public enum KeyAction
    {
        KeyDown,
        KeyUp,
        PageDown,
        PageUp,
        Filter,
        Subscribe,
        None,
    }
    public enum BigMode
    {
        Common,
        Filter
    }
    #endregion
}
