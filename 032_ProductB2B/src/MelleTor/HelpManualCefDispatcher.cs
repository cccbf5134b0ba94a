/*
 * Serves the help-manual page under the dispatcher name MelleTorHelpManual. It tells the page the
 * skin name and asks it to restyle when the client theme changes.
 */
using CefSharp;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI;
using System;
using System.Web;
using Newtonsoft.Json;

namespace Product.B2B.MelleTor
{
    public class HelpManualCefDispatcher : base_cef_dispatch, INewThemeColorChangedInterface
    {
        public override bool isAsync => false;
        public override string name
        {
            get { return "MelleTorHelpManual"; }
        }
        public HelpManualCefDispatcher(CefWinformBrowser webbrowser) : base(webbrowser) { }

        /// <summary>
        /// Maps the last theme name to a skin name: ThemeDark or an empty name gives 远航深灰,
        /// ThemeClassic gives 怀旧经典, and any other name gives 远航淡雅.
        /// </summary>
        public string getSkinName()
        {
            var skin = Theme.LastThemeName;
            if (skin.Equals("ThemeDark") || Theme.LastThemeName.Length == 0)
            {
                return "远航深灰";
            }
            else if (skin.Equals("ThemeClassic"))
            {
                return "怀旧经典";
            }
            else
            {
                return "远航淡雅";
            }
        }


        /// <summary>
        /// Fire-and-forget call into the page's vm.setTheme().
        /// </summary>
        public void HandleThemeColorChanged()
        {
            CefSharp.WebBrowserExtensions.ExecuteScriptAsync((m_CefWinformBrowser.webBrowser as IWebBrowser), "vm.setTheme();");
        }
    }
}
