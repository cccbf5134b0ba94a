#if CEFSHARP

using CefSharp;
using CefSharp.WinForms;

namespace Weldalio.Sdk.WebIntegration
{
    public class NewsExternalDispacth : cefexternal_dispacth
    {
        public NewsExternalDispacth(CefWinformBrowser webbrowser) : base(webbrowser)
        {
        }
        public object createObject(string name)
        {
            return new object();
        }
    }

}
#endif
