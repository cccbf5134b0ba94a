using Weldalio.Sdk.WebIntegration;

namespace Weldalio.Sdk
{
    /// <summary>
    /// A tabbed browser that hands out the browser of its active tab (the information page points
    /// it at another address).
    /// </summary>
    public interface i_active_gettable
    {
        CefWinformBrowser active_conrol { get; }
    }
}
