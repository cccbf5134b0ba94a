using System;
using System.Windows;
using Weldalio.Table.Core.Common;
using Weldalio.Table.Core.ViewModels;

namespace Weldalio.Table.Core.Events
{
    /// <summary>
    /// 单元格鼠标按键事件参数
    /// Event arguments for cell mouse button events
    /// </summary>
    public class CellMouseButtonEventArgs : EventArgs
    {
        /// <summary>
        /// 单元格信息
        /// Cell information
        /// </summary>
        public CellInfo CellInfo { get; }

        /// <summary>
        /// 单元格值
        /// Cell value
        /// </summary>
        public object? CellValue { get; }

        /// <summary>
        /// 单元格数据源对象
        /// Cell data source object
        /// </summary>
        public object? SourceObject { get; }

        /// <summary>
        /// 列视图模型
        /// Column view model
        /// </summary>
        public ColumnViewModel Column { get; }

        /// <summary>
        /// 鼠标在单元格内的相对位置
        /// Mouse position relative to the cell
        /// </summary>
        public Point ClickPosition { get; }

        /// <summary>
        /// 是否已处理事件
        /// Whether the event has been handled
        /// </summary>
        public bool Handled { get; set; }

        /// <summary>
        /// 获取行索引（便捷属性）
        /// Row index (convenience property)
        /// </summary>
        public int RowIndex => CellInfo.RowIndex;

        /// <summary>
        /// 获取列索引（便捷属性）
        /// Column index (convenience property)
        /// </summary>
        public int ColumnIndex => CellInfo.ColumnIndex;

        /// <summary>
        /// 获取列ID（便捷属性）
        /// Column ID (convenience property)
        /// </summary>
        public string ColumnId => CellInfo.ColumnId;

        /// <summary>
        /// Builds the arguments for one mouse button press on a cell. Cell info and column are
        /// required because RowIndex, ColumnIndex and ColumnId read straight through CellInfo, and
        /// a null there would only fail later, on first access.
        /// </summary>
        public CellMouseButtonEventArgs(
            CellInfo cellInfo,
            object? cellValue,
            object? sourceObject,
            ColumnViewModel column,
            Point clickPosition)
        {
            CellInfo = cellInfo ?? throw new ArgumentNullException(nameof(cellInfo));
            // Value and source object may legitimately be null, for an empty cell or a row without
            // a backing object, so they are stored without checks.
            CellValue = cellValue;
            SourceObject = sourceObject;
            Column = column ?? throw new ArgumentNullException(nameof(column));
            // Position is relative to the cell, not to the grid, so it needs no conversion by the
            // handler.
            ClickPosition = clickPosition;
        }
    }
}
