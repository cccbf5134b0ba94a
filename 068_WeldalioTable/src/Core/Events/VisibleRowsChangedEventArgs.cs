/*
 * Describes the block of rows currently visible, along with the block that was visible before the
 * change, so a handler can compare them. For example, it can tell scroll direction from the old
 * and new first index. The last visible index is derived rather than stored.
 */
using System;

namespace Weldalio.Table.Core.Events
{
    /// <summary>
    /// 可见行数据变化事件参数
    /// </summary>
    public class VisibleRowsChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 可见区域的第一行索引
        /// </summary>
        public int FirstVisibleRowIndex { get; }

        /// <summary>
        /// 可见区域的最后一行索引
        /// </summary>
        public int LastVisibleRowIndex => FirstVisibleRowIndex + VisibleRowCount - 1;

        /// <summary>
        /// 可见行数
        /// </summary>
        public int VisibleRowCount { get; }

        /// <summary>
        /// 变化前的第一行索引（用于判断滚动方向）
        /// </summary>
        public int OldFirstVisibleRowIndex { get; }

        /// <summary>
        /// 变化前的可见行数
        /// </summary>
        public int OldVisibleRowCount { get; }

        /// <summary>
        /// When the old values are omitted they default to -1 and 0, so a first report has no
        /// earlier range to compare against.
        /// </summary>
        public VisibleRowsChangedEventArgs(
            int firstVisibleRowIndex,
            int visibleRowCount,
            int oldFirstVisibleRowIndex = -1,
            int oldVisibleRowCount = 0)
        {
            FirstVisibleRowIndex = firstVisibleRowIndex;
            VisibleRowCount = visibleRowCount;
            OldFirstVisibleRowIndex = oldFirstVisibleRowIndex;
            OldVisibleRowCount = oldVisibleRowCount;
        }

        public override string ToString()
        {
            // LastVisibleRowIndex is first + count - 1. A first index of 10 with a count of 5
            // prints [10..14], and a count of 0 prints [10..9].
            return $"VisibleRows: [{FirstVisibleRowIndex}..{LastVisibleRowIndex}] Count={VisibleRowCount}";
        }
    }
}
