namespace Weldalio.LayoutManager
{
    /// <summary>
    /// How panes and their tab headers are drawn: which of their corners are rounded.
    /// </summary>
    public class DockingDisplayMap
    {
        public DockingCornerType AnchorablePanelCorner { get; set; }

        public DockingCornerType AnchorableTabItemCorner { get; set; }
    }
}
