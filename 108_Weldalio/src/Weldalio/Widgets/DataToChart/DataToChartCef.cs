/*
 * Hosts a CefWinformBrowser inside a WPF UserControl and loads the given chart page address in it.
 * Owners reach the browser through GetCefWinformBrowser to set its tag, address and web call
 * handler.
 */
using Weldalio.Sdk.DataToChart;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CefSharp;
using Weldalio.UI.Attach;

namespace Weldalio.Widgets.DataToChart
{
    class DataToChartCef : UserControl, INewThemeColorChangedInterface
    {
        private CefWinformBrowser _cefWinformBrowser;

        public DataToChartCef(string tableId, string url)
        {
            this._cefWinformBrowser = new CefWinformBrowser(DispatchType.Cross_Executed_Script, DispatchType.Clipboard, DispatchType.Prop_Call);
            this._cefWinformBrowser.Url = url;
            this.Margin = new Thickness(0, 1, 0, 2);
            this.AddChild(this._cefWinformBrowser);
        }

        public CefWinformBrowser GetCefWinformBrowser()
        {
            return _cefWinformBrowser;
        }

        public void HandleThemeColorChanged()
        {
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                if (_cefWinformBrowser != null && _cefWinformBrowser.IsVisible)
                {
                    // The reload is queued on the application dispatcher and skipped while the
                    // browser is hidden, so a hidden browser keeps its old page until another path
                    // reloads it.
                    _cefWinformBrowser.webBrowser.Reload();
                }
            });
        }
    }
}
