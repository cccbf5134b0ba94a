namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// The foreign exchange page's view, which its code-behind's handlers name: the
    /// page is the claw-entry tab strip of its page name, whose tabs make their content when first
    /// chosen.
    /// </summary>
    public partial class ForeignExchangePage
    {
        public ForeignExchangePage()
        {
            MainTab = new SetableDragControl(ClawPageName);
            MainTab.SelectionChanged += Main_tab_SelectionChanged;
            IsVisibleChanged += ForeignExchangePage_IsVisibleChanged;
            Content = MainTab;
            InitLayout();
        }
    }
}
