namespace Weldalio.Table
{
    /// <summary>
    /// The header of a quote table: Default does not sort on a click; the others sort by the
    /// clicked column.
    /// </summary>
    public enum SortHeaderStyle
    {
        Default,
        Sortable,
        Click,
        Huge,
        Search,
    }
}
