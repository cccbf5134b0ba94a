/*
 * Hosts a web page inside a Border and builds its CEF browser lazily, the first time the page
 * becomes visible. It then navigates to WebUrl and registers the browser with cefWebCenter under
 * the BusinessPage name. WebUrl is empty here, so derived pages choose the address by overriding
 * it. Separately, a static event passes any token handed to ReceivedToken on to its subscribers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Interop;
using Weldalio.Core;
using Weldalio.Sdk.WebIntegration;

namespace Product.B2B
{
    public partial class BusinessPage : UserControl
    {
        /// <summary>
        /// The page calls its browser serves: the program's general web calls, as the community pages' browsers.
        /// </summary>
        protected virtual DispatchType[] DispatchTypeArray => new[] { DispatchType.WeldalioCef, DispatchType.Util, DispatchType.CefExternal, DispatchType.external };

        /// <summary>
        /// Static, so every subscriber hears each token whichever instance subscribed; with no
        /// subscribers the null-conditional call drops the token.
        /// </summary>
        public static event Action<string> TokenReplyEvent;
        public static void ReceivedToken(string token)
        {
            TokenReplyEvent?.Invoke(token);
        }
        protected CefWinformBrowser cefWinform;
        private Border boder { get; } = new Border();
        public BusinessPage()
        {
            this.IsVisibleChanged += BusinessPage_IsVisibleChanged;
            this.Content = boder;
        }

        protected virtual void BusinessPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                if (cefWinform == null)
                {
                    // Unhooking before building means this runs once: later show and hide cycles
                    // never reach the handler, so the browser is never rebuilt.
                    this.IsVisibleChanged -= BusinessPage_IsVisibleChanged;

                    cefWinform = new CefWinformBrowser(DispatchTypeArray)
                    {
                        EnableHttps = false,
                        Background = Brushes.White
                    };
                    boder.Child = cefWinform;
                    // Has to come after cefWinform is assigned, because PageRefreshed does nothing
                    // while it is null.
                    PageRefreshed();
                    cefWebCenter.instance.regeistWebBrowser(WebBrowserName.BusinessPage, cefWinform.webBrowser);
                }
            }
        }

        /// <summary>
        /// Empty by default; derived pages override this to pick the address PageRefreshed loads.
        /// </summary>
        protected virtual string WebUrl
        {
            get
            {
                return string.Empty;
            }
        }

        protected void PageRefreshed()
        {
            if (cefWinform != null)
            {
                cefWinform.Url = WebUrl;
            }
        }
        public virtual void PageClickedHandle()
        {

        }

    }
}
