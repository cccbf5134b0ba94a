using Weldalio.Sdk.WebIntegration;

namespace Weldalio.CompositeControl
{
    public partial class SourcePopupHelper
    {
        /// <summary>
        /// Makes the shared popup's browser: a blank page with no dispatchers (the trace page only
        /// shows), as the popup's child; each loaded page sizes the popup to its content.
        /// </summary>
        private static void create_pop_broser_control()
        {
            pop_browser_control = new CefWinformBrowser(true);
            pop_browser_control.webBrowser.FrameLoadEnd += WebBrowser_FrameLoadEnd;
            _source_popup.Child = pop_browser_control;
        }
    }
}
