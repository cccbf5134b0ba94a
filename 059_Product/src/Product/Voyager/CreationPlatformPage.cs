/*
 * Shows a fixed web page in an embedded browser placed inside a border. The browser is built only
 * once, the first time the page becomes visible. Until then the page shows just the empty border.
 */
using CefSharp;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace Product.Voyager
{
    public class CreationPlatformPage : WidgetLayout
    {
        CefWinformBrowser cefWinform;
        Border boder = new Border();

        string url = "http://t.10jqka.com.cn/newcircle/creation/index/";
        public CreationPlatformPage()
        {
            this.IsVisibleChanged += (sender, e) =>
            {
                // The null check keeps the page to a single browser, so hiding and showing the
                // page again reuses the same browser.
                if ((bool)e.NewValue && cefWinform == null)
                {
                    cefWinform = new CefWinformBrowser(DispatchType.Service)
                    {
                    Background = System.Windows.Media.Brushes.White,
                        Url = url
                    }; ;
                    boder.Child=cefWinform;
                }
            };
            // The border becomes the content at once, so the browser can be slotted into it later
            // without replacing the page's content.
            this.Content = boder;

        }
    }
}
