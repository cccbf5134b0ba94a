namespace Weldalio.Core
{
    /// <summary>
    /// 排序类型
    /// </summary>
    public enum SortOrder
    {
        /// <summary>
        /// 升序
        /// </summary>
        Ascending = 0,
        /// <summary>
        /// 降序
        /// </summary>
        Descending = 1,
        /// <summary>
        /// No order asked for (requests send it as ascending)
        /// </summary>
        None = 2,
        /// <summary>
        /// The names other callers give the same two orders: ascending (smaller first) and descending (bigger first).
        /// </summary>
        Asc = Ascending,
        ASC = Ascending,
        ascending = Ascending,
        ASCENDING = Ascending,
        Ascend = Ascending,
        ascend = Ascending,
        ASCEND = Ascending,
        Ascendent = Ascending,
        Assending = Ascending,
        Asec = Ascending,
        AscendingOrder = Ascending,
        Increase = Ascending,
        Increasing = Ascending,
        smaller_first = Ascending,
        asc = Ascending,
        as_ = Ascending,
        asce = Ascending,
        ascen = Ascending,
        Desc = Descending,
        DESC = Descending,
        desc = Descending,
        descending = Descending,
        DESCENDING = Descending,
        Descend = Descending,
        DESCEND = Descending,
        Descendent = Descending,
        decending = Descending,
        Desending = Descending,
        DescendingOrder = Descending,
        DESCENT = Descending,
        kDescending = Descending,
        sort_descending = Descending,
        Decrease = Descending,
        Decreasing = Descending,
        DEC = Descending,
        DE = Descending,
        Down = Descending,
        bigger_first = Descending,
        descent_order = Descending,
        ds = Descending,
        descen = Descending,
        descend = Descending,
        down = Descending,
        none = None,
        NONE = None,
        Neutral = None,
        no = None,
        A2DESC = Descending,
        // The paint grid's request function names the ascending order by its Chinese name.
        升序 = Ascending,
        REVERSE = Descending,
    }
}
