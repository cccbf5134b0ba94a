using Weldalio.CompositeControl.WebIntegration;
using Weldalio.Sdk.WebIntegration;

namespace Weldalio.Widgets
{
    /// <summary>
    /// What no piece of the position analysis widget held: its page's browser, with the dispatchers of
    /// the web pages that only show data (as 016's option analysis page's), and its size handler.
    /// </summary>
    partial class DiyPositionAnalysisWidget
    {
        private CefWPFBrowser GetWinformBrowser()
        {
            return new CefWPFBrowser(DispatchType.WeldalioCef, DispatchType.Util);
        }

        /// <summary>
        /// The unified terminal's page window (made on the first navigation) follows the widget's size;
        /// the built-in browser sizes with the widget itself.
        /// </summary>
        private void OnSizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            if (_cefHwnd == System.IntPtr.Zero)
            {
                return;
            }
            _window.Width = ActualWidth;
            _window.Height = ActualHeight;
            Weldalio.Sdk.IntelligenceTrade.IntelliTradeIPCManager.Instance.UpdateWindowSetting(_cefHwnd, 0, 0, ActualWidth, ActualHeight);
        }
    }
}
