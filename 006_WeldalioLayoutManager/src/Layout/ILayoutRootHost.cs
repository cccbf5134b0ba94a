namespace Weldalio.LayoutManager.Layout
{
    /// <summary>
    /// What shows a layout tree (the DockingManager): the serializer reads and replaces its layout
    /// through this.
    /// </summary>
    public interface ILayoutRootHost
    {
        LayoutRoot Layout { get; set; }
    }
}
