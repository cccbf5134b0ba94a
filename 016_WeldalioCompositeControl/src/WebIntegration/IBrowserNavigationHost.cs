using CefSharp;

namespace Weldalio.CompositeControl.WebIntegration
{
    /// <summary>
    /// A browser control whose navigations and pop-ups the request and life-span handlers hand back:
    /// 016's and 041's CefWPFBrowser and 041's CefWinformBrowser.
    /// </summary>
    public interface IBrowserNavigationHost
    {
        /// <summary>False when the host dealt with the address and the navigation is cancelled.</summary>
        bool Before_Navigate2_deal(ref object params2);

        void on_new_window(ref IWebBrowser disp, string url);
    }
}
