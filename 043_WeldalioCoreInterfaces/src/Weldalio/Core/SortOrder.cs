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
        Descending = 1
    }
}
