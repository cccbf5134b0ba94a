namespace Weldalio.Sdk.WebIntegration
{
    /// <summary>
    /// The "WeldalioCef" object of a CefWinformBrowser page: the base's host checks under that name
    /// (016's WeldalioCef_dispatch is the same object for the WPF browser).
    /// </summary>
    public class WeldalioCef_dispatch : base_cef_dispatch
    {
        public WeldalioCef_dispatch(CefWinformBrowser webbrowser) : base(webbrowser) { }
        public override string name => "WeldalioCef";
    }
}
