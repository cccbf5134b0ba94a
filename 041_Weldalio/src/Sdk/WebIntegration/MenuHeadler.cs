using CefSharp;

namespace Weldalio.Sdk.WebIntegration
{
    /// <summary>
    /// The context-menu handler of a CefWinformBrowser page. Set as the browser's handler, it takes the
    /// engine's own page menu; it offers no menu of its own.
    /// </summary>
    internal class MenuHeadler : IContextMenuHandler
    {
    }
}
