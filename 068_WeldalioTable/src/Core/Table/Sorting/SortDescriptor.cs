using System;
using System.Collections.Generic;

namespace Weldalio.Table.Core.Table.Sorting
{
    /// <summary>
    /// 排序描述符实现类
    /// </summary>
    public class SortDescriptor : ISortDescriptor
    {
        /// <summary>
        /// 列ID
        /// </summary>
        public string ColumnId { get; set; }

        /// <summary>
        /// 排序方向
        /// </summary>
        public SortDirection Direction { get; set; }

        /// <summary>
        /// 优先级（用于多列排序）
        /// </summary>
        public int Priority { get; set; }

        /// <summary>
        /// 自定义比较器（可选）
        /// </summary>
        public IComparer<object>? CustomComparer { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="columnId">列ID</param>
        /// <param name="direction">排序方向</param>
        /// <param name="priority">优先级</param>
        public SortDescriptor(string columnId, SortDirection direction = SortDirection.Ascending, int priority = 0)
        {
            // Column ID is the only required value; null is rejected, but an empty string is
            // accepted. Priority 0 is the default, so several descriptors left at default share
            // one priority in a multi-column sort. CustomComparer stays null unless set
            // afterwards.
            ColumnId = columnId ?? throw new ArgumentNullException(nameof(columnId));
            Direction = direction;
            Priority = priority;
        }
    }
}
