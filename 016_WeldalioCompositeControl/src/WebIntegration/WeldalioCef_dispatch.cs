using Weldalio.Sdk;
using Weldalio.UI.Theming;
using System.Windows;

namespace Weldalio.CompositeControl.WebIntegration
{
    /// <summary>
    /// Dispatcher that exposes itself to the page under the name "WeldalioCef"; everything else
    /// comes from base_cef_dispatch.
    /// </summary>
    public class WeldalioCef_dispatch: base_cef_dispatch
    {
        public WeldalioCef_dispatch(CefWPFBrowser webbrowser) : base(webbrowser) { }
        public override string name => "WeldalioCef";
    }
}
