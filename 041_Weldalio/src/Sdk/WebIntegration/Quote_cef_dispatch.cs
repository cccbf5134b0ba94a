namespace Weldalio.Sdk.WebIntegration
{
    /// <summary>
    /// The "Quote" object of a CefWinformBrowser page. The page calls for quotes are held by 016's
    /// Quote_cef_dispatch, which takes the WPF browser; here the object answers the base's host checks.
    /// </summary>
    public class Quote_cef_dispatch : base_cef_dispatch
    {
        public Quote_cef_dispatch(CefWinformBrowser webbrowser) : base(webbrowser) { }
        public override string name => "Quote";
    }
}
