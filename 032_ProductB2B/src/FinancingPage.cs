/*
 * Specialises the inherited financing page so its browser loads the financial market address from
 * PassportParser. When that WebURL is blank, the page falls back to an empty NormalWebUrl. The
 * browser is created lazily on first visibility and registered with cefWebCenter as FinancingPage.
 */
using Weldalio.Sdk.WebIntegration;


namespace Product.B2B
{
    public class FinancingPage : Weldalio.NanoApps.LegacyPages.FinancingPage
    {
        private string webUrl = null;

        protected virtual string NormalWebUrl
        {
            get
            {
                //暂时无相关
                return "";
            }
        }
        public override string FinancingCefWinformUrl
        {
            get
            {
                // Works out the address once and caches it in the field. A missing or whitespace
                // WebURL leaves NormalWebUrl's "" in place, and later reads return the cached
                // value unchanged.
                if (this.webUrl == null)
                {
                    var webUrl = this.NormalWebUrl;
                    var f = PassportParser.Current.FinancialMarket;
                    if (f != null && f.WebURL.IsNotNullAndNotWhiteSpace())
                    {
                        webUrl = f.WebURL;
                    }
                    this.webUrl = webUrl;
                }
                return webUrl;

            }
        }
        /// <summary>
        /// Overrides the inherited visibility handler, so the browser creation here replaces the
        /// base behaviour. The null check keeps repeated visibility changes from building a second
        /// browser.
        /// </summary>
        public override void VisibleChangedHandle(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                if (cefWinform == null)
                {
                    cefWinform = new CefWinformBrowser(DispatchTypeArray)
                    {
                        EnableHttps = false,
                        Url = FinancingCefWinformUrl,
                        Background = System.Windows.Media.Brushes.White
                    };
                    boder.Child = cefWinform;
                    // Registers the browser control itself through RegisterWebBrowser, rather than
                    // its inner webBrowser.
                    cefWebCenter.instance.RegisterWebBrowser(WebBrowserName.FinancingPage, cefWinform);
                }
            }
        }

        /// <summary>
        /// Does nothing before the browser exists; afterwards it reassigns the cached address,
        /// reloading the same page.
        /// </summary>
        protected void PageRefreshed()
        {
            if (cefWinform != null)
            {
                cefWinform.Url = FinancingCefWinformUrl;
            }
        }
        public virtual void PageClickedHandle()
        {

        }

    }
}
