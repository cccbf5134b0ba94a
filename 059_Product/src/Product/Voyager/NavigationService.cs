using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Newtonsoft.Json.Linq;

namespace Product.Voyager
{
    /// <summary>
    /// The MCP tools' navigation on the main window: pages open through the main widget's
    /// <c>GotoPage</c>, a security is cast to the page as the quote bars cast it, second-level
    /// tabs, period tags and indicator buttons are clicked where the page shows them.
    /// </summary>
    public static class NavigationService
    {
        private const string CHART_TYPE_MAIN = "main";

        /// <summary>
        /// Opens the first-level page named by its page name, title tag or tab text, then the
        /// second-level tab, the security and the period when given; false as soon as one of
        /// them is not found.
        /// </summary>
        public static async Task<bool> OpenPageAsync(string primaryNavName, string secondaryNavName,
            string securityString, string periodString, JObject extraParams)
        {
            var pageName = ResolvePageName(primaryNavName);
            var mainWidget = ModuleHost.Product?.MainWidget;
            if (pageName == null || mainWidget == null)
            {
                LoggerAi.Error($"OpenPageAsync 未找到页面: {primaryNavName}");
                return false;
            }

            Security security = null;
            if (!string.IsNullOrEmpty(securityString))
            {
                security = new Security(securityString);
                if (Security.IsNullOrBad(security))
                {
                    LoggerAi.Error($"OpenPageAsync 无效的股票代码: {securityString}");
                    return false;
                }
            }

            if (mainWidget.GotoPage(pageName) == null)
            {
                return false;
            }
            if (security != null)
            {
                var args = new KeyboardElfResultCastArgs { new_security = security };
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
            }

            // The page's own tabs and tags are laid out once the dispatcher has shown it.
            await Dispatcher.Yield(DispatcherPriority.Loaded);
            if (!string.IsNullOrEmpty(secondaryNavName))
            {
                var tab = FindUiHelper.FindSecondPageTag(secondaryNavName);
                if (tab == null)
                {
                    LoggerAi.Error($"OpenPageAsync 未找到二级页面: {secondaryNavName}");
                    return false;
                }
                if (!tab.IsChecked)
                {
                    ButtonClickService.ClickButton(new Point(tab.X, tab.Y), false);
                }
            }
            return string.IsNullOrEmpty(periodString) || SwitchPeriod(periodString);
        }

        /// <summary>
        /// The page name for a page name, a title tag ("TitleTag.HKStock") or the text of a
        /// first-level tab shown on the main window; null for none.
        /// </summary>
        private static string ResolvePageName(string primaryNavName)
        {
            if (string.IsNullOrEmpty(primaryNavName))
            {
                return null;
            }
            var map = LayoutAnalyzer.PageNameToTitleTag;
            if (map.ContainsKey(primaryNavName))
            {
                return primaryNavName;
            }
            var tag = map.ContainsValue(primaryNavName) ? primaryNavName : FindUiHelper.FindPageTag(primaryNavName)?.Tag;
            return map.FirstOrDefault(pair => pair.Value == tag).Key;
        }

        /// <summary>
        /// Opens the indicator on the main ("main") or sub chart: its toggle button, else its menu entry.
        /// </summary>
        public static bool OpenQuoteIndex(string indexName, string chartType)
        {
            bool isMain = string.Equals(chartType, CHART_TYPE_MAIN, StringComparison.OrdinalIgnoreCase);
            return FindUiHelper.ClickIndexToggleButton(indexName, isMain)
                || FindUiHelper.ToggleIndexFromMenu(indexName, isMain);
        }

        /// <summary>
        /// Closes the indicator on the main ("main") or sub chart: its toggle button, else its menu entry.
        /// </summary>
        public static bool CloseQuoteIndex(string indexName, string chartType)
        {
            bool isMain = string.Equals(chartType, CHART_TYPE_MAIN, StringComparison.OrdinalIgnoreCase);
            return FindUiHelper.ClickIndexToggleButton(indexName, isMain, true)
                || FindUiHelper.ToggleIndexFromMenu(indexName, isMain, true);
        }

        /// <summary>
        /// Switches the chart to the period whose tag shows that name ("日线", "15分").
        /// </summary>
        public static bool SwitchPeriod(string periodName)
        {
            return FindUiHelper.ClickPeriodTag(periodName);
        }
    }
}
