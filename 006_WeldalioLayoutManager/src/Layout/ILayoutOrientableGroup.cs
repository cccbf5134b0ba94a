namespace Weldalio.LayoutManager.Layout
{
    /// <summary>
    /// A group that sets its children side by side along its orientation (LayoutPanel,
    /// LayoutAnchorablePaneGroup), so that a pane in it can be split in place.
    /// </summary>
    public interface ILayoutOrientableGroup : ILayoutGroup
    {
    }
}
