/*
 * Hosts a CEF browser that shows a page chosen by security. The director sets the starting URL and
 * OnGetUrl. StartDataFeed subscribes to real-time data for a supported security. It rebuilds the
 * URL through OnGetUrl on the first start, or after ReceviceMessage has flagged a security change.
 * StopDataFeed drops the subscription.
 */
using System.Windows;
using Weldalio.Context;
using Weldalio.Plugin.Interface;
using Weldalio.Plugin.Settings;
using Weldalio.UI;
using Weldalio.Core.Common;
using Weldalio.UGC;
using Weldalio.UI.Controls;
using System.Windows.Controls;
using Weldalio.Widgets;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Weldalio.Plugins
{
    public class LgtWebMTPlugin<TOptions, TGeneralSettings, TSecureSettings> : MTPluginBase<TOptions, TGeneralSettings, TSecureSettings>
        where TOptions : PluginSettingsObject<TGeneralSettings, TSecureSettings>
        where TGeneralSettings : IPluginGroupSettings, new()
        where TSecureSettings : new()
    {
        public string Url { get; set; }
        protected WeldalioIconButton RefreshButton { get; set; }
        /// <summary>
        /// Set by ReceviceMessage and cleared once StartDataFeed has rebuilt the URL.
        /// </summary>
        public bool IsSecurityChanged;
        public delegate string GetUrlDelegate(Security security);
        /// <summary>
        /// Assigned by the director and maps a security to the page URL.
        /// </summary>
        public GetUrlDelegate OnGetUrl;
        /// <summary>
        /// Makes the first StartDataFeed build a URL even though the director's SetMainUrl has
        /// already made Url non-null.
        /// </summary>
        private bool _isUrlBuilt;
        protected readonly CefWinformBrowser _cefWinformBrowser = new();
        public override bool isLogicSealMember { get; set; } = true;

        /// <summary>
        /// Does not navigate; the first page load comes from the director's SetMainUrl.
        /// </summary>
        public LgtWebMTPlugin(PluginDirectorBase director) : base(director)
        {
            _cefWinformBrowser.ApplyMargin(margin: new Thickness(1, 1, 1, 0));
            MTPluginContent = _cefWinformBrowser;
            InitTitleLayout();
            EnableRefreshButton();

        }

        /// <summary>
        /// Same layout as the AIME panel: a hidden refresh button at the title bar's tail, shown by
        /// EnableRefreshButton.
        /// </summary>
        public void InitTitleLayout()
        {
            //添加自定义元素
            DockPanel dockPanel = new DockPanel();

            RefreshButton = new WeldalioIconButton();
            RefreshButton.Visibility = Visibility.Collapsed;
            RefreshButton.SetTooltipKey("Plugin.Web.Refresh");
            RefreshButton.SetResourceReference(Weldalio.UI.Attach.WeldalioIconElement.GeometryProperty, "DrawingGroup.Plugin.Refresh");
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
        /// Left empty, so the page is not reloaded when the theme changes.
        /// </summary>
        public override void HandleThemeColorChanged()
        {
        }

        public override void StartDataFeed()
        {
            var security = PluginSecurity;
            if (security is Security sec)
            {
                //订阅数据
                if (IsSupportFeedData(sec))
                {
                    _SubscribeRTKData(sec);
                }
            }
            // Reloads only after a security change or when no URL has been built yet, so a plain restart
            // of the feed keeps the page where it is.
            if (IsSecurityChanged|| Url == null || (!_isUrlBuilt && OnGetUrl != null))
            {
                // Uses PluginSecurity, not the security carried by the message that set the flag.
                Url = OnGetUrl(PluginSecurity);
                SetMainUrl(Url);
                IsSecurityChanged = false;
                _isUrlBuilt = true;
            }
        }

        public override void StopDataFeed()
        {
            // Skips the unsubscribe call when no subscription exists, such as after a stop with no
            // start before it.
            if (IfSubscribe())
            {
                _UnSubscribeRTKData();
            }
        }
        public override void CastMessage(PluginMessageArgs args)
        {
        }

        /// <summary>
        /// Only a message on a real channel with a Security payload sets the flag; the page itself
        /// changes on the next StartDataFeed.
        /// </summary>
        public override void ReceviceMessage(PluginMessageArgs args)
        {
            var channel = ChannelCenter.GetChannelById(args.Channel);
            if (channel.Id != ChannelIDs.None)
            {
                if (args.Message.Payload is Security message)
                {
                    IsSecurityChanged = true;
                }
            }
        }

        public override void MarketChanged(string market)
        {
        }
    }
}
