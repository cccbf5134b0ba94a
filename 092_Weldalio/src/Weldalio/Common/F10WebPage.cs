/*
 * Hosts an embedded Chromium browser (CefSharp) in a Border and shows an F10 information page for
 * one security. The browser is created the first time an address is set, and after each frame load
 * a script hides the page's search element. SetCefWinformUrl builds the address from the
 * security's market and code, and from the current theme for home futures. It is called when the
 * control becomes visible, when the security changes while the control is visible, on a theme
 * change and from RefreshF10Url. NavigateUrl loads any address and does not use the security.
 */
using CefSharp;
using Weldalio.Core;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Interface;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Jalsavan.Sdk;
using System.Net.Http;
using System.IO;
using Weldalio.Sdk;
using Weldalio.DataModel.Business;
using System.Windows.Controls.Primitives;

namespace Weldalio.Common
{
    public class F10WebPage : UserControl, ISecuritySettable, IGroupable, INewThemeColorChangedInterface
    {
        /// <summary>
        /// Hides each element whose class attribute is exactly "search fr" by setting its inline
        /// style to display:none; elements with extra classes or another order are not matched.
        /// </summary>
        private const string WEB_HIDE_F10CONTROL = "var aEle=document.getElementsByTagName('*');var result=[];for(var i=0;i<aEle.length;i++){if(aEle[i].className==\"search fr\"){\u3000aEle[i].style=\"display:none;\"}}";
        private Border boder = new Border();
        /// <summary>
        /// Default base address; it is also the browser's first Url when the browser is created.
        /// </summary>
        private string url = "http://basic.f10-data.example/";
        public Security _security = Security.BadSecurity;
        public F10WebPage()
        {
            IsVisibleChanged += F10WebPage_IsVisibleChanged;
            Content = boder;
        }

        CefWinformBrowser _cefWinform;
        public string NavigateUrl
        {
            // Opens the given address directly; a browser created here is added to the border
            // with its load handler, as in SetCefWinformUrl.
            set
            {
                if (_cefWinform == null)
                {
                    _cefWinform = new CefWinformBrowser(DispatchType.CefExternal)
                    {
                        Background = Theme.Brushes[BrushKeys.Gray1],
                        Url = url
                    };
                    boder.Child = _cefWinform;
                    _cefWinform.webBrowser.FrameLoadEnd += WebBrowser_FrameLoadEnd;
                }
                _cefWinform.Url = value;
            }
        }

        public Security Security
        {
            get { return _security; }
            set
            {
                // Setting the same security again does not reload the page.
                if (_security == value)
                {
                    return;
                }
                _security = value;
                // While the control is hidden only the field changes; F10WebPage_IsVisibleChanged
                // loads the page once the control is shown.
                if (IsVisible)
                {
                    SetCefWinformUrl();
                }
            }
        }

        public WidgetGroup CastGroup { get; set; }

        /// <summary>
        /// Whether the page shows the AI F10 (the F10 setting "AI") instead of the normal one: the same address form
        /// under the AI F10's address (UrlType.AiF10). The chart group sets it before it shows or refreshes the page.
        /// </summary>
        public bool UseAiF10 { get; set; }

        /// <summary>Loads the page's address again, for the security and F10 kind set now.</summary>
        public void RefreshF10Url()
        {
            SetCefWinformUrl();
        }

        private void SetCefWinformUrl()
        {
            if (_cefWinform == null)
            {
                // Created lazily on first use. The FrameLoadEnd handler runs the JavaScript that
                // hides the page's search box.
                _cefWinform = new CefWinformBrowser(DispatchType.CefExternal)       
                {
                    Background = Theme.Brushes[BrushKeys.Gray1],
                    Url = url
                };
                boder.Child = _cefWinform;
                _cefWinform.webBrowser.FrameLoadEnd += WebBrowser_FrameLoadEnd;

            }
            // The browser is still created for a null or bad security, but its address is left
            // unchanged.
            if (Security.IsNullOrBad(_security))
            {
                return;
            }
            string baseUrl = UseAiF10 ? HttpManager.GetReplaceUrl(UrlType.AiF10) : url;
            var targeturl = Path.Combine(baseUrl, _security.Code.ToString());

            StringHelperClass.GetTypeStr(_security.Code.ToString());
            if (_security.Market.IsOneOfShanghaiShenzhenStockA() || _security.Market.IsOneofBonds()
                || _security.Market.IsOneOfStockB() || _security.Market.IsOneOf(Markets.UKQBYG) || _security.Market.IsOption())
            {
                if (Market.IsNullOrBad(_security.Market)) return;
                int old_id = _security.Market.ParentMarket.Info.OldID;
                targeturl = baseUrl + old_id.ToString() + "/" + _security.Code.ToString() + "/";
            }
            else if (_security.Market.IsHomeFutures())
            {
                // Home futures use the FutureIndex template, filled with the code and "white"
                // under ThemeLight or "grey" under any other theme.
                targeturl = string.Format(HttpManager.GetReplaceUrl(UrlType.FutureIndex), _security.Code, ResourcesManager.Current.ThemeName.Equals("ThemeLight") ? "white" : "grey");
            }
            else
            {
                //其他市场交易类型  HKTM   UKWP
                targeturl += "/";
            }
            _cefWinform.Url = targeturl;
        }

        private void F10WebPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the change to visible reloads; hiding the control leaves the page as it is.
            if ((bool)e.NewValue == true)
            {               
                SetCefWinformUrl();
            }
        }

        private void WebBrowser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            if (this._cefWinform == null)
                return;

            // The script runs in the main frame after any frame finishes loading, so it runs again
            // after every navigation; "about:blank" and 1 are the script URL and start line
            // reported to the engine.
            e.Browser.MainFrame.ExecuteJavaScriptAsync(WEB_HIDE_F10CONTROL, "about:blank", 1);
        }

        /// <summary>
        /// Reloading on a theme change lets the futures address pick up the new colour word.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            SetCefWinformUrl();
        }
    }

}
