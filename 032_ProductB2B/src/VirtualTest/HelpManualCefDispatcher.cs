/*
 * Browser dispatcher registered under the name "VirtualTestHelpManual". It works synchronously,
 * gives a skin label for the current theme, and tells the page to reapply its theme when the host
 * theme changes.
 */
using CefSharp;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI;
using MessageBox = System.Windows.MessageBox;

namespace Product.B2B.VirtualTest
{
    public class HelpManualCefDispatcher:base_cef_dispatch, INewThemeColorChangedInterface
    {
        #region Constructor
        public HelpManualCefDispatcher(CefWinformBrowser webbrowser) : base(webbrowser)
        {
        }
        #endregion

        #region Properties
        public override bool isAsync => false;
        public override string name { get => "VirtualTestHelpManual"; }
        #endregion

        #region Public Methods

        public string getSkinName()
        {
            string skin = Theme.LastThemeName;
            // ThemeDark or an empty theme name gives the dark label, and ThemeClassic gives the
            // classic label. Any other name falls through to the default label.
            if (skin.Equals("ThemeDark") || (Theme.LastThemeName.Length == 0))
            {
                return "远航深灰";
            }
            else if (skin.Equals("ThemeClassic"))
            {
                return "怀旧经典";
            }
            return "远航淡雅";
        }

        public void HandleThemeColorChanged()
        {
            // ExecuteScriptAsync does not wait for the script, so this returns before the page has
            // switched its theme.
            m_CefWinformBrowser.webBrowser.ExecuteScriptAsync("vm.setTheme();");
        }
        #endregion
    }
}
