/*
 * Shows the ETF zone web page, building its CEF browser lazily on first visibility and registering
 * it with cefWebCenter as EtfZonePage. The address comes from the EtfZone entry in PassportParser
 * when its WebURL has visible text, and otherwise from NormalWebUrl, which defaults to empty. The
 * chosen address is cached after the first read, so the browser is handed the same string each
 * time.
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
    public partial class EtfZonePage : UserControl
    {
        /// <summary>
        /// The page calls its browser serves: the program's general web calls, as the community pages' browsers.
        /// </summary>
        protected virtual DispatchType[] DispatchTypeArray => new[] { DispatchType.WeldalioCef, DispatchType.Util, DispatchType.CefExternal, DispatchType.external };


        private Border boder { get; } = new Border();
        protected CefWinformBrowser cefWinform;

        public EtfZonePage()
        {
            // The handler is never detached; once cefWinform exists, every later visibility change
            // passes through without effect.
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
                        cefWebCenter.instance.regeistWebBrowser(WebBrowserName.EtfZonePage, cefWinform.webBrowser);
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
                // The inner local shadows the field, which is written only after the fallback
                // choice. A blank or whitespace WebURL keeps the NormalWebUrl value, "" by
                // default. A null result leaves the field null, so the lookup runs again on the
                // next read.
                if (webUrl == null)
                {
                    var webUrl = this.NormalWebUrl;
                    var cu = PassportParser.Current.EtfZone;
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
