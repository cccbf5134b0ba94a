namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// The custom page's view, which the main widget's <c>new CustomPage(name)</c> names: the page is
    /// the claw-entry tab strip of its own page name (the claw entry's name), whose tabs make their content when first
    /// chosen.
    /// </summary>
    public partial class CustomPage
    {
        public CustomPage(string name)
        {
            ClawPageName = name;
            MainTab = new SetableDragControl(ClawPageName);
            MainTab.SelectionChanged += OnSelectionChanged;
            InitLayout();
            Child = MainTab;
        }
    }
}
