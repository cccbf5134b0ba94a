using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.NanoApps.LegacyPages;

/// <summary>
/// The Hong Kong page's view, which its code-behind's handlers name: the page is the
/// claw-entry tab strip of its page name, whose tabs make their content when first chosen.
/// </summary>
public partial class HkPage
{
    public HkPage()
    {
        ClawPageName = PageNames.HkPage;
        MainTab = new SetableDragControl(ClawPageName);
        MainTab.SelectionChanged += Main_tab_SelectionChanged;
        MainTab.SaveSettingHandle += OnSaveSettingHandle;
        IsVisibleChanged += HkPage_IsVisibleChanged;
        Content = MainTab;
        InitSubPageKeyConfig();
        InitPageConfigAndLayout();
        if (!string.IsNullOrEmpty(MainTabTargetTab))
        {
            MainTab.SelectNavigationKey(MainTabTargetTab);
        }
    }
}
