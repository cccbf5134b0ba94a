using Weldalio.Sdk;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// The information page's view, which its code-behind's handlers name: the page
    /// is the claw-entry tab strip of its page name; a request to show one of its tabs
    /// (<see cref="ConsoleCommands.active_sub_page_tabitem"/>) selects it.
    /// </summary>
    public partial class InformationPage
    {
        public InformationPage()
        {
            ClawPageName = PageNames.InfoPage;
            MainTab = new SetableDragControl(ClawPageName);
            MainTab.SelectionChanged += Main_tab_SelectionChanged;
            Loaded += HandleLoadedEvent;
            IsVisibleChanged += OnIsVisibleChanged;
            ConsoleCommands.active_sub_page_tabitem.command_binding.Executed += OnSubPagePathExecuted;
            Child = MainTab;
            InitLayout();
        }
    }
}
