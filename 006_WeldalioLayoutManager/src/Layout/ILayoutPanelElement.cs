namespace Weldalio.LayoutManager.Layout
{
    /// <summary>
    /// What a panel or a pane group holds: a panel, a pane group or a pane.
    /// </summary>
    public interface ILayoutPanelElement : ILayoutElement
    {
    }
}
