namespace Weldalio.Sdk.WebIntegration
{
    /// <summary>
    /// Base for the objects that pages shown in a CefWinformBrowser call into, bound under name.
    /// Pages check the "true" strings to detect this host.
    /// </summary>
    public class base_cef_dispatch
    {
        public CefWinformBrowser m_CefWinformBrowser;

        protected base_cef_dispatch(CefWinformBrowser webbrowser)
        {
            m_CefWinformBrowser = webbrowser;
        }

        public virtual bool isAsync => true;

        public virtual string name => "BaseExternal";

        public string IsWeldalioCef()
        {
            return "true";
        }

        public string IsAsyncObj()
        {
            return "true";
        }

        public string IsQhtWin()
        {
            return "true";
        }
    }
}
