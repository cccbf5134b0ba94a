using System;
using Weldalio.CompositeControl.WebIntegration;
using Weldalio.Sdk.WebIntegration;
using Weldalio.Util;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The live view's browser, which no piece of the widget held: made as the indicator windows make theirs
    /// (016 IndicatorDetailWindow.GetWinformBrowser), with the same dispatchers.
    /// </summary>
    partial class LiveViewWidget
    {
        /// <summary>
        /// Returns null when the browser cannot be made; the failure is logged.
        /// </summary>
        private CefWPFBrowser GetWinformBrowser()
        {
            try
            {
                return new CefWPFBrowser(DispatchType.WeldalioCef, DispatchType.Util, DispatchType.Quote, DispatchType.CefExternal,
                    DispatchType.external, DispatchType.Passport);
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"初始化 CefWinformBrowser 错误：{ex}");
                return null;
            }
        }
    }
}
