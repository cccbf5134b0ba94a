/*
 * Connects the embedded Chromium help manual to the host under a fixed, synchronous dispatcher
 * name. It reports the current theme as a skin label and asks the page script to reapply its theme
 * when the theme changes.
 */
using CefSharp;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI;
using System;

namespace Product.B2B.TorbeVel
{
    public class HelpManualCefDispatcher : base_cef_dispatch, INewThemeColorChangedInterface
    {
        public override bool isAsync => false;

        public override string name { get { return "TorbeVelHelpManual"; } }

        public HelpManualCefDispatcher(CefWinformBrowser webbrowser):base(webbrowser)
        {
            
        }

        public string getSkinName()
        {
            string theme = Theme.LastThemeName;
            // An empty theme name is treated like ThemeDark. ThemeClassic gets its own label, and
            // any other name falls through to the last label.
            if (theme.Equals("ThemeDark") || Theme.LastThemeName.Length==0)
            {
                return "远航深灰";
            }
            else if (theme.Equals("ThemeClassic"))
            {
                return "怀旧经典";
            }
            return "远航淡雅";
        }

        public void HandleThemeColorChanged()
        {
            // ExecuteScriptAsync queues the script and returns at once, without waiting for the
            // page to run it.
            this.m_CefWinformBrowser.webBrowser.ExecuteScriptAsync("vm.setTheme();");
        }
    }
}
