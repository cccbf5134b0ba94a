using System.Windows;
using Weldalio.Sdk;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI.Controls;

namespace Product.Voyager.Injection
{
    /// <summary>
    /// The share editor's window that <see cref="OpenShareWebDialog"/> fills and shows:
    /// one web page in a window over the main window, made on first use and
    /// kept while open (the page hides it when done, <c>isHideWindow</c>); once closed the next share makes it again.
    /// </summary>
    partial class DrawlineShareManager
    {
        private WeldalioWindow WebWindow
        {
            get
            {
                if (web_window == null)
                {
                    var window = new WeldalioWindow(false, false)
                    {
                        Content = new CefWinformBrowser(new[] { DispatchType.WeldalioCef, DispatchType.Util, DispatchType.CefExternal, DispatchType.external }),
                        WindowStartupLocation = WindowStartupLocation.CenterScreen,
                        Owner = Application.Current?.MainWindow,
                    };
                    window.EnableEscapeQuit();
                    window.Closed += (s, e) => web_window = null;
                    web_window = window;
                }
                return web_window;
            }
        }
    }
}
