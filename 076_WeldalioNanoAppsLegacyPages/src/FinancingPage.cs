/*
 * Financing page that creates an embedded browser the first time it becomes visible and keeps it
 * for later showings. It registers the browser with cefWebCenter under
 * WebBrowserName.FinancingPage. The URL and the visibility handler are virtual, so subclasses can
 * change what loads and when.
 */
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.NanoApps.LegacyPages
{
    public partial class FinancingPage : UserControl
    {
        protected CefWinformBrowser cefWinform;
        protected Border boder = new Border();

        public FinancingPage()
        {
            this.IsVisibleChanged += VisibleChangedHandle;
            this.Content = boder;
        }

        public virtual void VisibleChangedHandle(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if ((bool) e.NewValue && cefWinform == null)
            {
                this.cefWinform = new CefWinformBrowser(DispatchTypeArray)
                {
                    Background = Brushes.White,
                    Url = FinancingCefWinformUrl
                };
                this.boder.Child = cefWinform;

                // Registration happens only when the browser is created, so once per page
                // instance.
                cefWebCenter.instance.RegisterWebBrowser(WebBrowserName.FinancingPage, cefWinform);
            }
        }

        public virtual string FinancingCefWinformUrl
        {
            get
            {
                return "http://203.0.113.10:7999";
            }
        }
    }
}
