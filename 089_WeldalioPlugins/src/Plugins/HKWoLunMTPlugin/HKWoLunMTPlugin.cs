/*
 * Shows a web page inside the plugin frame. The constructor builds a dock panel with a header
 * label that has no content, above a scroll viewer that hosts a Cef browser pointed at a fixed
 * URL. InitTitleBar gives the title bar a context menu and a localized title. The message, market
 * and data-feed hooks are empty, so apart from the page itself, the only runtime behaviour is
 * recoloring it when the theme changes.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using PrefabComponent.Base;
using PrefabComponent.UI;
using Weldalio.Core.Protocols;

namespace Weldalio.Plugins.Plugins.HKWoLunMTPlugin
{
    public class HKWoLunMTPlugin : MTPluginBase<HKWoLunMTOptions,
    HKWoLunMTGeneralSettings,
    HKWoLunMTSecureSettings>
    {
        public BaseViewModel ViewModel => DataContext as BaseViewModel;

        public override bool isLogicSealMember { get; set; }

        /// <summary>
        /// Builds the title bar and hooks the inherited MTPluginContextMenu_Opened handler before
        /// the menu is attached to the bar.
        /// </summary>
        protected override void InitTitleBar()
        {
            MTPluginTitleBar = new PrefabComponent.UI.PluginTitleCommonBar();
            MTPluginContextMenu = new System.Windows.Controls.ContextMenu();
            MTPluginContextMenu.Opened += MTPluginContextMenu_Opened;
            MTPluginTitleBar.PluginMenu = MTPluginContextMenu;
            LabelExtension.SetText(
                    MTPluginTitleBar.TitleLabel, Languages.GetCurrentLanguageText("窝轮牛熊成交分布"));
        }


        public HKWoLunMTPlugin(IPluginDirectorCommon pluginDirector, string pluginGuid = "") :
            base(pluginDirector, pluginGuid)
        {
            FrameworkElement CreateWebChart()
            {
                // Header strip that has brush keys but no content; it sits above the page.
                var col0 = new Label()
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    Margin = new Thickness(1, 0, 0, 0),
                    Padding = new Thickness(0, 1, 0, 1)
                };
                col0.SetBackgroundKey(BrushKeys.F3);
                col0.SetForegroundKey(BrushKeys.C2);


                // Scroll bars are disabled, so the browser is sized to the viewer instead of
                // scrolling inside it.
                var col1 = new ScrollViewer()
                {
                    VerticalScrollBarVisibility = ScrollBarVisibility.Disabled,
                    HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                    Margin = new Thickness(1, 0, 0, 1)
                };
                var browser = new CefWinformBrowser(DispatchType.Quote)
                {
                    Url = "http://client.quotes.example/html/hkus-homepage/html/index.html#/ganggu"
                };
                browser.SetBackgroundKey(BrushKeys.F1);
                col1.Content = browser;

                var dockpanel = new DockPanel();
                // Both children dock to the top. Because DockPanel fills its last child by
                // default, the scroll viewer takes the remaining height.
                dockpanel.AddChild(col0, Dock.Top);
                dockpanel.AddChild(col1, Dock.Top);

                return dockpanel;
            }

            MTPluginContent = CreateWebChart();
        }

        /// <summary>
        /// This plugin handles no messages and no market changes.
        /// </summary>
        public override void CastMessage(PluginMessageArgs args)
        {
        }

        public override void MarketChanged(string market)
        {
        }

        public override void ReceviceMessage(PluginMessageArgs args)
        {
        }
        /// <summary>
        /// Both feed hooks are empty, so start and stop calls from the host do not touch the
        /// embedded page.
        /// </summary>
        public override async void StartDataFeed()
        {

        }

        public override async void StopDataFeed()
        {

        }
        public override void HandleThemeColorChanged()
        {
            // The web pages are recolored first. A failure is logged with its message only and
            // does not stop the base handler below from running.
            try
            {
                Weldalio.Sdk.WebIntegration.cefWebCenter.instance.ChangedColor();
            }
            catch (System.Exception ex)
            {
                Logger.Error("调用网页修改皮肤接口失败" + ex.Message);
            }
            base.HandleThemeColorChanged();
        }
    }
}
