/*
 * Shows a diagnosis web page for one security in an embedded browser. The URL is built from the
 * security's code, its market, its quoted name and the current theme. A new security comes from a
 * PluginSecurityArgs message through the Security setter. The setter keeps only valid, changed
 * values, and when visible it refreshes the title and navigates. StartDataFeed navigates too.
 * Navigation is skipped while hidden or when the URL is the same. Closed disposes the browser
 * after the base cleanup.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI.Controls;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Plugins
{
    /// <summary>
    /// Business logic for a plugin.
    /// </summary>
    public class IntelligentDiagnosisMTPlugin : MTPluginBase<IntelligentDiagnosisMTOptions, IntelligentDiagnosisMTGeneralSettings, IntelligentDiagnosisMTSecureSettings>, ISecuritySettable
    {
        #region ISecuritySettable
        public Security Security
        {
            get => _security;
            set
            {
                // Null or bad values and values equal to the current one return here, so an
                // unchanged security causes no title update and no new data request.
                if (Security.IsNullOrBad(value) || value.Equals(_security)) return;
                _security = value;
                //标题
                if (this.IsVisible)
                {
                    //更新标题
                    IDockingWidgetExtension.DefaultGetNameAsync(this);
                    //更新界面
                    NagigateAsync();
                }
            }
        }
        #endregion

        /// <summary>
        /// This plugin starts with isLogicSealMember set to true.
        /// </summary>
        public override bool isLogicSealMember { get; set; } = true;

        /// <summary>
        /// Base address; code, market, name and theme are added as extra query parameters.
        /// </summary>
        private readonly string _baseUrl = "https://diagnosis.example/platform/stockdiagnosefront/html/index2.html#/?platform=yhb&pos=diagnose&iswin=1";

        private readonly CefWinformBrowser _cefWinformBrowser = new CefWinformBrowser();

        /// <summary>
        /// The security used until a message or setter call gives another.
        /// </summary>
        private Security _security = new Security("USHI", "1A0001");
        /// <summary>
        /// Initializes a new instance of the IntelligentDiagnosisMTPlugin class.
        /// </summary>
        public IntelligentDiagnosisMTPlugin (Weldalio.Plugin.Interface.PluginDirectorBase director) : base(director)
        {
            this.Director = director;
            // The title text is set by resource key, not by a literal string.
            MTPluginTitleBar.TitleLabel.SetContentKey("NewDiagnosis.Title");

            #region UI
            // Leaves one unit on the left and right around the browser.
            _cefWinformBrowser.Margin = new Thickness(1, 0, 1, 0);
            MTPluginContent = _cefWinformBrowser;
            #endregion

            // The menu check waits for Loaded because it reads DockingLayout.
            Loaded += IntelligentDiagnosisMTPlugin_Loaded;
        }

        /// <inheritdoc/>
        public override void MarketChanged(string market)
        {
        }

        /// <inheritdoc/>
        public override void StartDataFeed()
        {
            // Navigates for the current security; NagigateAsync returns at once while the plugin
            // is hidden.
            NagigateAsync();
        }

        /// <inheritdoc/>
        public override void StopDataFeed()
        {
        }

        /// <inheritdoc/>
        public override bool LanguageChangedEvent(Type managerType, object sender, EventArgs e)
        {
            // Always returns true and does no other work.
            return true;
        }

        public override void CastMessage(PluginMessageArgs args)
        {
        }

        public override void ReceviceMessage(PluginMessageArgs args)
        {
            // Only security messages are handled, and the value goes through the setter so its
            // checks apply.
            if (args is PluginSecurityArgs a)
            {
                Security = a.CastSecurity;
            }
        }
        private static string GetTheme()
        {
            string theme = "";
            // ThemeLight gives "yhbwhite", ThemeClassic gives "yhbblack", and any other theme
            // name, including null, gives "yhbgray".
            if (UI.Theme.LastThemeName == "ThemeLight")
            {
                theme = "yhbwhite";
            }
            else if (UI.Theme.LastThemeName == "ThemeClassic")
            {
                theme = "yhbblack";
            }
            else
            {
                theme = "yhbgray";
            }
            return theme;
        }
        private async Task NagigateAsync()
        {
            // While hidden, no quote request is made and the browser keeps its page.
            if (!IsVisible) return;
            // Asks only for the security_name field.
            var result = await Sdk.NewProtocol.DataCenter.RequestRealtimeV2(_security, new System.Collections.Generic.List<QuoteField> { QuoteFields.security_name });
            var realTimeData = new Core.RealtimeReplyData(result, new System.Collections.Generic.List<QuoteField> { QuoteFields.security_name });
            var name = string.Empty;
            // The name stays empty when the reply has no data; otherwise the first entry's name is
            // used.
            if (realTimeData.data != null && realTimeData.data.Any())
            {
                // The as cast gives null when the value is not a string; the ?? below turns that
                // into an empty string.
                name = realTimeData.data.FirstOrDefault().Value[QuoteFields.security_name] as string; 
            }
            // The name is escaped before it is placed into the URL.
            var url = $"{_baseUrl}&code={_security.Code}&market={_security.Market.OldIdOrNewMarket}&name={Uri.EscapeDataString(name ?? string.Empty)}&theme={GetTheme()}";
            // The same security and theme give the same URL, so the page is not reloaded.
            if (_cefWinformBrowser.Url == url) return;
            _cefWinformBrowser.Navigate(url);
        }

        private void IntelligentDiagnosisMTPlugin_Loaded(object sender, RoutedEventArgs e)
        {
            //不是插件,不要菜单
            if (null == DockingLayout)
            {
                // With no DockingLayout, the title bar's menu is removed.
                MTPluginTitleBar.PluginMenu = null;
            }
        }

        public override void Closed()
        {
            // Base cleanup runs first, then the browser is disposed.
            base.Closed();
            _cefWinformBrowser.CefDisposed();
        }
    }
}
