using Weldalio.Sdk.WebIntegration;

namespace Weldalio.CompositeControl
{
    public partial class AdOperationCefWindow
    {
        /// <summary>
        /// The window's browser (the part its constructor and close handler call): the page dispatchers that 016's
        /// other pop-up pages register, its title followed by the window.
        /// </summary>
        private CefWinformBrowser MakeWinformBrowser()
        {
            _browser = new CefWinformBrowser(DispatchType.WeldalioCef, DispatchType.Util, DispatchType.CefExternal, DispatchType.external);
            _browser.webBrowser.TitleChanged += WebBrowser_TitleChanged;
            return _browser;
        }
    }
}
