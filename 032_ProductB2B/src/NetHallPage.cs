/*
 * Shows the online hall web page in a Border, creating its CEF browser the first time the page
 * becomes visible and registering it with cefWebCenter as NetHallPage. The address comes from the
 * NetHall entry in PassportParser when its WebURL has visible text, and otherwise from
 * NormalWebUrl, empty by default. The visibility handler and NormalWebUrl are virtual, so derived
 * pages can change when the browser is built or what it loads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Interop;
using Weldalio.Sdk.WebIntegration;

namespace Product.B2B
{
    public partial class NetHallPage : UserControl
    {
        /// <summary>
        /// The page calls its browser serves: the program's general web calls, as the community pages' browsers.
        /// </summary>
        protected virtual DispatchType[] DispatchTypeArray => new[] { DispatchType.WeldalioCef, DispatchType.Util, DispatchType.CefExternal, DispatchType.external };

        protected CefWinformBrowser cefWinform;
        /// <summary>
        /// Protected, unlike the private Border in the sibling pages, so derived pages can reach
        /// the host Border.
        /// </summary>
        protected Border boder { get; } = new Border();

        public NetHallPage()
        {
            this.IsVisibleChanged += NetHallPage_IsVisibleChanged;
            this.Content = boder;
        }

        /// <summary>
        /// Stays subscribed after the first call; the null check alone stops a rebuild on later
        /// show and hide cycles.
        /// </summary>
        protected virtual void NetHallPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                if (cefWinform == null)
                {
                    cefWinform = new CefWinformBrowser(DispatchTypeArray)
                    {
                        EnableHttps = false,
                        Url = NetHallCefWinformUrl,
                        Background = Brushes.White
                    };
                    boder.Child = cefWinform;
                    cefWebCenter.instance.regeistWebBrowser(WebBrowserName.NetHallPage, cefWinform.webBrowser);
                }
            }
        }

        protected virtual string NormalWebUrl
        {
            get
            {
                return "";
            }
        }

        private string webUrl = null;

        public string NetHallCefWinformUrl
        {
            get
            {
                // The local shadows the field until the final assignment caches it. A null or
                // whitespace WebURL falls back to NormalWebUrl, "" by default. If the result is
                // null, nothing is cached and the lookup repeats on the next read.
                if (webUrl == null)
                {
                    var webUrl = this.NormalWebUrl;
                    var net = PassportParser.Current.NetHall;
                    if (net != null && net.WebURL.IsNotNullAndNotWhiteSpace())
                    {
                        webUrl = net.WebURL;
                    }
                    this.webUrl = webUrl;
                }
                return webUrl;
            }
        }
    }
}
