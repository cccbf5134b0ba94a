using System.Collections.Generic;
using Field = Weldalio.Core.Field;
using SortOrder = Weldalio.Core.SortOrder;
using Security = Weldalio.Core.Security;
using Block = Weldalio.Core.Block;

namespace Weldalio.Context
{
    /// <summary>
    /// Paging, sort and exclusion options for sorted security queries; Begin and Count pick the
    /// page, for example Begin 0 and Count 5 for the first five.
    /// </summary>
    public interface ISecuritySortArg
    {
        /// <summary>
        /// 取数据的起始位置，正数表示从第一个开始
        /// </summary>
        int Begin { get; }
        /// <summary>
        /// 取数据的个数，如果最后总数小于Count，则返回所有数据
        /// </summary>
        int Count { get; }
        /// <summary>
        /// 排序方向
        /// </summary>
        SortOrder Order { get; }
        /// <summary>
        /// 按照某个字段排序
        /// </summary>
        Field Field { get; }
        /// <summary>
        /// 排除的股票，可为空
        /// </summary>
        IEnumerable<Security> ExcludeCodes { get; }
        /// <summary>
        /// 排除的板块，可为空
        /// </summary>
        IEnumerable<Block> ExcludeBlock { get; }
    }
}
