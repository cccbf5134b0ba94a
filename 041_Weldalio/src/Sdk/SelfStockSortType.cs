namespace Weldalio.Sdk
{
    /// <summary>
    /// Sort mode for the self-selected list. The number and colour sorts depend on the marks set on
    /// each row.
    /// </summary>
    public enum SelfStockSortType
    {
        DefaultSort = 0,
        NumberCheckSort = 1,
        ColorCheckSort = 2,
        // The favourites table's names: the default sort, and the list's own order (Ruling 3: the
        // next free number; no mark sort applies to it).
        default_sort = DefaultSort,
        self_sort = 3,
    }
}
