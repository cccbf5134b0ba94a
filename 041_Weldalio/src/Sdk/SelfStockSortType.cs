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
        // The favourites table's names: the default sort, and the list's own order (no
        // mark sort applies to it).
        default_sort = DefaultSort,
        self_sort = 3,
        // The security grid's names: the same sorts; the list's reversed order, a column's current sort, by
        // security type and by the block manager's order.
        None = DefaultSort,
        sort_number = NumberCheckSort,
        sort_color = ColorCheckSort,
        SORT_BY_CUSTOM = self_sort,
        mysort = self_sort,
        reversesort = 4,
        CurrentSort = 5,
        securityType = 6,
        BlockManage = 7,
        // 048's security list's name for the favourites in the block manager's order.
        FavouriteManage = BlockManage,
        // The grid menus' name for the list's stored order with no sort (the default sort).
        Normal = DefaultSort,
        // The paint grid's request function's smart sort: the list reordered by CheckSort, not
        // paged.
        智能排序 = 8,
        // The header-setting menu's mark sort: the marked securities (a number or a colour mark) go up.
        WithUp = 9,
        // The sort-restore link's name for the list's own (custom) order.
        by通达讯自定义 = self_sort,
    }
}
