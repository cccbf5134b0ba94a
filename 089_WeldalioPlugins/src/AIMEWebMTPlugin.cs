/*
 * Hosts a CEF browser in a plugin panel and drives the AIME page through it. The constructor adds
 * a refresh button and loads the themed main URL. It also subscribes to a shared
 * web-browser-change command, whose text questions become new navigations and whose images go to
 * the page's analysis dispatchers. Every navigation passes through SetMainUrl, which keeps Url
 * matched to the page. Closed removes the command subscription.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Input;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.LayoutManager.Model;
using Weldalio.Plugin.Interface;
using Weldalio.Plugin.Settings;
using Weldalio.Sdk;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using System.Windows.Controls;

namespace Weldalio.Plugins
{
    public class AIMEWebMTPlugin<TOptions, TGeneralSettings, TSecureSettings> : MTPluginBase<TOptions, TGeneralSettings, TSecureSettings>
        where TOptions : PluginSettingsObject<TGeneralSettings, TSecureSettings>
        where TGeneralSettings : IPluginGroupSettings, new()
        where TSecureSettings : new()
    {
        public string Url { get; set; }
        protected WeldalioIconButton RefreshButton { get; set; }
        //主链接
        public readonly string MainBaseUrl = "https://assistant.example/ai/webapp/?source=pc_client&llm=1&showImageCircleDraw=1&themeColour={0}";
        //aime分析来的链接
        public readonly string AimeAnalysisUrl = "https://assistant.example/ai/webapp/?source=pc_client&llm=1&showImageCircleDraw=1&active=0&guide=0&welcome=0&themeColour={0}";
        /// <summary>
        /// Set as the panel content; every navigation and reload goes through this one instance.
        /// </summary>
        protected readonly CefWinformBrowser _cefWinformBrowser = new();
        /// <summary>
        /// Records the theme the current URL was built for, so HandleThemeColorChanged can tell
        /// whether the host theme has changed.
        /// </summary>
        public string CurrentThemeName = Theme.LastThemeName;

        public override bool isLogicSealMember { get; set; } = true;

        public AIMEWebMTPlugin(PluginDirectorBase director) : base(director)
        {
            _cefWinformBrowser.Margin = new Thickness(1, 0, 1, 0);
            MTPluginContent = _cefWinformBrowser;
            // Must run before EnableRefreshButton, which sets the visibility of the button that
            // InitTitleLayout creates.
            InitTitleLayout();
            EnableRefreshButton();

            // The command binding is shared and outlives this panel, so Closed removes the handler
            // again; otherwise the binding would keep the plugin reachable after it closes.
            var url = Weldalio.Sdk.ConsoleCommands.WebBrowserChangeCommand.command_binding;
            url.Executed += OnLoadAimiQuestion;

            Url = string.Format(MainBaseUrl, GetTheme(Theme.LastThemeName));
            SetMainUrl(Url);
        }
        /// <summary>
        /// Acts only while the panel is docked. A text question is escaped and appended to the
        /// themed main URL, so the question "a b" becomes query=a%20b. An image goes to each
        /// dispatcher that implements the analysis interface, after the main URL is reloaded with
        /// active, guide and welcome off if that dispatcher has no event registered.
        /// </summary>
        private void OnLoadAimiQuestion(object sender, ExecutedRoutedEventArgs e)
        {
            if (DockingLayout?.DisplayModel == DisplayModel.Docking)
            {
                if (e.Parameter is WebBrowserChangeEventArgs eventArgs)
                {
                    switch (eventArgs.ArgsType)
                    {
                        case WebBrowserChangeEventArgs.EventArgsType.Text:
                            if (string.IsNullOrEmpty(eventArgs.AimeQuestion))
                                return;
                            var url = string.Format(MainBaseUrl, GetTheme(Theme.LastThemeName)) + "&channel=pcxiaochuang&query=" + Uri.EscapeDataString(eventArgs.AimeQuestion);
                            SetMainUrl(url);
                            break;
                        case WebBrowserChangeEventArgs.EventArgsType.Image:
                            if (string.IsNullOrEmpty(eventArgs.ImageUrl))
                                return;
                            foreach (var dispatch in _cefWinformBrowser.CefDispatchList)
                            {
                                if (dispatch is IAimeAnalysisInterface aimAnalysis)
                                {
                                    if (!aimAnalysis.IsAimeEventRegistered())
                                    {
                                        var baseUrl = string.Format(MainBaseUrl, GetTheme(Theme.LastThemeName));
                                        baseUrl += "&active=0&guide=0&welcome=0";
                                        // This navigation sits inside the loop, so it can happen
                                        // once for each unregistered dispatcher.
                                        SetMainUrl(baseUrl);
                                    }
                                    aimAnalysis.AimeAnalysisCallback(eventArgs.ImageUrl, eventArgs.AimeQuestion, eventArgs.IsCircled);
                                }
                            }
                            break;
                        default: break;
                    }
                }
            }
        }
        /// <summary>
        /// Puts a refresh button in its own dock panel at the tail of the title bar; the button
        /// stays hidden until EnableRefreshButton runs.
        /// </summary>
        public void InitTitleLayout()
        {
            //添加自定义元素
            DockPanel dockPanel = new DockPanel();

            RefreshButton = new WeldalioIconButton();
            RefreshButton.Visibility = Visibility.Collapsed;
            RefreshButton.set_text_tooltip("Plugin.Web.Refresh");
            RefreshButton.SetResourceReference(WeldalioIconElement.GeometryProperty, "DrawingGroup.Plugin.Refresh");
            RefreshButton.Click += RefreshButton_Click;
            RefreshButton.Width = 24;
            RefreshButton.Height = 24;
            dockPanel.Children.Add(RefreshButton);

            MTPluginTitleBar.AddTailElements(dockPanel);
        }

        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            _cefWinformBrowser.Reload();
        }
        public void EnableRefreshButton()
        {
            RefreshButton.Visibility = Visibility.Visible;
        }
        public void SetMainUrl(string url)
        {
            Url = url;
            _cefWinformBrowser.Navigate(url);
        }
        public void SetTitleKey(string titleKey)
        {
            MTPluginTitleBar.TitleLabel.SetContentKey(titleKey);
        }
        /// <summary>
        /// Navigates whether or not the theme changed, so an unchanged theme reloads the same URL.
        /// CurrentThemeName is updated afterwards, so the next call compares against the new theme.
        /// </summary>
        public override void HandleThemeColorChanged()
        {
            var url = Url;
            url = UpdateUrlOnThemeChanged(CurrentThemeName, Theme.LastThemeName, url);
            SetMainUrl(url);
            CurrentThemeName = Theme.LastThemeName;
        }

        /// <summary>
        /// On a theme change the result is the bare themed main URL, so any channel or query added
        /// by a text question is dropped.
        /// </summary>
        private string UpdateUrlOnThemeChanged(string curTheme, string newTheme, string url)
        {
            if (curTheme != newTheme)
            {
                url = string.Format(MainBaseUrl, GetTheme(Theme.LastThemeName));
            }

            return url;
        }

        /// <summary>
        /// Maps the host theme name to the page's themeColour value: "ThemeLight" gives "white",
        /// and any other name, null included, gives "dark".
        /// </summary>
        private static string GetTheme(string themeName)
        {
            string theme;
            if (themeName == "ThemeLight")
            {
                theme = "white";
            }
            else
            {
                theme = "dark";
            }

            return theme;
        }

        /// <summary>
        /// The message, market and feed hooks do nothing here. The page changes only through the
        /// command handler, the refresh button and theme changes.
        /// </summary>
        public override void CastMessage(PluginMessageArgs args)
        {
        }

        public override void ReceviceMessage(PluginMessageArgs args)
        {
        }

        public override void MarketChanged(string market)
        {
        }

        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }

        /// <summary>
        /// Runs the base cleanup, then detaches from the shared command binding that the
        /// constructor subscribed to.
        /// </summary>
        public override void Closed()
        {
            base.Closed();
            Weldalio.Sdk.ConsoleCommands.WebBrowserChangeCommand.command_binding.Executed -= OnLoadAimiQuestion;
        }
    }
}
