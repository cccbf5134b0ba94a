using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// The Shanghai gold page's view, which its constructor's InitializeComponent builds and no file
    /// held: the page is the claw-entry tab strip of its page name, whose tabs make their content when
    /// first chosen.
    /// </summary>
    public partial class ShangHaiGoldPage
    {
        private void InitializeComponent()
        {
            ClawPageName = PageNames.ShangHaiGoldPage;
            MainTab = new SetableDragControl(ClawPageName);
            MainTab.SelectionChanged += Main_tab_SelectionChanged;
            Content = MainTab;
            InitLayout();
        }
    }
}
