namespace Weldalio.LayoutManager.Layout
{
    /// <summary>
    /// Panes (or further groups) set side by side inside a panel.
    /// </summary>
    public class LayoutAnchorablePaneGroup : LayoutOrientableGroup
    {
    }
}
