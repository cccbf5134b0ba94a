using System.Collections.Generic;
using System.Windows;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// The global market page's view, which its code-behind's handlers and its cache of made grids name:
    /// the page is the claw-entry tab strip of its page name, whose tabs make their content when first chosen.
    /// </summary>
    public partial class GlobalMarketPage
    {
        public GlobalMarketPage()
        {
            _moduleGroupsManager = new List<FrameworkElement>();
            ClawPageName = PageNames.GlobalMarketPage;
            MainTab = new SetableDragControl(ClawPageName);
            MainTab.SelectionChanged += Main_tab_SelectionChanged;
            IsVisibleChanged += GlobalMarketPage_IsVisibleChanged;
            CreateGrids();
            Child = MainTab;
        }
    }
}
