/*
 * Shows the customer service web page in a Border, creating its CEF browser only the first time
 * the control becomes visible. The browser then registers with cefWebCenter under the
 * CustomerServicePage name. The address prefers the customer service WebURL from PassportParser
 * and falls back to NormalWebUrl, which is empty unless overridden. The address is worked out on
 * first read and cached.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Interop;
using Weldalio.Sdk.WebIntegration;
using System.Net.Http;
using Newtonsoft.Json.Linq;

namespace Product.B2B
{
    public partial class CustomerServicePage : UserControl
    {
        /// <summary>
        /// The page calls its browser serves: the program's general web calls, as the community pages' browsers.
        /// </summary>
        protected virtual DispatchType[] DispatchTypeArray => new[] { DispatchType.WeldalioCef, DispatchType.Util, DispatchType.CefExternal, DispatchType.external };


        private Border boder { get; } = new Border();
        protected CefWinformBrowser cefWinform;

        public CustomerServicePage()
        {
            // The lambda stays attached, so each later visibility change runs it again, but the
            // null check keeps a second browser from being built.
            this.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    if (cefWinform == null)
                    {
                        cefWinform = new CefWinformBrowser(DispatchTypeArray)
                        {
                            EnableHttps = false,
                            Url = CustomerServiceCefWinformUrl,
                            Background = Brushes.White
                        };
                        boder.Child = cefWinform;
                        cefWebCenter.instance.regeistWebBrowser(WebBrowserName.CustomerServicePage, cefWinform.webBrowser);
                    }
                }
            };
            this.Content = boder;
        }

        protected virtual string NormalWebUrl
        {
            get
            {
                return "";
            }
        }

        private string webUrl = null;
        public string CustomerServiceCefWinformUrl
        {
            get
            {
                // The local webUrl shadows the field, and the field is set only at the end of this
                // block. A WebURL of null or only whitespace falls back to NormalWebUrl; for
                // example, "  " gives "". After caching, later passport changes are not seen. If
                // the result is null, the field stays null and the lookup repeats on the next
                // read.
                if (webUrl == null)
                {
                    var webUrl = this.NormalWebUrl;
                    var cu = PassportParser.Current.CustomerService;
                    if (cu != null && cu.WebURL.IsNotNullAndNotWhiteSpace())
                    {
                        webUrl = cu.WebURL;
                    }
                    this.webUrl = webUrl;
                }
                return webUrl;
            }
        }
    }
}
