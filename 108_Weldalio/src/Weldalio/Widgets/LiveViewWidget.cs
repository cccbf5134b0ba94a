/*
 * Hosts a Chromium-based WPF browser as the widget's only child and loads the live-view web page
 * into it. The page URL carries a theme name mapped from the application's current theme. The page
 * loads once at construction and reloads each time the theme-change callback runs. The browser is
 * released after the base widget is disposed.
 */
using CefSharp;
using Weldalio.CompositeControl.WebIntegration;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Weldalio.Widgets
{
    partial class LiveViewWidget : Widget, INewThemeColorChangedInterface
    {
        private CefWPFBrowser _liveViewWebBrowser;
        /// <summary>
        /// Maps application theme names to the theme value the web page takes. An application theme
        /// not listed here falls back to the dark value.
        /// </summary>
        private readonly Dictionary<string, string> _themeDic = new Dictionary<string, string>
        {
            { "ThemeClassic", "classical" },
            { "ThemeLight", "white" },
            { "ThemeDark", "grey" },
        };
        public LiveViewWidget()
        {
            _liveViewWebBrowser = GetWinformBrowser();
            this.Child = _liveViewWebBrowser;
            NavigateToWeb();
        }

        private void NavigateToWeb()
        {
            // The dark value is the default, so a failed or unmapped theme lookup still produces a
            // usable URL.
            string theme = _themeDic["ThemeDark"];
            try
            {
               string curTheme = Weldalio.UI.ResourcesManager.Current.ThemeName;
                if (_themeDic.ContainsKey(curTheme))
                {
                    theme = _themeDic[curTheme];
                }
            }
            catch (Exception ex)
            {

                LogHelper.Quote.LogError(ex.ToString());
            }
            // The mapped theme string is the single format argument to the live-view URL template.
            string url = string.Format(HttpManager.GetReplaceUrl(UrlType.LiveView), theme);
            _liveViewWebBrowser.nagevite(url);

        }

        public override void MarketChanged(string market)
        {
        }

        public override bool isLogicSealMember { get; set; }

        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }

        public void HandleThemeColorChanged()
        {
            NavigateToWeb();
        }

        public override void Dispose()
        {
            base.Dispose();
            _liveViewWebBrowser?.CefDisposed();
        }
    }
}
