namespace Weldalio.Sdk.LineUp
{
    /// <summary>
    /// 表格支持的排序类型
    /// </summary>
    public enum SortType
    {
        /// <summary>
        /// 表格表头可以右击菜单支持的排序类型
        /// </summary>
        NotSupport = 0,

        /// <summary>
        /// 按照数值大小排序
        /// </summary>
        NumberSort = 1,

        /// <summary>
        /// 按照字母排序
        /// </summary>
        AlphabeticalSort = 2,

        /// <summary>
        /// 升降序排序 (the grid header's two-way sort: the number sort, whose icons it picks; alias)
        /// </summary>
        AscendAndDescend = NumberSort,

        /// <summary>
        /// 降序 (the header's plain descending icon: the number sort; alias)
        /// </summary>
        Descending = NumberSort
    }
}
