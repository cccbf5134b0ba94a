/*
 * Reports one step of a column width change. It gives the column's ID, which resize operation
 * produced the event, the width before and after, the mouse position, and whether a limit held the
 * new width back. Every value is fixed at construction. The short constructor fills in EndDrag, no
 * position and unconstrained.
 */
using System;
using System.Windows;

namespace Weldalio.Table.Core.Table.Resizing
{
    /// <summary>
    /// 列宽调整事件参数
    /// </summary>
    public class ColumnResizeEventArgs : EventArgs
    {
        /// <summary>
        /// 列ID
        /// </summary>
        public string ColumnId { get; }

        /// <summary>
        /// 调整操作类型
        /// </summary>
        public ResizeOperation Operation { get; }

        /// <summary>
        /// 原始宽度
        /// </summary>
        public double OldWidth { get; }

        /// <summary>
        /// 新宽度
        /// </summary>
        public double NewWidth { get; }

        /// <summary>
        /// 鼠标位置
        /// </summary>
        public Point Position { get; }

        /// <summary>
        /// 宽度是否受限制
        /// </summary>
        public bool IsConstrained { get; }

        /// <summary>
        /// Only ColumnId is checked. Widths and position are stored exactly as passed, with no
        /// range or ordering check between OldWidth and NewWidth.
        /// </summary>
        public ColumnResizeEventArgs(
            string columnId,
            ResizeOperation operation,
            double oldWidth,
            double newWidth,
            Point position,
            bool isConstrained = false)
        {
            // A null column ID throws, so every resize event names a column.
            ColumnId = columnId ?? throw new ArgumentNullException(nameof(columnId));
            Operation = operation;
            OldWidth = oldWidth;
            NewWidth = newWidth;
            // The EndDrag shortcut constructor passes default here, so Position is (0,0) for those
            // events.
            Position = position;
            IsConstrained = isConstrained;
        }

        /// <summary>
        /// 便捷构造函数（用于EndDrag操作）
        /// </summary>
        public ColumnResizeEventArgs(string columnId, double oldWidth, double newWidth)
            : this(columnId, ResizeOperation.EndDrag, oldWidth, newWidth, default, false)
        {
        }
    }
}
