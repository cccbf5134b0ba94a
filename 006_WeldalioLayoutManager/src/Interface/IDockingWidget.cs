namespace Weldalio.LayoutManager.Interface
{
    /// <summary>
    /// A widget that knows the docking layout item holding it.
    /// </summary>
    public interface IDockingWidget
    {
        ILayoutContent DockingLayout { get; set; }
    }
}
