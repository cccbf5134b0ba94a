/*
 * Shows one fixed web page inside a Border and creates the embedded browser lazily. Nothing loads
 * until the page first becomes visible, and after that the same browser is kept.
 */
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.NanoApps.LegacyPages
{
    public class CreationPlatformPage : UserControl
    {
        private CefWinformBrowser cefWinform;
        private Border boder = new Border();
        private string url;
        
        public CreationPlatformPage()
        {
            url = @"http://portal.example/newcircle/creation/index/";
            
            this.IsVisibleChanged += (sender, e) =>
            {
                // The null check means the browser is created only once, so later hide and show
                // cycles reuse it instead of reloading the page.
                if ((bool) e.NewValue && cefWinform == null)
                {
                    this.cefWinform = new CefWinformBrowser(new DispatchType[] { DispatchType.WebBrowerInvStage })
                    {
                        Background = Brushes.White,
                        Url = url
                    };
                    this.boder.Child = cefWinform;
                }
                
            };
            
            this.Content = boder;
        }
        
    }
}
