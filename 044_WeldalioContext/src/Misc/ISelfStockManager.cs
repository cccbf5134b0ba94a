using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// Queries the watchlist and validates and orders it using SortType.
    /// </summary>
    public interface ISelfStockManager : IWeldalioInterface
    {
        /// <summary>
        ///查询请求自选股证券列表id
        /// </summary>
        List<Security> Query();

        /// <summary>
        /// 检查是否是正确的数据，并排列
        /// </summary>
        List<Security> CheckSort(List<Security> list);

        /// <summary>
        /// 自选股类型排序
        /// </summary>
        SelfStockSortType SortType { get; set; }
    }
    /// <summary>
    /// 自选股类型排序枚举
    /// </summary>
    public enum SelfStockSortType
    {
        /// <summary>
        /// 默认排序
        /// </summary>
        DefaultSort = 0,

        /// <summary>
        /// 数量排序
        /// </summary>
        NumberCheckSort = 1,

        /// <summary>
        /// 颜色排序
        /// </summary>
        ColorCheckSort = 2,
    }
}
