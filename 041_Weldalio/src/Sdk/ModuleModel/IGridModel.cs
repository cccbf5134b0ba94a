namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A grid built by GridFactory.GridForEx from a row type's attributes; callers cast it back to
    /// the GridModel of their row type.
    /// </summary>
    public interface IGridModel
    {
    }
}
