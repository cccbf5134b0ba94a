namespace Weldalio.Widgets
{
    /// <summary>
    /// A grid that GridFactory builds from a row type's attributes (GridModel of that type); its
    /// users cast it back to the GridModel they asked for.
    /// </summary>
    public interface IGridModel
    {
    }
}
