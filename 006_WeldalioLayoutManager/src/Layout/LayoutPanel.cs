namespace Weldalio.LayoutManager.Layout
{
    /// <summary>
    /// A panel of a layout: the root panel of a page, or a panel nested in another.
    /// </summary>
    public class LayoutPanel : LayoutOrientableGroup
    {
    }
}
