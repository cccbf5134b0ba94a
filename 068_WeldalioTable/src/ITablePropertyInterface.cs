namespace Weldalio.Table
{
    /// <summary>
    /// Named by <see cref="QuotationTableControl"/>'s base list; no file calls through it, so it
    /// declares no members of its own.
    /// </summary>
    public interface ITablePropertyInterface
    {
    }
}
