namespace Weldalio.LayoutManager.Layout
{
    /// <summary>
    /// An element of a docking layout tree: it knows the container that holds it and the root of
    /// its tree (null while it is in no tree, e.g. a floating content).
    /// </summary>
    public interface ILayoutElement
    {
        ILayoutContainer Parent { get; }

        LayoutRoot Root { get; }
    }
}
