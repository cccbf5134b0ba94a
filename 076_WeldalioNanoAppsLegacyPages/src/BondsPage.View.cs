using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.NanoApps.LegacyPages;

/// <summary>
/// The bonds page's view, which its code-behind's handlers name: the page is the
/// claw-entry tab strip of its page name, whose tabs make their content when first chosen.
/// </summary>
public partial class BondsPage
{
    public BondsPage()
    {
        ClawPageName = PageNames.BondsPage;
        MainTab = new SetableDragControl(ClawPageName);
        MainTab.SelectionChanged += Main_tab_SelectionChanged;
        IsVisibleChanged += BondsPage_IsVisibleChanged;
        Content = MainTab;
        InitLayout();
    }
}
