using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// The futures page's view, which its code-behind's handlers name: the page is
    /// the claw-entry tab strip of its page name, whose tabs make their content when first chosen.
    /// </summary>
    public partial class FuturesPage
    {
        public FuturesPage()
        {
            ClawPageName = PageNames.FuturesPage;
            MainTab = new SetableDragControl(ClawPageName);
            MainTab.SelectionChanged += Main_tab_SelectionChanged;
            IsVisibleChanged += FuturesPage_IsVisibleChanged;
            Content = MainTab;
            InitLayout();
        }
    }
}
