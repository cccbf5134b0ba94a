using System;
using System.Collections.Generic;
using Weldalio.Table.Core.ViewModels.Data;

namespace Weldalio.Table.Core.DataSources
{
    /// <summary>
    /// 数据变更事件参数
    /// </summary>
    public class DataChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 变更类型
        /// </summary>
        public DataChangeType ChangeType { get; set; }

        /// <summary>
        /// 起始索引
        /// </summary>
        public int StartIndex { get; set; }

        /// <summary>
        /// 变更数量
        /// </summary>
        public int Count { get; set; } = 1;

        /// <summary>
        /// 新数据（用于添加/修改操作）
        /// </summary>
        public IEnumerable<RowData>? NewData { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public DataChangedEventArgs(DataChangeType changeType, int startIndex, int count = 1)
        {
            // Count defaults to 1 for single-row changes; a batch passes its own count, and
            // StartIndex plus Count marks the end of the affected range. NewData is left unset
            // here and is filled only for add or modify changes.
            ChangeType = changeType;
            StartIndex = startIndex;
            Count = count;
        }
    }
}
